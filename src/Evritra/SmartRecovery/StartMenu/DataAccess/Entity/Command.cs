/*
 * A command to run: its program file, argument string and working directory, stored without
 * checks.
 */
namespace Evritra.SmartRecovery.StartMenu.DataAccess.Entity
{
    public class Command
    {
        public string FileName { get; set; }

        public string Parameter { get; set; }

        public string WorkingDirectory { get; set; }
    }
}
