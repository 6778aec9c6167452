/*
 * Lists the file name, description and version of a fixed set of components in the directory
 * returned by Nview.getNViewExecutablePath. Each row starts with the localized not-found text. The
 * text is replaced only when the file's version information can be read. The OK button hides the
 * dialog through MainWindow, and Tab and arrow keys on it are swallowed.
 */
namespace cyvoRio
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Threading;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;

    using Interop;

    /// <summary>
    /// Properties, not fields, so ListView column bindings can read them; as a value type, each row
    /// is replaced whole rather than edited in place.
    /// </summary>
    struct Ver_Info
    {
        public string FileName { get; set; }
        public string FileDescription { get; set; }
        public string FileVersion { get; set; }
    }

    /// <summary>
    /// Interaction logic for VersionsDialog.xaml
    /// </summary>
    public partial class VersionsDialog : UserControl
    {
        public VersionsDialog()
        {
            InitializeComponent();

            // Text direction follows the current UI culture.
            this.FlowDirection = Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            var verInfo = new List<Ver_Info>();
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW32_API_DLL, FileDescription = Translated_Resources.Properties.intl.Dm_Api_Lib_32, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW32_HOOK_DLL, FileDescription = Translated_Resources.Properties.intl.Dm_Hook_Lib_32, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW32_EXE, FileDescription = Translated_Resources.Properties.intl.Dm_Host_32, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW64_API_DLL, FileDescription = Translated_Resources.Properties.intl.Dm_Api_Lib_64, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW64_HOOK_DLL, FileDescription = Translated_Resources.Properties.intl.Dm_Hook_Lib_64, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_NVIEW64_EXE, FileDescription = Translated_Resources.Properties.intl.Dm_Host_64, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_SHELL_DLL, FileDescription = Translated_Resources.Properties.intl.Shell_Lib, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_WIZARD_EXE, FileDescription = Translated_Resources.Properties.intl.Dm_setup_wiz, FileVersion = Translated_Resources.Properties.intl.Not_found });
            verInfo.Add(new Ver_Info { FileName = Nview.NVIEW_NV_DMCPL_EXE, FileDescription = Translated_Resources.Properties.intl.Dm_cpl_next, FileVersion = Translated_Resources.Properties.intl.Not_found });

            // A trailing backslash lets each file name be appended directly.
            string sPath = Nview.getNViewExecutablePath() + "\\";
            for (int i = 0; i < verInfo.Count(); ++i)
            {
                string sFile = sPath + verInfo[i].FileName;
                try
                {
                    // Only FilePrivatePart is used, divided by 100. Example: 12345 shows as
                    // "123.45", and because N2 uses the culture's group separator, 123456 shows as
                    // "1,234.56" in en-US.
                    double dVer = Convert.ToDouble(FileVersionInfo.GetVersionInfo(sFile).FilePrivatePart) / 100.0;
                    // The list indexer returns a copy of the struct, so a new value must be
                    // assigned back for the row to change.
                    verInfo[i] = new Ver_Info { FileName = verInfo[i].FileName, FileDescription = verInfo[i].FileDescription, FileVersion = dVer.ToString("N2") };
                }
                catch
                {
                    //do nothing on file not found, leave text as not found
                }
            }

            // The list is bound once; later edits to it would not reach the view.
            lvVersions.ItemsSource = verInfo;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden through the main window rather than closed.
            MainWindow.getMainWindow().hideDialog(this);
        }

        private void OKButton_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab and arrow keys are marked handled so focus cannot leave the OK button; Enter and
            // other keys pass through.
            switch (e.Key)
            {
            case Key.Tab:
            case Key.Left:
            case Key.Right:
            case Key.Up:
            case Key.Down:
                e.Handled = true;
                break;
            }
        }
    }
}
