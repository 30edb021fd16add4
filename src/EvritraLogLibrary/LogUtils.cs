using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace EvritraLogLibrary
{
    /// <summary>
    /// Appends timestamped, level-tagged lines to one log file per process in the temp folder.
    /// A message is formatted only when arguments are given, so a finished message may hold braces.
    /// </summary>
    public static class LogUtils
    {
        private static readonly object sLock = new object();
        private static readonly Process sProcess = Process.GetCurrentProcess();

        public static readonly string LogFilePath = Path.Combine(Path.GetTempPath(),
            string.Format("Evritra_{0}_{1}.log", sProcess.ProcessName, sProcess.Id));

        public static void StartLog()
        {
            WriteInfo("Log started for {0}", sProcess.ProcessName);
        }

        public static void WriteInfo(string message, params object[] args)
        {
            Write("INFO", message, args);
        }

        public static void WriteDebugInfo(string message, params object[] args)
        {
            Write("DEBUG", message, args);
        }

        public static void WriteErrorInfo(string message, params object[] args)
        {
            Write("ERROR", message, args);
        }

        private static void Write(string level, string message, object[] args)
        {
            string text = (args != null && args.Length > 0) ? string.Format(message, args) : message;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
                DateTime.Now, level, Thread.CurrentThread.ManagedThreadId, text, Environment.NewLine);
            lock (sLock)
            {
                try
                {
                    File.AppendAllText(LogFilePath, line);
                }
                catch (IOException)
                {
                    // Logging never stops the caller.
                }
            }
        }
    }
}
