/*
 * Lists the app windows of a desktop or display and lets the user pick, configure or remove one.
 * On load the control walks up the visual tree to find its hosting DesktopControl or
 * DisplayFrameControl and the Profiles page. A selection change maps the listbox position to an
 * app index, stores it in selectedAppIndex and shows only that app's window item in the host's
 * preview. The settings and remove buttons first move the listbox selection to the row in their
 * Tag, then act on the app at selectedAppIndex in whichever data type the DataContext holds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Timers;


namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for AppListControl.xaml
    /// </summary>
    public partial class AppListControl : UserControl
    {
        /// <summary>
        /// AppListControl_Loaded sets at most one of the two host references;
        /// AppList_SelectionChanged uses the desktop host when present and otherwise the display
        /// frame host.
        /// </summary>
        DesktopControl parentDesktopControl;
        DisplayFrameControl parentDisplayFrameControl;
        /// <summary>
        /// Set only if a Profiles ancestor exists at load; its selected profile receives removals.
        /// </summary>
        Profiles parentProfilesPage;
        /// <summary>
        /// An index into the host's app window items, not the listbox position; it is set to the
        /// item count when nothing is selected.
        /// </summary>
        int selectedAppIndex = 0;

        public AppListControl()
        {            
            InitializeComponent();
        }

        void App_Remove_Button_Click(Object sender, RoutedEventArgs e)
        {
            if(sender is Button)
            {                
                // The Tag holds the row's listbox position; selecting that row makes the list
                // selection match the clicked button before selectedAppIndex, written only by
                // AppList_SelectionChanged, is read below.
                int delAppIndex = Convert.ToInt32((sender as Button).Tag);
                // select the deleted app window in the UI
                lbAppWindows.SelectedIndex = delAppIndex;
            }

            if(this.DataContext is NViewDesktopData)
            {
                // Get the selected app window
                if (this.selectedAppIndex >= 0 && this.selectedAppIndex < (this.DataContext as NViewDesktopData).AppWindows.Count )
                {
                    // With no profile selected in the Profiles page nothing is removed;
                    // parentProfilesPage must have been found at load.
                    NViewProfileData selectedProfile = parentProfilesPage.customProfileListbox.SelectedItem as NViewProfileData;
                    if (selectedProfile != null)
                    {
                        // Delete the selected app window
                        WindowData curAppWn = (this.DataContext as NViewDesktopData).AppWindows[this.selectedAppIndex];
                        // The app's exclusive name is sent to the selected profile with the
                        // #DELETE# marker as its value.
                        selectedProfile.UpdateProfileData(curAppWn.ExclusiveAppName, "#DELETE#");
                    }
                }
            }
            else if (this.DataContext is NViewDisplayData)
            {
                if (this.selectedAppIndex >= 0 && this.selectedAppIndex < (this.DataContext as NViewDisplayData).AppWindows.Count)
                {
                    NViewProfileData selectedProfile = parentProfilesPage.customProfileListbox.SelectedItem as NViewProfileData;
                    if (selectedProfile != null)
                    {
                        // Delete the selected app window
                        WindowData curAppWn = (this.DataContext as NViewDisplayData).AppWindows[this.selectedAppIndex];
                        selectedProfile.UpdateProfileData(curAppWn.ExclusiveAppName, "#DELETE#");
                    }
                }
            }
        }

        void App_Settings_Button_Click(Object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {                
                int appIndex = Convert.ToInt32((sender as Button).Tag);
                // select the app window in the listbox UI
                lbAppWindows.SelectedIndex = appIndex;
            }

            // appCount stays 0 for any other DataContext type, so the dialog is not opened.
            int appCount = 0;
            if (this.DataContext is NViewDesktopData)
                appCount = (this.DataContext as NViewDesktopData).AppWindows.Count;
            else if (this.DataContext is NViewDisplayData)
                appCount = (this.DataContext as NViewDisplayData).AppWindows.Count;

            // Get the selected app window
            if (this.selectedAppIndex >= 0 && this.selectedAppIndex < appCount)
            {
                // call the settings dialog
                AppPropertiesDialog appProperties = new AppPropertiesDialog();
                if (this.DataContext is NViewDesktopData)
                {
                    // The dialog is bound to the listed WindowData object itself.
                    appProperties.DataContext = (this.DataContext as NViewDesktopData).AppWindows[this.selectedAppIndex];
                }
                else if (this.DataContext is NViewDisplayData)
                {
                    appProperties.DataContext = (this.DataContext as NViewDisplayData).AppWindows[this.selectedAppIndex];
                }
                MainWindow.getMainWindow().showDialog(appProperties);
            }
        }

        private void AppListControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Searches ancestors for a DesktopControl first; only if none exists does it look for
            // a DisplayFrameControl, so a control inside both gets only the desktop host.
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null)
            {
                if (typeof(DesktopControl).IsInstanceOfType(parent))
                    break;
                parent = VisualTreeHelper.GetParent(parent);
            }

            if(parent != null)
            {
                this.parentDesktopControl = parent as DesktopControl;            
            }
            else
            {
                parent = VisualTreeHelper.GetParent(this);
                while (parent != null)
                {
                    if (typeof(DisplayFrameControl).IsInstanceOfType(parent))
                        break;
                    parent = VisualTreeHelper.GetParent(parent);
                }
                if (parent != null)
                {
                    this.parentDisplayFrameControl = parent as DisplayFrameControl;                    
                }
            }

            // Get a reference to the profiles page
            parent = VisualTreeHelper.GetParent(this);
            // This walk starts again from this control, whichever host was found.
            while (parent != null)
            {
                if (typeof(Profiles).IsInstanceOfType(parent))
                    break;
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent != null)
            {
                this.parentProfilesPage = parent as Profiles;
            }                
        }

        void AppList_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            ListBox appListBox = sender as ListBox;

            // get the reference to the desktop appwindow items
            ItemsControl displayAppwindowItems;
            if(this.parentDesktopControl != null)
            {
                displayAppwindowItems = this.parentDesktopControl.DesktopAppwindowItems;
            }
            else 
            {
                // Relies on the load-time search having found a display frame when no desktop host
                // was found.
                displayAppwindowItems = this.parentDisplayFrameControl.DisplayControl1.DisplayAppwindowItems;
            }
            

            // the index of previously selected item should be the selected app index
            this.selectedAppIndex = displayAppwindowItems.Items.Count;
            // The listbox shows items in reverse of the host's order: with 4 items, position 0
            // maps to index 3 and position 3 to index 0. A position of -1 or past the count keeps
            // the no-selection value.
            if (appListBox.SelectedIndex >= 0 && appListBox.SelectedIndex < displayAppwindowItems.Items.Count)
            {
                this.selectedAppIndex = displayAppwindowItems.Items.Count - 1 - appListBox.SelectedIndex;
            }

            // Traverse the appwindow items and hide all the app windows except the selected one
            for (int i = 0; i < displayAppwindowItems.Items.Count; i++)
            {
                // Containers not yet generated come back null and are skipped, as are presenters
                // with no visual child.
                ContentPresenter cp = (ContentPresenter)displayAppwindowItems.ItemContainerGenerator.ContainerFromIndex(i);
                if(cp != null &&  VisualTreeHelper.GetChildrenCount(cp) > 0)
                {
                    // if there is no selection - show all app windows
                    if(this.selectedAppIndex == displayAppwindowItems.Items.Count)
                    {
                        Grid appwindowItem = VisualTreeHelper.GetChild(cp, 0) as Grid;
                        appwindowItem.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        Grid appwindowItem = VisualTreeHelper.GetChild(cp, 0) as Grid;
                        // Hidden rather than Collapsed keeps every item's space in the layout
                        // while showing only the selected window.
                        appwindowItem.Visibility = i == this.selectedAppIndex ? Visibility.Visible : Visibility.Hidden;
                    }
                    
                }
            }       
        }

    }

    
    
}
