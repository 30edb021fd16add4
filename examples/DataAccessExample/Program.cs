/*
 * Fills RuntimeSetting's static fields from the command line, then asks a DataAccess for the menu
 * and its buttons and prints one line per button. The settings are assigned before DataAccess is
 * created, and the Folder from GetMenuItem supplies both the FolderButton and the SortedArray
 * passed to GetFolderButton.
 */
using System;
using Evritra.SmartRecovery.StartMenu.DataAccess;
using Evritra.SmartRecovery.StartMenu.DataAccess.Entity;
using Evritra.SmartRecovery.StartMenu.DataAccess.Settings;

namespace DataAccessExample
{
    /// <summary>
    /// Usage: DataAccessExample installPath primaryRescuePath enrollPath [zeroattach]
    /// Prints one line for each start-menu button.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: DataAccessExample installPath primaryRescuePath enrollPath [zeroattach]");
                // Too few arguments exits with 2; a full run returns 0.
                return 2;
            }
            RuntimeSetting.installPath = args[0];
            RuntimeSetting.primaryRescuePath = args[1];
            RuntimeSetting.enrollPath = args[2];
            // Zero-attach mode is on only when a fourth argument equals "zeroattach" exactly, case
            // included; any other value or no fourth argument gives false.
            RuntimeSetting.isZeroAttachMode = args.Length > 3 && args[3] == "zeroattach";

            IDataAccess dataAccess = new DataAccess();
            Folder folder = dataAccess.GetMenuItem();
            foreach (FolderButtonItem button in dataAccess.GetFolderButton(folder.FolderButton, folder.SortedArray).Items)
            {
                // A silent button prints SilenceCommand; a shown button prints CommandOriginal, or
                // SilenceCommand when CommandOriginal is null.
                Command command = button.IsSilence ? button.SilenceCommand : (button.CommandOriginal ?? button.SilenceCommand);
                Console.WriteLine("{0} | {1} | {2} {3} | {4} | icon {5}x{6}", button.Name, button.DisplayName,
                    command.FileName, command.Parameter, button.IsSilence ? "silent" : "shown",
                    button.Icon.Width, button.Icon.Height);
            }
            return 0;
        }
    }
}
