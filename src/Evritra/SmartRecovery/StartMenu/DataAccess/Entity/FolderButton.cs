/*
 * Keeps a menu's buttons in the order they were added. AddButton appends to the list, and Items
 * returns that same live list, so callers can also change it directly.
 */
using System.Collections.Generic;

namespace Evritra.SmartRecovery.StartMenu.DataAccess.Entity
{
    public class FolderButton
    {
        private readonly List<FolderButtonItem> mItems = new List<FolderButtonItem>();

        public List<FolderButtonItem> Items
        {
            get { return mItems; }
        }

        public void AddButton(FolderButtonItem item)
        {
            mItems.Add(item);
        }
    }
}
