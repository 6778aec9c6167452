/*
 * Pages through a five-step help tour, numbered 0 to 4. _helpTextIdx holds the current page, and
 * Page(int) redraws the image, headline, body, button visibility and focus for that number. Next
 * and Previous step the index by one. Which buttons show, and therefore how far the user can move,
 * depends on NviewEnabled, read from the main window's view model. A PropertyChanged subscription
 * redraws the current page when NviewEnabled changes, so enabling from page 0 updates the buttons
 * without a restart.
 */
namespace cyvoRio {
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for HelpDialog.xaml
    /// </summary>
    public partial class HelpDialog : UserControl {

        /// <summary>
        /// Current page number. It is never bounds-checked; only the buttons that Page hides at
        /// each end keep it within 0..4.
        /// </summary>
        private int _helpTextIdx;
        /// <summary>
        /// Read fresh from the main window's DataContext on every access, so the main window and
        /// its ViewModel must exist before this control is constructed.
        /// </summary>
        private ViewModel ViewModel {
            get { return (ViewModel)MainWindow.getMainWindow().DataContext; }
        }

        public HelpDialog() {
            InitializeComponent();

            _helpTextIdx = 0;
            Page(_helpTextIdx);

            if (this.ViewModel.GeneralData.NviewEnabled) {
                EnableButton.Visibility = Visibility.Collapsed;
            }

            // When GetUiNthLaunch reports true, the hide-tips checkbox is shown and its current
            // state is stored in settings at once. Otherwise SetUiNthLaunch(true) is called and
            // the checkbox keeps its XAML visibility.
            if (Interop.Nview.GetUiNthLaunch()) {
                HideTipsAtLaunch.Visibility = Visibility.Visible;
                cyvoRio.Properties.Settings.Default.HideTipsAtLaunch = (bool)HideTipsAtLaunch.IsChecked;
            } else {
                Interop.Nview.SetUiNthLaunch(true);
            }
        }

        private void UserControl_Loaded(System.Object sender, RoutedEventArgs e) {
            // Subscribing here is what makes Page redraw after EnableButton_Click or any other
            // change to NviewEnabled. Focus goes to whichever of the two actions page 0 shows.
            this.ViewModel.GeneralData.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            if (this.ViewModel.GeneralData.NviewEnabled) {
                FocusManager.SetFocusedElement(this, ShowNextButton);
                Keyboard.Focus(ShowNextButton);
            } else {
                FocusManager.SetFocusedElement(this, EnableButton);
                Keyboard.Focus(EnableButton);
            }
        }

        private void OnPropertyChanged(System.Object sender, PropertyChangedEventArgs ea) {
            // Other property changes on GeneralData are ignored; only NviewEnabled affects button
            // visibility.
            if (ea.PropertyName == "NviewEnabled") {
                Page(_helpTextIdx);
            }
        }

        /* Event delegates */
        private void CloseButton_Click(System.Object sender, RoutedEventArgs e) {
            // Closing is delegated to the main window, which owns the dialog's display.
            MainWindow.getMainWindow().hideDialog(this);
        }

        private void HideTipsAtLaunchCheckbox_Click(System.Object sender, RoutedEventArgs e) {
            cyvoRio.Properties.Settings.Default.HideTipsAtLaunch = (bool)HideTipsAtLaunch.IsChecked;
        }

        private void EnableButton_Click(System.Object sender, RoutedEventArgs e) {
            // Enables the feature, then reuses the Next handler to move from page 0 to page 1.
            // Page(1) sets no focus, so focus is moved to Next here.
            Interop.Nview.SetNviewEnabled(true);
            ShowNextButton_Click(sender, e);

            FocusManager.SetFocusedElement(this, ShowNextButton);
            Keyboard.Focus(ShowNextButton);
        }

        private void ShowNextButton_Click(System.Object sender, RoutedEventArgs e) {
            // Pressing Next on page 4 is prevented only because Page(4) collapses the Next button.
            _helpTextIdx++;
            Page(_helpTextIdx);
        }

        private void ShowPreviousButton_Click(System.Object sender, RoutedEventArgs e) {
            // Page(0) collapses Previous, which keeps the index from going below 0.
            _helpTextIdx--;
            Page(_helpTextIdx);
        }

        // Populate help dialog with new text
        private void Page(int page) {
            // The switch has no default case, so an index outside 0..4 leaves the previous page's
            // content and buttons in place.
            switch (page) {
                case 0:
                    {
                        Uri URI = new Uri(@"/Resources/ftux-intro-001-2x.png", UriKind.RelativeOrAbsolute);
                        HelpDialogIllustration.Source = new System.Windows.Media.Imaging.BitmapImage(URI);
                        HelpDialogHeadline.Text = Translated_Resources.Properties.intl.HelpDialog_Headline_Welcome;
                        HelpDialogBody.Text = Translated_Resources.Properties.intl.HelpDialog_Body_Welcome;
                        ShowPreviousButton.Visibility = Visibility.Collapsed;
                        // Page 0 offers Enable only while the feature is off. Once it is on, only
                        // Next remains.
                        EnableButton.Visibility = this.ViewModel.GeneralData.NviewEnabled ? Visibility.Collapsed : Visibility.Visible; ;
                        ShowPreviousButton.Visibility = Visibility.Collapsed;
                        ShowNextButton.Visibility = Visibility.Visible;
                        CloseButton.Visibility = Visibility.Collapsed;

                        // Focus goes to the visible primary button: Next if already enabled,
                        // Enable otherwise.
                        if (this.ViewModel.GeneralData.NviewEnabled) {
                            FocusManager.SetFocusedElement(this, ShowNextButton);
                            Keyboard.Focus(ShowNextButton);
                        } else {
                            FocusManager.SetFocusedElement(this, EnableButton);
                            Keyboard.Focus(EnableButton);
                        }
                        break;
                    }
                case 1:
                    {
                        Uri URI = new Uri(@"/Resources/ftux-intro-002-2x.png", UriKind.RelativeOrAbsolute);
                        HelpDialogIllustration.Source = new System.Windows.Media.Imaging.BitmapImage(URI);
                        HelpDialogHeadline.Text = Translated_Resources.Properties.intl.HelpDialog_Headline_Grids;
                        HelpDialogBody.Text = Translated_Resources.Properties.intl.HelpDialog_Body_Grids;
                        EnableButton.Visibility = Visibility.Collapsed;
                        ShowPreviousButton.Visibility = Visibility.Visible;
                        ShowNextButton.Visibility = Visibility.Visible;
                        CloseButton.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 2:
                    {
                        Uri URI = new Uri(@"/Resources/ftux-intro-003-2x.png", UriKind.RelativeOrAbsolute);
                        HelpDialogIllustration.Source = new System.Windows.Media.Imaging.BitmapImage(URI);
                        HelpDialogHeadline.Text = Translated_Resources.Properties.intl.HelpDialog_Headline_Profiles;
                        HelpDialogBody.Text = Translated_Resources.Properties.intl.HelpDialog_Body_Profiles;
                        EnableButton.Visibility = Visibility.Collapsed;
                        ShowPreviousButton.Visibility = Visibility.Visible;
                        ShowNextButton.Visibility = Visibility.Visible;
                        CloseButton.Visibility = Visibility.Collapsed;
                        break;
                    }
                case 3:
                    {
                        Uri URI = new Uri(@"/Resources/ftux-intro-004-2x.png", UriKind.RelativeOrAbsolute);
                        HelpDialogIllustration.Source = new System.Windows.Media.Imaging.BitmapImage(URI);
                        HelpDialogHeadline.Text = Translated_Resources.Properties.intl.HelpDialog_Headline_WinHK;
                        HelpDialogBody.Text = Translated_Resources.Properties.intl.HelpDialog_Body_WinHK;
                        EnableButton.Visibility = Visibility.Collapsed;
                        ShowPreviousButton.Visibility = Visibility.Visible;
                        // With the feature enabled the tour ends at page 3: Next is hidden and
                        // Close shown. With it disabled, Next continues to page 4.
                        ShowNextButton.Visibility = this.ViewModel.GeneralData.NviewEnabled ? Visibility.Collapsed : Visibility.Visible;
                        CloseButton.Visibility = this.ViewModel.GeneralData.NviewEnabled ? Visibility.Visible : Visibility.Collapsed;

                        // Focus only moves when Close is the visible action. Otherwise it stays
                        // where the previous page left it.
                        if (this.ViewModel.GeneralData.NviewEnabled) {
                            FocusManager.SetFocusedElement(this, CloseButton);
                            Keyboard.Focus(CloseButton);
                        }
                        break;
                    }
                case 4:
                    {
                        Uri URI = new Uri(@"/Resources/ftux-intro-005-2x.png", UriKind.RelativeOrAbsolute);
                        HelpDialogIllustration.Source = new System.Windows.Media.Imaging.BitmapImage(URI);
                        HelpDialogHeadline.Text = Translated_Resources.Properties.intl.HelpDialog_Headline_Final;
                        HelpDialogBody.Text = Translated_Resources.Properties.intl.HelpDialog_Body_Final;
                        EnableButton.Visibility = Visibility.Collapsed;
                        ShowPreviousButton.Visibility = Visibility.Visible;
                        // Page 4 is the final page: Next is hidden and Close gets focus.
                        ShowNextButton.Visibility = Visibility.Collapsed;
                        CloseButton.Visibility = Visibility.Visible;

                        FocusManager.SetFocusedElement(this, CloseButton);
                        Keyboard.Focus(CloseButton);
                        break;
                    }
            }
        }  // end Page()
    }

}
