/*
 * Hosts the list of desktops and ties it to the shared model and to up to three overlay windows
 * kept on top of the list. Every selection change re-chooses a horizontal or vertical style from
 * the first desktop's shape. Selections made by this class's own code set a flag first, so the
 * desktop is activated rather than snapped back to the model's current one. Scrolling repositions
 * and resizes the overlay windows to match the list's viewport, and Left Shift with S drives a
 * window switcher on the selected desktop.
 */
namespace BEV
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;

#pragma warning disable 1591

    /// <summary>
    /// DesktopList
    /// </summary>
    public partial class DesktopList : UserControl, IComponentConnector, IStyleConnector
    {

        /// <summary>
        /// True only while this class itself changes the selection; SelectionChanged runs
        /// synchronously inside that window, lets the new selection stand and passes the flag to
        /// activate.
        /// </summary>
        bool bInternalDesktopSelection = false;
        /// <summary>
        /// Created when Left Shift goes down, used by S on key-up, and cleared when Left Shift is
        /// released.
        /// </summary>
        Switcher switcher = null;

        public DesktopList()
        {
            this.InitializeComponent();
            // The name is removed first because RegisterName throws when the name is already
            // registered in that namescope.
            if (cyvoRio.MainWindow.getMainWindow().FindName("MyDesktopsListBox") != null)
            {
                // not sure how a new namescope is introduced, but this works and looks harmless...
                cyvoRio.MainWindow.getMainWindow().UnregisterName("MyDesktopsListBox");
            }
            cyvoRio.MainWindow.getMainWindow().RegisterName("MyDesktopsListBox", this.MyDesktopsListBox);
        }

        /// <summary>
        /// Scrolls the list 20 units per DragOver event while the pointer is dragged past an edge.
        /// For example, with HorizontalOffset 10 and the pointer left of the viewer, the offset
        /// becomes 10 - 20 = -10, which is clamped to 0.
        /// </summary>
        private void MyDesktopsListBox_DragOver(object sender, DragEventArgs e)
        {
            if (sender is ListBox && sender != null && VisualTreeHelper.GetChildrenCount((ListBox)sender) > 0)
            {
                // Relies on the ListBox template having a Border as its first visual child, with
                // the ScrollViewer as that Border's first child.
                Border border = (Border)VisualTreeHelper.GetChild((ListBox)sender, 0);

                if (border != null && VisualTreeHelper.GetChildrenCount(border) > 0)
                {
                    Visual scrollviewer = (Visual)VisualTreeHelper.GetChild(border, 0);
                    
                         //because a user might use a touch screen finger to handle WPF movemnet.mouse event will not be rasied by a WPF API.
                        if (scrollviewer is ScrollViewer)
                        {
                            ScrollViewer myScrollViewer = (ScrollViewer)scrollviewer;
                            if (myScrollViewer != null)
                            {
                                Point position = e.GetPosition(myScrollViewer);
                                if (myScrollViewer.ScrollableWidth > 0)
                                {
                                    double myHOffset = myScrollViewer.HorizontalOffset;
                                    if (position.X > myScrollViewer.ActualWidth)
                                    {
                                        myHOffset += 20;
                                        myScrollViewer.ScrollToHorizontalOffset(myHOffset);
                                    }
                                    else if (position.X < 0)
                                    {
                                        myHOffset -= 20;
                                        if (myHOffset < 0)
                                        {
                                            myHOffset = 0;

                                        }
                                        myScrollViewer.ScrollToHorizontalOffset(myHOffset);
                                    }
                                }

                                if (myScrollViewer.ScrollableHeight > 0)
                                {
                                    double myVOffset = myScrollViewer.VerticalOffset;
                                    if (position.Y > myScrollViewer.ActualHeight)
                                    {
                                        myVOffset += 20;
                                        myScrollViewer.ScrollToVerticalOffset(myVOffset);
                                    }
                                    else if (position.Y < 0)
                                    {
                                        myVOffset -= 20;
                                        if (myVOffset < 0)
                                        {
                                            myVOffset = 0;

                                        }
                                        myScrollViewer.ScrollToVerticalOffset(myVOffset);
                                    }
                                }
                            }
                        }
                    

                }
            }
        }



        public void MyDesktopsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //determine whether to show desktops Vertically or Horizontally
            double dHeightRatio, dWidthRatio;
            // This needs at least one desktop with at least one display. Two 1920x1080 displays
            // side by side give bounds 3840x1080, so the width ratio is 0.5, the height ratio is
            // 1, and the list is shown vertically. The same displays stacked give 1920x2160, so
            // the height ratio is 0.5 and the list is horizontal.
            dWidthRatio = BEVModel.Instance.DesktopList[0].Displays[0].Rectangle.Width / BEVModel.Instance.DesktopList[0].Bounds.Width;
            dHeightRatio = BEVModel.Instance.DesktopList[0].Displays[0].Rectangle.Height / BEVModel.Instance.DesktopList[0].Bounds.Height;
            BEVModel.Instance.HorizontalList = dHeightRatio < dWidthRatio;

            if (BEVModel.Instance.HorizontalList)
            {
                MyDesktopsListBox.Style = (Style)this.Resources["BEV_DesktopListStyleH"];
            }
            else
            {
                MyDesktopsListBox.Style = (Style)this.Resources["BEV_DesktopListStyleV"];
            }

            // The style is applied even before the list loads, but the selection logic waits until
            // it has loaded.
            if(!MyDesktopsListBox.IsLoaded)
            {
                return;
            }

            //deal with an unselected box - re-select the now current desktop            
            if(!bInternalDesktopSelection && BEVModel.Instance.CurrentDesktopIdx != MyDesktopsListBox.SelectedIndex)
            {            
                // A selection made outside this class is reverted to the model's current desktop.
                // Setting the index raises this handler again; the indices then match, so the
                // current desktop is activated with the flag false.
                MyDesktopsListBox.SelectedIndex = BEVModel.Instance.CurrentDesktopIdx;               
                return;
            }

            var selectedDesktop = (Desktop)MyDesktopsListBox.SelectedItem;
       
            if (selectedDesktop != null)
            {
                selectedDesktop.activate(bInternalDesktopSelection);
                // Clears the flag after use, so a later user click is treated as external.
                bInternalDesktopSelection = false;
            }
       
        }

        /// <summary>
        /// Searches depth-first in child order and returns the first element whose runtime type
        /// equals the given type exactly, so subclasses do not match; it returns null when nothing
        /// matches. ApplyTemplate is called first so that a templated control's children exist
        /// before they are counted.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }

            if (element.GetType() == type)
            {
                return element;
            }

            Visual foundElement = null;
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = DesktopList.GetDescendantByType(visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }

            return foundElement;
        }

        /// <summary>
        /// In horizontal mode the wheel scrolls sideways. Integer division halves the delta, so a
        /// delta of 120 moves the offset left by 60.
        /// </summary>
        private void MyDesktopsListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            //convert the mouse wheel into horizontal scrolling, by default
            if (BEVModel.Instance.HorizontalList)
            {
                if (e.OriginalSource is Rectangle)
                {
                    Rectangle myRectangle = e.OriginalSource as Rectangle;
                    if (myRectangle.ActualHeight > myRectangle.ActualWidth)
                    {
                        // A rectangle taller than it is wide keeps normal wheel handling.
                        return;
                    }
                }
                if (MyDesktopsListBox != null && VisualTreeHelper.GetChildrenCount(MyDesktopsListBox) > 0)
                {
                    Border border = (Border)VisualTreeHelper.GetChild(MyDesktopsListBox, 0);

                    if (border != null && VisualTreeHelper.GetChildrenCount(border) > 0)
                    {
                        Visual scrollviewer = (Visual)VisualTreeHelper.GetChild(border, 0);

                        if (scrollviewer is ScrollViewer)
                        {
                            ScrollViewer myScrollViewer = (ScrollViewer)scrollviewer;
                            if (myScrollViewer != null &&
                                myScrollViewer.ScrollableWidth > 0)
                            {
                                var horizontalOffset = myScrollViewer.HorizontalOffset;
                                horizontalOffset -= e.Delta / 2;

                                myScrollViewer.ScrollToHorizontalOffset(horizontalOffset);
                                // Marking the event handled stops the ListBox from also scrolling
                                // vertically.
                                e.Handled = true;

                            }
                        }
                    }
                }
            }
        }

        private void MyDesktopsListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Every scroll change, including a viewport resize, sets the model flag and realigns
            // the overlay windows.
            BEVModel.Instance.Scroll = true;
            alignTopLayerWindows(e.ViewportWidth, e.ViewportHeight);
        }

        /// <summary>
        /// Places each existing overlay window at the viewer's on-screen corner and sizes it to the
        /// given width and height; a width or height of zero or less leaves that dimension
        /// unchanged.
        /// </summary>
        public void alignTopLayerWindows(double width, double height)
        {
            if (MyDesktopsListBox != null && VisualTreeHelper.GetChildrenCount(MyDesktopsListBox)>0)
            {
                Border border = (Border)VisualTreeHelper.GetChild(MyDesktopsListBox, 0);

                if (border != null && VisualTreeHelper.GetChildrenCount(border) > 0)
                {
                    Visual scrollviewer = (Visual)VisualTreeHelper.GetChild(border, 0);

                    if (scrollviewer is ScrollViewer)
                    {

                        ScrollViewer myScrollViewer = (ScrollViewer)scrollviewer;

                        Point scrollviewerTopLeft;

                        //need to use top right position in RightToLeft mode
                        if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft)
                        {
                            // In right-to-left layout the local X axis is mirrored, so the local
                            // point (ActualWidth, 0) is the on-screen left edge.
                            scrollviewerTopLeft = myScrollViewer.PointToScreen(new Point(myScrollViewer.ActualWidth, 0));
                        }
                        else   //default LeftToRight
                        {
                            scrollviewerTopLeft = myScrollViewer.PointToScreen(new Point(0, 0));
                        }

                        // PointToScreen returns device pixels, while Window.Left and Window.Top
                        // take device-independent units. At 144 DPI, M11 is 1.5, so a screen X of
                        // 300 becomes Left 200. This needs the control to be connected to a
                        // presentation source.
                        Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
                        double scaleFactor = 1d / m.M11;
                        if (BEVControl.topWindow != null){ BEVControl.topWindow.Left = scrollviewerTopLeft.X * scaleFactor;}
                        if (BEVControl.middleWindow != null){BEVControl.middleWindow.Left = scrollviewerTopLeft.X * scaleFactor;}
                        if (BEVControl.baseWindow != null){BEVControl.baseWindow.Left = scrollviewerTopLeft.X * scaleFactor;}
                        if (BEVControl.topWindow != null){BEVControl.topWindow.Top = scrollviewerTopLeft.Y * scaleFactor;}
                        if (BEVControl.middleWindow != null){BEVControl.middleWindow.Top = scrollviewerTopLeft.Y * scaleFactor;}
                        if (BEVControl.baseWindow != null){BEVControl.baseWindow.Top = scrollviewerTopLeft.Y * scaleFactor;}

                        if (width > 0)
                        {
                            if (BEVControl.topWindow != null) { BEVControl.topWindow.Width = width; }
                            if (BEVControl.middleWindow != null) { BEVControl.middleWindow.Width = width; }
                            if (BEVControl.baseWindow != null) { BEVControl.baseWindow.Width = width; }
                        }

                        if (height > 0)
                        {
                            if (BEVControl.topWindow != null) { BEVControl.topWindow.Height = height; }
                            if (BEVControl.middleWindow != null) { BEVControl.middleWindow.Height = height; }
                            if (BEVControl.baseWindow != null) { BEVControl.baseWindow.Height = height; }
                        }

                    }
                }
            }
        }


        public ListBox DesktopListBox
        {
            get { return MyDesktopsListBox; }
        }

        public void onKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into a text box, such as while renaming a desktop, must not drive the
            // switcher.
            if (e.OriginalSource is TextBox)
            {
                return;
            }
            //Ignore if "Repeat" key was triggered by holding down the key      
            if (e.Key == Key.LeftShift && !e.IsRepeat)
            {
                var activeDesktop = (Desktop)MyDesktopsListBox.SelectedItem;

                if (activeDesktop != null)
                {
                    // IsRepeat is excluded so that holding Shift does not rebuild the switcher and
                    // lose its cycling position.
                    switcher = new Switcher(activeDesktop);
                    switcher.updateAltTabWindowList();
                }
            }
        }

        public void onKeyUp(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is TextBox)
            {
                return;
            }
            // S advances to the next window while Shift is held, and releasing Left Shift commits
            // the chosen window and ends the session.
            if (switcher != null && (Desktop)MyDesktopsListBox.SelectedItem != null)
            {
                if (e.Key == Key.S)
                {
                    switcher.moveNextWindowToTop();
                }

                if (e.Key == Key.LeftShift)
                {
                    switcher.moveWindowToTop();
                    switcher = null;
                }
            }
        }

        /// <summary>
        /// Searches the items in order and selects the first desktop whose handle matches; when no
        /// handle matches, the selection is left as it was.
        /// </summary>
        public void SelectDesktopByHandle(uint handle)
        {
            bInternalDesktopSelection = true; //so that we know it was this class that changed the desktop, so we don't have to submit a change in onSelectionChanged()

            foreach (var currentDesktop in MyDesktopsListBox.Items)
            {
                if (((Desktop)currentDesktop).DesktopHandle==handle)
                    {
                        MyDesktopsListBox.SelectedItem = currentDesktop;
                        break;
                    }
            }
            bInternalDesktopSelection = false;
        }

        public void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click on the item's Grid counts, so double-clicks on child
            // elements such as the name or the close button are ignored.
            if (e.ChangedButton == MouseButton.Left &&
                 e.OriginalSource.GetType() == typeof(System.Windows.Controls.Grid))
            {
                // Leaving the event unhandled lets it keep routing.
                e.Handled = false;
                ListBoxItem myListboxItem = (ListBoxItem)sender;
                bInternalDesktopSelection = true;
                myListboxItem.IsSelected = true;
                bInternalDesktopSelection = false;
            }
        }

        void Button_Desktop_Close(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the Desktop bound to its list item.
            var desktop = (Desktop)(sender as Button).DataContext;

            if (desktop != null)
            {
                desktop.remove();
            }
        }
    }
}
