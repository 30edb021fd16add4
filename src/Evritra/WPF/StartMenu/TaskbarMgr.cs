using System.Drawing;
using System.Windows.Forms;

namespace Evritra.WPF.StartMenu
{
    public class TaskbarMgr
    {
        public enum WndDock { LEFT, TOP, RIGHT, BOTTOM };

        /// <summary>
        /// The side of the primary screen that the taskbar is docked to: the edge that the working
        /// area leaves free. BOTTOM when no edge is left free.
        /// </summary>
        public static WndDock GetWndDock()
        {
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            Rectangle work = Screen.PrimaryScreen.WorkingArea;
            if (work.Left > bounds.Left)
            {
                return WndDock.LEFT;
            }
            if (work.Top > bounds.Top)
            {
                return WndDock.TOP;
            }
            if (work.Right < bounds.Right)
            {
                return WndDock.RIGHT;
            }
            return WndDock.BOTTOM;
        }
    }
}
