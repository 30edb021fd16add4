namespace Evritra.SmartRecovery.StartMenu.DataAccess.Entity
{
    /// <summary>
    /// The menu read from the menu config: its names in order, and its buttons.
    /// </summary>
    public class Folder
    {
        public SortedArray[] SortedArray { get; set; }

        public FolderButton FolderButton { get; set; }
    }
}
