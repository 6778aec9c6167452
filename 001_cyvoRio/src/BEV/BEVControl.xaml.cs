/*
 * Runs the desktop overview by stacking three shared layered windows (base, middle and top) over
 * this control and filling them from the BEVModel singleton. On Loaded the control creates any
 * window that does not exist yet, and it shows the overlay only when the main window's
 * NviewEnabled flag is set. show() subscribes to the main window's size, location and desktop
 * events, builds a new DesktopList and refreshes the windows; hide() removes those subscriptions
 * and drops the list. Window notifications reach onWindowChanged, which updates the model only
 * while the list exists and no overlay window is active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using Interop;
using nUtils;
using cyvoRio;

namespace BEV
{
    /// <summary>
    /// Interaction logic for BEVControl.xaml
    /// </summary>
    public partial class BEVControl : UserControl
    {
        /// <summary>
        /// Static, so every BEVControl instance shares one set of overlay windows; they are created
        /// lazily in BEVControl_Loaded, hide() only hides them, and isBevWindow compares against
        /// their handles.
        /// </summary>
        public static LayeredWindow topWindow;
        public static LayeredWindow middleWindow;
        public static LayeredWindow baseWindow;

        /// <summary>
        /// Set in show() and cleared in hide(). Window_SizeChanged, Window_LocationChanged,
        /// onCurrentDesktopChanged, refreshModel and getSelectedDesktop dereference it directly, so
        /// they assume show() has run and hide() has not.
        /// </summary>
        private DesktopList desktopList;
        /// <summary>
        /// Per-instance guard for the one-time window setup; the static windows are still
        /// null-checked inside, so a later instance reuses windows built by an earlier one.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Shared hidden Border and Rectangle with no brush, exposed through the static
        /// RefRectangleBorder and RefRectangle properties below.
        /// </summary>
        private static Border _refRectangleBorder = new Border()
        {
            BorderBrush = null,
            Visibility = System.Windows.Visibility.Hidden
        };
        private static Rectangle _refRectangle = new Rectangle()
        {
            Fill = null,
            Visibility = System.Windows.Visibility.Hidden
        };

        public BEVControl()
        {
            InitializeComponent();
            DataContext = BEVModel.Instance;
        }

        /// <summary>
        /// Attached in Loaded and removed in Unloaded; only a change of NviewEnabled is acted on,
        /// and every other property name is ignored.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "NviewEnabled")
            {
                BEVModel.Instance.Scale = BEVModel.Instance.Scale; // force update since GridScale converter uses scale property
            }
        }

        private void BEVControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after Unloaded, and each Unloaded removes this handler, so the
            // pair keeps a single subscription.
            cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.PropertyChanged += OnPropertyChanged;

            // RegisterName throws when the name is already registered, so the lookup first makes
            // registration happen only once, letting other code find this control through the main
            // window's FindName.
            if (cyvoRio.MainWindow.getMainWindow().FindName("myBEVControl") == null)
            {
                cyvoRio.MainWindow.getMainWindow().RegisterName("myBEVControl", myBEVControl);
            }
            if (!loaded)
            {
                //setup the windows first time it's shown from this application
                if (baseWindow == null)
                {
                    //black area between desktops
                    baseWindow = new LayeredWindow(true);
                    baseWindow.FlowDirection = this.FlowDirection;

                    // Owning the overlays by the application main window keeps them in front of it
                    // and minimizes them along with it.
                    baseWindow.Owner = Application.Current.MainWindow;
                    // Read-modify-write of the extended style: OR-ing keeps the existing bits and
                    // adds the tool-window flag, which keeps the overlay off the taskbar and the
                    // Alt+Tab list.
                    int value = nativeCalls.GetWindowLong(baseWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE);
                    nativeCalls.SetWindowLong(baseWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE, value | (int)Nview.LAYEREDWINEXFLAGS.WS_EX_TOOLWINDOW);

                    DockPanel dockPanel = new DockPanel();
                    baseWindow.Content = dockPanel;
                }

                if (middleWindow == null)
                {
                    //window thumbnails
                    middleWindow = new LayeredWindow(true);
                    middleWindow.FlowDirection = this.FlowDirection;

                    middleWindow.Owner = Application.Current.MainWindow;
                    int value = nativeCalls.GetWindowLong(middleWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE);
                    // The middle window also gets the transparent flag, so mouse input passes
                    // through the thumbnail layer to whatever is beneath it.
                    nativeCalls.SetWindowLong(middleWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE, value | (int)Nview.LAYEREDWINEXFLAGS.WS_EX_TRANSPARENT | (int)Nview.LAYEREDWINEXFLAGS.WS_EX_TOOLWINDOW);

                    Canvas c = new Canvas();
                    middleWindow.Content = c;
                }

                if (topWindow == null)
                {
                    //BEV tab
                    topWindow = new LayeredWindow(true);
                    // Key and wheel handlers are attached only when the window is created, so they
                    // stay bound to the instance that created it.
                    topWindow.KeyDown += new KeyEventHandler(BEVControl_KeyDown);
                    topWindow.PreviewMouseWheel += new MouseWheelEventHandler(BEVControl_PreviewMouseWheel);
                    topWindow.FlowDirection = this.FlowDirection;

                    topWindow.Owner = Application.Current.MainWindow;

                    Canvas c = new Canvas();
                    topWindow.Content = c;

                    int value = nativeCalls.GetWindowLong(topWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE);
                    nativeCalls.SetWindowLong(topWindow.hwnd, (int)Nview.nvGWL.nvGWL_EXSTYLE, value | (int)Nview.LAYEREDWINEXFLAGS.WS_EX_TOOLWINDOW);
                }

                loaded = true;
            }

            // Both the control being loaded and the NviewEnabled setting are required; otherwise
            // only this control is hidden, and the overlay windows are not touched here.
            if (IsLoaded && cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.NviewEnabled)
            {
                show();
                BEVModel.Instance.Scale = BEVModel.Instance.Scale; // force update since GridScale converter uses scale property
            }
            else
            {
                Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void BEVControl_Unloaded(object sender, RoutedEventArgs e)
        {
            cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.PropertyChanged -= OnPropertyChanged;
            hide();
        }

        public void show()
        {
            // The control stays hidden while the list is rebuilt and is made visible again at the
            // end of show().
            Visibility = System.Windows.Visibility.Hidden;

            if (baseWindow != null)
            {
                baseWindow.Visibility = System.Windows.Visibility.Visible;
            }
            if (middleWindow != null)
            {
                middleWindow.Visibility = System.Windows.Visibility.Visible;
            }
            if (topWindow != null)
            {
                topWindow.Visibility = System.Windows.Visibility.Visible;
            }

            MainWindow mainWindow = MainWindow.getMainWindow();
            // A new delegate is created on each call; hide() removes equal delegates (same target
            // and method), so one hide() undoes one show().
            mainWindow.SizeChanged += new SizeChangedEventHandler(Window_SizeChanged);
            mainWindow.LocationChanged += new EventHandler(Window_LocationChanged);

            //start listening to window changes
            mainWindow.desktopsChanged += onDesktopsChanged;
            mainWindow.desktopsNameChanged += onDesktopsNameChanged;
            mainWindow.currentDesktopChanged += onCurrentDesktopChanged;

            // update our list of windows
            desktopList = new DesktopList();
            // The list is placed in this control's dock panel, and hide() removes it from there.
            myDockPanel.Children.Add(desktopList);
            desktopList.DataContext = BEVModel.Instance.GetAllDesktops();
            // Starts the selection on the model's current desktop index.
            desktopList.DesktopListBox.SelectedIndex = BEVModel.Instance.CurrentDesktopIdx;

            // Called directly with null arguments to lay out and align the overlay windows at
            // once; the handler does not read its arguments.
            Window_SizeChanged(null, null);

            //needed so that we can handle keystrokes during the BEV
            if (topWindow != null)
            {
                // These handlers are removed in hide() through the same desktopList instance,
                // which must still be set when that happens.
                topWindow.KeyUp += new KeyEventHandler(desktopList.onKeyUp);
            }
            if (topWindow != null)
            {
                topWindow.KeyDown += new KeyEventHandler(desktopList.onKeyDown);
            }

            refreshWindows();
            Visibility = System.Windows.Visibility.Visible;
        }

        public void hide()
        {
            // Only baseWindow is checked, because all three windows are created in the same Loaded
            // pass.
            if ((baseWindow == null))
            {
                return;
            }

            baseWindow.Visibility = System.Windows.Visibility.Hidden;
            middleWindow.Visibility = System.Windows.Visibility.Hidden;
            topWindow.Visibility = System.Windows.Visibility.Hidden;

            // A null list means show() never ran or hide() already ran, so the unsubscribe block
            // is skipped and a repeated hide() does nothing more than hide the windows.
            if (desktopList != null)
            {
                MainWindow mainWindow = MainWindow.getMainWindow();
                mainWindow.SizeChanged -= new SizeChangedEventHandler(Window_SizeChanged);
                mainWindow.LocationChanged -= new EventHandler(Window_LocationChanged);

                //stop listening for updated windows 
                mainWindow.desktopsChanged -= onDesktopsChanged;
                mainWindow.desktopsNameChanged -= onDesktopsNameChanged;
                mainWindow.currentDesktopChanged -= onCurrentDesktopChanged;

                topWindow.KeyUp -= new KeyEventHandler(desktopList.onKeyUp);
                topWindow.KeyDown -= new KeyEventHandler(desktopList.onKeyDown);

                // Remove desktopList
                myDockPanel.Children.Remove(desktopList);
                desktopList.DataContext = null;
                desktopList = null;
            }
        }

        //block cntrl keys from affecting tab on hold
        private void BEVControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Key presses from a text box return early, so text entry keeps its modifier keys.
            if (e.OriginalSource is TextBox)
            {
                return;
            }
            // Exact equality matches a single modifier only. Ctrl alone is blocked, but Ctrl+Shift
            // equals none of the four values, so it passes through unhandled.
            if ((Keyboard.Modifiers == (ModifierKeys.Alt)) ||
               (Keyboard.Modifiers == (ModifierKeys.Control)) ||
               (Keyboard.Modifiers == (ModifierKeys.Shift)) ||
                (Keyboard.Modifiers == (ModifierKeys.Windows)))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Forwards wheel input over the overlay to the desktop list's ScrollViewer, found by
        /// walking the ListBox template (first child Border, then its first child). Any missing
        /// step returns quietly, and an open window-list dropdown keeps the wheel for itself.
        /// </summary>
        private void BEVControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            MainWindow mainWindow = MainWindow.getMainWindow();
            ComboBox windowListComboBox = (ComboBox)mainWindow.FindName("WindowListComboBox");
            if ((windowListComboBox != null) && windowListComboBox.IsDropDownOpen)
            {
                return;
            }
            ListBox desktopsListBox = (ListBox)mainWindow.FindName("MyDesktopsListBox");
            if ((desktopsListBox == null) || (VisualTreeHelper.GetChildrenCount(desktopsListBox) <= 0))
            {
                return;
            }
            Visual desktopsListBoxBorder = (Visual)VisualTreeHelper.GetChild(desktopsListBox, 0);
            if ((desktopsListBoxBorder == null) || VisualTreeHelper.GetChildrenCount(desktopsListBoxBorder) <= 0)
            {
                return;
            }
            Visual desktopsListBoxHost = (Visual)VisualTreeHelper.GetChild(desktopsListBoxBorder, 0);
            if (!(desktopsListBoxHost is ScrollViewer))
            {
                return;
            }
            ScrollViewer desktopScrollViewer = (ScrollViewer)desktopsListBoxHost;
            if (desktopScrollViewer != null)
            {
                // HorizontalList picks the scroll axis, and a scrollable extent of zero means the
                // content fits, so nothing scrolls.
                if (BEVModel.Instance.HorizontalList)
                {
                    if (desktopScrollViewer.ScrollableWidth > 0)
                    {
                        double hOffset = desktopScrollViewer.HorizontalOffset;
                        // e.Delta / 2 is integer division: one notch with Delta 120 moves the list
                        // 60 units, and wheel-up (positive Delta) lowers the offset, scrolling
                        // back toward the start.
                        hOffset -= e.Delta / 2;
                        desktopScrollViewer.ScrollToHorizontalOffset(hOffset);
                    }
                }
                else if (desktopScrollViewer.ScrollableHeight > 0)
                {
                    double vOffset = desktopScrollViewer.VerticalOffset;
                    vOffset -= e.Delta / 2;
                    desktopScrollViewer.ScrollToVerticalOffset(vOffset);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole view after the set of desktops changes: it empties the window
        /// collections first, then rebinds the desktops, reloads the windows and restores the
        /// selection.
        /// </summary>
        private void refreshModel()
        {
            // deatch windows because collection change deatch/reattch
            BEVModel.Instance.AllWindows.Clear();
            foreach (Desktop desk in BEVModel.Instance.DesktopList)
            {
                desk.Windows.Clear();
            }

            DataContext = BEVModel.Instance;

            desktopList.DataContext = BEVModel.Instance.GetAllDesktops();

            refreshWindows();

            // Woraround to fix refresh issue due to MyDesktopsListBox Collection Changed event
            desktopList.MyDesktopsListBox.SelectionChanged -= desktopList.MyDesktopsListBox_SelectionChanged;
            // With the handler detached, setting the index only moves the highlight and does not
            // run the list's selection-changed logic.
            desktopList.DesktopListBox.SelectedIndex = BEVModel.Instance.CurrentDesktopIdx;
            desktopList.MyDesktopsListBox.SelectionChanged += desktopList.MyDesktopsListBox_SelectionChanged;
        }

        private void refreshDesktopNames()
        {
            BEVModel.Instance.updateDesktopNames();
        }

        private void refreshWindows()
        {
            BEVModel.Instance.updateWindows();
        }

        /// <summary>
        /// Static handle check that reports whether a window is one of the three overlays; it
        /// returns false for all handles until they are created.
        /// </summary>
        public static bool isBevWindow(IntPtr hwnd)
        {
            if (topWindow != null && topWindow.hwnd == hwnd)
            {
                return true;
            }
            if (middleWindow != null && middleWindow.hwnd == hwnd)
            {
                return true;
            }
            if (baseWindow != null && baseWindow.hwnd == hwnd)
            {
                return true;
            }
            return false;
        }
        public void onWindowChanged(IntPtr hwnd, int msg)
        {
            // Only the base and top windows count as active, since the middle window passes mouse
            // input through.
            bool isBEVActive = (((baseWindow != null) 
                                && baseWindow.IsActive) 
                             ||((topWindow!=null) 
                                && topWindow.IsActive));
            // && binds tighter than ||, so this matches DESTROYED for any window, or MOVED only
            // when the window is no longer visible.
            if (msg == (int) Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_DESTROYED
                || msg == (int) Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED 
                              && (nativeCalls.IsWindowVisible(hwnd) == 0))
            {
                // ignore the destroyed notification we receive when we destroy
                // our popup (overflow <<) window.
                isBEVActive = false;
            }
            // Notifications are dropped while the user is interacting with the overlay, and while
            // the control is hidden (no desktopList).
            if (isBEVActive
                || (desktopList == null)
                   )
                {
                    return;
                }
            
            // update our BEV
            if (msg == (int)Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_ACTIVATED)
            {
                // An app on the desktop was activated (brought to the foreground normally).
                // Reorder the window to become the first window in the window list
                BEVModel.Instance.reorderWindow(hwnd, false);
            }
            else if (msg == (int)Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED)
            {
                // NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED means to move the window either to pseudo or real desktop area
                // Just recompute overlaps for all windows
                BEVModel.Instance.moveWindow(hwnd);
            }
            else if (msg == (int)Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CHANGED_DESKTOP)
            {
                // NVIEW_WM_TWINVIEW_NOTIFY_APP_CHANGED_DESKTOP means the window moved to another desktop
                BEVModel.Instance.updateWindows();
            }
            else
            {
                // an app on the desktop destroyed etc... Just update overlaps of all windows
                if (msg == (int)Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED)
                {
                    // For a newly created window the calling thread blocks for 1000 ms before the
                    // window list is read again.
                    System.Threading.Thread.Sleep(1000);
                }
                BEVModel.Instance.updateWindows();
            }
        }

        private void onDesktopsChanged(object sender, EventArgs e)
        {
            refreshModel();
        }

        private void onDesktopsNameChanged(object sender, EventArgs e)
        {
            refreshDesktopNames();
        }

        /// <summary>
        /// The model's current desktop must be updated before CurrentDesktopIdx is read for the
        /// selection; updateVOA is then called with IntPtr.Zero.
        /// </summary>
        private void onCurrentDesktopChanged(object sender, MainWindow.DesktopChangedEventArgs e)
        {
            BEVModel.Instance.updateCurrentDesktop(e.Desktop);
            desktopList.DesktopListBox.SelectedIndex = BEVModel.Instance.CurrentDesktopIdx;
            BEVModel.Instance.updateVOA(IntPtr.Zero);
        }

        /// <summary>
        /// Moves all three overlay windows to the screen position of the desktop list's
        /// ScrollViewer, found through the same template walk as the wheel handler, so they follow
        /// the main window.
        /// </summary>
        public void Window_LocationChanged(object sender, EventArgs e)
        {
            if ((desktopList.DesktopListBox == null
                || VisualTreeHelper.GetChildrenCount(desktopList.DesktopListBox) == 0))
            {
                return;
            }
            Visual vis = (Visual)VisualTreeHelper.GetChild(desktopList.DesktopListBox, 0);
            if ((vis == null
                || VisualTreeHelper.GetChildrenCount(vis) == 0))
            {
                return;
            }
            Visual host = (Visual)VisualTreeHelper.GetChild(vis, 0);
            if (!(host is ScrollViewer))
            {
                return;
            }
            ScrollViewer myScrollViewer = (ScrollViewer)host;
            if (myScrollViewer == null)
            {
                return;
            }


            Point screenPoint;
            // In right-to-left layout local x runs leftward, so x = ActualWidth maps to the visual
            // left edge, which is what Window.Left expects.
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                screenPoint = myScrollViewer.PointToScreen(new Point(
                    myScrollViewer.ActualWidth,
                    0));
            }
            else
            {
                screenPoint = myScrollViewer.PointToScreen(new Point(
                    0,
                    0));
            }
            // PointToScreen returns device pixels, and window positions are in device-independent
            // units. At 150% scaling M11 is 1.5, so a screen X of 300 becomes Left 200; the
            // horizontal factor is also used for Y.
            Matrix m = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            double divbyM11 = 1 / (m.M11); //change device pixels to automation pixels             
            if (topWindow != null)
            {
                topWindow.Left = (screenPoint.X * divbyM11);
            }
            if (middleWindow != null)
            {
                middleWindow.Left = (screenPoint.X * divbyM11);
            }
            if (baseWindow != null)
            {
                baseWindow.Left = (screenPoint.X * divbyM11);
            }
            if (topWindow != null)
            {
                topWindow.Top = (screenPoint.Y * divbyM11);
            }
            if (middleWindow != null)
            {
                middleWindow.Top = (screenPoint.Y * divbyM11);
            }
            if (baseWindow != null)
            {
                baseWindow.Top = (screenPoint.Y * divbyM11);
            }
        }

        // event handler for main window resize events
        public void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Layout is forced first so alignTopLayerWindows measures the current sizes rather
            // than the sizes before the resize.
            myDockPanel.UpdateLayout();
            desktopList.alignTopLayerWindows(0, 0);
            BEVModel.Instance.updateWindowListButtons();
        }

        public static Border RefRectangleBorder
        {
            get
            {
                return _refRectangleBorder;
            }
        }

        public static Rectangle RefRectangle
        {
            get
            {
                return _refRectangle;
            }
        }

        /// <summary>
        /// Returns null when nothing is selected; it needs desktopList to be set by show().
        /// </summary>
        public Desktop getSelectedDesktop()
        {
            return (Desktop)desktopList.DesktopListBox.SelectedItem;
        }


        /// <summary>
        /// Adding a desktop goes through DesktopData, and the view is then rebuilt through the main
        /// window's desktopsChanged event, which refreshModel handles.
        /// </summary>
        private void Button_BEV_AddDesktop(object sender, RoutedEventArgs e)
        {
            DesktopData.addDesktop();
        }

        /// <summary>
        /// Zoom in and zoom out share one model method; true zooms in and false zooms out.
        /// </summary>
        private void Button_BEV_ZoomIn(object sender, RoutedEventArgs e)
        {
            BEVModel.Instance.adjustZoom(true);
        }        
        
        private void Button_BEV_ZoomOut(object sender, RoutedEventArgs e)
        {
            BEVModel.Instance.adjustZoom(false);
        }
    }
}
