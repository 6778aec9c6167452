/*
 * WPF control that draws one display's gridlines on a canvas and lets the user edit them: select a
 * line, drag it or nudge it with arrow keys, draw a new line by dragging on empty canvas, and
 * delete lines from the keyboard or a context menu. Its DataContext is an NViewDisplayData; canvas
 * points are scaled by display width divided by canvas width to get display coordinates. A move is
 * built on a scratch copy of every gridline and passes three checks before its coordinates are
 * copied into the view model. A new line is appended to the view model and removed again if
 * ApplyNviewGridData returns an error code. The fields selectedGridLine, gridLineDrag,
 * gridLinePreview and currentLineIndex carry state from mouse-down through mouse-move to mouse-up.
 * When per-desktop gridlines are off, adds and moves also go to the display with the same index on
 * every desktop.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Interop;

namespace cyvoRio
{
    /// <summary>
    /// Interaction logic for GridlineEditControl.xaml
    /// </summary>
    public partial class GridlineEditControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; with no handler attached it does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region Properties
        //gridlines color
        public static readonly DependencyProperty GridlinesColorProperty =
            DependencyProperty.Register("GridlinesColor", typeof(string), typeof(GridlineEditControl),
                                        new FrameworkPropertyMetadata("Black",
                                            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// A color name string that binds two-way by default; Canvas_MouseLeftButtonDown turns it
        /// into the preview stroke with BrushConverter.ConvertFromString, so the value has to be a
        /// string that converter can parse.
        /// </summary>
        public string GridlinesColor
        {
            get
            {
                return (string)GetValue(GridlinesColorProperty);
            }

            set
            {
                SetValue(GridlinesColorProperty, value);
            }
        }

        //enable gridline editing
        public static readonly DependencyProperty EnableGridlineEditProperty =
            DependencyProperty.Register("EnableGridlineEdit", typeof(bool), typeof(GridlineEditControl),
                                        new PropertyMetadata(false));
        /// <summary>
        /// Gates the selection, drag, draw and context-menu handlers. Line_KeyDown tests only for a
        /// selected line, but SelectLine stores a line only while this is true, so keys act only on
        /// lines selected in edit mode.
        /// </summary>
        public bool EnableGridlineEdit
        {
            get
            {
                return (bool)GetValue(EnableGridlineEditProperty);
            }

            set
            {
                SetValue(EnableGridlineEditProperty, value);
            }
        }

        //line thickness
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(int), typeof(GridlineEditControl),
                                        new PropertyMetadata(2));
        /// <summary>
        /// Defaults to 2, but the Loaded handler overwrites it with 3 in edit mode and 1 otherwise;
        /// the preview line's stroke thickness is read from it.
        /// </summary>
        public int LineThickness
        {
            get
            {
                return (int)GetValue(LineThicknessProperty);
            }
            set
            {
                SetValue(LineThicknessProperty, value);
            }
        }

        private int _DisplayIndex = 0;  // ordinal position of associated monitor matching Desktop Explorer order
        /// <summary>
        /// Whenever the parent DisplayControl is known, the getter refreshes the cached value from
        /// it, so a value given to the setter lasts only until the Loaded handler has found that
        /// parent.
        /// </summary>
        public int DisplayIndex { get { if (null != parentDisplayControl) _DisplayIndex = parentDisplayControl.GetDisplayIndex(); return _DisplayIndex; }
                                  set { _DisplayIndex = value; } }
        #endregion

        #region fields
        /// <summary>
        /// Found by the Loaded handler and null until then. Canvas_MouseLeftButtonDown, the
        /// context-menu code and ContextMenuClosed all use it directly, so they expect a
        /// DisplayControl ancestor to have been found.
        /// </summary>
        DisplayControl parentDisplayControl = null;
        /// <summary>
        /// Set on load and used by DeleteAllDesktopGridlines to choose which desktop's displays to
        /// clear.
        /// </summary>
        int DesktopIndex; // ordinal position of associated desktop among same-offset desktops
        /// <summary>
        /// The one highlighted line. Its Tag, read through GetGridLineIndex, is its position in the
        /// display's GridLines, which is how moves and deletes find the matching model entry.
        /// </summary>
        private Line selectedGridLine = null;
        /// <summary>
        /// The line being drawn on empty canvas, in canvas coordinates while dragging. It is
        /// non-null from left-button down in edit mode until left-button up, and it also blocks the
        /// context menu.
        /// </summary>
        private Line gridLinePreview = null;
        /// <summary>
        /// True from a left-button press on an existing line until the button is released. It
        /// separates dragging an existing line from drawing a new one in the move and up handlers.
        /// </summary>
        private bool gridLineDrag = false;
        /// <summary>
        /// The preview's position in the canvas Children, or -1 when the preview is not on the
        /// canvas; it lets each later event remove exactly that child.
        /// </summary>
        private int currentLineIndex = -1;
        #endregion

        #region accessors
        /// <summary>
        /// Looked up from the main window's DataContext on every access, so the control holds no
        /// reference of its own to the view model.
        /// </summary>
        private ViewModel ViewModel
        {
            get { return (ViewModel)MainWindow.getMainWindow().DataContext; }
        }
        #endregion

        public GridlineEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Walks up the visual tree to the nearest DisplayControl. If none is found,
        /// parentDisplayControl stays null and the indices and thickness keep their defaults.
        /// </summary>
        private void GridlineEditControl_Loaded(object sender, RoutedEventArgs e)
        {
            // traverse ancestors until finding one that is a DisplayControl
            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (null != parent)
            {
                if (typeof(DisplayControl).IsInstanceOfType(parent))
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (null != parent)
            {
                parentDisplayControl = (DisplayControl)parent;
                DisplayIndex = parentDisplayControl.GetDisplayIndex();
                DesktopIndex = parentDisplayControl.GetDesktopIndex();
                // Edit mode draws the preview thicker (3) than view mode (1).
                LineThickness = EnableGridlineEdit ? 3 : 1;
            }
        }
        /// <summary>
        /// Turns the line's Tag into an integer index into the display's GridLines; Convert.ToInt32
        /// gives 0 for a null Tag.
        /// </summary>
        private int GetGridLineIndex(Line gridLine)
        {
            return Convert.ToInt32(gridLine.Tag);       
        }

        /// <summary>
        /// Returns the nearest ContentPresenter ancestor, or null if there is none. SelectLine
        /// raises or resets that container's z-index so the highlighted line is drawn above the
        /// others.
        /// </summary>
        public static ContentPresenter getParentContentPresenter(DependencyObject obj)
        {
            // traverse ancestors until finding one that is a ContentPresenter
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (null != parent)
            {
                if (typeof(ContentPresenter).IsInstanceOfType(parent))
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (null != parent)
            {
                return parent as ContentPresenter;
            }
            return null;
        }
        //  gridline handling
        private void SelectLine(Line gridLine)
        {
            // Without edit mode the call does nothing, so even SelectLine(null) leaves any
            // existing selection as it is.
            if (EnableGridlineEdit)
            {
                // reset color of previous selected gridline
                if (null != selectedGridLine)
                {
                    // The old line's container goes back to z-index 0 before the new one is raised
                    // to 1, so at most one gridline container sits on top.
                    Panel.SetZIndex(getParentContentPresenter(selectedGridLine), 0);
                    // Clearing the local Stroke value gives the line its GridlinesColor binding back.
                    selectedGridLine.ClearValue(Shape.StrokeProperty);
                }
                selectedGridLine = gridLine;

                // highlight newly selected gridline
                if (null != selectedGridLine)
                {
                    Panel.SetZIndex(getParentContentPresenter(selectedGridLine), 1);
                    // A local red Stroke overrides the bound color until the ClearValue call above
                    // removes it on the next selection change.
                    selectedGridLine.Stroke = new SolidColorBrush(Colors.Red);
                    // keyboard focus
                    FocusManager.SetFocusedElement(this, selectedGridLine);
                    // Focus goes to the line itself so that key presses route from it;
                    // Line_KeyDown then acts on selectedGridLine, not on the sender.
                    Keyboard.Focus(selectedGridLine);
                }
            }
        }

        /// <summary>
        /// A line with X1 == X2 is vertical and moves left and right, so it gets the west-east
        /// cursor; every other line is treated as horizontal. OverrideCursor applies to the whole
        /// application, which is why MouseLeave and the end of a drag reset it to null.
        /// </summary>
        private void Line_MouseEnter(object sender, MouseEventArgs e)
        {
            if (EnableGridlineEdit)
            {
                Line gridLine = sender as Line;
                // if line is vertical then change cursor to westeast arrow
                if (gridLine.X1 == gridLine.X2)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = Cursors.SizeNS;
                }
            }
        }

        /// <summary>
        /// Clears the application-wide cursor override set in Line_MouseEnter.
        /// </summary>
        private void Line_MouseLeave(object sender, MouseEventArgs e)
        {
            if (EnableGridlineEdit)
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Starts dragging an existing line. Capturing the mouse on the line keeps move and up
        /// events arriving at this control when the pointer slips off the thin line.
        /// </summary>
        private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EnableGridlineEdit)
            {
                Line gridLine = sender as Line;
                Mouse.Capture(gridLine);
                SelectLine(gridLine);
                gridLineDrag = true;
                // Marking the event handled keeps the bubbling press from also reaching the canvas
                // handler, which would otherwise try to start a preview for the same click.
                e.Handled = true;
            }
        }


        /// <summary>
        /// Right-click only selects; the menu itself is built in Canvas_MouseRightButtonUp, which
        /// adds the delete-selected item only while a line is selected.
        /// </summary>
        private void Line_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EnableGridlineEdit)
            {
                Line gridLine = sender as Line;
                SelectLine(gridLine);
            }
        }

        // if gridline is selected we handle keyboard input to move the position
        private void Line_KeyDown(object sender, KeyEventArgs e)
        {

            // Arrow keys move the selected line by one display unit, Delete removes it, Home or
            // End deselects it. Left/Right move only vertical lines and Up/Down only horizontal
            // ones; the other pair re-applies the line's current position through the same
            // validation.
            if (null != selectedGridLine)
            {

                int deltaX = 0;
                int deltaY = 0;
                // Delete, Home, End and all other keys return inside the switch before e.Handled
                // is set, so only arrow keys, or any key while nothing is selected, are marked
                // handled.
                switch (e.Key)
                {
                    case Key.Left:
                        deltaX = -1;
                        break;
                    case Key.Right:
                        deltaX = 1;
                        break;
                    case Key.Up:
                        deltaY = -1;
                        break;
                    case Key.Down:
                        deltaY = 1;
                        break;
                    case Key.Delete:
                        // The KeyEventArgs is passed on as the RoutedEventArgs that the menu click
                        // handler expects; that handler does not use either argument.
                        DeleteSelectedGridline(sender, e);
                        return;
                    case Key.End:
                    case Key.Home:
                        // de-select line
                        SelectLine(null);
                        return;
                    default:
                        // no effect
                        return;
                }

                // X and Y are passed as 0 because in delta mode MoveSelectedGridline takes the
                // starting coordinate from the selected line itself.
                MoveSelectedGridline(deltaX, deltaY, 0, 0);

                // get the display that the gridline belongs to
                NViewDisplayData display = (NViewDisplayData)this.DataContext;
                // Each keystroke pushes the edited display through ApplyNviewGridData; no
                // SaveGrids call follows on this path.
                ViewModel.ApplyNviewGridData(display);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Deselects when the pointer leaves the canvas.
        /// </summary>
        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (EnableGridlineEdit)
            {
                // if mouse has left the desktop explorer desktop, de-select any currently selected line
                Point pt = e.GetPosition(this);
                // The bounds test drops the selection only when the pointer really is outside this
                // control's rectangle, not for leave events raised while it is still inside.
                if (pt.X < 0 || pt.Y < 0 || pt.X > this.ActualWidth || pt.Y > this.ActualHeight)
                {
                    SelectLine(null);
                }
            }
        }
        /// <summary>
        /// A press that does not start on a Line deselects, unless the parent's context menu is
        /// open. In edit mode, when no line drag is under way, it also starts a new preview line.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // determine if user has clicked outside any gridline
            if (!(e.OriginalSource is Line))
            {
                // if the desktop is dirty as a result of right-clicking a gridline, a subsequent left-click should result in save or revert prompt and should not de-select the line
                if (null == parentDisplayControl.ContextMenu || !parentDisplayControl.ContextMenu.IsVisible)
                {
                    // de-select any selected line
                    SelectLine(null);
                }
            }
            // The preview starts as a zero-length line at the press point. It is not added to the
            // canvas here; the first mouse move does that.
            if (EnableGridlineEdit && !gridLineDrag)
            {
                // create a new gridline visual
                gridLinePreview = new Line();
                // The stroke comes from the GridlinesColor string, so the preview matches the
                // bound gridline color.
                BrushConverter gridlinesColorConverter = new System.Windows.Media.BrushConverter();
                gridLinePreview.Stroke = gridlinesColorConverter.ConvertFromString(GridlinesColor) as SolidColorBrush;
                gridLinePreview.StrokeThickness = LineThickness;
                // Both ends start at the canvas point; Canvas_MouseMove later moves only the X2/Y2
                // end.
                gridLinePreview.X1 = gridLinePreview.X2 = e.GetPosition(GridlineEditCanvas).X;
                gridLinePreview.Y1 = gridLinePreview.Y2 = e.GetPosition(GridlineEditCanvas).Y;
                // Capturing on the canvas keeps move and up events coming while the user drags
                // across lines or past the edge.
                Mouse.Capture(GridlineEditCanvas);
            }
        }
        /// <summary>
        /// Returns false if any two parallel lines with overlapping spans are closer than
        /// Nview.NVIEW_MIN_GRID_EXTENT. Every line is compared with every other, not only the moved
        /// one. A span counts as overlapping when this line's start plus 1 or end minus 1 falls
        /// strictly inside the other line's start to end range. Lines that only meet end to end,
        /// such as Y 0..300 and Y 300..600, therefore don't count. Vertical lines at X=100 and
        /// X=105 over the same span fail for any extent above 5.
        /// </summary>
        private bool validateGridLineSpacing(ObservableCollection<NViewGridLineData> NewGridLines)
        {
            // validate gridline spacing
            for (int idxNewGridline = 0; idxNewGridline < NewGridLines.Count(); idxNewGridline++)
            {
                // Orientation is tested with exact equality: X1 == X2 means vertical, anything
                // else is handled as horizontal.
                if (NewGridLines[idxNewGridline].GridLine.X1 == NewGridLines[idxNewGridline].GridLine.X2)
                {
                    //gridline is vertical
                    for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                    {
                        // Only vertical lines are compared with a vertical line; the range test
                        // assumes the other line has Y1 < Y2.
                        if (idxNewGridline != idxGridline && NewGridLines[idxGridline].GridLine.X1 == NewGridLines[idxGridline].GridLine.X2)
                        {
                            //other gridline is vertical too
                            if ((NewGridLines[idxNewGridline].GridLine.Y1 + 1 > NewGridLines[idxGridline].GridLine.Y1 && NewGridLines[idxNewGridline].GridLine.Y1 + 1 < NewGridLines[idxGridline].GridLine.Y2) ||
                                (NewGridLines[idxNewGridline].GridLine.Y2 - 1 > NewGridLines[idxGridline].GridLine.Y1 && NewGridLines[idxNewGridline].GridLine.Y2 - 1 < NewGridLines[idxGridline].GridLine.Y2))
                            {
                                //within vertical range of the other vertical gridline
                                if (Math.Abs(NewGridLines[idxNewGridline].GridLine.X1 - NewGridLines[idxGridline].GridLine.X1) < Nview.NVIEW_MIN_GRID_EXTENT)
                                {
                                    //failed constraint
                                    return false;
                                }
                            }
                        }
                    }

                }
                else
                {
                    //gridline is horizontal
                    for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                    {
                        // Horizontal counterpart: overlap is tested on X, distance on Y.
                        if (idxNewGridline != idxGridline && NewGridLines[idxGridline].GridLine.Y1 == NewGridLines[idxGridline].GridLine.Y2)
                        {
                            //other gridline is horizontal too
                            if ((NewGridLines[idxNewGridline].GridLine.X1 + 1 > NewGridLines[idxGridline].GridLine.X1 && NewGridLines[idxNewGridline].GridLine.X1 + 1 < NewGridLines[idxGridline].GridLine.X2) ||
                                (NewGridLines[idxNewGridline].GridLine.X2 - 1 > NewGridLines[idxGridline].GridLine.X1 && NewGridLines[idxNewGridline].GridLine.X2 - 1 < NewGridLines[idxGridline].GridLine.X2))
                            {
                                //within horizontal range of the other horizontal gridline
                                if (Math.Abs(NewGridLines[idxNewGridline].GridLine.Y1 - NewGridLines[idxGridline].GridLine.Y1) < Nview.NVIEW_MIN_GRID_EXTENT)
                                {
                                    //failed constraint
                                    return false;
                                }
                            }
                        }
                    }

                }
            }
            return true;
        }
        /// <summary>
        /// Passes the scratch gridlines to the display's own rectangle check; the move is accepted
        /// only if it returns NvDal_GridRect_Valid.
        /// </summary>
        private bool validateGridRects(ObservableCollection<NViewGridLineData> NewGridLines)
        {
            // validate that each rect can support a window
            NViewDisplayData display = (NViewDisplayData)this.DataContext;
            // The check runs on NewGridLines, not the live collection, so a rejected move leaves
            // the display's data unchanged.
            uint rc = display.validateGridRectConstraints(NewGridLines, false);
            return rc == (uint)GridRectConstraintCode.NvDal_GridRect_Valid ;
        }
        /// <summary>
        /// Requires both ends of every line to touch something. A vertical line's top must be at Y
        /// 0 or lie exactly on a horizontal line whose X span includes the vertical's X, ends
        /// included; its bottom must be at the display height or lie on such a line. Horizontal
        /// lines are checked the same way for left and right against vertical lines. For example, a
        /// vertical line at X=400 from Y=200 down to the display height passes only if some
        /// horizontal line sits at Y=200 with X1 &lt;= 400 &lt;= X2.
        /// </summary>
        private bool validateGridLineBorders(ObservableCollection<NViewGridLineData> NewGridLines)
        {
            // validate all gridlines have adjoining border lines at their midpoints
            NViewDisplayData display = (NViewDisplayData)this.DataContext;
            for (int idxNewGridline = 0; idxNewGridline < NewGridLines.Count(); idxNewGridline++)
            {
                // Comparisons are exact, which holds because moves set the matching endpoints of
                // attached lines to exactly the same value.
                if (NewGridLines[idxNewGridline].GridLine.X1 == NewGridLines[idxNewGridline].GridLine.X2)
                {
                    //gridline is vertical
                    if (NewGridLines[idxNewGridline].GridLine.Y1 == 0)
                    {
                        //adjoins desktop border at top
                        // no op
                    }
                    else
                    {
                        //gridline is not at border, so need to make sure there is something at border at this x
                        bool hasAdjoiningBorderAtTop = false;
                        for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                        {
                            // A horizontal line at the vertical line's top Y whose X range
                            // contains the vertical line's X.
                            if (NewGridLines[idxGridline].GridLine.Y1 == NewGridLines[idxGridline].GridLine.Y2 &&
                                    NewGridLines[idxNewGridline].GridLine.Y1 == NewGridLines[idxGridline].GridLine.Y1 &&
                                    NewGridLines[idxNewGridline].GridLine.X1 <= NewGridLines[idxGridline].GridLine.X2 &&
                                    NewGridLines[idxNewGridline].GridLine.X1 >= NewGridLines[idxGridline].GridLine.X1)
                            {
                                hasAdjoiningBorderAtTop = true;
                                break;
                            }
                        }
                        if (!hasAdjoiningBorderAtTop)
                        {
                            return false;
                        }
                    }
                    // found adjoining border above, now check below
                    if (NewGridLines[idxNewGridline].GridLine.Y2 == display.DisplayRect.Height)
                    {
                        //adjoins desktop border at bottom
                        // no op
                    }
                    else
                    {
                        //gridline is not at border, so need to make sure there is something at border at this x
                        bool hasAdjoiningBorderAtBottom = false;
                        for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                        {
                            // Same test at the vertical line's bottom Y.
                            if (NewGridLines[idxGridline].GridLine.Y1 == NewGridLines[idxGridline].GridLine.Y2 &&
                                    NewGridLines[idxNewGridline].GridLine.Y2 == NewGridLines[idxGridline].GridLine.Y1 &&
                                    NewGridLines[idxNewGridline].GridLine.X1 <= NewGridLines[idxGridline].GridLine.X2 &&
                                    NewGridLines[idxNewGridline].GridLine.X1 >= NewGridLines[idxGridline].GridLine.X1)
                            {
                                hasAdjoiningBorderAtBottom = true;
                                break;
                            }
                        }
                        if (!hasAdjoiningBorderAtBottom)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //gridline is horizontal
                    if (NewGridLines[idxNewGridline].GridLine.X1 == 0)
                    {
                        //adjoins desktop border at left
                        // no op
                    }
                    else
                    {
                        //gridline is not at border, so need to make sure there is something at border at this y
                        bool hasAdjoiningBorderAtLeft = false;
                        for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                        {
                            // A vertical line at the horizontal line's left X whose Y range
                            // contains the horizontal line's Y.
                            if (NewGridLines[idxGridline].GridLine.X1 == NewGridLines[idxGridline].GridLine.X2 &&
                                    NewGridLines[idxNewGridline].GridLine.X1 == NewGridLines[idxGridline].GridLine.X1 &&
                                    NewGridLines[idxNewGridline].GridLine.Y1 <= NewGridLines[idxGridline].GridLine.Y2 &&
                                    NewGridLines[idxNewGridline].GridLine.Y1 >= NewGridLines[idxGridline].GridLine.Y1)
                            {
                                hasAdjoiningBorderAtLeft = true;
                                break;
                            }
                        }
                        if (!hasAdjoiningBorderAtLeft)
                        {
                            return false;
                        }
                    }
                    // found adjoining border to left, now check to right
                    if (NewGridLines[idxNewGridline].GridLine.X2 == display.DisplayRect.Width)
                    {
                        //adjoins desktop border at right
                        // ok
                    }
                    else
                    {
                        //gridline is not at border, so need to make sure there is something at border at this y
                        bool hasAdjoiningBorderAtRight = false;
                        for (int idxGridline = 0; idxGridline < NewGridLines.Count(); idxGridline++)
                        {
                            // Same test at the horizontal line's right X.
                            if (NewGridLines[idxGridline].GridLine.X1 == NewGridLines[idxGridline].GridLine.X2 &&
                                    NewGridLines[idxNewGridline].GridLine.X2 == NewGridLines[idxGridline].GridLine.X1 &&
                                    NewGridLines[idxNewGridline].GridLine.Y1 <= NewGridLines[idxGridline].GridLine.Y2 &&
                                    NewGridLines[idxNewGridline].GridLine.Y1 >= NewGridLines[idxGridline].GridLine.Y1)
                            {
                                hasAdjoiningBorderAtRight = true;
                                break;
                            }
                        }
                        if (!hasAdjoiningBorderAtRight)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the selected line, either to a canvas point while dragging (deltas 0) or by key
        /// deltas (X and Y 0). It builds a scratch copy of all gridlines, drags attached
        /// perpendicular endpoints along, runs the spacing, border and rectangle checks, and only
        /// if all pass copies the result into the view model. Any failure returns silently, so
        /// during a drag the line stops following the pointer.
        /// </summary>
        private void MoveSelectedGridline(int deltaX, int deltaY, double X, double Y)
        {
            // In delta mode the coordinate along the line's movable axis starts from the selected
            // visual line, which is in canvas units like a mouse point.
            if (0 != deltaX || 0 != deltaY)
            {
                if (selectedGridLine.X1 == selectedGridLine.X2)
                {
                    X = selectedGridLine.X1;
                }
                else
                {
                    Y = selectedGridLine.Y1;
                }
            }
            NViewDisplayData display = (NViewDisplayData)this.DataContext;
            // One factor, taken from the widths, scales both axes. For example, a 1920-wide
            // display on a 480-wide canvas gives 4, so canvas X=120 becomes display X=480.
            double zoomFactor = display.DisplayRect.Width / GridlineEditCanvas.ActualWidth;
            // get the unzoomed coordinates
            X *= zoomFactor;
            Y *= zoomFactor;
            // Deltas are added after scaling, so one key press moves one display unit, not one
            // canvas unit (4 display units in the example above).
            if (0 != deltaX || 0 != deltaY)
            {
                // apply keystroke deltas after unzooming
                if (selectedGridLine.X1 == selectedGridLine.X2)
                {
                    X += deltaX;
                }
                else
                {
                    Y += deltaY;
                }
            }
            // Clamps both coordinates to keep at least NVIEW_MIN_GRID_EXTENT from each desktop
            // edge; with width 1920 and extent E, X stays within E..1920−E.
            if (X < Nview.NVIEW_MIN_GRID_EXTENT)
                X = Nview.NVIEW_MIN_GRID_EXTENT;
            if (X > display.DisplayRect.Width - Nview.NVIEW_MIN_GRID_EXTENT)
                X = display.DisplayRect.Width - Nview.NVIEW_MIN_GRID_EXTENT;

            if (Y < Nview.NVIEW_MIN_GRID_EXTENT)
                Y = Nview.NVIEW_MIN_GRID_EXTENT;
            if (Y > display.DisplayRect.Height - Nview.NVIEW_MIN_GRID_EXTENT)
                Y = display.DisplayRect.Height - Nview.NVIEW_MIN_GRID_EXTENT;


            // Fresh Line objects are made so the move and the checks work on copies, and the live
            // gridlines change only after validation passes.
            var NewGridLines = new ObservableCollection<NViewGridLineData>();
            // copy existing gridlines into new collection
            for (int idx = 0; idx < display.GridLines.Count(); idx++)
            {
                NViewGridLineData gdOld = new NViewGridLineData();
                Line lNew = new Line();
                lNew.X1 = display.GridLines[idx].GridLine.X1;
                lNew.Y1 = display.GridLines[idx].GridLine.Y1;
                lNew.X2 = display.GridLines[idx].GridLine.X2;
                lNew.Y2 = display.GridLines[idx].GridLine.Y2;
                gdOld.GridLine = lNew;
                NewGridLines.Add(gdOld);
            }
            // Horizontal lines whose start or end sits on the selected vertical line's current X
            // are re-pointed to the new X, so attached segments stretch or shrink with it. For
            // example, if the vertical moves from 400 to 450, a horizontal 0..400 becomes 0..450
            // and a horizontal 400..800 becomes 450..800.
            if (selectedGridLine.X1 == selectedGridLine.X2)
            {
                // gridline is vertical
                // move end points of all perpendicular lines
                int idxSelected = GetGridLineIndex(selectedGridLine);
                // The selected line's own entry is skipped and moved only after this loop, because
                // every comparison in the loop needs its old position. The Tag index must point at
                // the same entry in display.GridLines.
                for (int idxGridLine = 0; idxGridLine < NewGridLines.Count(); idxGridLine++)
                {
                    if (idxGridLine == idxSelected)
                        continue;
                    // find non-vertical lines
                    if (NewGridLines[idxGridLine].GridLine.Y1 == NewGridLines[idxGridLine].GridLine.Y2)
                    {
                        // if non-vertical starting point matches start or end of selected gridline then make it follow
                        if (NewGridLines[idxGridLine].GridLine.X1 == NewGridLines[idxSelected].GridLine.X1)
                        {
                            // X1 is checked first; only when it does not match is X2 tested.
                            NewGridLines[idxGridLine].GridLine.X1 = X;
                        }
                        else if (NewGridLines[idxGridLine].GridLine.X2 == NewGridLines[idxSelected].GridLine.X1)
                        {
                            NewGridLines[idxGridLine].GridLine.X2 = X;
                        }
                    }
                }
                // move the gridline
                NewGridLines[idxSelected].GridLine.X1 = X;
                NewGridLines[idxSelected].GridLine.X2 = X;
            }
            else
            {
                // gridline is horizontal
                // move end points of all perpendicular lines
                int idxSelected = GetGridLineIndex(selectedGridLine);
                // Mirror for a horizontal selection: vertical lines whose top or bottom equals the
                // old Y follow to the new Y.
                for (int idxGridLine = 0; idxGridLine < NewGridLines.Count(); idxGridLine++)
                {
                    if (idxGridLine == idxSelected)
                        continue;
                    // find vertical lines
                    if (NewGridLines[idxGridLine].GridLine.X1 == NewGridLines[idxGridLine].GridLine.X2)
                    {
                        // if starting point matches start or end of selected gridline then make it follow
                        if (NewGridLines[idxGridLine].GridLine.Y1 == NewGridLines[idxSelected].GridLine.Y1)
                        {
                            // A vertical line whose top ended on the moved horizontal line now
                            // ends at its new Y.
                            NewGridLines[idxGridLine].GridLine.Y1 = Y;
                        }
                        else if (NewGridLines[idxGridLine].GridLine.Y2 == NewGridLines[idxSelected].GridLine.Y1)
                        {
                            NewGridLines[idxGridLine].GridLine.Y2 = Y;
                        }
                    }
                }
                // move the gridline end-points
                NewGridLines[idxSelected].GridLine.Y1 = Y;
                NewGridLines[idxSelected].GridLine.Y2 = Y;
            }
            // Checks run in order: spacing, then borders, then rectangles. The first failure
            // returns before MoveGridlineInViewModel, so nothing in the view model changes.
            if (!validateGridLineSpacing(NewGridLines))
            {
                return; // constraint failed
            }
            if (!validateGridLineBorders(NewGridLines))
            {
                return; // border adjoining constraint failed
            }
            if (!validateGridRects(NewGridLines))
            {
                return; // grid rect constraint failed
            }
            //at this point we know we have a valid move and we can move the gridline
            MoveGridlineInViewModel(display, DisplayIndex, NewGridLines);
        }

        /// <summary>
        /// While a line is being dragged, every move re-runs MoveSelectedGridline, which updates
        /// the view model live; ApplyNviewGridData and SaveGrids wait for the button-up. While
        /// drawing, the preview is redrawn along whichever axis the pointer has moved farther.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (EnableGridlineEdit && e.LeftButton == MouseButtonState.Pressed && gridLineDrag)
            {
                // drag selected gridline in drag direction of mouse
                Point pt = e.GetPosition(GridlineEditCanvas);
                // The raw canvas point is passed; MoveSelectedGridline does the scaling and
                // clamping.
                MoveSelectedGridline(0, 0, pt.X, pt.Y);
            }

            else if (EnableGridlineEdit && e.LeftButton == MouseButtonState.Pressed && null != gridLinePreview)
            {
                // Points outside the canvas are ignored, so the preview keeps the last shape it
                // had inside.
                Rect rc = new Rect(0, 0, GridlineEditCanvas.ActualWidth, GridlineEditCanvas.ActualHeight);
                Point pt = e.GetPosition(GridlineEditCanvas);
                // ignore drags beyond our canvas
                if (rc.Contains(pt))
                {
                    // update the visual gridline being dragged
                    if (Math.Abs(pt.X - gridLinePreview.X1) > Math.Abs(pt.Y - gridLinePreview.Y1))
                    {
                        // The pointer is farther from the start in X than in Y, so the preview
                        // becomes horizontal. For example, from (100,100) to (180,120), |80| >
                        // |20| gives a horizontal line ending at X=180 with Y held at 100.
                        gridLinePreview.X2 = pt.X;
                        gridLinePreview.Y2 = gridLinePreview.Y1;
                    }
                    else
                    {
                        gridLinePreview.Y2 = pt.Y;
                        gridLinePreview.X2 = gridLinePreview.X1;
                    }

                    // The earlier copy must come off the canvas before the same Line is added
                    // again, since a visual can have only one parent.
                    if (-1 != currentLineIndex)
                    {
                        GridlineEditCanvas.Children.RemoveAt(currentLineIndex);
                    }
                    // Children.Add returns the new position, which the next move or the button-up
                    // uses to remove it.
                    currentLineIndex = GridlineEditCanvas.Children.Add(gridLinePreview);


                    //if the gridline we are drawing is too small, it will be subsequently removed, and it will
                    // lead to an 'invalid visual state' exception and a crash when it is removed. so de-select any
                    // selected gridline (which will not be dragged since we only drag if mouse down started on
                    // the gridline) as a workaround.
                    //what's more, we need to select the first line after we reset selection so that if it is clipped
                    // we won't hit an InvalidOperationException. (selection sets z-order to front on the
                    // visual)
                    if (null != selectedGridLine)
                    {
                        // check size of new tentative gridline
                        double deltaX = Math.Abs(gridLinePreview.X2 - gridLinePreview.X1);
                        double deltaY = Math.Abs(gridLinePreview.Y2 - gridLinePreview.Y1);
                        // The 1-unit threshold is measured in canvas units, before any zoom
                        // scaling.
                        if (deltaX > 1 || deltaY > 1)
                        {
                            SelectLine(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends a drag or a drawing gesture; nothing happens while the control is hidden.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.IsVisible)
            {
                // After a drag the model already holds the new position, so all that is left is to
                // push it to the display, save, and end the drag.
                if (EnableGridlineEdit && gridLineDrag)
                {
                    // complete gridline editing and release mouse
                    Mouse.Capture(null);
                    // Capture and the cursor override were set at press and hover time and are
                    // reset here.
                    Mouse.OverrideCursor = null;

                    // apply the editing change to the real display
                    NViewDisplayData display = (NViewDisplayData)this.DataContext;
                    // Only this control's display is applied here, although
                    // MoveGridlineInViewModel may also have changed other desktops' data.
                    this.ViewModel.ApplyNviewGridData(display);

                    Nview.SaveGrids();

                    gridLineDrag = false;
                }
                else if (EnableGridlineEdit && null != gridLinePreview)
                {
                    // remove gridline visual preview
                    if (-1 != currentLineIndex)
                    {
                        GridlineEditCanvas.Children.RemoveAt(currentLineIndex);
                    }
                    // Finishing a drawn line: remove the preview from the canvas, scale it to
                    // display coordinates in place, and keep it only if it is longer than 10
                    // display units in either direction.
                    NViewDisplayData display = (NViewDisplayData)this.DataContext;
                    // get coordinates in real display space
                    double zoomFactor = display.DisplayRect.Width / GridlineEditCanvas.ActualWidth;
                    // apply zoom factor
                    gridLinePreview.X1 *= zoomFactor;
                    // All four coordinates are scaled by the same width-based factor used for
                    // moves.
                    gridLinePreview.Y1 *= zoomFactor;
                    gridLinePreview.X2 *= zoomFactor;
                    gridLinePreview.Y2 *= zoomFactor;
                    currentLineIndex = -1;
                    Mouse.Capture(null);
                    // The length test uses the scaled values, so 10 is in display units.
                    double deltaX = Math.Abs(gridLinePreview.X2 - gridLinePreview.X1);
                    double deltaY = Math.Abs(gridLinePreview.Y2 - gridLinePreview.Y1);

                    // select a larger minimum 
                    if (deltaX > 10 || deltaY > 10)
                    {
                        // generate a set of candidate gridlines for validation before making the change
                        // copy existing gridlines into new collection
                        NViewGridLineData gdNew = new NViewGridLineData();

                        // bring down end point to any real gridlines in proximity so we don't have floating drawn lines
                        if (deltaX > deltaY)
                        {
                            // Endpoints are put in order so that X1 < X2; the extension below
                            // relies on that.
                            if (gridLinePreview.X1 > gridLinePreview.X2)
                            {
                                // reverse endpoints so start < end
                                double tempX = gridLinePreview.X1;
                                gridLinePreview.X1 = gridLinePreview.X2;
                                gridLinePreview.X2 = tempX;
                            }
                            // Each end starts with its distance to the desktop edge and is
                            // shortened to the nearest vertical gridline on that side that spans
                            // the preview's Y. The line is then stretched to those limits so it
                            // does not float. For example, on a 1920-wide display a preview
                            // 500..900 at Y=300, with verticals at X=400 and X=1200 spanning
                            // Y=300, gets deltLeft 100 and deltRight 300 and becomes 400..1200.
                            double deltLeft = gridLinePreview.X1;
                            double deltRight = display.DisplayRect.Width - gridLinePreview.X2;
                            // Lines are classed as vertical by comparing extents here, not by
                            // exact X equality.
                            foreach (var gd in display.GridLines)
                            {
                                //if line is vertical
                                if (Math.Abs(gd.GridLine.X2 - gd.GridLine.X1) < Math.Abs(gd.GridLine.Y2 - gd.GridLine.Y1))
                                {
                                    //within vertical range of vertical gridline
                                    if (gridLinePreview.Y1 <= gd.GridLine.Y2 && gridLinePreview.Y1 >= gd.GridLine.Y1)
                                    {
                                        //gridline to left of dragged line?
                                        if (gridLinePreview.Y1 <= gd.GridLine.Y2 && gridLinePreview.Y1 >= gd.GridLine.Y1 &&
                                                gd.GridLine.X1 < gridLinePreview.X1)
                                        {
                                            // Keeps the closest vertical line to the left.
                                            if ((gridLinePreview.X1 - gd.GridLine.X1) < deltLeft)
                                            {
                                                deltLeft = (gridLinePreview.X1 - gd.GridLine.X1);
                                            }
                                        }
                                        // gridline to X2 of dragged line
                                        if (gridLinePreview.X2 < gd.GridLine.X2)
                                        {
                                            // Keeps the closest vertical line to the right.
                                            if ((gd.GridLine.X2 - gridLinePreview.X2) < deltRight)
                                            {
                                                deltRight = (gd.GridLine.X2 - gridLinePreview.X2);
                                            }
                                        }
                                    }
                                }
                            }
                            // Applying the two distances moves the ends out to the chosen lines or
                            // to the desktop edges.
                            gridLinePreview.X1 -= deltLeft;
                            gridLinePreview.X2 += deltRight;
                        }
                        else
                        {
                            // Vertical preview: ends are ordered so Y1 < Y2, then extended up and
                            // down to the nearest horizontal lines whose X span contains the
                            // preview's X, or to the top and bottom edges.
                            if (gridLinePreview.Y1 > gridLinePreview.Y2)
                            {
                                // reverse endpoints so start < end
                                double tempY = gridLinePreview.Y1;
                                gridLinePreview.Y1 = gridLinePreview.Y2;
                                gridLinePreview.Y2 = tempY;
                            }
                            // Starts at the distances to the top and bottom edges.
                            double deltTop = gridLinePreview.Y1;
                            double deltBottom = display.DisplayRect.Height - gridLinePreview.Y2;
                            // Horizontal lines are found by comparing X extent against Y extent.
                            foreach (var gd in display.GridLines)
                            {
                                //if line is horizontal
                                if (Math.Abs(gd.GridLine.X2 - gd.GridLine.X1) > Math.Abs(gd.GridLine.Y2 - gd.GridLine.Y1))
                                {
                                    //within horizontal range of horizontal gridline/segment
                                    if (gridLinePreview.X1 <= gd.GridLine.X2 && gridLinePreview.X1 >= gd.GridLine.X1)
                                    {
                                        //gridline above dragged line?
                                        if (gd.GridLine.Y1 < gridLinePreview.Y1)
                                        {
                                            if ((gridLinePreview.Y1 - gd.GridLine.Y1) < deltTop)
                                            {
                                                deltTop = (gridLinePreview.Y1 - gd.GridLine.Y1);
                                            }
                                        }
                                        // gridline below dragged line?
                                        if (gridLinePreview.Y2 < gd.GridLine.Y2)
                                        {
                                            if ((gd.GridLine.Y2 - gridLinePreview.Y2) < deltBottom)
                                            {
                                                deltBottom = (gd.GridLine.Y2 - gridLinePreview.Y2);
                                            }
                                        }
                                    }
                                }
                            }
                            // Stretches the vertical preview to the chosen lines or edges.
                            gridLinePreview.Y1 -= deltTop;
                            gridLinePreview.Y2 += deltBottom;
                        }

                        // The stored line is a fresh Line with the extended coordinates, kept
                        // apart from the preview visual.
                        gdNew = new NViewGridLineData();
                        Line lNew = new Line();
                        lNew.X1 = gridLinePreview.X1;
                        lNew.X2 = gridLinePreview.X2;
                        lNew.Y1 = gridLinePreview.Y1;
                        lNew.Y2 = gridLinePreview.Y2;
                        gdNew.GridLine = lNew;
                        // The new entry is appended at the end of each affected display's list.
                        // RemoveLastGridlineFromViewModel depends on that when it undoes the add.
                        AddGridlineToViewModel(display, DisplayIndex, gdNew);
                        // apply the candidate gridline to the desktop explorer canvas after removing the preview
                        uint nRc = this.ViewModel.ApplyNviewGridData(display);
                        // A drawn line is not passed through the three validate methods; it is
                        // accepted or rejected by the code ApplyNviewGridData returns.
                        if ((uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE != nRc)
                        {
                            // Any code other than the no-error code removes the appended line;
                            // only the maximum-count, minimum-width and minimum-height codes also
                            // show a message. SaveGrids below runs whether or not the line was
                            // kept.
                            RemoveLastGridlineFromViewModel(display, DisplayIndex);
                            // Messages are owned by the window that contains this control.
                            if ((uint)GridEditConstraintCode.NViewContstants_NVIEW_MAX_GRID_COUNT_ERROR == nRc)
                            {
                                MessageBox.Show(Translated_Resources.Properties.intl.Max_grid_count_exceeded, Translated_Resources.Properties.intl.Gridline_editor, MessageBoxButton.OK, MessageBoxImage.Error, Window.GetWindow(this));
                            }
                            else if ((uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_WIDTH_ERROR == nRc)
                            {
                                MessageBox.Show(Translated_Resources.Properties.intl.ZZ_Min_grid_width_violation, Translated_Resources.Properties.intl.Gridline_editor, MessageBoxButton.OK, MessageBoxImage.Error, Window.GetWindow(this));
                            }
                            else if ((uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_HEIGHT_ERROR == nRc)
                            {
                                MessageBox.Show(Translated_Resources.Properties.intl.ZZ_Min_grid_height_violation, Translated_Resources.Properties.intl.Gridline_editor, MessageBoxButton.OK, MessageBoxImage.Error, Window.GetWindow(this));
                            }
                        }
                        
                        //make the change
                        Nview.SaveGrids();
                    }

                    // all done with this gridline
                    gridLinePreview = null;
                }
            }
        }

        /// <summary>
        /// Built from scratch on each right-button release, only in edit mode, with the left button
        /// up and no preview being drawn. It always has the percentage toggle, Delete all and
        /// Delete all on display. Delete selected is added only when a line is selected, and Delete
        /// all on desktop only when there is more than one desktop.
        /// </summary>
        private void Canvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // show context menu if we're not displaying the already-displayed gridline context menu
            if (EnableGridlineEdit && e.LeftButton != MouseButtonState.Pressed && null == gridLinePreview)
            {
                // Closing the menu goes through ContextMenuClosed so a pointer left outside the
                // display clears the selection.
                ContextMenu ctx = new ContextMenu();
                ctx.Closed += new RoutedEventHandler(ContextMenuClosed);

                // percentage view MenuItem
                MenuItem miViewAsPercent = new MenuItem();
                miViewAsPercent.Header = Translated_Resources.Properties.intl.ZZZ_View_As_Percentage;
                miViewAsPercent.Click += new RoutedEventHandler(TogglePctView);
                bool bPctView = false; // False is mils, True is percentage
                // The checkmark reflects the nearest DesktopExplorerControl's PctView (true means
                // percentage); with no such ancestor it stays false.
                DesktopExplorerControl deskExp = DesktopExplorerControl.getParentDeskExp(this);
                if (null != deskExp)
                {
                    bPctView = deskExp.PctView;
                }
                miViewAsPercent.IsChecked = bPctView;
                ctx.Items.Add(miViewAsPercent);

                // Right-clicking a line selects it on button-down, so by this point
                // selectedGridLine holds that line.
                if (null != selectedGridLine)
                {
                    // add context menu when gridline is right-clicked
                    // delete selected gridline MenuItem
                    MenuItem miDelete = new MenuItem();
                    miDelete.Header = Translated_Resources.Properties.intl.Delete_selected_gridline;
                    miDelete.InputGestureText = "DEL";
                    miDelete.Click += new RoutedEventHandler(DeleteSelectedGridline);
                    ctx.Items.Add(miDelete);
                }
                // delete all gridlines MenuItem
                MenuItem miDeleteAll = new MenuItem();
                miDeleteAll.Header = Translated_Resources.Properties.intl.Delete_all_gridlines;
                miDeleteAll.Click += new RoutedEventHandler(DeleteAllGridlines);
                ctx.Items.Add(miDeleteAll);

                // delete all gridlines on selected display MenuItem
                MenuItem miDeleteAllOnDisplay = new MenuItem();
                miDeleteAllOnDisplay.Header = Translated_Resources.Properties.intl.Delete_all_gridlines_on_selected_display;
                miDeleteAllOnDisplay.Click += new RoutedEventHandler(DeleteAllDisplayGridlines);
                ctx.Items.Add(miDeleteAllOnDisplay);

                // The per-desktop item appears only when more than one desktop exists.
                if (ViewModel.Desktops.Collection.Count() > 1)
                {
                    // delete all gridlines on selected desktop MenuItem
                    MenuItem miDeleteAllOnDesktop = new MenuItem();
                    miDeleteAllOnDesktop.Header = Translated_Resources.Properties.intl.Delete_all_gridlines_on_selected_desktop;
                    miDeleteAllOnDesktop.Click += new RoutedEventHandler(DeleteAllDesktopGridlines);
                    ctx.Items.Add(miDeleteAllOnDesktop);
                }

                // show context menu
                parentDisplayControl.ContextMenu = ctx;
                // The menu is placed on the parent DisplayControl. Canvas_MouseLeftButtonDown
                // reads its IsVisible to avoid deselecting while the menu is open.
                parentDisplayControl.ContextMenu.PlacementTarget = parentDisplayControl;
                parentDisplayControl.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// After the menu closes, the selection is dropped if the pointer is now outside the parent
        /// display's bounds.
        /// </summary>
        private void ContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // after displaying the context menu, make sure that mouse was not moved outside the client area
            Point pt = Mouse.GetPosition(parentDisplayControl);
            if (pt.X < 0 || pt.X > parentDisplayControl.ActualWidth || pt.Y < 0 || pt.Y > parentDisplayControl.ActualHeight)
            {
                SelectLine(null);
            }
       }

        /// <summary>
        /// Removes the selected line by its Tag index, applies the display and saves. It is called
        /// both from the menu item and from the Delete key.
        /// </summary>
        private void DeleteSelectedGridline(object sender, RoutedEventArgs e)
        {
            if (null != selectedGridLine)
            {
                NViewDisplayData display = (NViewDisplayData)this.DataContext;
                this.ViewModel.removeGridline(display, DisplayIndex, GetGridLineIndex(selectedGridLine));
                // The field is simply cleared; its stroke and z-index are not reset, because the
                // line is being removed.
                selectedGridLine = null;
                this.ViewModel.ApplyNviewGridData(display);
  
                Nview.SaveGrids();
            }
        }

        /// <summary>
        /// Removes every line on this display through the view model, then applies the display and
        /// saves.
        /// </summary>
        private void DeleteAllDisplayGridlines(object sender, RoutedEventArgs e)
        {
            NViewDisplayData display = (NViewDisplayData)this.DataContext;
            // Uses DisplayIndex, which re-reads the parent's current index.
            this.ViewModel.removeGridlines(display, DisplayIndex);
            selectedGridLine = null;
            this.ViewModel.ApplyNviewGridData(display);

            Nview.SaveGrids();
        }

        /// <summary>
        /// In per-desktop mode it clears every display of the desktop at DesktopIndex. Otherwise it
        /// clears every desktop, because in that mode new lines are added to the matching display
        /// of each desktop.
        /// </summary>
        private void DeleteAllDesktopGridlines(object sender, RoutedEventArgs e)
         {
            if (ViewModel.GeneralData.PerDesktopGridlinesEnabled)
            {
                selectedGridLine = null;
                // Each display is applied right after it is cleared; one save follows the loop.
                foreach (NViewDisplayData display in ViewModel.Desktops.Collection[DesktopIndex].Displays)
                {
                    display.GridLines.Clear();
                    ViewModel.ApplyNviewGridData(display);
                }
                Nview.SaveGrids();
            }
            else
            {
                // gridlines are shared by all desktops
                DeleteAllGridlines(sender, e);
            }
        }

        /// <summary>
        /// Flips PctView on the nearest DesktopExplorerControl; does nothing if there is none.
        /// </summary>
        private void TogglePctView(Object sender, RoutedEventArgs e)
        {
            DesktopExplorerControl deskExp =  DesktopExplorerControl.getParentDeskExp(this);
            if (null != deskExp)
            {
                deskExp.PctView = (deskExp.PctView ? false : true);
            }
        }

        /// <summary>
        /// Clears every display of every desktop, applying each as it goes, then saves once.
        /// </summary>
        private void DeleteAllGridlines(object sender, RoutedEventArgs e)
        {
            selectedGridLine = null;
            foreach (NViewDesktopData desktop in ViewModel.Desktops.Collection)
            {
                foreach (NViewDisplayData display in desktop.Displays)
                {
                    display.GridLines.Clear();
                    ViewModel.ApplyNviewGridData(display);
                }
            }

            Nview.SaveGrids();
        }

        private void AddGridlineToViewModel(NViewDisplayData viewModelDisplay, int displayIndex, NViewGridLineData gdNew)
        {
            // Per-desktop mode adds only to the given display. Shared mode adds the same gdNew
            // instance to Displays[displayIndex] of every desktop, so all of them hold one shared
            // entry. Every desktop must then have a display at that index.
            if (ViewModel.GeneralData.PerDesktopGridlinesEnabled)
            {
                viewModelDisplay.GridLines.Add(gdNew);
            }
            else
            {
                for (int idxDesktop = 0; idxDesktop < ViewModel.Desktops.Collection.Count(); idxDesktop++)
                {
                    ViewModel.Desktops.Collection[idxDesktop].Displays[displayIndex].GridLines.Add(gdNew);
                }
            }
        }
        /// <summary>
        /// Copies the validated coordinates into this display and, in shared mode, into the
        /// same-index display of every other desktop. Each target then rebuilds its grid data with
        /// UpdateGridDataFromGridLineData.
        /// </summary>
        private void MoveGridlineInViewModel(NViewDisplayData viewModelDisplay, int idxDisplay, ObservableCollection<NViewGridLineData> NewGridLines)
        {
            // change the view model so that the user will see the new state in the UI
            ObservableCollection<NViewDisplayData> targets = new ObservableCollection<NViewDisplayData>();
            targets.Add(viewModelDisplay);
            // In shared mode the other desktops' displays at idxDisplay are added too; the
            // reference test keeps this display from being listed twice.
            if (!ViewModel.GeneralData.PerDesktopGridlinesEnabled)
            {
                // add other desktops
                for (int idxDesktop = 0; idxDesktop < ViewModel.Desktops.Collection.Count(); idxDesktop++)
                {
                    NViewDisplayData display = ViewModel.Desktops.Collection[idxDesktop].Displays[idxDisplay];
                    if (display != viewModelDisplay)
                    {
                        targets.Add(display);
                    }
                }
            }
            // Entries are matched by position, so each target's GridLines must have at least as
            // many entries as NewGridLines, in the same order as the display it was copied from.
            for (int idxDisplay2 = 0; idxDisplay2 < targets.Count(); idxDisplay2++)
            {
                // update the affected gridlines in the display in the viewmodel with the new gridlines
                for (int idxGridline = 0; idxGridline < targets[idxDisplay2].GridLines.Count(); idxGridline++)
                {
                    // This is a reference comparison between Line objects.
                    if (targets[idxDisplay2].GridLines[idxGridline].GridLine != NewGridLines[idxGridline].GridLine)
                    {
                        targets[idxDisplay2].GridLines[idxGridline].GridLine.X1 = NewGridLines[idxGridline].GridLine.X1;
                        targets[idxDisplay2].GridLines[idxGridline].GridLine.Y1 = NewGridLines[idxGridline].GridLine.Y1;
                        targets[idxDisplay2].GridLines[idxGridline].GridLine.X2 = NewGridLines[idxGridline].GridLine.X2;
                        targets[idxDisplay2].GridLines[idxGridline].GridLine.Y2 = NewGridLines[idxGridline].GridLine.Y2;
                    }
                }
                // Called once per target after its lines are updated, so its derived grid data
                // matches the new coordinates.
                targets[idxDisplay2].UpdateGridDataFromGridLineData();
            }
        }
        /// <summary>
        /// Undoes AddGridlineToViewModel by removing the last entry from the same set of displays.
        /// It expects the entry just appended to still be last, and every affected list to be
        /// non-empty.
        /// </summary>
        private void RemoveLastGridlineFromViewModel(NViewDisplayData viewModelDisplay, int displayIndex)
        {
            if (ViewModel.GeneralData.PerDesktopGridlinesEnabled)
            {
                int nLastGridlineIdx = viewModelDisplay.GridLines.Count - 1; // new one is at end
                viewModelDisplay.GridLines.RemoveAt(nLastGridlineIdx);
            }
            else
            {
                for (int idxDesktop = 0; idxDesktop < ViewModel.Desktops.Collection.Count(); idxDesktop++)
                {
                    // Shared mode removes the last entry from the display at displayIndex on every
                    // desktop, matching the shared add.
                    NViewDisplayData display = ViewModel.Desktops.Collection[idxDesktop].Displays[displayIndex];
                    int nLastGridlineIdx = display.GridLines.Count - 1; // new one is at end
                    display.GridLines.RemoveAt(nLastGridlineIdx);
                }
            }
        }
    }
}
