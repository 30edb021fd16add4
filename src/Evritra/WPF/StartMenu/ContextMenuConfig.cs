/*
 * Builds a WPF context menu from the settings items the base class loads for a given type, and
 * runs the chosen item's action. Each constructor loads the items at once through Init. The menu
 * itself is made on the first GetContextMenu call and then kept. DoExecute passes an index to the
 * base class's click handling on a new thread.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading;

namespace Evritra.WPF.StartMenu
{
    class ContextMenuConfig : DoExecuteToLaunch
    {
        /// <summary>
        /// Attached to each menu item's Click when not null. The one-argument constructor leaves it
        /// null, so those items get no click handler.
        /// </summary>
        private RoutedEventHandler MouseDownEventHandler;

        protected ContextMenu mContextMenu = null;
        public ContextMenuConfig(int type, RoutedEventHandler MouseDownEventHandler)
        {
            this.MouseDownEventHandler = MouseDownEventHandler;
            mType = type;

            Init();
        }

        public ContextMenuConfig(int type)
        {
            mType = type;

            Init();
        }

        public void Init()
        {
            Init(mType);
        }

        public ContextMenu GetContextMenu()
        {
            // LoadContextMenu leaves this null when no items were loaded, so each later call tries
            // again.
            if (mContextMenu == null)
            {
                LoadContextMenu();
            }

            return mContextMenu;
        }

        protected ContextMenu LoadContextMenu()
        {
            if (mSettingsItem == null)
            {
                return null;
            }

            ContextMenu resultMenu = new ContextMenu();

            foreach (settingsItems item in mSettingsItem)
            {
                // Names are matched ignoring case, so "Separator" also makes a separator.
                if (item.name.Equals("separator", StartMenuUtils.sStringComparison))
                {
                    Separator separator = new Separator();
                    resultMenu.Items.Add(separator);
                }
                else
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.FontSize = 14.0;
                    if (item.name.Equals("username", StartMenuUtils.sStringComparison))
                    {
                        menuItem.Header = Environment.UserName;
                        menuItem.ToolTip = ResMgr.GetInstance().GetString("Registation_CurUser_Tips");
                    }
                    else
                    {
                        menuItem.Header = ResMgr.GetInstance().GetString(item.name);
                        menuItem.ToolTip = ResMgr.GetInstance().GetString(item.name + "_Tips");
                    }
                    // DoExecute treats its index as a position in the loaded items array.
                    menuItem.Tag = item.index;
                    if (MouseDownEventHandler != null)
                    {
                        menuItem.Click += MouseDownEventHandler;
                    }
                    resultMenu.Items.Add(menuItem);
                }
            }

            return mContextMenu = resultMenu;
        }

        public void DoExecute(IntPtr hwnd, int index)
        {
            Thread thread = new Thread(new ThreadStart(() =>
            {
                // The action runs 100 ms later on another thread, so DoExecute returns at once.
                Thread.Sleep(100);
                SelectSettingsItemClickAction(hwnd, index);
            }));
            thread.Start();            
        }
    }
}
