/*
 * Plain data holder for a search result: app name, path and icon bitmap, set either through the
 * three-argument constructor or through the properties. None of the setters raise change
 * notifications, so a view bound to an instance does not see later changes.
 */
using System.Windows.Media.Imaging;

namespace Evritra.WPF.StartMenu
{
    public class SearchItem
    {
        private string mAppName;
        private string mAppPath;
        private System.Windows.Media.Imaging.BitmapSource mAppIcon;
       
        /// <summary>
        /// Leaves name, path and icon null.
        /// </summary>
        public SearchItem() { }

        public SearchItem(string name, string path, System.Windows.Media.Imaging.BitmapSource icon)
        {
            mAppName = name;
            mAppPath = path;
            mAppIcon = icon;
        }
        
        public string AppName {
            get {
                return mAppName;
            }
            set {
                mAppName = value;
            }
        }

        public string AppPath {
            get {
                return mAppPath;
            }
            set {
                mAppPath = value;
            }
        }

        public System.Windows.Media.Imaging.BitmapSource AppIcon {
            get {
                return mAppIcon;
            }
            set {
                mAppIcon = value;
            }
        }

    }
}
