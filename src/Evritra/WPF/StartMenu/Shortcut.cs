/*
 * Wraps a Windows shell link COM object so a shortcut's target, arguments, description, working
 * directory, hotkey and icon can be read or set, and loaded from or saved to a .lnk file. Every
 * native call's HRESULT goes through Marshal.ThrowExceptionForHR, so a failure surfaces as an
 * exception instead of a return code. A typical use is to set the properties and then call Save,
 * or to call Load and then read them. Getters pass fixed buffers of 512 characters to the native
 * calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Evritra.WPF.StartMenu
{
    public class Shortcut
    {
        const int MaxDescriptionLength = 512;
        const int MaxPath = 512; 
        private NativeClasses.IShellLinkW link;
        public Shortcut()
        {
            link = NativeClasses.CreateShellLink();
        }

        public Shortcut(string path)
            : this()
        {
            // Sets the target right after the default constructor has created the link; a failing
            // HRESULT throws from the constructor.
            Marshal.ThrowExceptionForHR(link.SetPath(path));
        }

        public string Path
        {
            get
            {
                NativeClasses.Win32FindDataw data = new NativeClasses.Win32FindDataw();
                // Capacity and maximum capacity are both MaxPath, and MaxCapacity is passed as the
                // buffer size the native call may fill.
                StringBuilder p = new StringBuilder(MaxPath, MaxPath);
                // SLGP_SHORTPATH asks for the short 8.3 form of the target path; the find data
                // filled into data is discarded.
                Marshal.ThrowExceptionForHR(link.GetPath(p, p.MaxCapacity, ref data, (uint)NativeClasses.SlgpFlags.SLGP_SHORTPATH));

                return p.ToString();
            }
            set
            {
                Marshal.ThrowExceptionForHR(link.SetPath(value));
            }
        }

        public string Description
        {
            get
            {
                StringBuilder p = new StringBuilder(MaxDescriptionLength, MaxDescriptionLength);
                Marshal.ThrowExceptionForHR(link.GetDescription(p, p.MaxCapacity));
                return p.ToString();
            }
            set
            {
                Marshal.ThrowExceptionForHR(link.SetDescription(value));
            }
        }

        public string RelativePath
        {
            set
            {
                // The second argument is reserved and must be zero.
                Marshal.ThrowExceptionForHR(link.SetRelativePath(value, 0));
            }
        }

        public string WorkingDirectory
        {
            get
            {
                StringBuilder p = new StringBuilder(MaxPath, MaxPath);
                Marshal.ThrowExceptionForHR(link.GetWorkingDirectory(p, p.MaxCapacity));
                return p.ToString();
            }
            set
            {
                Marshal.ThrowExceptionForHR(link.SetWorkingDirectory(value));
            }
        }
        
        public string Arguments
        {
            get
            {
                StringBuilder p = new StringBuilder(MaxPath, MaxPath);
                Marshal.ThrowExceptionForHR(link.GetArguments(p, p.MaxCapacity));
                return p.ToString();
            }
            set
            {
                Marshal.ThrowExceptionForHR(link.SetArguments(value));
            }
        }

        /// <summary>
        /// Packed as in IShellLink: the low byte is the virtual key code and the high byte holds
        /// the modifier flags.
        /// </summary>
        public ushort HotKey
        {
            get
            {
                ushort p;

                Marshal.ThrowExceptionForHR(link.GetHotkey(out p));

                return p;
            }
            set
            {
                Marshal.ThrowExceptionForHR(link.SetHotkey(value));
            }
        }

        /// <summary>
        /// Returns the icon path with its index appended, e.g. path C:\app.exe with index 3 gives
        /// "C:\app.exe,3". An index of 0 adds no suffix, so it looks the same as a bare path.
        /// </summary>
        public string GetIconLocation()
        {
            StringBuilder iconPath = new StringBuilder(MaxPath, MaxPath);
            int iconIndex = -1;

            Marshal.ThrowExceptionForHR(
                link.GetIconLocation(iconPath, MaxPath, out iconIndex));

            if (iconIndex > 0)
            {
                iconPath.AppendFormat(",{0}", iconIndex);
            }
            return iconPath.ToString();
        }

        /// <summary>
        /// The cast queries the same COM object for its IPersistFile interface, which Save and Load
        /// use.
        /// </summary>
        private NativeClasses.IPersistFile AsPersist { get { return (NativeClasses.IPersistFile)link; } }
        public void Resolve(IntPtr hwnd, uint flags)
        {
            Marshal.ThrowExceptionForHR(link.Resolve(hwnd, flags));
        }

        /// <summary>
        /// Passes flag 0, so resolving may show UI owned by the given window.
        /// </summary>
        public void Resolve(System.Windows.Interop.IWin32Window window)
        {
            Resolve(window.Handle, 0);
        }

        /// <summary>
        /// SLR_NO_UI with no owner window lets resolution run without showing any dialog.
        /// </summary>
        public void Resolve()
        {
            Resolve(IntPtr.Zero, (uint)NativeClasses.SlrFlags.SLR_NO_UI);
        }

        public void Save(string fileName)
        {
            // The true argument makes fileName the object's current file after saving.
            int hr = AsPersist.Save(fileName, true);
            Marshal.ThrowExceptionForHR(hr);
        }

        public void Load(string fileName)
        {
            // Mode 0 opens the file read-only.
            int hr = AsPersist.Load(fileName, 0);
            Marshal.ThrowExceptionForHR(hr);
        }
    }

}
