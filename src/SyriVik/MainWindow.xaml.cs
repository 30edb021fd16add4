/*
 * Code-behind of the start menu window. The constructor stores the DPI scale and taskbar side in
 * statics, binds lv_apps to one AppListMgr and starts its asynchronous load. A second AppListMgr,
 * built with true, feeds the add window, and deleting a favourite moves it from the first list to
 * the second. Mouse down, move and up share mMouseDownItemIndex: a click launches an item, while a
 * drag in edit mode starts a move that lv_apps_Drop applies. Typing in tb_search swaps lv_apps for
 * search results parsed from XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;
using CalsaRix;
using Evritra.WPF.StartMenu;
using EvritraLogLibrary;

namespace SyriVik
{
    /// <summary>
    /// The start menu: favourites, the add window, the settings menu and search.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Device pixels per WPF unit, horizontally and vertically.
        /// </summary>
        public static double sPixelDx = 1.0;
        public static double sPixelDy = 1.0;
        /// <summary>
        /// Stays BOTTOM until the constructor reads the taskbar side; window_Loaded places the
        /// window from it.
        /// </summary>
        public static TaskbarMgr.WndDock mWndDock = TaskbarMgr.WndDock.BOTTOM;

        /// <summary>
        /// IntPtr.Zero until window_Loaded runs; settings menu actions receive it.
        /// </summary>
        public IntPtr mMainWnd = IntPtr.Zero;

        private readonly AppListMgr mAppListMgr = new AppListMgr();
        /// <summary>
        /// Separate list for the add window; favourites deleted from the menu are added here.
        /// </summary>
        private readonly AppListMgr mAddAppListMgr = new AppListMgr(true);
        private AddWindow mAddWnd = null;
        private ContextMenuConfig mSettingsMenu = null;
        private EvritraSearchLib mSearchLib = null;
        private bool mEditMode = false;
        /// <summary>
        /// Index of the pressed item, or -1 when no press is pending; starting a drag or releasing
        /// the mouse resets it.
        /// </summary>
        private int mMouseDownItemIndex = -1;
        /// <summary>
        /// Position of the press relative to lv_apps, used to measure drag distance.
        /// </summary>
        private Point mMouseDownPoint;

        public MainWindow()
        {
            InitializeComponent();
            LogUtils.StartLog();
            // Both axes use the same factor, GetDPI's value divided by 96: 120 DPI gives 1.25, so
            // a WPF left of 100 is pixel 125.
            sPixelDx = sPixelDy = StartMenuUtils.GetDPI() / 96.0;
            mWndDock = TaskbarMgr.GetWndDock();

            // Bound before the asynchronous load starts; HandleAppListLoaded receives the loaded
            // list later.
            lv_apps.ItemsSource = mAppListMgr.AppList;
            mAppListMgr.AsyncInitAppList(this, new AppListMgr.UpdateAppListHandler(HandleAppListLoaded));
        }

        public bool EditMode
        {
            get { return mEditMode; }
            // Setting EditMode also shows or hides each item's edit controls through SetEditMode;
            // assigning mEditMode directly would skip that step.
            set
            {
                mEditMode = value;
                mAppListMgr.SetEditMode(value ? Visibility.Visible : Visibility.Hidden);
            }
        }

        /// <summary>
        /// EditMode as it was when the add window was last opened.
        /// </summary>
        public bool PreEditMode { get; set; }

        private void window_Loaded(object sender, RoutedEventArgs e)
        {
            // The Win32 handle exists only after the window has loaded.
            mMainWnd = new WindowInteropHelper(this).Handle;
            // Beside the taskbar: at the right of the work area when it is docked right, else at its left.
            Rect work = SystemParameters.WorkArea;
            Left = (mWndDock == TaskbarMgr.WndDock.RIGHT) ? work.Right - ActualWidth : work.Left;
            // Top-aligned with the work area when the taskbar is on top, otherwise bottom-aligned:
            // a work bottom of 1040 and a height of 600 give Top 440.
            Top = (mWndDock == TaskbarMgr.WndDock.TOP) ? work.Top : work.Bottom - ActualHeight;
        }

        /// <summary>
        /// Keeps the add window beside the menu when the menu moves.
        /// </summary>
        private void window_LocationChanged(object sender, EventArgs e)
        {
            if (mAddWnd != null)
            {
                // Converts WPF units to device pixels and truncates, e.g. Left 100 at scale 1.25
                // gives 125.
                mAddWnd.SetWindowPos((int)(Left * sPixelDx), (int)(Top * sPixelDy));
            }
        }

        #region Favourites

        private void HandleAppListLoaded(List<AppListItem> list)
        {
            mAppListMgr.SetAppList(list);
            // The placeholder keeps an empty list usable.
            if (mAppListMgr.AppList.Count == 0)
            {
                mAppListMgr.AddTagItem();
            }
        }

        public void AddItem(AppListItem item, int pos)
        {
            mAppListMgr.DelTagItem();
            mAppListMgr.AddItem(item, pos);
        }

        private void LaunchApp(int index)
        {
            AppListItem item = mAppListMgr.GetItem(index);
            // Skips a null item and the placeholder.
            if ((item != null) && (item.TAG != Constant.APPLIST_TAG_NONEITEM))
            {
                // Uses the shortcut when one is set, otherwise the target path.
                StartMenuUtils.LaunchAppNormal(string.IsNullOrEmpty(item.ShortcutPath) ? item.TargetPath : item.ShortcutPath);
            }
        }

        private void HandleAppItemMouseDown(object sender, MouseButtonEventArgs e)
        {
            mMouseDownItemIndex = ListViewHelper.GetListViewIndex(lv_apps, sender as ListViewItem);
            mMouseDownPoint = e.GetPosition(lv_apps);
        }

        private void HandleAppItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            int index = ListViewHelper.GetListViewIndex(lv_apps, sender as ListViewItem);
            // Launches only outside edit mode and only when press and release land on the same
            // item, so releasing on a different item does nothing.
            if (!EditMode && (index != -1) && (index == mMouseDownItemIndex))
            {
                LaunchApp(index);
            }
            mMouseDownItemIndex = -1;
        }

        /// <summary>
        /// In edit mode, dragging an item past the system's drag distance starts moving it.
        /// </summary>
        private void HandleAppItemMouseMove(object sender, MouseEventArgs e)
        {
            Vector moved = e.GetPosition(lv_apps) - mMouseDownPoint;
            // A move past the threshold on either axis counts: with a 4-unit threshold, a 5-unit
            // sideways move starts the drag.
            if (EditMode && (e.LeftButton == MouseButtonState.Pressed) && (mMouseDownItemIndex != -1)
                && ((Math.Abs(moved.X) > SystemParameters.MinimumHorizontalDragDistance)
                    || (Math.Abs(moved.Y) > SystemParameters.MinimumVerticalDragDistance)))
            {
                int from = mMouseDownItemIndex;
                // Cleared before DoDragDrop, which blocks until the drop. Further moves therefore
                // cannot start a second drag, and the following mouse up launches nothing.
                mMouseDownItemIndex = -1;
                // The source index travels as an int payload, and lv_apps_Drop reads it back by
                // the same type.
                DragDrop.DoDragDrop(lv_apps, new DataObject(typeof(int), from), DragDropEffects.Move);
            }
        }

        private void lv_apps_Drop(object sender, DragEventArgs e)
        {
            // Ignores drops that carry no int.
            if (e.Data.GetDataPresent(typeof(int)))
            {
                // The cursor is read from Windows: WPF's mouse position is stale during a drag.
                int to = ListViewHelper.GetListviewIndexUnderPoint(lv_apps, lv_apps, MouseUtilities.GetMousePosition(lv_apps));
                // A drop outside any item leaves the order unchanged.
                if (to != -1)
                {
                    mAppListMgr.MovItem((int)e.Data.GetData(typeof(int)), to);
                }
            }
        }

        private void HandleAppItemKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter on an item launches it the same way a click does.
                LaunchApp(ListViewHelper.GetListViewIndex(lv_apps, sender as ListViewItem));
            }
        }

        private void btn_edit_Click(object sender, RoutedEventArgs e)
        {
            EditMode = !EditMode;
        }

        /// <summary>
        /// Removes the item from the favourites and gives it back to the add window's list.
        /// </summary>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's DataContext is the AppListItem of its row.
            AppListItem item = (AppListItem)((FrameworkElement)sender).DataContext;
            // The placeholder cannot be deleted.
            if (item.TAG == Constant.APPLIST_TAG_NONEITEM)
            {
                return;
            }
            // The position is found by reference because DelItem takes an index.
            mAppListMgr.DelItem(mAppListMgr.AppList.IndexOf(item));
            // The same item object goes to the add window's list, so it can be added back to the
            // favourites.
            mAddAppListMgr.AddItem(item);
            // Deleting the last favourite puts the placeholder back, as HandleAppListLoaded does.
            if (mAppListMgr.AppList.Count == 0)
            {
                mAppListMgr.AddTagItem();
            }
        }

        public void SetFocus()
        {
            // Focuses whichever list is showing; search results win while they are visible.
            ListView list = lv_search.IsVisible ? lv_search : lv_apps;
            // SelectedIndex is -1 when nothing is selected, so Math.Max picks the first row.
            ListViewItem item = ListViewHelper.GetListViewItem(list, Math.Max(list.SelectedIndex, 0));
            if (item != null)
            {
                item.Focus();
            }
            else
            {
                // When there is no item container, e.g. for an empty list, focus goes to the
                // search box.
                tb_search.Focus();
            }
        }

        #endregion

        #region Add window

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // Created on first use and then reused, sized to this window minus the logo height.
            if (mAddWnd == null)
            {
                mAddWnd = new AddWindow(this, mAddAppListMgr);
                mAddWnd.Width = ActualWidth;
                mAddWnd.Height = ActualHeight - img_logo.ActualHeight;
            }
            // A second click hides the add window if it is already open.
            if (mAddWnd.IsExpended())
            {
                mAddWnd.HideAsAnimation(AddWindow.AnimTheme.LOCATION_BASE);
            }
            else
            {
                PreEditMode = EditMode;
                mAddWnd.ShowAsAnimation(AddWindow.AnimTheme.LOCATION_BASE);
            }
        }

        /// <summary>
        /// Loads the installed programs into the add window once; later calls find the load done.
        /// </summary>
        public void LoadRAppList()
        {
            mAddAppListMgr.AsyncInitAppList(this, new AppListMgr.UpdateAppListHandler(HandleRAppListLoaded));
        }

        private void HandleRAppListLoaded(List<AppListItem> list)
        {
            mAddAppListMgr.SetAppList(list);
            // The add window's loading bar is hidden once its list is filled.
            mAddWnd.HideLoadingBar();
        }

        #endregion

        #region Settings menu

        private void btn_settings_Click(object sender, RoutedEventArgs e)
        {
            if (mSettingsMenu == null)
            {
                // Created on the first click and kept, so later clicks reuse it.
                mSettingsMenu = new ContextMenuConfig(1, HandleSettingsItemClick);
            }
            ContextMenu menu = mSettingsMenu.GetContextMenu();
            // A null menu opens nothing.
            if (menu != null)
            {
                // The placement target is set before IsOpen, so the menu opens at the settings
                // button.
                menu.PlacementTarget = btn_settings;
                menu.IsOpen = true;
            }
        }

        private void HandleSettingsItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            // Each menu item's Tag must hold a boxed int; DoExecute receives it together with the
            // window handle.
            mSettingsMenu.DoExecute(mMainWnd, (int)menuItem.Tag);
        }

        #endregion

        #region Search

        private void tb_search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box brings back the favourites without running a search.
            if (tb_search.Text.Length == 0)
            {
                ShowSearch(false);
                return;
            }
            try
            {
                // Created on the first non-empty text and reused, so Next can page through the
                // same search.
                if (mSearchLib == null)
                {
                    mSearchLib = new EvritraSearchLib();
                }
                // Asks for at most MAINWND_MAX_PAGE_ITEMS results per page.
                ShowSearchResult(mSearchLib.Search(tb_search.Text, Constant.MAINWND_MAX_PAGE_ITEMS));
            }
            catch (Exception ex)
            {
                // A failed search, including result XML that cannot be parsed in ShowSearchResult,
                // is logged instead of thrown.
                LogUtils.WriteErrorInfo("Search failed. text[{0}], ErrMsg[{1}]", tb_search.Text, ex.Message);
            }
        }

        private void btn_next_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the shown page with the next page of the current search.
            ShowSearchResult(mSearchLib.Next());
        }

        private void link_more_Click(object sender, RoutedEventArgs e)
        {
            mSearchLib.LaunchMoreResults(tb_search.Text);
        }

        /// <summary>
        /// Shows the files of a searchResults document, with the next-page button when it overflows.
        /// </summary>
        private void ShowSearchResult(string result)
        {
            // Expects a root holding an items element whose file children each hold a fileName.
            XElement items = XDocument.Parse(result).Root.Element("items");
            // Each path becomes a SearchItem titled by its file name without extension, e.g.
            // C:\Docs\Plan.txt shows as Plan.
            lv_search.ItemsSource = items.Elements("file")
                .Select(file => (string)file.Element("fileName"))
                .Select(path => new SearchItem(Path.GetFileNameWithoutExtension(path), path, StartMenuUtils.GetIcon(path)))
                .ToList();
            // The next button shows only when the items element has overflow="true" exactly.
            btn_next.Visibility = ((string)items.Attribute("overflow") == "true") ? Visibility.Visible : Visibility.Collapsed;
            ShowSearch(true);
        }

        private void ShowSearch(bool show)
        {
            // The search list and its more panel swap with lv_apps; Collapsed also frees their
            // layout space.
            lv_search.Visibility = pnl_search_more.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            lv_apps.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void LaunchSearchItem(ListViewItem listViewItem)
        {
            // Ignores senders that are not ListViewItems or that hold no SearchItem.
            SearchItem item = (listViewItem != null) ? listViewItem.Content as SearchItem : null;
            if (item != null)
            {
                StartMenuUtils.LaunchAppNormal(item.AppPath);
            }
        }

        private void HandleSearchItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A search item launches on any mouse up, without the press check that lv_apps uses.
            LaunchSearchItem(sender as ListViewItem);
        }

        private void HandleSearchItemKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                LaunchSearchItem(sender as ListViewItem);
            }
        }

        #endregion
    }
}
