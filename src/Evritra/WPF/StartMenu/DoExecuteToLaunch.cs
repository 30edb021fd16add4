using Shell32;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EvritraLogLibrary;
using System.Diagnostics;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// Base for running settings-menu items. Each item either names a built-in action through
    /// useApiIndex or carries its own ShellExecute parameters.
    /// </summary>
    class DoExecuteToLaunch
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(
                    IntPtr hwnd,
                    string lpOperation,
                    string lpFile,
                    string lpParameters,
                    string lpDirectory,
                    int nShowMode
                    );

        /// <summary>
        /// Values are passed as nShowMode. Names that share a value (SW_NORMAL, SW_MAXIMIZE,
        /// SW_MAX) are aliases.
        /// </summary>
        public enum ShowWindowCommands : int
        {
            SW_HIDE = 0,            //Hides the window and activates another window.     
            SW_SHOWNORMAL = 1,      //Activates and displays a window. If the window is minimized or maximized, the system restores it to its original size and position. An application should specify this flag when displaying the window for the first time.     
            SW_NORMAL = 1,        //Activates and displays a window. If the window is minimized or maximized, the system restores it to its original size and position. An application should specify this flag when displaying the window for the first time.     
            SW_SHOWMINIMIZED = 2,   //Activates the window and displays it as a minimized window.     
            SW_SHOWMAXIMIZED = 3,   //Activates the window and displays it as a maximized window.     
            SW_MAXIMIZE = 3,      //Maximizes the specified window.     
            SW_SHOWNOACTIVATE = 4,  //Displays a window in its most recent size and position. The active window remains active.     
            SW_SHOW = 5,       //Activates the window and displays it in its current size and position.     
            SW_MINIMIZE = 6,       //Minimizes the specified window and activates the next top-level window in the Z order.     
            SW_SHOWMINNOACTIVE = 7, //Displays the window as a minimized window. The active window remains active.     
            SW_SHOWNA = 8,        //Displays the window in its current state. The active window remains active.     
            SW_RESTORE = 9,        //Activates and displays the window. If the window is minimized or maximized, the system restores it to its original size and position. An application should specify this flag when restoring a minimized window.     
            SW_SHOWDEFAULT = 10,   //Sets the show state based on the SW_* value specified in the STARTUPINFO structure passed to the CreateProcess function by the program that started the application.     
            SW_MAX = 10
        }

        protected ConfigHelp mConfigH;
        protected settingsItems[] mSettingsItem;
        /// <summary>
        /// Relative path, so it resolves against the process's current directory rather than the
        /// executable's folder.
        /// </summary>
        public string mSysShortCutsPath = "./system_shortcuts";
        protected bool mInit = false;
        /// <summary>
        /// Settings type used when an action runs before Init was called. Subclasses set it before
        /// calling Init.
        /// </summary>
        protected int mType = 1;

        protected void DoExecute(IntPtr hwnd, shellExecuteParas para)
        {
            LogUtils.WriteDebugInfo("DoExecute with hWnd [{0}], param[{1}]", hwnd, para.ToString());
            ShellExecute(hwnd, para.ope, para.file, para.paras, para.dirPara, para.showMode);
        }

        [DllImport("user32.dll", EntryPoint = "LockWorkStation")]
        private static extern void LockWorkStation();

        public void LockComputer()
        {
            LockWorkStation();
        }

        [DllImport("WtsApi32.dll", SetLastError = true)]
        static extern int WTSDisconnectSession(
                    IntPtr hServer,
                    uint sessionID,
                    int bWait);

        public void SwitchUser()
        {
            DisconnectCurrentSession();
        }
        public void Init(int type)
        {
            mConfigH = new ConfigHelp();
            mConfigH.getSettingsItems(type, out mSettingsItem);
            mInit = true;
        }

        public settingsItems[] getSettingsItems()
        {
            return mSettingsItem;
        }

        /// <summary>
        /// Initialises on first use with mType. A null list or an index at or past the end only
        /// writes a trace, and nothing runs.
        /// </summary>
        protected void SelectSettingsItemClickAction(IntPtr hwnd, int index)
        {
            if (!mInit)
            {
                Init(mType);
            }

            if (mSettingsItem == null || mSettingsItem.Length <= index)
            {
                Trace.WriteLine(string.Format("Fail to reponsed the action. index:{0}, item settings: {1}", index, null == mSettingsItem));
                return;
            }

            // A useApiIndex of 1 or more selects a built-in action. 0 or less runs the item's
            // ShellExecute parameters instead.
            if (mSettingsItem[index].useApiIndex >= 1)
            {
                UseApiToExecute(hwnd, mSettingsItem[index].useApiIndex);
            }
            else
            {
                DoExecute(hwnd, mSettingsItem[index].paras);
            }
        }

        /// <summary>
        /// Maps a config API index to its action. Unknown indices are only traced, so a wrong
        /// config entry does nothing visible.
        /// </summary>
        protected void UseApiToExecute(IntPtr hwnd, int apiIndex)
        {
            LogUtils.WriteDebugInfo("UseApiToExecute with hWnd [{0}], apiIndex[{1}]", hwnd, apiIndex);

            switch (apiIndex)
            {
                case (int)UserApiIndex.USER_API_LockComputer:
                    LockComputer();
                    break;
                case (int)UserApiIndex.USER_API_OpenUserFolder:
                    OpenUserFolder(hwnd);
                    break;
                case (int)UserApiIndex.USER_API_OpenUserDocument:
                    OpenUserDocument(hwnd);
                    break;
                case (int)UserApiIndex.USER_API_OpenUserPicture:
                    OpenUserPicture(hwnd);
                    break;
                case (int)UserApiIndex.USER_API_OpenUserMusic:
                    OpenUserMusic(hwnd);
                    break;
                case (int)UserApiIndex.USER_API_SwitchUser:
                    SwitchUser();
                    break;
                case (int)UserApiIndex.USER_API_ShowDeskTop:
                    ShowDeskTop();
                    break;
                default:
                    Trace.WriteLine(string.Format("Not found the API, API index:{0}. Please check config.xml.", apiIndex));
                    break;
            }
        }

        protected void OpenUserFolder(IntPtr hwnd)
        {
            string folderPath = GetFolderPathEx(Environment.SpecialFolder.UserProfile);
            ShellExecuteOpenFolder(hwnd, folderPath);
        }

        protected void OpenUserDocument(IntPtr hwnd)
        {
            string folderPath = GetFolderPathEx(Environment.SpecialFolder.Personal);
            ShellExecuteOpenFolder(hwnd, folderPath);
        }

        protected void OpenUserPicture(IntPtr hwnd)
        {
            string folderPath = GetFolderPathEx(Environment.SpecialFolder.MyPictures);
            ShellExecuteOpenFolder(hwnd, folderPath);
        }

        protected void OpenUserMusic(IntPtr hwnd)
        {
            string folderPath = GetFolderPathEx(Environment.SpecialFolder.MyMusic);
            ShellExecuteOpenFolder(hwnd, folderPath);
        }

        protected void ShellExecuteOpenFolder(IntPtr hwnd, string path)
        {
            ShellExecute(hwnd, "open", path, null, null, (int)ShowWindowCommands.SW_SHOWNORMAL);
        }

        /// <summary>
        /// Returns "" when GetFolderPath throws ArgumentException or PlatformNotSupportedException.
        /// Callers pass the result on without checking it.
        /// </summary>
        protected string GetFolderPathEx(System.Environment.SpecialFolder sf)
        {
            string str = "";
            try
            {
                str = System.Environment.GetFolderPath(sf);                
            }
            catch (System.ArgumentException ae)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("ArgumentException:{0}", ae.ToString()));
            }
            catch (System.PlatformNotSupportedException pe)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("PlatformNotSupportedException:{0}", pe.ToString()));
            }
            return str;
        }

        /// <summary>
        /// ToggleDesktop flips state, so a second call brings the windows back instead of showing
        /// the desktop again.
        /// </summary>
        protected void ShowDeskTop()
        {
            Shell shell = (Shell)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000")));
            shell.ToggleDesktop();
        }

        protected static void DisconnectCurrentSession()
        {
            uint sessionId = 0xFFFFFFFF;
            DisconnectSession(sessionId);
        }
        internal static void DisconnectSession(uint sessionID)
        {
            // IntPtr.Zero targets the local server. bWait 0 returns without waiting for the
            // disconnect to complete.
            WTSDisconnectSession(IntPtr.Zero, sessionID, 0);
        }

        public static void testEx(IntPtr hwnd) 
        {
            ShellExecute(hwnd, "open", @".\system_shortcuts\Run.lnk", null, null, (int)ShowWindowCommands.SW_HIDE);
        }

    }

}
