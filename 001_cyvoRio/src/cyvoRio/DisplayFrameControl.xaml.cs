/*
 * Loads its XAML and exposes a PropertyChanged event with an OnPropertyChanged helper to raise it,
 * though nothing here raises it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for DisplayFrameControl.xaml
    /// </summary>
    public partial class DisplayFrameControl : UserControl, INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = null;

        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public DisplayFrameControl()
        {
            InitializeComponent();
        }
    }
}
