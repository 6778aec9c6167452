/*
 * Bindable grid entry. GridName is a plain property with no change notification, while each
 * GridRect assignment raises PropertyChanged, even when the new Rect equals the old one.
 */
using System.ComponentModel;
using System.Windows;

namespace cyvoRio
{
    public class NViewGridData : INotifyPropertyChanged
    {
        public string GridName { get; set; }

        private Rect _GridRect;
        public Rect GridRect
        {
            get { return _GridRect; }
            set {
                _GridRect = value;
                OnPropertyChanged("GridRect");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
