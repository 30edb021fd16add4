/*
 * Static helpers for a start-menu style launcher: they collect shortcut files and start menu
 * folders, turn shortcuts into list items, launch files, extract icons as WPF bitmaps, and read
 * screen size and DPI. Launching and file-icon extraction both switch off WOW64 file-system
 * redirection on 64-bit Windows around their Win32 calls and switch it back afterwards, using the
 * cached Is64OS check. Uninstall strings are gathered from the native and Wow6432Node views of
 * both the machine and the user hive. Many methods catch their own errors, log them and return
 * null, false or an empty result instead of throwing.
 */
using EvritraLogLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evritra.WPF.StartMenu
{
    public class StartMenuUtils
    {
        public delegate bool IsValidShortcutHandler(Shortcut shortcut);

        private static bool _sIs64OS = false;
        private static bool _sIs64OsInitialized = false;
        /// <summary>
        /// Used for every string comparison in this class and also by ContextMenuConfig; it is
        /// public and mutable, so changing it changes all of them.
        /// </summary>
        public static StringComparison sStringComparison = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Appends to the caller's list rather than replacing it. It returns false and adds nothing
        /// when an argument is null, when the folder is both hidden and system, or when reading the
        /// folder throws.
        /// </summary>
        public static bool ListFileByFilter(List<string> list, string folder, string filter)
        {
            if(list == null || folder == null || filter == null)
            {
                return false;
            }

            // Folders that are both hidden and system are not listed.
            try
            {
                FileAttributes flags = File.GetAttributes(folder);
                bool isHidden = flags.HasFlag(FileAttributes.Hidden);
                bool isSystem = flags.HasFlag(FileAttributes.System);
                if (isHidden && isSystem)
                {
                    return false;
                }
                // Only the top folder is searched. The filter uses the usual wildcards, e.g.
                // "*.lnk", and the returned paths begin with folder as given.
                string[] files = Directory.GetFiles(folder, filter);
                foreach (string file in files)
                {
                    list.Add(file);
                }
            }
            catch (Exception ex)
            {
                LogUtils.WriteErrorInfo(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps everything up to and including the last backslash: "C:\Apps\a.lnk" gives
        /// "C:\Apps\". It returns null for null input, for a string with no backslash or one only
        /// at index 0, and for a path that ends in a backslash such as "C:\Apps\". Forward slashes
        /// are not treated as separators.
        /// </summary>
        public static string ParseDirFromFile(string file)
        {
            string sPath = null;
            if (file != null)
            {
                int sp = file.LastIndexOf('\\');
                if (sp > 0 && sp < file.Length - 1)
                {
                    sPath = file.Substring(0, sp + 1);
                }
            }
            return sPath;
        }

        public static string GetExecutablePath()
        {
            return ParseDirFromFile(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Does nothing when the file has no directory part by ParseDirFromFile's rules. Otherwise
        /// that directory becomes the working directory of the launched program.
        /// </summary>
        public static void LaunchAppNormal(string file)
        {
            if (file != null)
            {
                string sPath = ParseDirFromFile(file);
                if (sPath != null)
                {
                    IntPtr oldValue = new IntPtr();
                    // On 64-bit Windows redirection is turned off so that system-folder paths in
                    // the file reach the native files rather than the 32-bit copies. The saved
                    // oldValue restores it below.
                    if (Is64OS())
                    {
                        Win32APIs.Wow64DisableWow64FsRedirection(ref oldValue);
                    }
                    int retValue = Win32APIs.ShellExecute(IntPtr.Zero, "open", file, null, sPath, (int)DoExecuteToLaunch.ShowWindowCommands.SW_SHOWNORMAL);
                    // ShellExecute returns a value above 32 on success. On failure the file is
                    // read as a shortcut, and a Control Panel (.cpl) target is started through
                    // rundll32 instead. For example, target C:\x\a.cpl with arguments 1 gives
                    // "shell32.dll,Control_RunDLL C:\x\a.cpl,1".
                    if (retValue <= 32)
                    {
                        try
                        {
                            Shortcut shortcut = new Shortcut();
                            shortcut.Load(file);
                            string target_arg = shortcut.Path;
                            string arg = shortcut.Arguments;
                            LogUtils.WriteDebugInfo("LaunchAppNormal ShellExecute failed. retValue[{0}], lnk file[{1}], target[{2}], arguments[{3}]", retValue, file, target_arg, arg);
                            if (target_arg.EndsWith(".cpl", sStringComparison))
                            {
                                int retValueEx = Win32APIs.ShellExecute(IntPtr.Zero, null, "rundll32.exe",
                                    String.Format("shell32.dll,Control_RunDLL {0},{1}", target_arg, arg), sPath, (int)DoExecuteToLaunch.ShowWindowCommands.SW_SHOWNORMAL);
                                LogUtils.WriteDebugInfo("LaunchAppNormal run cpl ShellExecute retValue[{0}]", retValueEx);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A file that cannot be loaded as a shortcut ends here. The
                            // redirection is still reverted, because that step sits after the try.
                            LogUtils.WriteDebugInfo("LaunchAppNormal exception occurs. ErrMsg[{0}]", ex.Message);
                        }
                    }
                    if (Is64OS())
                    {
                        Win32APIs.Wow64RevertWow64FsRedirection(oldValue);
                    }
                }
            }
        }

        public static BitmapImage LoadBmpFromResource(string embeddedUri)
        {
            BitmapImage bitmapImage = null;

            try
            {
                bitmapImage = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/" 
                    + embeddedUri, UriKind.Absolute));
            }
            catch (UriFormatException)
            {
            }
            catch (ArgumentNullException)
            {
            }
            catch (ArgumentException)
            {
            }
            return bitmapImage;
        }

        public static BitmapImage LoadBitmapImageFromUri(string uri, double width, double height)
        {
            BitmapImage thumBnail = new BitmapImage();
            try
            {
                thumBnail.BeginInit();
                thumBnail.UriSource = new Uri(uri);
                // Width wins when both sizes are positive. Only one decode size is set, so WPF
                // keeps the aspect ratio. A width of 99.7 decodes at 99 pixels, and with neither
                // size positive the image decodes at full size.
                if (width > 0)
                {
                    thumBnail.DecodePixelWidth = (int)width;
                }
                else if (height > 0)
                {
                    thumBnail.DecodePixelHeight = (int)height;
                }
                thumBnail.EndInit();
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            return thumBnail;
        }

        /// <summary>
        /// True when Convert.ToInt32 can parse the text: "42" and " -7 " pass, while "4.2" and
        /// "3000000000" fail. A null string converts to 0, so null also gives true.
        /// </summary>
        public static bool IsNumberic(string text)
        {
            try
            {
                Convert.ToInt32(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the all-users start menu folder first and then the current user's. Each is added
        /// only when its registry key exists and its value is not blank, so the list may be empty.
        /// </summary>
        public static List<string> GetStartMenuPath()
        {
            List<string> pathList = new List<string>();
            RegistryKey hkcu = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");
            RegistryKey hklm = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders");

            if (hklm != null)
            {
                string publicPath = hklm.GetValue("Common Start Menu").ToString();
                if (!string.IsNullOrWhiteSpace(publicPath))
                {
                    pathList.Add(publicPath);
                }
                hklm.Close();
            }

            if (hkcu != null)
            {
                string privatePath = hkcu.GetValue("Start Menu").ToString();
                if (!string.IsNullOrWhiteSpace(privatePath))
                {
                    pathList.Add(privatePath);
                }
                hkcu.Close();
            }

            return pathList;
        }

        /// <summary>
        /// Accepts an icon location in "file,index" form: "C:\x\a.dll,3" gives file C:\x\a.dll and
        /// index 3, and "a.dll,-2" is clamped to index 0. If the text after the first comma is not
        /// an integer, the error is logged and the whole string is used as the file with index 0.
        /// </summary>
        public static BitmapSource GetIcon(string path)
        {
            string file;
            int index = 0;
            int indexT = path.IndexOf(',');
            if (-1 != indexT)
            {
                file = path.Substring(0, indexT);
                try
                {
                    index = Convert.ToInt32(path.Substring(indexT + 1));
                }
                catch (Exception e)
                {
                    LogUtils.WriteErrorInfo("GetIcon failed. path[{0}], index[{1}], ErrMsg[{2}]", path, index, e.Message);
                    file = path;
                }
                if (index < 0)
                {
                    index = 0;
                }
            }
            else
            {
                file = path;
            }

            // Anything not recognised as a directory takes the file path, and directories get the
            // shell's folder icon.
            if (IsFile(file))
            {
                return GetFileIcon(file, index);
            }
            else
            {
                return GetFolderIcon(file);
            }
        }

        /// <summary>
        /// Asks ExtractIconEx for one large icon at index. If none comes back, it falls back to the
        /// icon associated with the file. Errors are logged and give null.
        /// </summary>
        private static BitmapSource GetFileIcon(string path, int index)
        {
            BitmapSource icon = null;
            UInt32 retValue = 0;
            IntPtr[] phiconLarge = { IntPtr.Zero };
            IntPtr oldValue = new IntPtr();
            bool is64OS = Is64OS();
            try
            {
                if (is64OS)
                {
                    Win32APIs.Wow64DisableWow64FsRedirection(ref oldValue);
                }
                retValue = Win32APIs.ExtractIconEx(path, index, phiconLarge, null, 1);
                System.Drawing.Icon t = null;
                if (retValue > 0 && phiconLarge[0] != IntPtr.Zero)
                {
                    // The icon is cloned because the extracted handle is destroyed in the finally
                    // block.
                    t = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(phiconLarge[0]).Clone();
                }
                else
                {
                    t = System.Drawing.Icon.ExtractAssociatedIcon(path);
                }
                if (t != null)
                {
                    icon = Imaging.CreateBitmapSourceFromHIcon(t.Handle, new System.Windows.Int32Rect(0, 0, t.Width, t.Height), BitmapSizeOptions.FromEmptyOptions());
                    // The bitmap is a copy, so the cloned or extracted icon's handle is freed now.
                    t.Dispose();
                }
            }
            catch (Exception e)
            {
                LogUtils.WriteErrorInfo("GetFileIcon failed. path[{0}], index[{1}], ErrMsg[{2}]", path, index, e.Message);
            }
            finally
            {
                // Destroys the handle ExtractIconEx returned, whether or not the conversion
                // succeeded, then restores the redirection switched off above.
                foreach (IntPtr i in phiconLarge)
                {
                    if (i != IntPtr.Zero)
                    {
                        Win32APIs.DestroyIcon(i);
                    }
                }
                if (is64OS)
                {
                    Win32APIs.Wow64RevertWow64FsRedirection(oldValue);
                }
            }
            return icon;
        }

        /// <summary>
        /// Caches the result. It is true on 64-bit Windows, a 32-bit process included, which is the
        /// one whose system-folder paths are redirected.
        /// Concurrent first calls compute the same value, so the unsynchronised cache stays
        /// consistent.
        /// </summary>
        private static bool Is64OS()
        {
            if (_sIs64OsInitialized)
            {
                return _sIs64OS;
            }

            // Only true is ever stored. On 32-bit Windows the default false is kept and still
            // cached.
            if (Environment.Is64BitOperatingSystem)
            {
                _sIs64OS = true;
            }

            LogUtils.WriteDebugInfo("OS Version: Is64OS[{0}]", _sIs64OS);

            _sIs64OsInitialized = true;

            return _sIs64OS;
        }

        /// <summary>
        /// False only when the path's attributes include Directory; every other path counts as a
        /// file.
        /// </summary>
        private static bool IsFile(string path)
        {
            bool flag = true;
            System.IO.FileInfo info = new System.IO.FileInfo(path);
            if ((info.Attributes & System.IO.FileAttributes.Directory) != 0)
            {
                flag = false;
            }
            return flag;
        }

        private static BitmapSource GetFolderIcon(string path)
        {
            BitmapSource icon = null;
            Win32APIs.FileInformation fileInfo = new Win32APIs.FileInformation();

            try
            {
                // SHGFI_ICON with SHGFI_LARGEICON fills fileInfo.hIcon with a large icon. The
                // finally block destroys that handle after the bitmap copy is made.
                Win32APIs.SHGetFileInfo(path, 0, ref fileInfo, Marshal.SizeOf(fileInfo), Win32APIs.SHGFI_ICON | Win32APIs.SHGFI_LARGEICON);
                System.Drawing.Icon t = System.Drawing.Icon.FromHandle(fileInfo.hIcon);
                if (t != null)
                {
                    icon = Imaging.CreateBitmapSourceFromHIcon(t.Handle, new System.Windows.Int32Rect(0, 0, t.Width, t.Height), BitmapSizeOptions.FromEmptyOptions());
                }
            }
            catch (Exception e)
            {
                LogUtils.WriteDebugInfo("GetFolderIcon failed. file[{0}], ErrMsg[{1}]", path, e.Message);
            }
            finally
            {
                Win32APIs.DestroyIcon(fileInfo.hIcon);
            }
            return icon;
        }

        public static System.Drawing.Rectangle GetScreenBonds()
        {
            return System.Windows.Forms.Screen.PrimaryScreen.Bounds;
        }

        /// <summary>
        /// Multiplies the size of parent and of its direct visual children by a factor picked from
        /// the primary screen's exact resolution. The factor is 0.8 at 1024x768, 1.4 at 2560x1440,
        /// 1600x900 or 1920x1080, and 1 otherwise, so at 1920x1080 a 300x200 element becomes
        /// 420x280. Deeper descendants are not touched, and an unset (NaN) size stays unset. Each
        /// call scales again, so two calls at 1920x1080 give 1.96 times.
        /// </summary>
        public static void ScaleWindow(System.Windows.FrameworkElement parent)
        {
            System.Drawing.Rectangle rect = GetScreenBonds();
            double factor;
            if (rect.Height == 768 && rect.Width == 1024)
            {
                factor = 0.8;
            }
            else if ((rect.Height == 1440 && rect.Width == 2560) ||
                (rect.Height == 900 && rect.Width == 1600) ||
                (rect.Height == 1080 && rect.Width == 1920))
            {
                factor = 1.4;
            }
            else
            {
                factor = 1;
            }

            parent.Width = parent.Width * factor;
            parent.Height = parent.Height * factor;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                System.Windows.FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as System.Windows.FrameworkElement;
                if (child != null)
                {
                    child.Width = child.Width * factor;
                    child.Height = child.Height * factor;
                }
            }
        }

        /// <summary>
        /// Follows a fixed path through the button's visual tree: its first child, that child's
        /// second child, then that one's second child. It returns null when the button is null,
        /// when any level has too few children, or when the last element is not a UIElement. The
        /// template must be applied for this tree to exist.
        /// </summary>
        public static UIElement GetImageButtonExtraImage(UIElement imageBtn)
        {
            UIElement extraImage = null;
            if (imageBtn != null && VisualTreeHelper.GetChildrenCount(imageBtn) > 0)
            {
                DependencyObject grid = VisualTreeHelper.GetChild(imageBtn, 0);
                if (grid != null && VisualTreeHelper.GetChildrenCount(grid) >= 2)
                {
                    DependencyObject contentPresenter = VisualTreeHelper.GetChild(grid, 1);
                    if (contentPresenter != null && VisualTreeHelper.GetChildrenCount(contentPresenter) >= 2)
                    {
                        extraImage = VisualTreeHelper.GetChild(contentPresenter, 1) as UIElement;
                    }
                }
            }
            return extraImage;
        }

        /// <summary>
        /// Reads the horizontal logical pixels per inch from the screen device context, which is 96
        /// at 100% scaling, and releases the context before returning.
        /// </summary>
        public static int GetDPI()
        {
            IntPtr dc = Win32APIs.GetDC(System.IntPtr.Zero);
            int dpi = Win32APIs.GetDeviceCaps(dc, Win32APIs.LOGPIXELSX);
            Win32APIs.ReleaseDC(System.IntPtr.Zero, dc);
            return dpi;
        }

        /// <summary>
        /// Writes the primary screen's width and height in pixels into the caller's Size.
        /// </summary>
        public static void GetScreenSize(ref System.Windows.Size sz)
        {
            sz.Width = Win32APIs.GetSystemMetrics(Win32APIs.SM_CXSCREEN);
            sz.Height = Win32APIs.GetSystemMetrics(Win32APIs.SM_CYSCREEN);
        }

        /// <summary>
        /// Returns null when the shortcut cannot be loaded, when the handler rejects it, or when
        /// any later step throws. A null handler accepts every shortcut.
        /// </summary>
        public static AppListItem GetAppListItemFromLinkFile(string link, IsValidShortcutHandler isValidHandler)
        {
            AppListItem item = null;
            bool isValidShortcut = true;
            try
            {
                Shortcut shortcut = new Shortcut();
                shortcut.Load(link);
                if (isValidHandler != null && !isValidHandler(shortcut))
                {
                    isValidShortcut = false;
                }
                if (isValidShortcut)
                {
                    item = new AppListItem();
                    Win32APIs.FileInformation fileInfo = new Win32APIs.FileInformation();
                    int retValue = Win32APIs.SHGetFileInfo(link, 128, ref fileInfo, Marshal.SizeOf(typeof(Win32APIs.FileInformation)), Win32APIs.SHGFI_DISPLAYNAME);
                    if (retValue != 0)
                    {
                        item.Name = fileInfo.szDisplayName;
                    }
                    else
                    {
                        // Without a shell display name, the file name minus its last extension is
                        // used: "C:\m\Foo.App.lnk" gives "Foo.App".
                        string appNameTmp = link.Substring(link.LastIndexOf('\\') + 1);
                        item.Name = appNameTmp.Substring(0, appNameTmp.LastIndexOf('.'));
                    }
                    item.TargetPath = AppListMgr.ProcessPath(shortcut.Path);
                    item.ShortcutPath = link;
                    // The icon location is resolved against the target path, or against the
                    // shortcut itself when the target is empty.
                    item.IconLocation = AppListMgr.ProcessIconLocation(AppListMgr.ProcessPath(shortcut.GetIconLocation()), string.IsNullOrEmpty(item.TargetPath) ? item.ShortcutPath : item.TargetPath);
                }
            }
            catch (Exception ex)
            {
                LogUtils.WriteDebugInfo("GetAppListItemFromLinkFile exception occurs. ErrorMsg[{0}]", ex.Message);
            }

            return item;
        }

        /// <summary>
        /// Reads the Uninstall keys in this order: local machine native, local machine Wow6432Node,
        /// current user native, current user Wow6432Node, skipping keys that do not exist. Each
        /// entry's UninstallString is upper-cased and stripped of outer quotes. Entries with no
        /// value add an empty string, and duplicates are kept.
        /// </summary>
        public static List<string> GetUninstallAppFromRegistry()
        {
            List<string> uninstallAppList = new List<string>();
            List<RegistryKey> regKeyList = new List<RegistryKey>();
            RegistryKey rlm = Registry.LocalMachine;
            RegistryKey rcu = Registry.CurrentUser;
            RegistryKey r1 = rcu.OpenSubKey("SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            RegistryKey r2 = rcu.OpenSubKey("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            RegistryKey r3 = rlm.OpenSubKey("SoftWare\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            RegistryKey r4 = rlm.OpenSubKey("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            if (r3 != null) regKeyList.Add(r3);
            if (r4 != null) regKeyList.Add(r4);
            if (r1 != null) regKeyList.Add(r1);
            if (r2 != null) regKeyList.Add(r2);
            if (regKeyList.Count > 0)
            {
                foreach (RegistryKey r in regKeyList)
                {
                    foreach (string s in r.GetSubKeyNames())
                    {
                        RegistryKey subkey = r.OpenSubKey(s);
                        if (subkey != null)
                        {
                            // Skips update entries: subkey names ending in KB and six digits, such
                            // as KB123456, and release types Security Update, Update Rollup or
                            // Hotfix in any letter case.
                            Regex objNaPattern = new Regex(@"KB[0-9]{6}$");
                            string releaseType = subkey.GetValue("ReleaseType", string.Empty).ToString();
                            if (!objNaPattern.Match(s).Success && !releaseType.Equals("Security Update", StartMenuUtils.sStringComparison)
                                && !releaseType.Equals("Update Rollup", StartMenuUtils.sStringComparison) && !releaseType.Equals("Hotfix", StartMenuUtils.sStringComparison))
                            {
                                string uninstallPath = subkey.GetValue("UninstallString", string.Empty).ToString().ToUpper();
                                // Trim removes quotes only at the ends. A fully quoted path loses
                                // both quotes, while a quoted path followed by arguments keeps its
                                // closing quote.
                                uninstallPath = uninstallPath.Trim('\"');
                                uninstallAppList.Add(uninstallPath);
                            }
                            subkey.Close();
                        }
                    }
                }
            }
            foreach (RegistryKey r in regKeyList)
            {
                r.Close();
            }
            rlm.Close();
            rcu.Close();
            return uninstallAppList;
        }
    }
}
