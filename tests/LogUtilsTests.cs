/*
 * Writes one line at each of the INFO, DEBUG and ERROR levels, then reads the whole log file back.
 * Each line must carry its level tag and end with its message text.
 */
using System.IO;
using System.Linq;
using EvritraLogLibrary;
using Xunit;

namespace SyriVik.Tests
{
    public class LogUtilsTests
    {
        [Fact]
        public void Write_TagsTheLevelAndFormatsOnlyWithArguments()
        {
            // With no arguments, the braces are kept literally, which shows the message is not run
            // through string formatting.
            LogUtils.WriteInfo("finished {message} [1]");
            LogUtils.WriteDebugInfo("path {0}, count {1}", @"C:\x", 3);
            LogUtils.WriteErrorInfo("failed");

            string[] lines = File.ReadAllLines(LogUtils.LogFilePath);
            Assert.Contains(lines, l => l.Contains("[INFO]") && l.EndsWith("finished {message} [1]"));
            Assert.Contains(lines, l => l.Contains("[DEBUG]") && l.EndsWith(@"path C:\x, count 3"));
            Assert.Contains(lines, l => l.Contains("[ERROR]") && l.EndsWith("failed"));
        }
    }
}
