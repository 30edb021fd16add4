using System.ComponentModel;

namespace Evritra.WPF.StartMenu
{
    /// <summary>
    /// Base of the bindable UI items: raises PropertyChanged for the named property.
    /// </summary>
    public class UiLayerNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
