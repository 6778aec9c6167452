/*
 * Shows the about panel with a version read from a DLL in the Interop.Nview executable folder,
 * opens hyperlinks, opens the versions dialog, and closes through the main window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Security.Principal;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog
    {
        public AboutDialog()
        {
            InitializeComponent();

            string filename = Interop.Nview.getNViewExecutablePath() + "\\" + Interop.Nview.NVIEW_NV_NVIEW32_API_DLL;
            double nViewVersion = 0;
            try
            {
                // FilePrivatePart is divided by 100, so 1234 is shown as 12.34. Any failure leaves
                // 0, shown as 0.00.
                nViewVersion = Convert.ToDouble(FileVersionInfo.GetVersionInfo(filename).FilePrivatePart) / 100;
            }catch(Exception e)
            {
            }
            string verString = Translated_Resources.Properties.intl.Version;
            verString += " ";
            verString += nViewVersion.ToString("N2");

            tbVersion.Text = verString;
        }

        private void VersionsButton_Click(object sender, RoutedEventArgs e)
        {

            VersionsDialog dlg = new VersionsDialog();
            MainWindow.getMainWindow().showDialog(dlg);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            WindowsIdentity.GetCurrent().Dispose();
            try
            {
                // The URI is opened through the shell. If that throws, Internet Explorer is
                // started with the same address.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch
            {
                Process.Start("IExplore.exe", e.Uri.AbsoluteUri);
            }
            e.Handled = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.getMainWindow().hideDialog(this);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, OKButton);
            Keyboard.Focus(OKButton);

        }

        /// <summary>
        /// Swallows Tab and arrow keys so keyboard focus cannot leave the OK button.
        /// </summary>
        private void OKButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down)
            {
                e.Handled = true;

            }

        }

    }
}
