/*
 * Holds one app-list entry as a bindable item: name, shortcut and target paths, icon location,
 * position, a highlight flag, edit-mode visibility and an integer tag. Of these, just Name,
 * EditMode, IconLocation and IsHightLight call the base OnPropertyChanged with their own name.
 * Setting ShortcutPath, Position, TargetPath, TAG or Type raises nothing, so a bound view shows
 * those values only when it reads them again.
 */
using System.Windows;

namespace Evritra.WPF.StartMenu
{
    public class AppListItem : UiLayerNotifier
    {
        public enum ItemType { HIGH_LIGHT_TYPE,           // 高亮推荐
                               EVRITRA_APP_TYPE,           // 固定项
                               NORMAL_TYPE                // 普通项
                             };
        /// <summary>
        /// Auto-property with no change notification; AddWindow turns HIGH_LIGHT_TYPE into
        /// NORMAL_TYPE when it moves an item to the main list.
        /// </summary>
        public ItemType Type { get; set; }
        private string _ShortcutPath;
        private string _Name;
        private int _Position;
        private Visibility _EditMode;
        private string _TargetPath;
        private string _IconLocation;
        private bool _IsHightLight;
        private int _TAG;

        /// <summary>
        /// Strings start empty rather than null, so ToString and bindings get "" for a new item.
        /// EditMode is set through its property, so the Hidden default also raises a notification.
        /// Position and TAG start at 0 and the highlight flag starts false.
        /// </summary>
        public AppListItem()
        {
            EditMode = Visibility.Hidden;
            _ShortcutPath = string.Empty;
            _Name = string.Empty;
            _TargetPath = string.Empty;
            _IconLocation = string.Empty;
        }
        public string ShortcutPath
        {
            get { return _ShortcutPath; }
            set { _ShortcutPath = value; }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public int Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public string TargetPath
        {
            get { return _TargetPath; }
            set { _TargetPath = value; }
        }
        // Visibility.Hidden，Visibility.Visible
        public Visibility EditMode
        {
            get { return _EditMode; }
            set {
                _EditMode = value;
                OnPropertyChanged("EditMode");
            }
        }
        public string IconLocation
        {
            get
            {
                return _IconLocation;
            }
            set
            {
                _IconLocation = value;
                OnPropertyChanged("IconLocation");
            }
        }

        public bool IsHightLight {
            get {
                return _IsHightLight;
            }
            set {
                _IsHightLight = value;
                OnPropertyChanged("IsHightLight");
            }
        }

        public int TAG {
            set
            {
                _TAG = value;
            }
            get {
                return _TAG;
            }
        }

        /// <summary>
        /// A control that shows the item without a template displays its name, which is an empty
        /// string for a fresh item.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
