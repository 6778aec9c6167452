namespace cyvoRio {
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DesktopPropertiesDialog.xaml
    /// </summary>
    public partial class DesktopPropertiesDialog : Window {

        public DesktopPropertiesDialog() {
            InitializeComponent();
        }

        // The window_Loaded event
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            if (this.DataContext != null) {
                // DataContext is expected to be a BEV.Desktop; the box starts with its current
                // name.
                BEV.Desktop dt = (BEV.Desktop)this.DataContext;
                this.DesktopName.Text = dt.Name;
            }
        }

        // The answer property to return the answer
        public string Answer {
            get {
                return this.DesktopName.Text;
            }
        }

        // The OK button's event handler
        private void On_OK(object sender, RoutedEventArgs e) {
            BEV.Desktop dt = (BEV.Desktop)this.DataContext;
            // An empty name closes with false and leaves the desktop unchanged; only a non-empty
            // name is written back to the bound desktop before closing with true.
            if (this.DesktopName.Text != null && this.DesktopName.Text.Length > 0) {
                if (dt != null)
                    dt.Name = this.DesktopName.Text;
                this.DialogResult = true;
            } else {
                this.DialogResult = false; // Setting to false == closing the dialog...
            }
        }

        // The cancel event handler
        private void On_Cancel(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
        }
    }
}
