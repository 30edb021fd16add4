/*
 * Holds shared constants for the start menu: page sizes, tag values, private message codes and a
 * shared memory name.
 */
using System;

namespace Evritra.WPF.StartMenu
{
    public class Constant
    {
        /// <summary>
        /// IsValidShortcut drops any shortcut whose target path ends with this file name.
        /// </summary>
        public const string APP_NAME                    = "MelroTec.exe";
        public const int MAINWND_MAX_PAGE_ITEMS         = 8;
        public const int MAINWND_TAG_LASTTABINDEX       = 1;
        public const int MAINWND_TAG_SEARCHON           = 2;
        public const int MAINWND_TAG_SEARCHOFF          = 3;
        public const int ADDWND_MAX_PAGE_ITEMS          = 8;
        public const int ADDWND_TAG_LASTTABINDEX        = 4;
        /// <summary>
        /// AppListMgr's placeholder item carries this TAG.
        /// </summary>
        public const int APPLIST_TAG_NONEITEM           = 5;
        public const int MAINWND_SHOW_TIME_THREAD       = 5000000;

        // private windows message for Evritra quicklaunch.
        public const Int32 PWM_LOCK_COMPUTER            = 1;
        public const Int32 PWM_OPEN_USER_FOLDER         = 2;
        public const Int32 PWM_OPEN_USER_DOC            = 3;
        public const Int32 PWM_OPEN_USER_PIC            = 4;
        public const Int32 PWM_OPEN_USER_MUSIC          = 5;
        public const Int32 PWM_SWITCH_USER              = 6;
        public const Int32 PWM_SHOW_DESKTOP             = 7;

        /// <summary>
        /// The Local\ prefix places the named mapping in the current session's namespace.
        /// </summary>
        public const string MEMORY_MAPPED_FILE_NAME     = "Local\\sharedMemorySyriVikMainWindow";
    }
    
}
