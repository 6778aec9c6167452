/*
 * Shows one desktop's windows as rectangles and thumbnails in a list box, and turns mouse input on
 * them into moves, resizes and context-menu commands on the real windows. A press on an edge
 * handle records the edge bits, minimum size and transparent borders, and starts a 100 ms timer.
 * Each mouse move then updates the view model's actualRect, and each timer tick pushes that rect
 * to the real window. Dragging a window rectangle past the system drag threshold starts WPF
 * drag-and-drop, carrying a DragData object. GiveFeedback keeps the rectangle under the cursor,
 * and Drop fits it onto a display and moves the real window. UserControl_Loaded must run first,
 * since it sets m_Desktop and the scroll viewer the other handlers use.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Threading;


namespace BEV
{
    /// <summary>
    /// Interaction logic for WindowsControl.xaml
    /// </summary>
    public partial class WindowsControl : UserControl
    {
        /// <summary>
        /// Desktop view model taken from DataContext in UserControl_Loaded; it is null until then,
        /// which is why SelectionChanged checks it.
        /// </summary>
        Desktop m_Desktop;

        // Resize Edge
        public enum ResizeEdge { Left = 1, Right = 2, Top = 3, TopLeft = 4, TopRight = 5, Bottom = 6, BottomLeft = 7, BottomRight = 8 };

        /// <summary>
        /// Bit flags for the edge being dragged; corner handles OR two of them, e.g. topLeft = Left
        /// | Top = 0x0005, and Resize tests each axis with a bitwise AND.
        /// </summary>
        public const int ResizeEdge_Left = 0x0001;
        public const int ResizeEdge_Right = 0x0002;
        public const int ResizeEdge_Top = 0x0004;
        public const int ResizeEdge_Bottom = 0x0008;

        /// <summary>
        /// Throttles resizing so the real window moves at most once per tick; the interval and Tick
        /// handler are set in UserControl_Loaded.
        /// </summary>
        System.Windows.Threading.DispatcherTimer resizeTimer = new System.Windows.Threading.DispatcherTimer();


        public WindowsControl()
        {
            InitializeComponent();
        }

        #region Mouse Drag Window functions

        private Point startMouseDownPoint;	// The mouse position when the mouse is originally pressed.
        /// <summary>
        /// Screen coordinates from GetCursorPos; Resize and GiveFeedback overwrite them after each
        /// step, so every delta is measured from the previous event rather than from the original
        /// press.
        /// </summary>
        private Point startMouseDownPointDesktop;	// The mouse position in Desktop
        private Rectangle startMouseDownRectangle;		// Which rectangle was originally pressed.
        private bool mouseDownOnRectangle;	// Is there a mousedown on one of our squares?
        private bool mouseDownOnResizeRectangle;
        /// <summary>
        /// Found by UserControl_Loaded; getScrollOffset dereferences it, so a drag assumes it was
        /// found.
        /// </summary>
        private ScrollViewer scrollViewer = null;
        /// <summary>
        /// Scroll offset at the previous GiveFeedback call, used to turn scrolling during a drag
        /// into extra movement.
        /// </summary>
        private Point ptStartScrollOffset;
        /// <summary>
        /// Shared by the resize and move paths; each new resize press or drag start replaces it.
        /// </summary>
        private DragData dragData;

        /// <summary>
        /// Walks the desktops list box's visual tree, taking the first child and then its first
        /// child, and keeps that node only if it is a ScrollViewer.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_Desktop = (Desktop)this.DataContext;
            ListBox parentListBox = (ListBox)cyvoRio.MainWindow.getMainWindow().FindName("MyDesktopsListBox");
            if (parentListBox != null)
            {
                if (VisualTreeHelper.GetChildrenCount(parentListBox) > 0)
                {
                    Visual innerVisual = (Visual)VisualTreeHelper.GetChild(parentListBox, 0);
                    if (innerVisual != null)
                    {
                        if (VisualTreeHelper.GetChildrenCount(innerVisual) > 0)
                        {
                            Visual theScrollViewer = (Visual)VisualTreeHelper.GetChild(innerVisual, 0);
                            if (theScrollViewer is ScrollViewer)
                            {
                                scrollViewer = (ScrollViewer)theScrollViewer;
                            }
                        }
                    }
                }
            }
            resizeTimer.Interval = TimeSpan.FromMilliseconds(100);
            resizeTimer.Tick += new EventHandler(resizeTimer_Tick);
        }

        /// <summary>
        /// Initialises a window thumbnail: it is marked selected if its window is the list box's
        /// selected item, it is given a desktop-local rect, and its Selected property is bound to
        /// the enclosing ListBoxItem.
        /// </summary>
        void Thumb_Loaded(object sender, RoutedEventArgs e)
        {
            Thumbnail thumb = (Thumbnail)sender;
            WindowViewModel windowVM = (WindowViewModel)thumb.DataContext;
            BEVModel.Instance.PropertyChanged += new PropertyChangedEventHandler(thumb.onZoomScrollChanged);
            if (windowVM == MyWindowsListBox.SelectedItem)
            {
                thumb.initThumb(true);
            }
            else
            {
                thumb.initThumb(false);
            }
            // The rect starts at 0,0 so the thumbnail works in desktop-local coordinates; it must
            // be set before transformLocalRectToDWMRect.
            thumb.desktopRect = new Rect(0, 0, m_Desktop.Bounds.Width, m_Desktop.Bounds.Height);
            thumb.transformLocalRectToDWMRect();
            // FindAncestor at level 1 reaches the nearest ListBoxItem, so selection follows the
            // list box rather than initThumb's one-time value.
            Binding b = new System.Windows.Data.Binding("IsSelected");
            b.RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1);
            thumb.SetBinding(Thumbnail.SelectedProperty, b);
        }

        /// <summary>
        /// Makes the highlight visible only while its ListBoxItem is selected;
        /// BooleanToVisibilityConverter maps false to Collapsed.
        /// </summary>
        void HighlightRectangle_Loaded(object sender, RoutedEventArgs e)
        {
            Rectangle rect = (Rectangle)sender;
            Binding b = new System.Windows.Data.Binding("IsSelected");
            b.RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.FindAncestor, typeof(ListBoxItem), 1);
            b.Converter = new BooleanToVisibilityConverter();
            rect.SetBinding(Rectangle.VisibilityProperty, b);
            if (Thumbnail.m_bDebugView) // DEBUG
            {
                rect.Fill = new SolidColorBrush(Colors.LightGreen);
            }
        }


        /// <summary>
        /// Starts a resize from one of the named edge or corner handles.
        /// </summary>
        private void Resize_Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;
            Rectangle rect = sender as Rectangle;
            // A container detached from its item carries DisconnectedSource as DataContext, so the
            // cast below would fail; the press is ignored.
            if (rect.DataContext == BindingOperations.DisconnectedSource) return;
            var window = (WindowViewModel)rect.DataContext;
            // The taskbar is never resized; marking the event handled stops it from reaching other
            // handlers.
            if (window.IsTaskbar)
            {
                e.Handled = true;
                return;
            }
            BEVModel.Instance.reorderWindow(window.hwnd, true);
            nUtils.nativeCalls.POINT screenCoords;
            nUtils.nativeCalls.GetCursorPos(out screenCoords);
            startMouseDownPointDesktop.X = screenCoords.X;
            startMouseDownPointDesktop.Y = screenCoords.Y;

            e.Handled = true; // Mark the event as handled.
            mouseDownOnResizeRectangle = true;

            dragData = new DragData();
            dragData.draggedWindow = window;
            // Reset to 0 so an unrecognised handle name leaves both axes untouched in Resize.
            dragData.ResizeEdge = 0;

            switch (rect.Name)
            {
                case "left":
                    dragData.ResizeEdge = ResizeEdge_Left;
                    break;
                case "right":
                    dragData.ResizeEdge = ResizeEdge_Right;
                    break;
                case "top":
                    dragData.ResizeEdge = ResizeEdge_Top;
                    break;
                case "bottom":
                    dragData.ResizeEdge = ResizeEdge_Bottom;
                    break;
                case "topLeft":
                    dragData.ResizeEdge = ResizeEdge_Left | ResizeEdge_Top;
                    break;
                case "bottomLeft":
                    dragData.ResizeEdge = ResizeEdge_Left | ResizeEdge_Bottom;
                    break;
                case "topRight":
                    dragData.ResizeEdge = ResizeEdge_Right | ResizeEdge_Top;
                    break;
                case "bottomRight":
                    dragData.ResizeEdge = ResizeEdge_Right | ResizeEdge_Bottom;
                    break;
            }

            // Minimum size is at least 200 by 50; e.g. a reported minimum of 120 by 300 gives
            // MinWidth 200 and MinHeight 300.
            Point minSize = Interop.WindowData.getMinimumDimensions(dragData.draggedWindow.hwnd);
            dragData.MinWidth = (int)((minSize.X > 200) ? minSize.X : 200);
            dragData.MinHeight = (int)((minSize.Y > 50) ? minSize.Y : 50);
            // The transparent border widths let Resize probe display overlap at the visible edge
            // instead of the invisible frame.
            Interop.WindowData.GetWindowTransparentBorderDimensions(dragData.draggedWindow.hwnd,
                                                                    ref dragData.transparentBorderLeft,
                                                                    ref dragData.transparentBorderTop,
                                                                    ref dragData.transparentBorderRight,
                                                                    ref dragData.transparentBorderBottom);
            // Capture keeps move events arriving when the cursor leaves the thin handle.
            rect.CaptureMouse();
            dragData.bUpdateApp = false;
            // The timer starts with no pending update, so the first tick only checks the mouse
            // button.
            resizeTimer.Start();
        }

        /// <summary>
        /// Applies the latest rect from Resize to the real window, however many moves arrived since
        /// the last tick. It also stops the timer and clears the flags once the left button is up,
        /// which ends a resize even if MouseUp never reaches the handle.
        /// </summary>
        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            if (dragData.bUpdateApp)
            {
                dragData.bUpdateApp = false;
                // actualRect is desktop-local, so the desktop's top-left is passed as the offset
                // to screen coordinates.
                dragData.draggedWindow.moveWindow((Vector)m_Desktop.Bounds.TopLeft, dragData.draggedWindow.actualRect);
            }
            if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                resizeTimer.Stop();
                mouseDownOnResizeRectangle = false;
                mouseDownOnRectangle = false;
            }
        }

        /// <summary>
        /// The timer is not stopped here; its next tick flushes any pending rect and then stops
        /// because the button is up.
        /// </summary>
        private void Resize_Rectangle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseDownOnResizeRectangle = false;
            Rectangle rect = sender as Rectangle;
            if (rect.DataContext == BindingOperations.DisconnectedSource) return;
            rect.ReleaseMouseCapture();
            Interop.WindowData.moveWindowBehindWindow(((WindowViewModel)rect.DataContext).hwnd, BEVModel.Instance.mainhWnd);
            m_Desktop.showPerDisplayWindowLists(true);
        }

        /// <summary>
        /// Move events come either to the captured handle or to the list box; both handlers reset
        /// the flags when the button is up and only resize while a resize press is active.
        /// </summary>
        private void Resize_Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                mouseDownOnResizeRectangle = false;
                mouseDownOnRectangle = false;
            }
            if (mouseDownOnResizeRectangle)
            {
                Resize(sender, e);
            }
        }

        private void MyWindowsListBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                mouseDownOnResizeRectangle = false;
                mouseDownOnRectangle = false;
            }

            if (mouseDownOnResizeRectangle)
            {
                Resize(sender, e);
            }
        }

        /// <summary>
        /// Converts the last recorded and current cursor positions into this control's coordinates,
        /// rounds the difference, then records the current position so the next call measures from
        /// here. For example, (100,50) to (92.6,50.2) gives v = (-7,0), so the left edge moves 7
        /// left and the width grows by 7. Because the position is recorded before any early return,
        /// a rejected step is dropped rather than accumulated.
        /// </summary>
        private void Resize(object sender, MouseEventArgs e)
        {
            if (!this.IsVisible) return;

            Rect actual = dragData.draggedWindow.actualRect;
            Point mp = this.PointFromScreen(startMouseDownPointDesktop);
            nUtils.nativeCalls.POINT screenCoords;
            nUtils.nativeCalls.GetCursorPos(out screenCoords);
            Point sp = new Point(screenCoords.X, screenCoords.Y);
            // sometimes resizing is very slow, so just do a go-to-mouse
            Vector v = this.PointFromScreen(sp) - mp;
            v.X = Math.Round(v.X);
            v.Y = Math.Round(v.Y);
            startMouseDownPointDesktop.X = screenCoords.X;
            startMouseDownPointDesktop.Y = screenCoords.Y;

            // The handle comes from the sender when the handle itself raised the event, otherwise
            // from the event's original source under the list box.
            Rectangle rect = null;
            if (sender is Rectangle)
            {
                rect = sender as Rectangle;
            }
            else if (e.OriginalSource is Rectangle)
            {
                rect = e.OriginalSource as Rectangle;
            }
            double xInRect = 0;
            double yInRect = 0;
            if (rect != null && rect.DataContext != BindingOperations.DisconnectedSource)
            {
                // The cursor's position relative to the handle; a negative value means it lies
                // left of or above the handle.
                xInRect = e.GetPosition(rect).X;
                yInRect = e.GetPosition(rect).Y;
                // IsWindowEnabled returning 0 means the window is disabled, so it is not resized;
                // this is checked only when a handle was found.
                if (nUtils.nativeCalls.IsWindowEnabled(((WindowViewModel)rect.DataContext).hwnd) == 0x0)
                    return;
            }

            // X
            if ((dragData.ResizeEdge & ResizeEdge_Left) > 0)
            {
                // Shrinking to the minimum width or below rejects the whole step, including any
                // vertical part.
                if (actual.Width - v.X <= dragData.MinWidth) return;
                // Ignores motion toward the handle while the cursor is still on the far side of
                // it, so an edge held back by the minimum size or a display boundary waits until
                // the cursor returns to it.
                if ((v.X > 0 && xInRect < 0) || (v.X < 0 && xInRect > 0))
                    return;
                if (v.X < 0)
                {
                    // Probes a 1-unit-wide strip at the new visible left edge and shrinks the step
                    // one unit at a time until the strip overlaps some display's work area or the
                    // step reaches 0.
                    while (v.X < 0) // make sure not starting in onmonitor zoneS
                    {
                        Rect testRect = new Rect(actual.Left + dragData.transparentBorderLeft + v.X, actual.Top, 1, actual.Height);
                        DisplayOverlapTest firstTest = new DisplayOverlapTest(m_Desktop.Displays, testRect);
                        if (firstTest.totalWorkRectOverlapPercentage != 0) break;
                        v.X++;
                    }
                }
                // The left edge moves while the right edge stays fixed, so X and Width change by
                // opposite amounts.
                actual.X += v.X;
                actual.Width -= v.X;
            }
            else if ((dragData.ResizeEdge & ResizeEdge_Right) > 0)
            {
                if (actual.Width + v.X <= dragData.MinWidth) return;
                if ((v.X > 0 && xInRect < 0) || (v.X < 0 && xInRect > 0))
                    return;
                if (v.X > 0)
                {
                    while (v.X > 0) // make sure not starting in onmonitor zoneS
                    {
                        // Right - 1 is the last column inside the rect; the probe is taken past
                        // the right transparent border.
                        Rect testRect = new Rect(actual.Right - 1 - dragData.transparentBorderRight + v.X, actual.Top, 1, actual.Height);
                        DisplayOverlapTest firstTest = new DisplayOverlapTest(m_Desktop.Displays, testRect);
                        if (firstTest.totalWorkRectOverlapPercentage != 0) break;
                        v.X--;
                    }
                }
                actual.Width += v.X;
            }

            // Y
            if ((dragData.ResizeEdge & ResizeEdge_Top) > 0)
            {
                // Unlike the horizontal case, the direction test comes before the minimum-size
                // test here, but each one rejects the step on its own.
                if ((v.Y > 0 && yInRect < 0) || (v.Y < 0 && yInRect > 0))
                    return;
                if (actual.Height - v.Y <= dragData.MinHeight) return;
                if (v.Y < 0)
                {
                    while (v.Y < 0) // make sure not starting in onmonitor zoneS
                    {
                        // The probe is a 1-unit-high strip across the full width at the new
                        // visible top edge.
                        Rect testRect = new Rect(actual.Left, actual.Top + dragData.transparentBorderTop + v.Y, actual.Width, 1);
                        DisplayOverlapTest firstTest = new DisplayOverlapTest(m_Desktop.Displays, testRect);
                        if (firstTest.totalWorkRectOverlapPercentage != 0) break;
                        v.Y++;
                    }
                }
                actual.Y += v.Y;
                actual.Height -= v.Y;
            }
            else if ((dragData.ResizeEdge & ResizeEdge_Bottom) > 0)
            {
                if ((v.Y > 0 && yInRect < 0) || (v.Y < 0 && yInRect > 0))
                    return;
                if (actual.Height + v.Y <= dragData.MinHeight) return;
                if (v.Y > 0)
                {
                    while (v.Y > 0) // make sure not starting in onmonitor zoneS
                    {
                        Rect testRect = new Rect(actual.Left, actual.Bottom - 1 - dragData.transparentBorderBottom + v.Y, actual.Width, 1);
                        DisplayOverlapTest firstTest = new DisplayOverlapTest(m_Desktop.Displays, testRect);
                        if (firstTest.totalWorkRectOverlapPercentage != 0) break;
                        v.Y--;
                    }
                }
                actual.Height += v.Y;
            }

            // Only the model rect changes here; the timer tick sees bUpdateApp and moves the real
            // window.
            dragData.draggedWindow.actualRect = actual;
            dragData.bUpdateApp = true;
        }

        /// <summary>
        /// Ignored while a resize is active so the handle press is not also treated as a move.
        /// </summary>
        private void Rectangle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (mouseDownOnResizeRectangle) return;
            var desktop = (Desktop)this.DataContext;
            Rectangle rect = (Rectangle)sender;
            if (rect.DataContext == BindingOperations.DisconnectedSource) return;
            var window = (WindowViewModel)rect.DataContext;
            if (window.IsTaskbar)
            {
                e.Handled = true;
                return;
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                nUtils.nativeCalls.POINT screenCoords;
                nUtils.nativeCalls.GetCursorPos(out screenCoords);
                startMouseDownPointDesktop.X = screenCoords.X;
                startMouseDownPointDesktop.Y = screenCoords.Y;
                // GetPosition(null) is relative to the window, so Rectangle_MouseMove can compare
                // it with later positions to apply the drag threshold.
                startMouseDownPoint = e.GetPosition(null);
                startMouseDownRectangle = rect;
                mouseDownOnRectangle = true;
            }

            // Any button reorders the window, but only a left press is marked handled and captures
            // the mouse, so other buttons keep routing.
            BEVModel.Instance.reorderWindow(window.hwnd, true);

            if (e.ChangedButton != MouseButton.Left) return;

            e.Handled = true; // Mark the event as handled.
            rect.CaptureMouse();
        }

        /// <summary>
        /// Ends a possible move: releases capture and puts the window behind the main window,
        /// except for the taskbar.
        /// </summary>
        private void Rectangle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            mouseDownOnRectangle = false;
            Rectangle rect = (Rectangle)sender;
            if (rect.DataContext == BindingOperations.DisconnectedSource) return;
            rect.ReleaseMouseCapture();
            var window = (WindowViewModel)rect.DataContext;
            if (window.IsTaskbar) return;
            Interop.WindowData.moveWindowBehindWindow(window.hwnd, BEVModel.Instance.mainhWnd);
            m_Desktop.showPerDisplayWindowLists(true);
        }

        /// <summary>
        /// Starts drag-and-drop once the cursor has moved beyond the system's minimum drag distance
        /// on either axis since the left press.
        /// </summary>
        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            if (!mouseDownOnRectangle) return;

            // Get the current mouse position
            Point mousePos = e.GetPosition(null);
            Vector diff = startMouseDownPoint - mousePos;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Math.Abs(diff.X) >
                        SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // Find the rectangle under the mouse
                    Rectangle rect = startMouseDownRectangle;
                    if (rect.DataContext == BindingOperations.DisconnectedSource) return;
                    WindowViewModel window = (WindowViewModel)rect.DataContext;
                    if (nUtils.nativeCalls.IsWindowEnabled(window.hwnd) == 0x0)
                        return;

                    if (window.IsTaskbar) return;

                    Point ptRealPos = e.GetPosition(this);
                    window.ripOffWindow((Vector)m_Desktop.Bounds.TopLeft, ptRealPos);

                    dragData = new DragData();
                    // The source desktop is kept so Drop can refresh its per-display lists when
                    // the window lands on another desktop.
                    dragData.sourceWindowCollection = ((Desktop)MyWindowsListBox.DataContext).Windows;
                    dragData.sourceDesktop = m_Desktop;
                    dragData.draggedWindow = window;
                    // originalPos is restored if the drag ends without a drop, or used by Drop
                    // when the window would land on no display.
                    dragData.originalPos = window.actualRect;
                    // Keeps the grip point; e.g. a window at (300,200) grabbed at (350,210) gives
                    // offset (-50,-10), so a drop at (500,400) places it at (450,390).
                    dragData.offset = window.actualRect.Location - e.GetPosition(this);


                    window.ripOffWindow((Vector)m_Desktop.Bounds.TopLeft, ptRealPos);
                    Interop.WindowData.GetWindowTransparentBorderDimensions(dragData.draggedWindow.hwnd,
                                                                            ref dragData.transparentBorderLeft,
                                                                            ref dragData.transparentBorderTop,
                                                                            ref dragData.transparentBorderRight,
                                                                            ref dragData.transparentBorderBottom);
                    // Drop reads the DragData back under the same "myFormat" key.
                    DataObject dataObject = new DataObject("myFormat", dragData);
                    
                    // For original layout reference in DND time
                    BEVControl.RefRectangle.Visibility = System.Windows.Visibility.Visible;
                    Thumbnail.clipping = false; // for the flicker issue in using BEV, some window too small and thumb can't clip enough, then flick

                    GiveFeedbackEventHandler giveFeedbackhandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
                    // Sets the baseline so GiveFeedback counts only scrolling that happens during
                    // the drag.
                    ptStartScrollOffset = getScrollOffset();
                    rect.GiveFeedback += giveFeedbackhandler;
                    // DoDragDrop blocks until the drop or cancel, so the cleanup below runs only
                    // after the drag ends.
                    DragDrop.DoDragDrop(rect, dataObject, DragDropEffects.All);

                    mouseDownOnRectangle = false;
                    rect.ReleaseMouseCapture();

                    BEVControl.RefRectangle.Visibility = System.Windows.Visibility.Hidden;
                    BEVControl.RefRectangle.Fill = null;
                    Thumbnail.clipping = true;

                    rect.GiveFeedback -= giveFeedbackhandler;

                    // The DragData object travels in the DataObject, so a Drop on any
                    // WindowsControl, including another desktop's, sets the flag seen here;
                    // without one, the model rect goes back.
                    if (!dragData.ValidDrag)
                        window.actualRect = dragData.originalPos;

                    Interop.WindowData.moveWindowBehindWindow(window.hwnd, BEVModel.Instance.mainhWnd);
                }

            }
            // Marked handled even below the drag threshold, so moves during a press do not reach
            // other handlers.
            e.Handled = true;
        }

        private Point getScrollOffset()
        {
            Point ptScrollOffset = new Point();
            ptScrollOffset.Y = scrollViewer.VerticalOffset;
            ptScrollOffset.X = scrollViewer.HorizontalOffset;
            return ptScrollOffset;
        }


        /// <summary>
        /// Runs repeatedly during the drag. It takes the cursor delta since the last call and adds
        /// the scroll change divided by the model's Scale, converting scrolled pixels into desktop
        /// units. E.g. at Scale 0.1, a vertical scroll of 20 adds 200 to Y. It then shifts the
        /// dragged rect by that amount.
        /// </summary>
        void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            Point ptMouseDown = this.PointFromScreen(startMouseDownPointDesktop);
            nUtils.nativeCalls.POINT screenCoords;
            nUtils.nativeCalls.GetCursorPos(out screenCoords);

            startMouseDownPointDesktop.X = screenCoords.X;
            startMouseDownPointDesktop.Y = screenCoords.Y;

            Point ptMouse = this.PointFromScreen(startMouseDownPointDesktop);
            // add the scroll difference
            Point scrollOffset = getScrollOffset();
            ptMouse.X += (scrollOffset.X - ptStartScrollOffset.X) / BEVModel.Instance.Scale;
            ptMouse.Y += (scrollOffset.Y - ptStartScrollOffset.Y) / BEVModel.Instance.Scale;
            // Storing the current offset makes the next call add only the new scroll change.
            ptStartScrollOffset = scrollOffset;

            Vector v = ptMouse - ptMouseDown;

            Rect draggedPos = dragData.draggedWindow.actualRect;
            draggedPos.Offset(v);
            // no need to validate it here since the window will follow mouse trail and won't exceed
            dragData.draggedWindow.actualRect = draggedPos;

            // With the edge-snap modifier held, no window is brought to the top; otherwise the
            // dragged one is.
            if (applyDragModKey())
            {
                m_Desktop.moveWindowToTop(null, false);
            }
            else
            {
                m_Desktop.moveWindowToTop(dragData.draggedWindow, false);
            }
            m_Desktop.showPerDisplayWindowLists(false);
        }

        /// <summary>
        /// Returns true only when edge snap is enabled and either Ctrl key is down, highlighting
        /// the reference rectangle; with edge snap disabled it leaves the brushes untouched.
        /// </summary>
        private bool applyDragModKey()
        {
            if (cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.EdgeSnapEnabled)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    BEVControl.RefRectangleBorder.BorderBrush = Brushes.White;
                    BEVControl.RefRectangle.Fill = Brushes.GreenYellow;
                    return true;
                }
                BEVControl.RefRectangleBorder.BorderBrush = null;
                BEVControl.RefRectangle.Fill = null;
            }
            return false;
        }

        /// <summary>
        /// Places the dropped window at the drop point plus the grip offset, then checks the
        /// visible part against the displays. The local dragData is the instance from the drag
        /// source, not this control's field.
        /// </summary>
        private void MyWindowsListBox_Drop(object sender, DragEventArgs e)
        {
            DragData dragData = (DragData)e.Data.GetData("myFormat");
            Point whereTheRectShouldBe = e.GetPosition(this);
            Rect pos = dragData.draggedWindow.actualRect;
            pos.X = whereTheRectShouldBe.X + dragData.offset.X;
            pos.Y = whereTheRectShouldBe.Y + dragData.offset.Y;

            // If the borders would consume the whole size they are dropped; e.g. width 10 with
            // borders 7 and 7 sets both to 0, so adjustedPos never gets a negative width.
            if (pos.Width <= (dragData.transparentBorderLeft + dragData.transparentBorderRight))
                dragData.transparentBorderLeft = dragData.transparentBorderRight = 0;

            if (pos.Height <= (dragData.transparentBorderTop + dragData.transparentBorderBottom))
                dragData.transparentBorderTop = dragData.transparentBorderBottom = 0;

            Rect adjustedPos = new Rect(pos.Left + dragData.transparentBorderLeft,
                                        pos.Top + dragData.transparentBorderTop,
                                        pos.Width - (dragData.transparentBorderLeft + dragData.transparentBorderRight),
                                        pos.Height - (dragData.transparentBorderTop + dragData.transparentBorderBottom)
                                       );

            DisplayOverlapTest firstTest = new DisplayOverlapTest(m_Desktop.Displays, adjustedPos);
            // No overlap sends the window back to its original spot, partial overlap shifts it
            // inside the display it overlaps most, and full overlap keeps the drop position.
            if (firstTest.maxOverlapPercentage == 0)
            {
                // cannot allow the window out of screen
                pos = dragData.originalPos;
            }
            else if (firstTest.maxOverlapPercentage < 1) // not 100%
            {
                pos = firstTest.moveRectInsideMaxOverlapRect(m_Desktop.Displays,
                                                             pos,
                                                             dragData.transparentBorderLeft,
                                                             dragData.transparentBorderTop,
                                                             dragData.transparentBorderRight,
                                                             dragData.transparentBorderBottom);
            }
            // Set even when the position was reverted, so the drag source keeps the model rect
            // that moveWindow applies here.
            dragData.ValidDrag = true;
            dragData.draggedWindow.moveWindow((Vector)m_Desktop.Bounds.TopLeft, pos);
            m_Desktop.updatePerDisplayWindowList();
            // A cross-desktop drop changes both desktops' window lists, so both are refreshed.
            if (dragData.sourceDesktop != m_Desktop)
                dragData.sourceDesktop.updatePerDisplayWindowList();
        }
        #endregion
        /// <summary>
        /// Shows the first added window's title on the desktop, and clears the title only when the
        /// change is a pure removal.
        /// </summary>
        private void MyWindowsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_Desktop == null) return;
            if (e.AddedItems.Count > 0)
            { 
                WindowViewModel added = e.AddedItems[0] as WindowViewModel;
                m_Desktop.WindowTitle = added.getWindowTitle();
            }
            else if (e.RemovedItems.Count > 0)
            {
                m_Desktop.WindowTitle = "";
            }
        }

        /// <summary>
        /// On a left double-click, climbs the visual tree from the desktops list box to the nearest
        /// DesktopList and selects this control's desktop by handle; if there is no such ancestor,
        /// nothing happens.
        /// </summary>
        private void WindowListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (cyvoRio.MainWindow.getMainWindow() is cyvoRio.MainWindow mainWindow)
                {
                    if (mainWindow.FindName("MyDesktopsListBox") is ListBox listbox)
                    {
                        var parent = System.Windows.Media.VisualTreeHelper.GetParent(listbox);
                        while (parent != null)
                        {
                            if (typeof(DesktopList).IsInstanceOfType(parent))
                            {
                                break;
                            }
                            else
                            {
                                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                            }
                        }
                        if (parent != null)
                        {
                            var desktopList = parent as DesktopList;
                            desktopList.SelectDesktopByHandle(m_Desktop.DesktopHandle);
                        }
                    }
                }
            }
        }
        #region Context menu handlers
        /// <summary>
        /// Resolves the window behind a context-menu command through the menu's PlacementTarget
        /// rectangle. A null at any step, or a disconnected container, yields null. A non-null
        /// object of the wrong type makes a cast throw instead.
        /// </summary>
        private WindowViewModel getWindow(object sender)
        {
            MenuItem mnu = (MenuItem)sender;
            if (mnu != null)
            {
                ContextMenu cm = (ContextMenu)mnu.Parent;
                if (cm != null)
                {
                    Rectangle r = (Rectangle)cm.PlacementTarget;
                    if (r != null)
                    {
                        if (r.DataContext == BindingOperations.DisconnectedSource) return null;
                        return (WindowViewModel)r.DataContext;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Minimize, maximize, restore, close and the two toggles act only on enabled windows;
        /// IsWindowEnabled returns 0 for disabled ones.
        /// </summary>
        private void MenuItem_MinimizeWindow(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                window.minimize();

                m_Desktop.updatePerDisplayWindowList();
                m_Desktop.showPerDisplayWindowLists(true);
            }
        }

        private void MenuItem_MaximizeWindow(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                // The display the window overlaps most is taken as its target; with no such
                // display nothing happens.
                Display display = m_Desktop.getDisplayByOverlap(window);
                if (display != null)
                {
                    Vector desktopTopLeft = new Vector(m_Desktop.Bounds.X,
                                                       m_Desktop.Bounds.Y);
                    window.maxToDisplay(display.DisplayIdx, display.WorkRectangle);
                }
            }
        }

        private void MenuItem_RestoreWindow(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                // The window is restored relative to the desktop's top-left, then the per-display
                // lists are rebuilt and shown.
                window.restore((Vector)m_Desktop.Bounds.TopLeft);
                m_Desktop.updatePerDisplayWindowList();
                m_Desktop.showPerDisplayWindowLists(true);
            }
        }

        /// <summary>
        /// Snaps the window to a half or quarter of its display's work area chosen by the menu
        /// item's Tag; an unknown tag changes nothing. Unlike most commands, this one does not
        /// check whether the window is enabled.
        /// </summary>
        private void MenuItem_EdgeSnap(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                WindowViewModel window = getWindow(sender);
                if (window != null)
                {
                    Display display = m_Desktop.getDisplayByOverlap(window);
                    if (display != null)
                    {
                        Rect monitorRect = new Rect();
                        monitorRect = display.WorkRectangle;
                        string tagStr = (sender as MenuItem).Tag as string;
                        switch (tagStr)
                        {
                            case "left":
                                monitorRect.Width /= 2;
                                break;

                            case "right":
                                // After halving Width, Right is X plus the new width, so X moves
                                // to the middle; e.g. (0,0,1920,1040) becomes (960,0,960,1040).
                                monitorRect.Width /= 2;
                                monitorRect.X = monitorRect.Right;
                                break;

                            case "top":
                                monitorRect.Height /= 2;
                                break;

                            case "bottom":
                                monitorRect.Height /= 2;
                                monitorRect.Y = monitorRect.Bottom;
                                break;

                            case "top-left":
                                monitorRect.Width /= 2;
                                monitorRect.Height /= 2;
                                break;

                            case "top-right":
                                monitorRect.Width /= 2;
                                monitorRect.Height /= 2;
                                monitorRect.X = monitorRect.Right;
                                break;

                            case "bottom-left":
                                monitorRect.Width /= 2;
                                monitorRect.Height /= 2;
                                monitorRect.Y = monitorRect.Bottom;
                                break;

                            // Both sizes are halved before moving, so (0,0,1920,1040) becomes
                            // (960,520,960,520).
                            case "bottom-right":
                                monitorRect.Width /= 2;
                                monitorRect.Height /= 2;
                                monitorRect.X = monitorRect.Right;
                                monitorRect.Y = monitorRect.Bottom;
                                break;

                            default:
                                return;
                        }
                        window.pseudoMaxToRect((Vector)m_Desktop.Bounds.TopLeft, monitorRect);
                    }
                }
            }
        }

        private void MenuItem_CloseWindow(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                window.close();
            }
        }

        /// <summary>
        /// The grid and desktop commands skip the enabled check and run for any resolved window.
        /// </summary>
        private void MenuItem_MaxToGrid(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null)
            {
                window.pseudoMaxToGrid();
            }
        }

        private void MenuItem_MaxToDesktop(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null)
            {
                window.pseudoMaxToDesktop();
            }
        }

        private void MenuItem_ToggleTransparency(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                window.toggleTransparency();
            }
        }

        private void MenuItem_ToggleVOA(object sender, RoutedEventArgs e)
        {
            WindowViewModel window = getWindow(sender);
            if (window != null && nUtils.nativeCalls.IsWindowEnabled(window.hwnd) != 0x0)
            {
                window.toggleVOA();
            }
        }

        #endregion
    }
}
