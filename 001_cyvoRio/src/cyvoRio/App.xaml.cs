using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Translated_Resources.Properties;
using nUtils;
using System.Threading;
using System.Windows.Threading;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {

        /// <summary>
        /// Kept in a field so the named mutex lives as long as this app and later launches find it
        /// held.
        /// </summary>
        private System.Threading.Mutex oneInstanceMutex;

        /// <summary>
        /// Shows the exception message, plus the inner exception's message when there is one, in a
        /// box that needs no main window.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // This HResult is marked handled with no message box, so the app keeps running.
            if (-2003303418 == e.Exception.HResult)
            {
                //this exception customarily caused by saping data while right click clicking
                e.Handled = true;
                return;
            }
            string errorMessage = e.Exception.Message;
            errorMessage += "  ";
            if (e.Exception.InnerException != null)
                errorMessage += e.Exception.InnerException.Message;
            System.Windows.MessageBox.Show(errorMessage, "Exception Caught", MessageBoxButton.OK,
                            MessageBoxImage.Error);
            // Left unhandled after the message, so default handling still applies and the app
            // terminates.
            e.Handled = false;
        }

        /// <summary>
        /// A recognised error code as the first argument shows that error and calls Shutdown. Other
        /// arguments are ignored. Unless it has shut down, it creates and shows the main window.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Application is running

            if (e.Args.Count() > 0)
            {
                if (e.Args[0] == "profile_load_err_no_file")
                {
                    System.Windows.MessageBox.Show(Translated_Resources.Properties.intl.Profile_load_err_no_file, Translated_Resources.Properties.intl.Profile_load_err);
                    Shutdown();
                    return;
                }
                else if (e.Args[0] == "profile_load_err_format")
                {
                    System.Windows.MessageBox.Show(Translated_Resources.Properties.intl.Profile_load_err_format, Translated_Resources.Properties.intl.Profile_load_err);
                    Shutdown();
                    return;
                }
                else if (e.Args[0] == "HK_err_workspace_rest")
                {
                    System.Windows.MessageBox.Show(Translated_Resources.Properties.intl.HK_err_workspace_rest, Translated_Resources.Properties.intl.HK_Error);
                    Shutdown();
                    return;
                }
            }

            // Create the mutex without owning it.
            oneInstanceMutex = new System.Threading.Mutex(false, "nViewCpl");

            // Check whether an instance of nViewCpl is already running.
            // WaitOne returns false if nViewCpl is already running and
            // the timeout expires.
            if (!oneInstanceMutex.WaitOne(0))
            {
                // Another copy already holds the mutex. Its window is found by title, restored if
                // minimised and brought forward, and this copy exits.
                IntPtr wHandle = nativeCalls.FindWindow(null, "Desktop Manager");
                if (nativeCalls.IsIconic(wHandle) != 0)
                {
                    nativeCalls.ShowWindow(wHandle, nativeCalls.SW_RESTORE);
                }
                nativeCalls.SetForegroundWindow(wHandle);
                Shutdown();
                return;
            }
            new MainWindow().Show();
        }

        private void App_Activated(object sender, EventArgs e)
        {
            // Application has just become the foreground process
            MainWindow myMainWindow = (MainWindow) Application.Current.MainWindow;
            // MainWindow may still be null here, in which case the call is skipped.
            myMainWindow?.Window_Activated();

        }

        private void App_Deactivated(object sender, EventArgs e)
        {
            // Application has just become the background process
            MainWindow myMainWindow = (MainWindow)Application.Current.MainWindow;
            // Same null guard as on activation.
            myMainWindow?.Window_Deactivated();
        }
    }
}
