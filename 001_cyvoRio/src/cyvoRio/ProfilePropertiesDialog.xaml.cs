/*
 * Profile-name dialog that rejects a leading space, a non-alphanumeric first character and
 * file-name-forbidden characters, beeping on each rejection, and focuses the name box when loaded.
 * Assigning ProfileName switches the dialog to a read-only load mode with a different caption.
 */
namespace cyvoRio
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Media;

    /// <summary>
    /// Interaction logic for ProfilePropertiesDialog.xaml
    /// </summary>
    public partial class ProfilePropertiesDialog : UserControl
    {
        /// <summary>
        /// The getter returns the current text. The setter also changes the caption and locks the
        /// box, so it is only for showing an existing profile.
        /// </summary>
        public string ProfileName
        {
            get { return tbProfileName.Text; }
            set
            {
                DlgCaption.Text = Translated_Resources.Properties.intl.Load_profile_properties;
                tbProfileName.Text = value;
                tbProfileName.IsReadOnly = true;
            }
        }
        public ProfilePropertiesDialog()
        {
            InitializeComponent();
        }

        private void tbProfileName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Both input filters act only when the sender is a ComboBox.
            if (sender is ComboBox)
            {
                if ((sender as ComboBox).Text.Length == 0)
                {
                    // A leading space is caught here at key-down, before any text is entered.
                    if (e.Key == Key.Space)
                    {
                        SystemSounds.Beep.Play();
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private void tbProfileName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is ComboBox && e.Text != null && e.Text.Length > 0)
            {

                // Example: in an empty box "_" is rejected and "a" is accepted; once the box has
                // text, "_" is allowed.
                if ((sender as ComboBox).Text.Length == 0 && !char.IsLetterOrDigit(e.Text[0]))
                {
                    e.Handled = true;
                }

                const string invalidchars = "/\\:*?\"<>|";
                // Characters from this set are rejected anywhere in the name, not only at the
                // start.
                if (invalidchars.Contains(e.Text))
                {
                    e.Handled = true;
                }
                if (e.Handled)
                {
                    SystemSounds.Beep.Play();
                }
            }
        }

        private void ProfilePropertiesDialog_Loaded(object sender, RoutedEventArgs e)
        {
            FocusManager.SetFocusedElement(this, tbProfileName);
        }
    }
}
