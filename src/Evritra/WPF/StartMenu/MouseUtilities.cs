/*
 * Reads the cursor position in screen pixels through user32 GetCursorPos and converts it into a
 * given Visual's coordinate space with WPF's PointFromScreen.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Evritra.WPF.StartMenu
{

    // A utility class to get the mouse position.
    public class MouseUtilities
    {
        /// <summary>
        /// Sequential layout of two 32-bit ints matches the native POINT that GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
            private struct Win32Point
        {
            public Int32 X;
            public Int32 Y;
        };

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(ref Win32Point pt);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool ScreenToClient(IntPtr hwnd, ref Win32Point pt);

        /// <summary>
        /// 获取鼠标相对于指定Visual的位置。
        /// </summary>
        public static Point GetMousePosition(Visual relativeTo)
        {
            Win32Point pt = new Win32Point();
            GetCursorPos(ref pt);

            // PointFromScreen takes physical screen pixels, so relativeTo must be attached to a
            // presentation source.
            return relativeTo.PointFromScreen(new Point(pt.X, pt.Y));
        }
    }
}
