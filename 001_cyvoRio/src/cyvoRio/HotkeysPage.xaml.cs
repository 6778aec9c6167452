/*
 * Code-behind for the hotkey page. It enables and disables buttons from the selections in the
 * action tree and the command list, and opens HotkeyEdit dialogs for new or existing commands.
 * Commands are removed through the ViewModel's list, and the page forwards ribbon-scroll and
 * display-identify clicks. The ViewModel is the page's DataContext. On load, the page subscribes
 * to the command list and to the ViewModel's PropertyChanged, so a replaced list is subscribed
 * again. The remove-all button and the column widths refresh after every change.
 */
namespace cyvoRio
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Input;
	using System.Windows.Controls.Primitives;
	using System.Windows.Controls;
    using System.Windows.Interop;
    using System;
    using System.ComponentModel;

    using Translated_Resources;
    using nUtils;

    public partial class HotkeysPage : UserControl, INotifyPropertyChanged
    {
        #region Class Members
        /// <summary>
        /// Created in the constructor over this page's scroll viewer and stack panel.
        /// </summary>
        CRibbonbar oRibbonbar = null;
        #endregion

        #region Class Constructor
        public HotkeysPage()
        {
            InitializeComponent();
            // Add, Edit and Remove stay disabled until a selection handler enables them.
            this.AddButton.IsEnabled = false;
            this.EditButton.IsEnabled = false;
            this.RemoveHotkeyButton.IsEnabled = false;
            this.oRibbonbar = new CRibbonbar(this.Ribbonbar, this.RibbonbarStackpanel);

        }
        #endregion

        // Event handler for when the hotkey page loads
        private void HotkeysPageUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be a ViewModel when Loaded fires. The direct call with null
            // arguments sets the button state for the list's current contents.
            this.ViewModel.HotkeyCommandList.CollectionChanged += commandListChanged;
            commandListChanged(null, null);
            this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        // Re-registers with the collection changed event when the command list is replaced.
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HotkeyCommandList")
            {   
                // A replaced list raises no collection event of its own, so the new instance is
                // subscribed and the UI is refreshed at once.
                this.ViewModel.HotkeyCommandList.CollectionChanged += commandListChanged;
                commandListChanged(null, null);
            }
        }

        // Helper function to get the data model
        public ViewModel ViewModel
        {
            // Get a typed version of the data context for convenince
            get { return (ViewModel)this.DataContext; }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // A method to check for changes in the Hotkeys Database and adjust the display accordingly
        private void commandListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Remove-all is enabled exactly when the list has at least one command.
            if (this.ViewModel.HotkeyCommandList.Count == 0)
            {
                RemoveAllHotkeyButton.IsEnabled = false;
            }
            else
            {
                RemoveAllHotkeyButton.IsEnabled = true;
            }

            // Resizes the columns of the hotkey list
            GridView gridView = HotkeyCommandsListView.View as GridView;
            if (gridView != null)
            {
                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Setting Width to NaN turns on auto-size, but a column already at NaN would
                    // not measure again. Pinning it to ActualWidth first and then resetting it
                    // forces WPF to re-fit the column to its content.
                    if (double.IsNaN(column.Width))
                    {
                        column.Width = column.ActualWidth;
                    }
                    column.Width = double.NaN;
                }
            }
        }

        // Event handler for when the Hotkey Action Tree changes selections
        private void ActionTreeViewControl_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only a HotkeyAction selection enables Add; any other item type, or no selection,
            // disables it.
            if (ActionTreeViewControl.SelectedItem is HotkeyAction)
            {
                AddButton.IsEnabled = true;
            }
            else
            {
                AddButton.IsEnabled = false;
            }
        }

        // Event handler for when the selection in the Hotkey List changes
        private void HotkeyCommandsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only SelectedItem is checked, so with several rows selected the buttons depend on
            // the first one.
            if (HotkeyCommandsListView.SelectedItem is HotkeyCommand)
            {
                EditButton.IsEnabled = true;
                RemoveHotkeyButton.IsEnabled = true;
            }
            else
            {
                EditButton.IsEnabled = false;
                RemoveHotkeyButton.IsEnabled = false;
            }
        }

        // input/keyboard focus helper
        private void HotkeyActionSearchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Down moves keyboard focus from the search box to the element below it.
            if (e.Key == Key.Down)
            {
                ((UIElement)Keyboard.FocusedElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
        }

        // Hotkey Edit Helpers
        private void editNewHotkey()
        {
            // Double-click or Return on a tree item that is not a HotkeyAction does nothing,
            // because of this check.
            HotkeyAction action = ActionTreeViewControl.SelectedItem as HotkeyAction;
            if (action != null)
            {
                // The new command carries the chosen action. Unlike editSelectedHotkey, this path
                // leaves EditHotkeyCommand unset on the dialog.
                HotkeyCommand newHotkeyCommand = new HotkeyCommand();
                newHotkeyCommand.action = action;
                HotkeyEdit ae = new HotkeyEdit
                {
                    CommandList = this.ViewModel.HotkeyCommandList
                };
                ae.DataContext = newHotkeyCommand;
                MainWindow.getMainWindow().showDialog(ae);
            }

        }
        private void editSelectedHotkey()
        {
            HotkeyCommand hotkeyCommand = HotkeyCommandsListView.SelectedItem as HotkeyCommand;
            if (hotkeyCommand != null)
            {
                // The dialog's DataContext is a copy made by copy(), while EditHotkeyCommand
                // refers to the original object in the list.
                HotkeyCommand newHotkeyCommand = new HotkeyCommand();
                newHotkeyCommand.copy(hotkeyCommand);
                HotkeyEdit ae = new HotkeyEdit
                {
                    CommandList = this.ViewModel.HotkeyCommandList
                };
                ae.DataContext = newHotkeyCommand;
                ae.EditHotkeyCommand = hotkeyCommand;
                MainWindow.getMainWindow().showDialog(ae);
            }
        }

        // Hotkey Edit Button Events
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            editNewHotkey();
        }
        private void ActionTreeViewControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            editNewHotkey();
        }
        private void ActionTreeViewControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                editNewHotkey();
            }
        }

        // Hotkey List Edit Handlers
        private void HotkeyCommandsListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            editSelectedHotkey();
        }
        private void HotkeyCommandsListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                editSelectedHotkey();
            }
        }
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            editSelectedHotkey();
        }

        // Remove Hotkey Button
        private void RemoveHotkeyButton_Click(object sender, RoutedEventArgs e)
        {
            // The selection is gathered into a separate list first. Removing bound items changes
            // SelectedItems, which must not change while it is being enumerated.
            List<HotkeyCommand> deleteList = new List<HotkeyCommand>();
            foreach (var item in HotkeyCommandsListView.SelectedItems)
            {
                var hotkeyCommand = item as HotkeyCommand;
                if (hotkeyCommand != null)
                {
                    deleteList.Add(hotkeyCommand);
                }
            }

            foreach (HotkeyCommand hotkey in deleteList)
            {
                this.ViewModel.HotkeyCommandList.remove(hotkey);
            }
        }
        private void RemoveAllHotkeyButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears every command through the list's own method, not just the selected ones.
            this.ViewModel.HotkeyCommandList.removeAll();
        }

        // Ribbonbar Buttons
        private void ScrollRibbonLeft(object sender, RoutedEventArgs e)
        {
            // Steps to the previous or next ribbon group using the tab stops in CRibbonbar.
            this.oRibbonbar.ScrollRibbonLeft();
        }
        private void ScrollRibbonRight(object sender, RoutedEventArgs e)
        {
            this.oRibbonbar.ScrollRibbonRight();
        }

        // Identify Buttons
        private void IdentifyDisplays(object sender, RoutedEventArgs e)
        {
            // Both identify buttons use the same overlay call: false for the displays button, true
            // for the grids button.
            Interop.Nview.showMonGridIDOverlay(false);
        }
        private void IdentifyDisplayGrids(object sender, RoutedEventArgs e)
        {
            Interop.Nview.showMonGridIDOverlay(true);
        }

    }
}
