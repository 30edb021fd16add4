/*
 * Builds the application list for a start-menu pane and keeps it in sync with XML files under the
 * roaming AppData folder. The constructor flag picks one of two modes. The pinned mode reads
 * Configure.xml, or seeds it once from PrepopulateApp.xml beside the executable. The installed
 * mode scans Start Menu shortcuts, drops those already pinned or highlighted, and adds the
 * highlighted entries from HightLightApp.xml. AsyncInitAppList runs InitAppList on a background
 * thread and posts the result to a handler on the window's dispatcher, while SetAppList copies
 * such a list into the bound collection. AddItem, DelItem and MovItem keep each item's Position
 * equal to its index and rewrite Configure.xml in pinned mode; the highlight and uninstall lists
 * are filled only by an installed-mode load, which AddHightLightItem, DelItem's installed branch
 * and IsValidShortcut read.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Controls;
using System.Threading;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices.ComTypes;
using EvritraLogLibrary;


namespace Evritra.WPF.StartMenu
{
    public class AppListMgr
    {
        /// <summary>
        /// Loading moves from READY to RUNNING in AsyncInitAppList and to COMPLETED once the worker
        /// has built the list; only ResetAppList returns it to READY, which allows another load.
        /// </summary>
        public const int LOADING_READY      = 0;
        public const int LOADING_RUNNING    = 1;
        public const int LOADING_COMPLETED  = 2;

        /// <summary>
        /// SaveToFile writes under this node and CreateCfgFile creates it, so the reader and writer
        /// of Configure.xml and HightLightApp.xml share this one layout; PrepopulateApp.xml is only
        /// read, through the other path.
        /// </summary>
        private const string cAppListNodeXPath = "/Configure/AppList";
        private const string cPrePopulateAppListNodeXPath = "/Configure/PrePopulateAppList";
        private const string cAppNodeName = "Application";
        /// <summary>
        /// Bound collection; after every edit through this class, each item's Position equals its
        /// index here.
        /// </summary>
        private ObservableCollection<AppListItem> mAppList;
        /// <summary>
        /// Null until GetAppListFromStartMenu loads it from HightLightApp.xml; DelItem in installed
        /// mode and AddHightLightItem iterate it or add to it directly.
        /// </summary>
        private List<AppListItem> mHightLightAppList;

        private string mCfgFilePath;
        private string mHightLightFilePath;
        /// <summary>
        /// Chosen once in the constructor: true selects the Start Menu scan and the highlight file,
        /// false selects the pinned list in Configure.xml.
        /// </summary>
        private bool mInstalledApp;
        /// <summary>
        /// Copied onto every item created afterwards, so items loaded later match the mode last set
        /// by SetEditMode.
        /// </summary>
        private Visibility mEditMode = Visibility.Hidden;

        /// <summary>
        /// Held only until the background load posts its result, then cleared by DoInitAppList.
        /// </summary>
        private Window mUI;
        private UpdateAppListHandler mHandler;
        private int mLoadingState;

        /// <summary>
        /// Invoked through the window's dispatcher, so it runs on the UI thread with the loaded
        /// list as its only argument.
        /// </summary>
        public delegate void UpdateAppListHandler(List<AppListItem> list);


        /// <summary>
        /// Filled from the registry before the Start Menu scan; IsValidShortcut looks up
        /// upper-cased target paths in it, so it must be loaded before that filter runs.
        /// </summary>
        private List<String> mUninstallAppList;


        /// <summary>
        /// Both files sit in Evritra\SyriVik under the roaming ApplicationData folder; nothing is
        /// read until a load runs.
        /// </summary>
        public AppListMgr(bool installedApp=false)
        {
            mAppList = new ObservableCollection<AppListItem>();
            mCfgFilePath = string.Format(@"{0}\Evritra\SyriVik\Configure.xml",
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            mHightLightFilePath = string.Format(@"{0}\Evritra\SyriVik\HightLightApp.xml",
                                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            mInstalledApp = installedApp;
            
        }

        /// <summary>
        /// The UI and handler are replaced on every call even when no thread starts, so a call made
        /// while a load is RUNNING redirects its result if the worker has not posted yet. In
        /// COMPLETED state nothing loads until ResetAppList.
        /// </summary>
        public void AsyncInitAppList(Window UI, UpdateAppListHandler handler)
        {
            mUI = UI;
            mHandler = handler;
            if (mLoadingState == LOADING_READY)
            {
                // Set here, not only on the thread, so a second call before it runs starts none.
                mLoadingState = LOADING_RUNNING;
                Thread thread = new Thread(DoInitAppList);
                // Lowest priority lets the shortcut and XML scanning yield to the UI thread.
                thread.Priority = ThreadPriority.Lowest;
                thread.Start();
            }
        }

        public int LoadingState
        {
            get { return mLoadingState; }
        }

        /// <summary>
        /// Changes only the state; the bound collection keeps its items until SetAppList replaces
        /// them.
        /// </summary>
        public void ResetAppList()
        {
            mLoadingState = LOADING_READY;
        }

        /// <summary>
        /// The placeholder carries TAG APPLIST_TAG_NONEITEM; HasTagItem and DelTagItem recognise it
        /// only while it is the sole item in the collection.
        /// </summary>
        public void AddTagItem()
        {
            if (!HasTagItem())
            {
                AppListItem item = new AppListItem();
                item.TAG = Constant.APPLIST_TAG_NONEITEM;
                mAppList.Add(item);
            }
        }

        public void DelTagItem()
        {
            if (HasTagItem())
            {
                // Index 0 is the placeholder here because HasTagItem has just confirmed it is the
                // only item.
                mAppList.RemoveAt(0);
            }
        }

        public bool HasTagItem()
        {
            return mAppList.Count == 1 && mAppList[0].TAG == Constant.APPLIST_TAG_NONEITEM;
        }

        /// <summary>
        /// Runs on the worker thread. COMPLETED is set before the result is posted, so the handler
        /// already sees the load as finished.
        /// </summary>
        private void DoInitAppList()
        {
            mLoadingState = LOADING_RUNNING;

            List<AppListItem> appList = InitAppList();

            mLoadingState = LOADING_COMPLETED;

            // With no window or handler stored, the list is dropped and the state still ends as
            // COMPLETED.
            if (mUI != null && mHandler != null)
            {
                // BeginInvoke queues the call and returns at once; the list is passed as the
                // handler's single argument.
                mUI.Dispatcher.BeginInvoke(mHandler, appList);
                // Clearing both fields releases the window reference and ensures one load posts at
                // most once.
                mUI = null;
                mHandler = null;
            }
        }

        /// <summary>
        /// Returns an empty list when the file is missing. An Application element is kept only if
        /// it names a target or a shortcut and every path it names exists; for example, an empty
        /// target with an existing shortcut is accepted. If parsing throws, the error is logged and
        /// the items gathered so far are returned unsorted.
        /// </summary>
        private List<AppListItem> GetAppListFromCfg(string strCfgFile)
        {
            List<AppListItem> resultList = new List<AppListItem>();
            if (File.Exists(strCfgFile))
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(strCfgFile);
                    XmlNode appsNode = xmlDoc.SelectSingleNode(cAppListNodeXPath);
                    if (appsNode != null)
                    {
                        XmlNodeList apps = appsNode.ChildNodes;
                        // ChildNodes also yields comments and text nodes; the XmlElement cast
                        // below skips them.
                        foreach (XmlNode app in apps)
                        {
                            XmlElement appEle = app as XmlElement;
                            if (appEle != null)
                            {
                                String tPath = appEle.GetAttribute("appTargetPath");
                                String sPath = appEle.GetAttribute("appShortCutPath");
                                if (string.IsNullOrEmpty(tPath) && string.IsNullOrEmpty(sPath))
                                {
                                    LogUtils.WriteDebugInfo("GetAppListFromCfg target and shortcutPath are both empty");
                                    continue;
                                }

                                bool valid = true;
                                if (!string.IsNullOrEmpty(tPath) && !File.Exists(tPath))
                                {
                                    LogUtils.WriteDebugInfo("GetAppListFromCfg target file[{0}] not exist.", tPath);
                                    valid = false;
                                }

                                if (!string.IsNullOrEmpty(sPath) && !File.Exists(sPath))
                                {
                                    LogUtils.WriteDebugInfo("GetAppListFromCfg shortcutPath file[{0}] not exist.", sPath);
                                    valid = false;
                                }

                                if (valid)
                                {
                                    AppListItem item = new AppListItem();
                                    item.Name = appEle.GetAttribute("appName");
                                    item.ShortcutPath = sPath;
                                    try
                                    {
                                        // GetAttribute returns an empty string for a missing
                                        // attribute, which makes ToInt32 throw FormatException;
                                        // Position then keeps its default value.
                                        item.Position = Convert.ToInt32(appEle.GetAttribute("position"));
                                    }
                                    catch (FormatException)
                                    {
                                    }
                                    catch (OverflowException)
                                    {
                                    }
                                    item.TargetPath = tPath;

                                    String iconLocation = appEle.GetAttribute("iconLocation");
                                    // The icon falls back to the shortcut path, which may itself
                                    // be empty when only a target is configured.
                                    if (string.IsNullOrEmpty(iconLocation) || !File.Exists(iconLocation))
                                    {
                                        iconLocation = sPath;
                                    }
                                    item.IconLocation = iconLocation;
                                    item.EditMode = mEditMode;

                                    // The first entry with the same non-empty shortcut path, or
                                    // the same name and target, wins. Later ones are logged and dropped.
                                    if (!IsItemExistInList(item, resultList.GetEnumerator()))
                                    {
                                        resultList.Add(item);
                                    }
                                    else
                                    {
                                        LogUtils.WriteDebugInfo("GetAppListFromCfg, item [{0}] already exist!", item);
                                    }
                                }
                            }
                        }

                        // Sorting by Position restores the saved order; List.Sort is not stable,
                        // so entries with equal positions may come out in any order.
                        resultList.Sort(CompareAppListItemByPosition);
                    }
                }
                catch (Exception e)
                {
                    LogUtils.WriteErrorInfo(string.Format("GetAppListFromCfg Parse xml file[{0}] failed. ErrMsg[{1}]",
                               strCfgFile, e.Message));
                }
            }
            return resultList;
        }

        /// <summary>
        /// Reads PrepopulateApp.xml from the executable's folder. A missing file or a parse failure
        /// is logged and yields the items gathered so far, possibly none.
        /// </summary>
        private List<AppListItem> GetPrePopulateAppList()
        {
            List<AppListItem> resultList = new List<AppListItem>();
            string strCfgFile = string.Format("{0}\\PrepopulateApp.xml", StartMenuUtils.GetExecutablePath());
            if (!File.Exists(strCfgFile))
            {
                LogUtils.WriteErrorInfo("GetPrePopulateAppList File not exists[{0}]", strCfgFile);
            }
            else
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(strCfgFile);
                    XmlNode appsNode = xmlDoc.SelectSingleNode(cPrePopulateAppListNodeXPath);
                    if (appsNode != null)
                    {
                        XmlNodeList apps = appsNode.ChildNodes;
                        List<PrePopulateAppListItem> tmpList = new List<PrePopulateAppListItem>();
                        foreach (XmlNode app in apps)
                        {
                            XmlElement appEle = app as XmlElement;
                            if (appEle != null)
                            {
                                PrePopulateAppListItem item = new PrePopulateAppListItem();
                                string strFileName = appEle.GetAttribute("appShortCutPath");

                                if (strFileName != string.Empty)
                                {
                                    Win32APIs.FileInformation fileInfo = new Win32APIs.FileInformation();
                                    // SHGFI_DISPLAYNAME asks the shell for the name it shows for
                                    // the shortcut; on failure the appName attribute is used
                                    // instead.
                                    if (Win32APIs.SHGetFileInfo(strFileName,
                                                  128,
                                                  ref fileInfo,
                                                  Marshal.SizeOf(typeof(Win32APIs.FileInformation)),
                                                  Win32APIs.SHGFI_DISPLAYNAME) != 0)
                                    {
                                        item.Name = fileInfo.szDisplayName;
                                    }
                                    else
                                    {
                                        LogUtils.WriteDebugInfo("GetPrePopulateAppList SHGetFileInfo get display name failed. fullName[{0}]", strFileName);
                                        item.Name = appEle.GetAttribute("appName");
                                    }
                                }
                                else
                                {
                                    item.Name = appEle.GetAttribute("appName");
                                }
                                item.ShortcutPath = strFileName;
                                item.TargetPath = ProcessPath(appEle.GetAttribute("appTargetPath"));
                                try
                                {
                                    item.Weight = Convert.ToInt32(appEle.GetAttribute("weight"));
                                }
                                catch (FormatException)
                                {
                                }
                                catch (OverflowException)
                                {
                                }

                                tmpList.Add(item);
                            }
                        }

                        // Ordered by PrePopulateAppListItem's own comparison; this order decides
                        // the positions given below.
                        tmpList.Sort();

                        for (int i = 0; i < tmpList.Count; i++)
                        {
                            PrePopulateAppListItem it = tmpList[i];
                            // Entries naming a missing shortcut are skipped; entries with no
                            // shortcut path still go on.
                            if ((it.ShortcutPath != string.Empty) && !System.IO.File.Exists(it.ShortcutPath))
                            {
                                LogUtils.WriteDebugInfo("GetPrePopulateAppList shortcutPath[{0}] is not empty but not exist.", it.ShortcutPath);
                                continue;
                            }
                            else
                            {
                                AppListItem item = new AppListItem();
                                item.Name = it.Name;
                                // Position is the index in the sorted list, so skipped entries
                                // leave gaps: with sorted entries 0, 1 and 2 and entry 1 missing,
                                // the items get positions 0 and 2.
                                item.Position = i;
                                item.ShortcutPath = it.ShortcutPath;

                                //open lnk file
                                Shortcut shortcut = new Shortcut();
                                shortcut.Load(it.ShortcutPath);
                                // The target comes from the .lnk file itself, not from the
                                // appTargetPath attribute.
                                item.TargetPath = shortcut.Path;
                                //the IconLocation has priority.
                                item.IconLocation = ProcessIconLocation(ProcessPath(shortcut.GetIconLocation()), string.IsNullOrEmpty(shortcut.Path) ? it.ShortcutPath : shortcut.Path);
                                item.EditMode = mEditMode;

                                if (!IsItemExistInList(item, resultList.GetEnumerator()))
                                {
                                    resultList.Add(item);
                                }
                                else
                                {
                                    LogUtils.WriteDebugInfo("GetPrePopulateAppList, item [{0}] already exist!", item);
                                }
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    LogUtils.WriteErrorInfo(string.Format("GetPrePopulateAppList Parse xml file[{0}] failed, ErrMsg[{1}]", strCfgFile, e.Message));
                }
            }

            return resultList;
        }

        /// <summary>
        /// The uninstall list is loaded first because the scan filters shortcuts through
        /// IsValidShortcut, which reads it. Scanned items that match a pinned or highlighted item
        /// are removed, and the highlighted items are then added, so each app appears once and
        /// pinned apps are left out.
        /// </summary>
        private List<AppListItem> GetAppListFromStartMenu()
        {
            List<AppListItem> resultList = new List<AppListItem>();
            mUninstallAppList = StartMenuUtils.GetUninstallAppFromRegistry();
            List<AppListItem> tempList = GetInstalledAppListFromStartMenuByWshom(
                                StartMenuUtils.GetStartMenuPath());
            // Loaded through GetAppListFromCfg, so highlight entries pass the same path checks as
            // pinned ones.
            mHightLightAppList = GetHightLightAppList();
            List<AppListItem> appList = null;
            if (File.Exists(mCfgFilePath))
            {
                appList = GetAppListFromCfg(mCfgFilePath);
            }
            else
            {
                appList = GetPrePopulateAppList();
            }

            // Adding the highlighted items to the match set removes their scanned duplicates, so
            // only the highlighted copy appears in the result.
            appList.AddRange(mHightLightAppList);
            foreach (AppListItem x in appList)
            {
                foreach (AppListItem y in tempList)
                {
                    // Here two empty shortcut paths also count as equal, unlike in
                    // IsItemExistInList.
                    if ((y.ShortcutPath.Equals(x.ShortcutPath, StartMenuUtils.sStringComparison))
                        || ((y.Name.Equals(x.Name, StartMenuUtils.sStringComparison)
                        && y.TargetPath.Equals(x.TargetPath, StartMenuUtils.sStringComparison))))
                    {
                        tempList.Remove(y);
                        // Leaving the inner loop right after Remove is required: continuing a
                        // foreach over a modified List throws InvalidOperationException. Only the
                        // first match is removed for each pinned item.
                        break;
                    }
                }
            }

            resultList.AddRange(tempList);
            resultList.AddRange(mHightLightAppList);
            // Sorting by type then name groups the scanned items and the highlighted ones
            // separately, each in name order.
            resultList.Sort(CompareAppListItemByName);
            return resultList;
        }

        /// <summary>
        /// Runs synchronously and may be called directly. It is also the body of the background
        /// load.
        /// </summary>
        public List<AppListItem> InitAppList()
        {
            List<AppListItem> retList = null;
            if (mInstalledApp)
            {
                retList = GetAppListFromStartMenu();
            }
            else
            {
                if (File.Exists(mCfgFilePath))
                {
                    retList = GetAppListFromCfg(mCfgFilePath);
                    foreach (AppListItem item in retList)
                    {
                        if (IsEvritraApp(item))
                        {
                            // Items whose shortcut sits in a folder path containing Evritra are
                            // typed apart from the rest.
                            item.Type = AppListItem.ItemType.EVRITRA_APP_TYPE;
                        }
                        else
                        {
                            item.Type = AppListItem.ItemType.NORMAL_TYPE;
                        }
                    }
                }
                else
                {
                    retList = GetPrePopulateAppList();
                    // Saving the seeded list creates Configure.xml, so every later load takes the
                    // branch above.
                    SaveToFile(mCfgFilePath, retList);
                }
            }

            return retList;
        }

        /// <summary>
        /// Must run on the UI thread. DoEvents after each add lets the window draw items as they
        /// arrive, and lets other UI events run before the loop finishes.
        /// </summary>
        public void SetAppList(List<AppListItem> list)
        {
            mAppList.Clear();
            foreach (AppListItem item in list)
            {
                mAppList.Add(item);
                System.Windows.Forms.Application.DoEvents();
            }
        }

        public ObservableCollection<AppListItem> AppList
        {
            get { return mAppList; }
        }

        /// <summary>
        /// Returns null instead of throwing for any index outside the collection.
        /// </summary>
        public AppListItem GetItem(int position)
        {
            if ((position < 0) || (position >= mAppList.Count))
            {
                return null;
            }
            return mAppList[position];
        }

        /// <summary>
        /// Position may equal Count, which appends. Inserting C at 1 into A(0), B(1) gives A(0),
        /// C(1), B(2), because the items after the slot are renumbered. A duplicate is only logged,
        /// and nothing is saved.
        /// </summary>
        public void AddItem(AppListItem item, int position)
        {
            if ((position < 0) || (position > mAppList.Count))
            {
                return;
            }

            if (!IsItemExistInList(item, mAppList.GetEnumerator()))
            {
                item.Position = position;
                mAppList.Insert(position, item);
                for (int i = position + 1; i < mAppList.Count; i++)
                {
                    mAppList[i].Position = i;
                }

                if (!mInstalledApp)
                {
                    SaveToFile(mCfgFilePath, new List<AppListItem>(mAppList));
                }
            }
            else
            {
                LogUtils.WriteDebugInfo("Skip item [{0}] because item already exist.", item);
            }
        }

        /// <summary>
        /// Finds the slot by sorting a copy by type then name; this matches the collection's order
        /// only if the collection is already sorted that way. With Alpha and Gamma of one type,
        /// Beta gets position 1.
        /// </summary>
        public void AddItem(AppListItem item)
        {
            List<AppListItem> tempList = new List<AppListItem>();
            tempList.AddRange(mAppList);
            tempList.Add(item);
            tempList.Sort(CompareAppListItemByName);
            int pos = tempList.IndexOf(item);
            // The item was just added to the copy, so its index is always found.
            if (-1 != pos)
            {
                AddItem(item, pos);
            }
        }

        public void DelItem(int position)
        {
            if ((position < 0) || (position >= mAppList.Count))
            {
                return;
            }

            AppListItem item = mAppList[position];
            mAppList.RemoveAt(position);
            // Only items after the removed slot move down, so renumbering starts there.
            for (int i = position; i < mAppList.Count; i++)
            {
                mAppList[i].Position = i;
            }

            if (!mInstalledApp)
            {
                SaveToFile(mCfgFilePath, new List<AppListItem>(mAppList));
            }
            else
            {
                foreach (AppListItem t in mHightLightAppList)
                {
                    // These comparisons are ordinal and case-sensitive, unlike the configurable
                    // comparison used elsewhere, so only an exact match is removed from the
                    // highlight file.
                    if (item.Name.Equals(t.Name)
                        && item.ShortcutPath.Equals(t.ShortcutPath)
                        && item.TargetPath.Equals(t.TargetPath))
                    {
                        mHightLightAppList.Remove(t);
                        SaveToFile(mHightLightFilePath, mHightLightAppList);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// Both positions must be existing indices. Moving 4 to 1 shifts the items at 1 to 3 down
        /// one place, so only positions 1 to 4 are renumbered and the rest keep their indices.
        /// </summary>
        public void MovItem(int oldPos, int newPos)
        {
            if ((oldPos < 0) || (oldPos >= mAppList.Count) || (newPos < 0) || (newPos >= mAppList.Count))
            {
                return;
            }

            if (oldPos != newPos)
            {
                AppListItem item = GetItem(oldPos);

                mAppList.RemoveAt(oldPos);
                mAppList.Insert(newPos, item);

                int begin = Math.Min(oldPos, newPos);
                int end   = Math.Max(oldPos, newPos);
                for (int i = begin; i <= end; i++)
                {
                    mAppList[i].Position = i;
                }

                if (!mInstalledApp)
                {
                    SaveToFile(mCfgFilePath, new List<AppListItem>(mAppList));
                }
            }
        }

        /// <summary>
        /// Stored for items created later and applied to current ones; DoEvents again requires the
        /// UI thread.
        /// </summary>
        public void SetEditMode(Visibility v)
        {
            mEditMode = v;
            foreach (AppListItem item in mAppList)
            {
                item.EditMode = v;
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// The highlight list is updated only for a new entry, but AddItem always runs and skips
        /// duplicates itself. The highlight file is rewritten either way.
        /// </summary>
        public void AddHightLightItem(AppListItem item)
        {
            if (!IsHightLightItemExist(item))
            {
                mHightLightAppList.Add(item);
                mHightLightAppList.Sort(CompareAppListItemByName);
            }
            else
            {
                LogUtils.WriteDebugInfo("Skipp HightLightItem [{0}] because item already exist.", item);
            }

            AddItem(item);
            SaveToFile(mHightLightFilePath, mHightLightAppList);
        }

        /// <summary>
        /// Changes only the in-memory list; the file is rewritten on the next DelItem or
        /// AddHightLightItem that saves it.
        /// </summary>
        public void DeleteHightLightItem(int pos)
        {
            mHightLightAppList.RemoveAt(pos);
        }

        /// <summary>
        /// Creates the skeleton file if needed, then replaces every child of AppList with one
        /// Application element per item. These carry the same five attributes GetAppListFromCfg
        /// reads; content outside AppList is kept. Load and save errors are logged, not thrown.
        /// </summary>
        private void SaveToFile(string strCfgFile, List<AppListItem> appList)
        {
            if (!File.Exists(strCfgFile))
            {
                CreateCfgFile(strCfgFile);
            }
            
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(strCfgFile);
                XmlNode appsNode = xmlDoc.SelectSingleNode(cAppListNodeXPath);
                if (appsNode != null)
                {
                    appsNode.RemoveAll();
                    foreach (AppListItem item in appList)
                    {
                        XmlElement appEle = xmlDoc.CreateElement(cAppNodeName);
                        appEle.SetAttribute("appName", item.Name);
                        appEle.SetAttribute("appShortCutPath", item.ShortcutPath);
                        appEle.SetAttribute("position", Convert.ToString(item.Position));
                        appEle.SetAttribute("appTargetPath", item.TargetPath);
                        appEle.SetAttribute("iconLocation", item.IconLocation);
                        appsNode.AppendChild(appEle);
                    }

                    xmlDoc.Save(strCfgFile);
                }
                else
                {
                    LogUtils.WriteErrorInfo("SaveToFile failed. cause: Invalid xml file, XPath /Configure/AppList not exist.");
                }
            }
            catch (Exception ex)
            {
                LogUtils.WriteErrorInfo("SaveToFile failed. ErrMsg[{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Collects every .lnk under the given folders; StartMenuUtils.GetAppListItemFromLinkFile
        /// applies IsValidShortcut, and entries for which it returns null are dropped. Duplicates
        /// are dropped, and the rest are sorted by type then name.
        /// </summary>
        private List<AppListItem> GetInstalledAppListFromStartMenuByWshom(List<string> paths)
        {
            List<AppListItem> resultList = new List<AppListItem>();
            List<string> shortcutList = new List<string>();
            GetShortcutsFromStartMenu(paths, shortcutList);

            AppListItem item;
            foreach (string shortcut in shortcutList)
            {
                item = StartMenuUtils.GetAppListItemFromLinkFile(shortcut, IsValidShortcut);
                if (item != null)
                {
                    item.EditMode = mEditMode;

                    if (IsEvritraApp(item))
                    {
                        item.Type = AppListItem.ItemType.EVRITRA_APP_TYPE;
                    }
                    else
                    {
                        item.Type = AppListItem.ItemType.NORMAL_TYPE;
                    }

                    if (!IsItemExistInList(item, resultList.GetEnumerator()))
                    {
                        resultList.Add(item);
                    }
                    else
                    {
                        LogUtils.WriteDebugInfo("item [{0}] already exist!", item);
                    }
                }
            }

            resultList.Sort(CompareAppListItemByName);

            return resultList;
        }

        /// <summary>
        /// Recurses through subfolders and skips any folder marked both Hidden and System. An
        /// exception logs and abandons that folder's subtree, keeping the shortcuts already
        /// collected; the caller's loop goes on with the next folder.
        /// </summary>
        private void GetShortcutsFromStartMenu(string path, List<string> shortcutList)
        {
            try
            {
                FileAttributes fileAttr = File.GetAttributes(path);
                if (fileAttr.HasFlag(FileAttributes.Hidden) && fileAttr.HasFlag(FileAttributes.System))
                    return;

                string[] shortcuts = Directory.GetFiles(path, "*.lnk");
                foreach (string shortcut in shortcuts)
                {
                    shortcutList.Add(shortcut);
                }

                string[] dirs = Directory.GetDirectories(path);
                foreach (string dir in dirs)
                {
                    GetShortcutsFromStartMenu(dir, shortcutList);
                }
            }
            catch (Exception e)
            {
                LogUtils.WriteDebugInfo("GetShortcutsFromStartMenu exception occurs. ErrMsg[{0}]", e.Message);
            }
        }

        private void GetShortcutsFromStartMenu(List<string> paths, List<string> shortcutList)
        {
            foreach (string path in paths)
            {
                GetShortcutsFromStartMenu(path, shortcutList);
            }
        }

        /// <summary>
        /// Writes a file holding only an empty AppList element inside Configure, the minimum
        /// SaveToFile needs to find its node.
        /// </summary>
        private void CreateCfgFile(string strCfgFile)
        {
            try
            {
                string strDir = Path.GetDirectoryName(strCfgFile);
                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
            }
            catch(Exception e)
            {
                LogUtils.WriteDebugInfo("CreateCfgFile[{0}] failed. ErrMsg[{1}]", strCfgFile, e.Message);
            }

            XmlTextWriter writer = new XmlTextWriter(strCfgFile, System.Text.Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartElement("Configure");
            writer.WriteStartElement("AppList");
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Close();
        }

        /// <summary>
        /// Highlighted items get their own type, which CompareAppListItemByName sorts into a
        /// separate group.
        /// </summary>
        private List<AppListItem> GetHightLightAppList()
        {
            List<AppListItem> list = GetAppListFromCfg(mHightLightFilePath);
            foreach (AppListItem item in list) 
            {
                item.IsHightLight = true;
                item.Type = AppListItem.ItemType.HIGH_LIGHT_TYPE;
            }
            
            return list;
        }

        /// <summary>
        /// Expands only a leading variable: %ProgramFiles%\App\a.exe splits to ProgramFiles, and
        /// each %ProgramFiles% token is replaced by its value. An unknown variable leaves the path
        /// unchanged. The path must not be null.
        /// </summary>
        public static string ProcessPath(string path)
        {
            string ret = path;
            if (path.StartsWith("%"))
            {
                string s = path.Split('%')[1];
                string s2 = Environment.GetEnvironmentVariable(s);
                if (s2 != null)
                {
                    ret = path.Replace("%" + s + "%", s2);
                }
                else
                {
                    LogUtils.WriteDebugInfo("Invalid path[{0}]", path);
                }
            }
            return ret;
        }

        /// <summary>
        /// An icon location has the form file,index. An empty value, or one starting with a comma
        /// such as ",0", has no file part, so the target is used; "C:\a.dll,3" is returned as
        /// given.
        /// </summary>
        public static string ProcessIconLocation(string iconLocation, string target)
        {
            string ret = iconLocation;
            if (string.IsNullOrEmpty(iconLocation))
            {
                ret = target;
            }
            else
            {
                int idx = iconLocation.IndexOf(',');
                if ((-1 != idx) && (idx == 0))
                {
                    ret = target;
                }
            }
            return ret;
        }

        private static int CompareAppListItemByPosition(AppListItem lhs, AppListItem rhs)
        {
            // Negative when lhs comes first.
            return lhs.Position - rhs.Position;
        }

        private static int CompareAppListItemByName(AppListItem lhs, AppListItem rhs)
        {
            // Items are grouped by the enum value of their type first, then ordered by name with
            // the culture-aware string CompareTo.
            int ret = (int)lhs.Type - (int)rhs.Type;
            if (ret != 0)
            {
                return ret;
            }
            return lhs.Name.CompareTo(rhs.Name);
        }

        /// <summary>
        /// True when the shortcut's folder path contains Evritra anywhere, case-sensitively. A
        /// missing or malformed path gives false.
        /// </summary>
        private bool IsEvritraApp(AppListItem item)
        {
            if (item == null || String.IsNullOrEmpty(item.ShortcutPath))
            {
                return false;
            }

            string folder = null;
            try
            {
                folder = Path.GetDirectoryName(item.ShortcutPath);
            }
            catch (ArgumentException e)
            {
                Trace.WriteLine(e.ToString());
            }
            catch (PathTooLongException e)
            {
                Trace.WriteLine(e.ToString());
            }
            return ((null != folder) && folder.Contains("Evritra"));
        }

        /// <summary>
        /// Uses the same match rule as IsItemExistInList, applied to the highlight list; a
        /// NullReferenceException from a null name or path is traced, and that entry is treated as
        /// no match.
        /// </summary>
        private bool IsHightLightItemExist(AppListItem item)
        {
            bool ret = false;
            foreach (AppListItem t in mHightLightAppList)
            {
                try
                {
                    if (t != null && (!string.IsNullOrEmpty(t.ShortcutPath) && t.ShortcutPath.Equals(item.ShortcutPath, StartMenuUtils.sStringComparison))
                        || (t.Name.Equals(item.Name, StartMenuUtils.sStringComparison)
                        && t.TargetPath.Equals(item.TargetPath, StartMenuUtils.sStringComparison)))
                    {
                        ret = true;
                        break;
                    }
                }
                catch (NullReferenceException e)
                {
                    Trace.WriteLine(e.ToString());
                }

            }
            return ret;
        }

        private bool IsItemExistInList(AppListItem item, IEnumerator<AppListItem> appList)
        {
            bool ret = false;
            // Reset lets callers pass any fresh enumerator. Entries are the same item when their
            // non-empty shortcut paths match, or their names and targets both match.
            appList.Reset();
            // The first match returns true; an entry whose comparison throws
            // NullReferenceException is traced and treated as no match.
            while (appList.MoveNext())
            {
                try
                {
                    AppListItem t = appList.Current;
                    if (t != null && (!string.IsNullOrEmpty(t.ShortcutPath) && t.ShortcutPath.Equals(item.ShortcutPath, StartMenuUtils.sStringComparison))
                        || (t.Name.Equals(item.Name, StartMenuUtils.sStringComparison)
                        && t.TargetPath.Equals(item.TargetPath, StartMenuUtils.sStringComparison)))
                    {
                        return true;
                    }
                }
                catch (NullReferenceException e)
                {
                    Trace.WriteLine(e.ToString());
                }

            }
            return ret;
        }

        /// <summary>
        /// Used as the filter for Start Menu shortcuts. For example, an existing C:\Tools\x.exe
        /// that is not in the uninstall list passes, while a .txt target does not. A null shortcut
        /// or null target gives false.
        /// </summary>
        public bool IsValidShortcut(Shortcut shortcut)
        {
            bool bValid = false;
            if (shortcut != null)
            {
                string tPath = shortcut.Path;
                if (tPath != null)
                {
                    //only .exe, .msc and .cpl valid.
                    if (tPath.EndsWith(".exe", StartMenuUtils.sStringComparison)
                        || tPath.EndsWith(".msc", StartMenuUtils.sStringComparison)
                        || tPath.EndsWith(".cpl", StartMenuUtils.sStringComparison)
                        //some shortcuts has no target path and has the an exe file to call the application.
                        || tPath.Equals(string.Empty))
                    {
                        // The uninstall list is compared with the upper-cased path, so its entries
                        // must be upper-case. An empty target is kept without either check. The
                        // executable named in Constant.APP_NAME is excluded.
                        if ((tPath.Equals(string.Empty) || ((false == mUninstallAppList.Contains(tPath.ToUpper()))
                            && File.Exists(tPath))) && !tPath.EndsWith(Constant.APP_NAME, StartMenuUtils.sStringComparison))
                        {
                            bValid = true;
                        }
                    }
                }
            }
            return bValid;
        }
    }
}
