/*
 * Once loaded, subscribes to GeneralData changes, may open a help dialog while NviewEnabled is
 * false, and shows or hides myBEVControl whenever NviewEnabled changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for Home.xaml
    /// </summary>
    public partial class Home : UserControl
    {
        public Home()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts DataContext on every access, so DataContext must already be a ViewModel when
        /// Window_Loaded runs or the cast throws.
        /// </summary>
        private ViewModel ViewModel => (ViewModel)DataContext;

        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.GeneralData.PropertyChanged += OnPropertyChanged;
            if (!ViewModel.GeneralData.NviewEnabled)
            {
                // When GetUiNthLaunch returns false, HideTipsAtLaunch is reset so the help dialog
                // opens.
                if (!Interop.Nview.GetUiNthLaunch())
                    Properties.Settings.Default.HideTipsAtLaunch = false;
                if (!Properties.Settings.Default.HideTipsAtLaunch)
                {
                    HelpDialog myDialog = new HelpDialog();
                    MainWindow.getMainWindow().showDialog(myDialog);
                }
            }
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "NviewEnabled")
            {
                if (!ViewModel.GeneralData.NviewEnabled)
                {
                    if (myBEVControl.IsVisible)
                    {
                        myBEVControl.Visibility = Visibility.Collapsed;
                        myBEVControl.hide();
                    }
                } 
                else if (!myBEVControl.IsVisible && !MainWindow.getMainWindow().isDialogActive() && IsLoaded)
                {
                    // Reached only while the control is loaded, no dialog is active and
                    // myBEVControl is hidden.
                    myBEVControl.Visibility = Visibility.Visible;
                    myBEVControl.show();
                }
            }
        }
    }
}
