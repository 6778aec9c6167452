/*
 * Code-behind for a desktop explorer control whose dependency properties are the binding surface
 * between its XAML and a view model. Most of them bind two-way by default, so a binding that names
 * no mode writes back to its source. The selected desktop and display are tracked as indexes,
 * where -1 means none. DesktopViewIndex and DisplayViewIndex each keep a plain-field cache, and
 * DesktopCombobox_SelectionChanged uses those caches to restore a selection after its combo box
 * falls back to -1. Mouse and keyboard handlers reset these indexes. Loaded and Unloaded pair up
 * to subscribe to and unsubscribe from desktop collection changes, and to turn the main view
 * model's automatic window updates on and off. When only one desktop exists, the desktop combo box
 * and its label are hidden.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for DesktopExplorerControl.xaml
    /// </summary>
    public partial class DesktopExplorerControl : UserControl
    {
        #region ViewModelBridge Properties

        public static readonly DependencyProperty UseSystemDisplayBackgroundProperty =
            DependencyProperty.Register("UseSystemDisplayBackground", typeof(bool), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool UseSystemDisplayBackground
        {
            get { return (bool)GetValue(UseSystemDisplayBackgroundProperty); }
            set { SetValue(UseSystemDisplayBackgroundProperty, value); }
        }

        /// <summary>
        /// The LightBlue brush is the metadata default, so every instance that does not set this
        /// property shares that one brush object.
        /// </summary>
        public static readonly DependencyProperty DisplayBackgroundColorProperty =
            DependencyProperty.Register("DisplayBackgroundColor", typeof(Brush), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.LightBlue),
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush DisplayBackgroundColor
        {
            get { return (Brush)GetValue(DisplayBackgroundColorProperty); }
            set { SetValue(DisplayBackgroundColorProperty, value); }
        }

        /// <summary>
        /// The gridline color is held as a string, default "Black", rather than as a Brush like the
        /// other colors.
        /// </summary>
        public static readonly DependencyProperty GridlinesColorProperty =
            DependencyProperty.Register("GridlinesColor", typeof(string), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata("Black", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string GridlinesColor
        {
            get { return (string)GetValue(GridlinesColorProperty); }
            set { SetValue(GridlinesColorProperty, value); }
        }

        public static readonly DependencyProperty ShowGridSizeProperty =
            DependencyProperty.Register("ShowGridSize", typeof(bool), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool ShowGridSize
        {
            get { return (bool)GetValue(ShowGridSizeProperty); }
            set { SetValue(ShowGridSizeProperty, value); }
        }

        public static readonly DependencyProperty SelectedDisplayColorProperty =
            DependencyProperty.Register("SelectedDisplayColor", typeof(Brush), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.YellowGreen),
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush SelectedDisplayColor
        {
            get { return (Brush)GetValue(SelectedDisplayColorProperty); }
            set { SetValue(SelectedDisplayColorProperty, value); }
        }
        /// <summary>
        /// Registered with plain PropertyMetadata, so unlike its neighbours it does not bind
        /// two-way by default. Loaded reads it to decide whether to turn on automatic window
        /// updates.
        /// </summary>
        public static readonly DependencyProperty ShowAppWindowsProperty =
           DependencyProperty.Register("ShowAppWindows", typeof(bool), typeof(DesktopExplorerControl), new PropertyMetadata(false));

        public bool ShowAppWindows
        {
            get { return (bool)GetValue(ShowAppWindowsProperty); }
            set { SetValue(ShowAppWindowsProperty, value); }
        }

        public static readonly DependencyProperty ShowAppWindowListProperty =
        DependencyProperty.Register("ShowAppWindowList", typeof(bool), typeof(DesktopExplorerControl), new PropertyMetadata(false));

        public bool ShowAppWindowList
        {
            get { return (bool)GetValue(ShowAppWindowListProperty); }
            set { SetValue(ShowAppWindowListProperty, value); }
        }

        public static readonly DependencyProperty EnableGridlineEditProperty =
       DependencyProperty.Register("EnableGridlineEdit", typeof(bool), typeof(DesktopExplorerControl), new PropertyMetadata(false));
        public bool EnableGridlineEdit
        {
            get { return (bool)GetValue(EnableGridlineEditProperty); }
            set { SetValue(EnableGridlineEditProperty, value); }
        }
        /// <summary>
        /// The default is -1. The stack-view handlers set -1 when more than one desktop exists, and
        /// 0 when exactly one exists.
        /// </summary>
        public static readonly DependencyProperty DesktopViewIndexProperty =
                DependencyProperty.Register("DesktopViewIndex", typeof(int), typeof(DesktopExplorerControl),
                new FrameworkPropertyMetadata(-1,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(DesktopViewIndex_Changed)));

        public int DesktopViewIndex
        {
            get { return (int)GetValue(DesktopViewIndexProperty); }
            set { SetValue(DesktopViewIndexProperty, value); }
        }

        /// <summary>
        /// The cache is only updated while the combo box has items. That way the -1 it reports
        /// while its items are being replaced does not overwrite the last real choice, which
        /// DesktopCombobox_SelectionChanged restores from the cache. A non-negative desktop index
        /// is also copied to SelectedDesktopIndex.
        /// </summary>
        private static void DesktopViewIndex_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast always succeeds here, because this callback is registered only for a
            // property owned by DesktopExplorerControl.
            DesktopExplorerControl sender = d as DesktopExplorerControl;
            if (sender.DesktopCombobox.Items.Count > 0)
            {
                sender.DesktopViewIndexCache = sender.DesktopViewIndex;
                if (-1 != sender.DesktopViewIndex)
                {
                    sender.SelectedDesktopIndex = sender.DesktopViewIndex;
                }
            }
        }

        public static readonly DependencyProperty DisplayViewIndexProperty =
                DependencyProperty.Register("DisplayViewIndex", typeof(int), typeof(DesktopExplorerControl),
                 new FrameworkPropertyMetadata(-1,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(DisplayViewIndex_Changed)));

        public int DisplayViewIndex
        {
            get { return (int)GetValue(DisplayViewIndexProperty); }
            set { SetValue(DisplayViewIndexProperty, value); }
        }

        /// <summary>
        /// Works like the desktop callback, but for DisplayCombobox. For example, with items
        /// present, a value of 2 sets the cache and SelectedDisplayIndex to 2. A later -1 sets only
        /// the cache to -1, so SelectedDisplayIndex keeps 2.
        /// </summary>
        private static void DisplayViewIndex_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DesktopExplorerControl sender = d as DesktopExplorerControl;

            if (sender.DisplayCombobox.Items.Count > 0)
            {
                sender.DisplayViewIndexCache = sender.DisplayViewIndex;
                if (-1 != sender.DisplayViewIndex)
                {
                    sender.SelectedDisplayIndex = sender.DisplayViewIndex;
                }
            }
        }

        public static readonly DependencyProperty SelectedDesktopIndexProperty =
        DependencyProperty.Register("SelectedDesktopIndex", typeof(int), typeof(DesktopExplorerControl),
        new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int SelectedDesktopIndex
        {
            get { return (int)GetValue(SelectedDesktopIndexProperty); }
            set { SetValue(SelectedDesktopIndexProperty, value); }
        }

        /// <summary>
        /// Registered as attached with Inherits, so elements below this control in the tree read
        /// the value set here through property value inheritance, without their own binding.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayIndexProperty = DependencyProperty.RegisterAttached("SelectedDisplayIndex", typeof(int), typeof(DesktopExplorerControl),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int SelectedDisplayIndex
        {
            get { return (int)GetValue(SelectedDisplayIndexProperty); }
            set { SetValue(SelectedDisplayIndexProperty, value); }
        }

        public static readonly DependencyProperty PctViewProperty =
            DependencyProperty.Register("PctView", typeof(bool), typeof(DesktopExplorerControl),
            new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool PctView
        {
            get { return (bool)GetValue(PctViewProperty); }
            // Only assignments made through this CLR setter, such as the one in the Loaded
            // handler, copy the value into the saved settings. A binding writes through SetValue
            // directly and does not run this code.
            set { 
                SetValue(PctViewProperty, value);
                cyvoRio.Properties.Settings.Default.PctView = value;
            }
        }
        #endregion ViewModelBridge Properties

        /// <summary>
        /// Last index seen while the matching combo box had items, or -1. These caches are also set
        /// directly by the view-selection handlers and by the collection-change handler.
        /// </summary>
        public int DesktopViewIndexCache = -1;
        public int DisplayViewIndexCache = -1;

        public DesktopExplorerControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// With exactly one desktop, the cache is set to 0 and the desktop chooser is hidden,
        /// because index 0 is the only choice. The CollectionChanged subscription made here is
        /// removed in the Unloaded handler.
        /// </summary>
        public void DesktopExplorerControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is DesktopCollection)
            {
                DesktopCollection desktopCollection = (DesktopCollection)DataContext;

                if (desktopCollection.Collection.Count() == 1)
                {
                    this.DesktopViewIndexCache = 0;
                    DesktopCombobox.Visibility = Visibility.Collapsed;
                    DesktopTextBlock.Visibility = Visibility.Collapsed;
                }

                desktopCollection.Collection.CollectionChanged +=
                    new System.Collections.Specialized.NotifyCollectionChangedEventHandler(
                        this.DesktopExplorerControl_CollectionChanged);
            }

            if (this.ShowAppWindows)
            {
                // Automatic window updates are turned on only when ShowAppWindows is true, while
                // Unloaded turns them off in every case.
                MainWindow.getMainWindow().ViewModel.AutoWindowUpdates = true;
            }

            // Assigning through the property setter also writes the loaded value back to the same
            // setting.
            this.PctView = Properties.Settings.Default.PctView;
        }

        private DesktopCollection getDesktopCollection()
        {
            return DataContext as DesktopCollection;
        }

        public void DesktopExplorerControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MainWindow.getMainWindow().ViewModel.AutoWindowUpdates = false;
            if (getDesktopCollection() != null)
            {
                getDesktopCollection().Collection.CollectionChanged -= this.DesktopExplorerControl_CollectionChanged;
            }
        }

        /// <summary>
        /// Re-evaluates whether exactly one desktop remains. For example, when viewing desktop 2 of
        /// three and two desktops are removed, both the index and the cache drop to 0, the only
        /// index left. The chooser's visibility is set both ways, so adding desktops shows it
        /// again.
        /// </summary>
        private void DesktopExplorerControl_CollectionChanged(object sender,
                            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            bool singleDesktop = false;
            if (this.DataContext is DesktopCollection &&
                ((DesktopCollection)DataContext).Collection.Count() == 1)
            {
                singleDesktop = true;
            }

            if (singleDesktop)
            {
                if (this.DesktopViewIndex > 0 || this.DesktopViewIndexCache > 0)
                {
                    // The chained assignment sets the cache to 0 before DesktopViewIndex. The
                    // property callback then runs and may store the same 0 again.
                    this.DesktopViewIndex = this.DesktopViewIndexCache = 0;
                }
            }

            DesktopCombobox.Visibility = singleDesktop ? Visibility.Collapsed : Visibility.Visible;
            DesktopTextBlock.Visibility = singleDesktop ? Visibility.Collapsed : Visibility.Visible;
            
        }

        /// <summary>
        /// A new data context resets the view exactly as clicking the stack header does.
        /// </summary>
        private void DesktopExplorerControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.desktop_stack_view_selected(sender, null);
        }

        /// <summary>
        /// A SelectedIndex of -1, for example while the combo box's items are replaced, is undone
        /// by restoring the cached indexes. The display combo box is restored only when a display
        /// index was cached. If both caches are -1, the stack-view reset runs, which selects
        /// desktop 0 when only one desktop exists.
        /// </summary>
        private void DesktopCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DesktopCombobox.SelectedIndex == -1)
            {
                if (-1 == DisplayViewIndexCache)
                {
                    this.DesktopCombobox.SelectedIndex = DesktopViewIndexCache;
                }
                else
                {
                    this.DesktopCombobox.SelectedIndex = DesktopViewIndexCache;
                    this.DisplayCombobox.SelectedIndex = DisplayViewIndexCache;
                }

                if (-1 == DesktopViewIndexCache && -1 == DisplayViewIndexCache)
                {
                    desktop_stack_view_selected(sender, null);
                }
            }
        }

        /// <summary>
        /// Gives keyboard focus to a clicked TextBlock so the keyboard handlers can act on it. The
        /// caches are written before the indexes because the index callbacks update a cache only
        /// while their combo box has items. With an empty combo box, the value written here is the
        /// one that stays.
        /// </summary>
        private void desktop_stack_view_selected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            bool singleDesktop = false;

            if (sender is TextBlock)
            {
                System.Windows.Input.Keyboard.Focus(sender as TextBlock);
            }

            if (this.DataContext is DesktopCollection &&
                ((DesktopCollection)DataContext).Collection.Count() == 1)
            {
                singleDesktop = true;
            }

            this.DesktopViewIndexCache = singleDesktop ? 0 : -1;
            this.DesktopViewIndex = singleDesktop ? 0 : -1;
            this.DisplayViewIndexCache = -1;
            this.DisplayViewIndex = -1;

        }

        /// <summary>
        /// Space opens the drop-down and Enter closes it. Marking the event handled stops the
        /// ComboBox's own handling of those keys, and all other keys pass through unchanged.
        /// </summary>
        private void combobox_selected_by_keyboard(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                switch (e.Key)
                {
                    case (System.Windows.Input.Key.Space):
                        {
                            e.Handled = true;
                            cb.IsDropDownOpen = true;
                        }
                        break;
                    case (System.Windows.Input.Key.Enter):
                        {
                            e.Handled = true;
                            cb.IsDropDownOpen = false;
                        }
                        break;
                }   
            }
        }

        /// <summary>
        /// Keyboard version of desktop_stack_view_selected: Space or Enter applies the same index
        /// and cache reset, without moving focus.
        /// </summary>
        private void desktop_stack_view_selected_by_keyboard(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case (System.Windows.Input.Key.Space):
                case (System.Windows.Input.Key.Enter):
                    {
                        bool singleDesktop = false;
                        if (this.DataContext is DesktopCollection &&
                            ((DesktopCollection)DataContext).Collection.Count() == 1)
                        {
                            singleDesktop = true;
                        }

                        this.DesktopViewIndexCache = singleDesktop ? 0 : -1;
                        this.DesktopViewIndex = singleDesktop ? 0 : -1;
                        this.DisplayViewIndexCache = -1;
                        this.DisplayViewIndex = -1;
                    }
                    break;
            }
               
        }

        /// <summary>
        /// Clears only the display index and keeps the chosen desktop, so the view goes from a
        /// display back to its desktop.
        /// </summary>
        private void desktop_view_selected(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is TextBlock)
            {
                System.Windows.Input.Keyboard.Focus(sender as TextBlock);
            }
            this.DisplayViewIndex = -1;
        }
        private void desktop_view_selected_by_keyboard(object sender, System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case (System.Windows.Input.Key.Space):
                case (System.Windows.Input.Key.Enter):
                    {
                        this.DisplayViewIndex = -1;
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks up the visual tree from obj's parent, not obj itself, and returns the nearest
        /// DesktopExplorerControl ancestor, or null if the root is reached without one.
        /// </summary>
        public static DesktopExplorerControl getParentDeskExp(DependencyObject obj)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                if (typeof(DesktopExplorerControl).IsInstanceOfType(parent))
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            if (parent != null)
            {
                return parent as DesktopExplorerControl;
            }
            return null;
        }
    }
}
