/*
 * A top overlay for one Desktop, created by DesktopControl with that Desktop as its DataContext.
 * Loaded captures the Desktop and listens for its property changes until Unloaded. Its menu
 * handlers move a window to the top, remove the desktop, rename it through a dialog, or show a
 * label for two seconds. A "ShowMenu" change on the Desktop opens the first menu item's submenu.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Security.AccessControl;
using cyvoRio;

namespace BEV
{
    /// <summary>
    /// Interaction logic for DesktopControlTopLayer.xaml
    /// </summary>
    public partial class DesktopControlTopLayer : UserControl
    {
        /// <summary>
        /// Set only in Loaded; the menu handlers depend on Loaded having run.
        /// </summary>
        private Desktop m_Desktop;
        /// <summary>
        /// SystemIdle priority lets the tick run only when the dispatcher has no other work.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.SystemIdle);

        public DesktopControlTopLayer()
        {
            InitializeComponent();
            timer.Tick += OnTimedEvent;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_Desktop = (Desktop)this.DataContext;
            // This handler is detached again in Unloaded.
            m_Desktop.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(m_Desktop_PropertyChanged);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            m_Desktop.PropertyChanged -= m_Desktop_PropertyChanged;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item's DataContext is the WindowViewModel it stands for.
            var window = (WindowViewModel)((MenuItem)sender).DataContext;
            m_Desktop.moveWindowToTop(window, true);
        }

        private void MenuItem_Remove(object sender, RoutedEventArgs e)
        {
            m_Desktop.remove();
        }

        private void MenuItem_Rename(object sender, RoutedEventArgs e)
        {
            var dlg = new DesktopPropertiesDialog() { Owner = Window.GetWindow(this), DataContext = this.m_Desktop };

            // The dialog is bound to the same Desktop, and rename runs only when ShowDialog
            // returns true; false or null skips it.
            if (dlg.ShowDialog() == true)
                m_Desktop.rename();
        }

        private void MenuItem_Identify(object sender, RoutedEventArgs e)
        {
            // Display for 2 second.
            timer.Interval = new TimeSpan(0, 0, 2);
            // The tick handler stops the timer, so each Identify hides the label once after the
            // interval.
            timer.Start();
            LabelVisibility = System.Windows.Visibility.Visible;
           
        }

        private void OnTimedEvent(object source, EventArgs e)
        {
            timer.Stop();
            LabelVisibility = System.Windows.Visibility.Hidden;
        }

        #region Dependency Property Visibility

        // Using a DependencyProperty as the backing store for LabelVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(DesktopControlTopLayer),
            new PropertyMetadata(Visibility.Hidden));

        /// <summary>
        /// Backed by LabelVisibilityProperty, whose default is Hidden, so the label stays hidden
        /// until Identify shows it.
        /// </summary>
        public System.Windows.Visibility LabelVisibility
        {
            get { return (Visibility)GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }

        #endregion

        private void m_Desktop_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Opens the submenu of the menu's first generated container; any other property change
            // is ignored.
            if (e.PropertyName == "ShowMenu")
            {
                // Only for the first time remove/rename/identify menu item.
                // If you try and show it on user control load, the main menu will not appear.
                ((MenuItem)myMenu.ItemContainerGenerator.ContainerFromIndex(0)).IsSubmenuOpen = true;
            }
        }
    }
}
