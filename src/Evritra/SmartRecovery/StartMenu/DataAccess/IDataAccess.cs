/*
 * Declares the start menu data contract: read the menu folder, filter sorted entries, and fill a
 * folder button with the entries it lacks.
 */
using Evritra.SmartRecovery.StartMenu.DataAccess.Entity;

namespace Evritra.SmartRecovery.StartMenu.DataAccess
{
    public interface IDataAccess
    {
        Entity.Folder GetMenuItem();

        Entity.SortedArray[] GetSortedArray(Entity.SortedArray[] arraySortedItem);

       Entity.FolderButton GetFolderButton(Entity.FolderButton folderButton, Entity.SortedArray[] sortedArray);
    }
}
