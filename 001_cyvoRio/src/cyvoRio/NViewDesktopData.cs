using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace cyvoRio
{
    public class NViewDesktopData : INotifyPropertyChanged
    {
        private string _DesktopName;

        public NViewDesktopData()
        {
            Displays = new ObservableCollection<NViewDisplayData>();
            AppWindows = new ObservableCollection<WindowData>();
        }

        public uint DesktopHandle { get; set; }

        // Union of the displays' rectangles, screen coordinates.
        public Rect DesktopRect { get; set; }

        public double DesktopHeight
        {
            get { return DesktopRect.Height; }
        }

        public string DesktopName
        {
            get { return _DesktopName; }
            set
            {
                if (value != _DesktopName)
                {
                    _DesktopName = value;
                    OnPropertyChanged("DesktopName");
                }
            }
        }

        public ObservableCollection<NViewDisplayData> Displays { get; private set; }
        public ObservableCollection<WindowData> AppWindows { get; private set; }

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
