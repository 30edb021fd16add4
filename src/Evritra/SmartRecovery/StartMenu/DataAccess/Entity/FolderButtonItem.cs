using System.Drawing;

namespace Evritra.SmartRecovery.StartMenu.DataAccess.Entity
{
    /// <summary>
    /// One menu button. A silent button runs SilenceCommand; the others run CommandOriginal.
    /// </summary>
    public class FolderButtonItem
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public Bitmap Icon { get; set; }

        public Command CommandOriginal { get; set; }

        public Command SilenceCommand { get; set; }

        public bool IsSilence { get; set; }
    }
}
