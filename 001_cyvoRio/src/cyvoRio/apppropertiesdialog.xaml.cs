/*
 * Edits the launch parameters of one application entry, the WindowData in DataContext, within a
 * saved profile. Launch saves changed parameters and starts the app. Save writes the parameters
 * when they differ and closes the dialog. Cancel writes the load-time text back if anything was
 * saved. All writes go through the Profiles object of the main window's ViewModel.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Navigation;
using Interop;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for AppPropertiesDialog.xaml
    /// </summary>
    public partial class AppPropertiesDialog
    {
        string OriginalAppParameters;
        string TestAppParameters;

        public AppPropertiesDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Casts the main window's DataContext, so that DataContext must be a ViewModel.
        /// </summary>
        ViewModel ViewModel
        {
            get
            {
                return (ViewModel)MainWindow.getMainWindow().DataContext;
            }
        }

        private void AppPropertiesDialog_Loaded(object sender, RoutedEventArgs e)
        {
            WindowData appWindow = DataContext as WindowData;
            // Both fields hold the value at load. Launch moves TestAppParameters to the parameters it
            // saved, so Cancel knows to save the original text back.
            OriginalAppParameters = TestAppParameters = appWindow.AppParameters;

            // Entries in the auto-save profile cannot be launched or edited here.
            if (appWindow.ProfileName == Translated_Resources.Properties.intl.Auto_Save)
            {
                launch_app_button.Visibility = Visibility.Collapsed;
                params_textbox.IsEnabled = false;
            }

            // A minimized entry shows the state text and hides the position and size rows.
            // Otherwise only the state rows are hidden.
            bool bMini = (appWindow.AppWindowStateFlags & Interop.Nview.NVIEW_APPFLAG_MINIMIZED) != 0;

            if (bMini == true)
            {
                appstate2.Text = Translated_Resources.Properties.intl.App_state_minimized;
                position1.Visibility = Visibility.Collapsed;
                position2.Visibility = Visibility.Collapsed;
                position3.Visibility = Visibility.Collapsed;
                position4.Visibility = Visibility.Collapsed;

                size1.Visibility = Visibility.Collapsed;
                size2.Visibility = Visibility.Collapsed;
                size3.Visibility = Visibility.Collapsed;
                size4.Visibility = Visibility.Collapsed;
            }
            else
            {
                appstate1.Visibility = Visibility.Collapsed;
                appstate2.Visibility = Visibility.Collapsed;
            }
        }

        private void Launch_App_Click(object sender, RoutedEventArgs e)
        {
            WindowData appWindow = DataContext as WindowData;
            // Saves when the text differs from the load-time value or from the last launched
            // value. For example, after a launch saved "b", typing back the original "a" still
            // saves "a", because it differs from "b".
            if (appWindow.AppParameters != OriginalAppParameters || appWindow.AppParameters != TestAppParameters)
            {
                this.ViewModel.Profiles.UpdateProfileData(appWindow.ProfileName, appWindow.ExclusiveAppName, appWindow.AppParameters);
                TestAppParameters = appWindow.AppParameters;
            }
            this.ViewModel.Profiles.LoadProfileApp(appWindow.ProfileName, appWindow.ExclusiveAppName);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            }
            catch
            {
                Process.Start("IExplore.exe", e.Uri.AbsoluteUri);
            }
            e.Handled = true;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            WindowData appWindow = DataContext as WindowData;
            // Uses the same test as Launch, so text that was already written by a launch is
            // written again.
            if (appWindow.AppParameters != OriginalAppParameters || appWindow.AppParameters != TestAppParameters)
            {
                this.ViewModel.Profiles.UpdateProfileData(appWindow.ProfileName, appWindow.ExclusiveAppName, appWindow.AppParameters);
            }
            MainWindow.getMainWindow().hideDialog(this);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            WindowData appWindow = DataContext as WindowData;
            // Also restores when a launch stored different parameters, even if the box now shows
            // the original text. For example, if "b" was launched and the text is back to "a", "a"
            // is saved again.
            if (appWindow.AppParameters != OriginalAppParameters || TestAppParameters != OriginalAppParameters)
            {
                appWindow.AppParameters = OriginalAppParameters;
                this.ViewModel.Profiles.UpdateProfileData(appWindow.ProfileName, appWindow.ExclusiveAppName, appWindow.AppParameters);
            }
            MainWindow.getMainWindow().hideDialog(this);
        }


    }
}
