/*
 * Gathers the P/Invoke declarations and constants the start menu uses for several jobs: running
 * files through the shell, fetching file icons and display names, turning WOW64 file-system
 * redirection off and back on, reading screen DPI and size, and placing windows.
 */
using System;
using System.Runtime.InteropServices;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// The Windows API calls of the start menu.
    /// </summary>
    public class Win32APIs
    {
        /// <summary>
        /// With SHGFI_ICON, SHGetFileInfo returns an icon handle in hIcon that the caller must free
        /// with DestroyIcon. SHGFI_LARGEICON is zero, so OR-ing it in changes nothing and only
        /// states the intent.
        /// </summary>
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_LARGEICON = 0x0;
        public const uint SHGFI_DISPLAYNAME = 0x200;
        /// <summary>
        /// GetDeviceCaps index for horizontal pixels per logical inch; 96 is unscaled, so 144 means
        /// 150%.
        /// </summary>
        public const int LOGPIXELSX = 88;
        public const int SM_CXSCREEN = 0;
        public const int SM_CYSCREEN = 1;
        /// <summary>
        /// Insert-after handles for SetWindowPos: -1 raises the window above all non-topmost
        /// windows, and -2 removes the topmost state.
        /// </summary>
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        /// <summary>
        /// Passing these to SetWindowPos keeps the current size or position, so only the z-order
        /// changes.
        /// </summary>
        public const uint SWP_NOSIZE = 0x1;
        public const uint SWP_NOMOVE = 0x2;

        /// <summary>
        /// Must match SHFILEINFOW; pass Marshal.SizeOf of this struct as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct FileInformation
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Returns the HINSTANCE as an int: above 32 on success.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int ShellExecute(IntPtr hwnd, string lpOperation, string lpFile,
            string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Returns nonzero on success; with SHGFI_ICON the icon handle lands in psfi.hIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHGetFileInfo(string pszPath, uint dwFileAttributes,
            ref FileInformation psfi, int cbFileInfo, uint uFlags);

        /// <summary>
        /// With nIconIndex -1 and null arrays it returns the number of icons in the file; otherwise
        /// it returns how many icons it extracted.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern uint ExtractIconEx(string lpszFile, int nIconIndex,
            IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Affects only the calling thread; each disable must be paired with a revert that passes
        /// back the saved OldValue.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64DisableWow64FsRedirection(ref IntPtr OldValue);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool Wow64RevertWow64FsRedirection(IntPtr OldValue);

        /// <summary>
        /// A DC from GetDC must be given back with ReleaseDC on the same hWnd; IntPtr.Zero gives
        /// the screen DC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// SM_CXSCREEN and SM_CYSCREEN give the primary screen's width and height in pixels.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
