/*
 * Shows a styled modal message box in place of the system one. Each Show overload ends in the
 * five-argument Show, which builds a new window into the static _messageBox and sets its text,
 * buttons, image, owner and caption. It then covers the main window with a curtain, runs
 * ShowDialog, and returns the static _result. The button and Escape handlers set _result, close
 * the box and clear _messageBox, which ends ShowDialog. Because both fields are static, calls must
 * not overlap; a nested Show would replace the box and result of the outer one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for MessageBox.xaml
    /// </summary>
    public partial class MessageBox : Window
    {
        private static MessageBoxResult _result = MessageBoxResult.No;
        private static MessageBox _messageBox;

        public MessageBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// msg goes into the caption position, so it appears in MessageTitle while txtMsg is empty.
        /// </summary>
        public static MessageBoxResult Show(string msg, Window owner)
        {
            return Show(string.Empty, msg, MessageBoxButton.OK, MessageBoxImage.None, owner);
        }

        /// <summary>
        /// As above, msg is passed as the caption and the body text is empty.
        /// </summary>
        public static MessageBoxResult Show(string msg, MessageBoxType type, Window owner)
        {
            return Show(string.Empty, msg, type, owner);
        }

        public static MessageBoxResult Show(string msg, string caption, Window owner)
        {
            return Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.None, owner);
        }

        public static MessageBoxResult Show(string msg, string caption, MessageBoxButton button, Window owner)
        {
            return Show(msg, caption, button, MessageBoxImage.None, owner);
        }

        public static MessageBoxResult Show(string msg, string caption, MessageBoxButton button, MessageBoxImage image, Window owner)
        {
            // Only the caption gets a single-space fallback; a null msg is passed straight to
            // txtMsg.
            if (caption == null)
                caption = " ";

            _messageBox = new MessageBox();
            _messageBox.txtMsg.Text = msg;
            // Both helpers work on the static _messageBox, so they must run after it is assigned.
            SetVisibilityOfButtons(button);
            SetImageOfMessageBox(image);
            _messageBox.Owner = owner;
            _messageBox.MessageTitle.Text = caption;
            // The curtain is shown before the modal loop and hidden after it. A box closed by its
            // title bar or Alt+F4 answers Cancel, as Escape does.
            MainWindow.getMainWindow().showCurtain(true);
            _result = MessageBoxResult.Cancel;
            _messageBox.ShowDialog();
            MainWindow.getMainWindow().showCurtain(false);

            return _result;
        }

        /// <summary>
        /// An unknown type shows nothing and returns No.
        /// </summary>
        public static MessageBoxResult Show(string msg, string caption, MessageBoxType type, Window owner)
        {
            switch (type)
            {
                case MessageBoxType.ConfirmationWithYesNo:
                    return MessageBox.Show(msg, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, owner);
                case MessageBoxType.ConfirmationWithYesNoCancel:
                    return MessageBox.Show(msg, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, owner);
                case MessageBoxType.Information:
                    return MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Information, owner);
                case MessageBoxType.Error:
                    return MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Error, owner);
                case MessageBoxType.Warning:
                    return MessageBox.Show(msg, caption, MessageBoxButton.OK, MessageBoxImage.Warning, owner);
                default:
                    return MessageBoxResult.No;
            }
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps each button's layout space, so the visible buttons stay
        /// where they are. Focus goes to Cancel or No where present, and to OK otherwise. Any other
        /// value leaves all four buttons visible.
        /// </summary>
        private static void SetVisibilityOfButtons(MessageBoxButton button)
        {
            switch (button)
            {
                case MessageBoxButton.OK:
                    _messageBox.btnCancel.Visibility = Visibility.Hidden;
                    _messageBox.btnNo.Visibility = Visibility.Hidden;
                    _messageBox.btnYes.Visibility = Visibility.Hidden;
                    _messageBox.btnOk.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    _messageBox.btnNo.Visibility = Visibility.Hidden;
                    _messageBox.btnYes.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Focus();
                    break;
                case MessageBoxButton.YesNo:
                    _messageBox.btnOk.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Visibility = Visibility.Hidden;
                    _messageBox.btnNo.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    _messageBox.btnOk.Visibility = Visibility.Hidden;
                    _messageBox.btnCancel.Focus();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Image files are resolved under /Resources/images. None, or any other value, hides the
        /// image element.
        /// </summary>
        private static void SetImageOfMessageBox(MessageBoxImage image)
        {
            switch (image)
            {
                case MessageBoxImage.Warning:
                    _messageBox.SetImage("Warning.png");
                    break;
                case MessageBoxImage.Question:
                    _messageBox.SetImage("Question.png");
                    break;
                case MessageBoxImage.Information:
                    _messageBox.SetImage("Information.png");
                    break;
                case MessageBoxImage.Error:
                    _messageBox.SetImage("Error.png");
                    break;
                default:
                    _messageBox.img.Visibility = Visibility.Hidden;
                    break;
            }
        }

        /// <summary>
        /// Any sender other than the four buttons yields None. The curtain is hidden here and again
        /// after ShowDialog returns in Show.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(btnOk))
                _result = MessageBoxResult.OK;
            else if (sender.Equals(btnYes))
                _result = MessageBoxResult.Yes;
            else if (sender.Equals(btnNo))
                _result = MessageBoxResult.No;
            else if (sender.Equals(btnCancel))
                _result = MessageBoxResult.Cancel;
            else
                _result = MessageBoxResult.None;
            MainWindow.getMainWindow().showCurtain(false);
            _messageBox.Close();
            _messageBox = null;
        }

        private void SetImage(string imageName)
        {
            Uri uri = new Uri(string.Format("/Resources/images/{0}", imageName), UriKind.RelativeOrAbsolute);
            this.img.Source = new BitmapImage(uri);
        }

        /// <summary>
        /// Escape is handled on key release and gives Cancel, the same result as the title-bar
        /// close.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                _result = MessageBoxResult.Cancel;
                MainWindow.getMainWindow().showCurtain(false);
                _messageBox.Close();
                _messageBox = null;
            }
        }

        /// <summary>
        /// Centers the box horizontally on the main window and puts its bottom edge 2 pixels above
        /// the main window's middle. With a main window at Top 100 and Height 600, and a box Height
        /// of 200, Top is 100+300-200-2 = 198.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindow mw = MainWindow.getMainWindow();
            this.Left = mw.Left + mw.Width / 2 - this.Width / 2;
            this.Top = mw.Top + mw.Height / 2 - this.Height - 2;
        }
    }
}
