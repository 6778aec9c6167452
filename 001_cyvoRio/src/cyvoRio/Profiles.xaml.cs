using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for Profiles.xaml
    /// </summary>
    public partial class Profiles : UserControl
    {
        public Profiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A ViewModel data context
        /// </summary>
        private ViewModel ViewModel
        {
            get { return (ViewModel)DataContext; }
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            ProfilePropertiesDialog dlg = selectedProfileDialog();
            if (dlg == null)
            {
                return;
            }
            dlg.OK_Button.Click += (s, args) =>
            {
                ViewModel.Profiles.LoadProfile(dlg.ProfileName, true, true);
                MainWindow.getMainWindow().hideDialog(dlg);
            };
            showProfileDialog(dlg);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ProfilePropertiesDialog dlg = new ProfilePropertiesDialog();
            dlg.OK_Button.Click += (s, args) =>
            {
                string name = dlg.ProfileName;
                if (name.Length == 0)
                {
                    return;
                }
                ViewModel.Profiles.SaveCurrentProfile(name, true, true, true, false);
                // A profile of the same name is replaced, so it stays listed once.
                if (!ViewModel.Profiles.Collection.Any(p => p.ProfileName == name))
                {
                    ViewModel.Profiles.Collection.Add(new NViewProfileData() { ProfileName = name });
                }
                MainWindow.getMainWindow().hideDialog(dlg);
            };
            showProfileDialog(dlg);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ProfilePropertiesDialog dlg = selectedProfileDialog();
            if (dlg == null)
            {
                return;
            }
            dlg.DlgCaption.Text = "Delete Profile";
            dlg.OK_Button.Click += (s, args) =>
            {
                // This also removes the entry from the list.
                ViewModel.Profiles.DeleteProfile(dlg.ProfileName);
                MainWindow.getMainWindow().hideDialog(dlg);
            };
            showProfileDialog(dlg);
        }

        /// <summary>
        /// A dialog for the selected profile, null while none is selected. Setting the name also
        /// switches the caption to loading and makes the name read-only.
        /// </summary>
        private ProfilePropertiesDialog selectedProfileDialog()
        {
            NViewProfileData selected = customProfileListbox.SelectedItem as NViewProfileData;
            if (selected == null)
            {
                return null;
            }
            ProfilePropertiesDialog dlg = new ProfilePropertiesDialog();
            dlg.ProfileName = selected.ProfileName;
            return dlg;
        }

        /// <summary>
        /// The dialog has no handlers of its own: Cancel just closes it.
        /// </summary>
        private void showProfileDialog(ProfilePropertiesDialog dlg)
        {
            dlg.Cancel_Button.Click += (s, args) => MainWindow.getMainWindow().hideDialog(dlg);
            MainWindow.getMainWindow().showDialog(dlg);
        }
    }
}
