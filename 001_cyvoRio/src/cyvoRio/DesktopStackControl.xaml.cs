/*
 * Loads the control's XAML in the constructor and offers a PropertyChanged event, which
 * OnPropertyChanged raises for a given name only when a handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for DesktopStackControl.xaml
    /// </summary>
    public partial class DesktopStackControl : UserControl
    {
        public DesktopStackControl()
        {
            this.InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
