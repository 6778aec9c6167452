/*
 * Holds the grid layout of one display in two linked forms: merged border segments (vertical and
 * horizontal lines) used for editing, and the grid rectangles those borders enclose, plus
 * traversal rects derived from adjacent grids. Rect lists flow into initRectsCollection, which
 * clips, numbers and names grids and then rebuilds traversal rects, and into initLinesCollection,
 * which turns rect edges into merged lines. Edits go the other way: addLine, removeLine and
 * applyGridLines change the lines, rebuild rects with createRectsFromLines and pass them to
 * Interop.Nview.SetGrids, while moveVLine and moveHLine only shift line coordinates. init must run
 * first, since the other methods read ParentDisplay and DisplaySize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

using System.Windows;


namespace BEV
{
    //GridCollection keeps lines data (display and traversal grids) for displays on the desktop
    //and provides methods for building and editing grids
    public class GridCollection
    {
        /// <summary>
        /// Merged border segments; vertical lines are kept sorted by X then Y and horizontal ones
        /// by Y then X, an order that createRectsFromLines, the insert helpers and the move methods
        /// rely on, with the outermost lines at the first and last positions.
        /// </summary>
        private ObservableCollection<LineData> m_VertLines, m_HorizonLines;
        /// <summary>
        /// Grids clipped to the display's work area, carrying ids and names; replaced wholesale by
        /// initRectsCollection.
        /// </summary>
        private ObservableCollection<GridRect> m_Rects;
        /// <summary>
        /// Derived from m_Rects and rebuilt on every initRectsCollection call.
        /// </summary>
        private ObservableCollection<TraversalGridRect> m_TraversalGridRects;

        public GridCollection()
        {
            m_VertLines = new ObservableCollection<LineData>();
            m_HorizonLines = new ObservableCollection<LineData>();
            m_Rects = new ObservableCollection<GridRect>();
            m_TraversalGridRects = new ObservableCollection<TraversalGridRect>();
        }

        /// <summary>
        /// Changes the caller's rects list in place: an empty list gains one full-display rect, and
        /// a single rect with zero width or height is replaced by one, so the collections always
        /// describe at least one grid. Two or more rects are used as given. parent must be non-null
        /// because its Name is read.
        /// </summary>
        public void init(Display parent, Vector desktopPos, Vector displayPos, List<Rect> rects, Size displaySize)
        {
            this.ParentDisplay = parent;
            this.DesktopPos = desktopPos;
            this.DisplayPos = displayPos;
            this.DisplaySize = displaySize;
            this.DisplayName = parent.Name;

            if (rects.Count == 0)
            {
                //singular grid; grid collection should always contain at least one grid
                Rect r = new Rect(0, 0, DisplaySize.Width, DisplaySize.Height);
                rects.Add(r);
            }
            else if (rects.Count == 1)
            {
                //grids on display turned off; zero width and height rects never get to hw
                if (rects[0].Width == 0 || rects[0].Height == 0)
                {
                    Rect r = new Rect(0, 0, DisplaySize.Width, DisplaySize.Height);
                    rects[0] = r;
                }
            }

            initRectsCollection(rects);
            initLinesCollection(rects);
        }

        public Display ParentDisplay { get; set; }
        public Rect MaxToDisplayRect { get; set; }
        public Vector DisplayPos { get; set; }
        public Size DisplaySize { get; set; }
        public Vector DesktopPos { get; set; }
        public string DisplayName { get; set; }

        public ObservableCollection<LineData> VertLines { get { return m_VertLines; } }
        public ObservableCollection<LineData> HorizonLines { get { return m_HorizonLines; } }
        public ObservableCollection<GridRect> Rects { get { return m_Rects; } }
        public ObservableCollection<TraversalGridRect> TraversalGridRects { get { return m_TraversalGridRects; } }

        //compare vertical lines for initial sort
        private static int vertGreater(LineData first, LineData second)
        {
            // Ascending by X1 with ties broken by Y1, so pieces of one vertical border end up next
            // to each other, top to bottom, for the merge in initLinesCollection.
            if (second.X1 > first.X1)
            {
                return -1;
            }
            else if (second.X1 == first.X1 && second.Y1 > first.Y1)
            {
                return -1;
            }
            return 1;
        }

        //compare horizontal lines for initial sort
        private static int horizGreater(LineData first, LineData second)
        {
            // Ascending by Y1 with ties broken by X1, so pieces of one horizontal border sit
            // together, left to right.
            if (second.Y1 > first.Y1)
            {
                return -1;
            }
            else if (second.Y1 == first.Y1 && second.X1 > first.X1)
            {
                return -1;
            }
            return 1;
        }

        //populate Rects(display grids) from list of rects
        //set grid ids and clip grids to visible part of the display
        //grids falling outside of the visible display area would not receive grid ids
        private void initRectsCollection(List<Rect> rects)
        {
            // Rebuilds every grid in input order; rects from createRectsFromLines arrive row by
            // row, left to right.
            m_Rects.Clear();
            uint Id = 0; //grid ids start with 0

            foreach (Rect r in rects)
            {

                GridRect gridRect = new GridRect();

                Rect displayWorkRect = ParentDisplay.WorkRectangle;
                // WorkRectangle is in desktop coordinates; shifting it by the display's own origin
                // puts it in the display-local coordinates the grid rects use, e.g. a display at
                // (1920,0) with work area (1920,0,1920,1040) yields (0,0,1920,1040).
                displayWorkRect.Offset(-ParentDisplay.Rectangle.X, -ParentDisplay.Rectangle.Y); //translate to (0,0) or displayPos

                Rect tmpRect = r;

                // Rect is a struct, so Intersect clips only the local copy and r stays unclipped
                // for LabelRect. A rect wholly outside the work area becomes Rect.Empty and is
                // dropped without consuming an id.
                tmpRect.Intersect(displayWorkRect);

                if (!tmpRect.IsEmpty)
                {
                    gridRect.rect = tmpRect;
                    gridRect.LabelRect = r;  //use the unclipped rect for name labeling
                    // Upper 16 bits come from the display's id, lower bits count kept grids from
                    // 0, e.g. display id 0x00030000 gives 0x00030000, 0x00030001 and so on.
                    gridRect.MonGridId = (ParentDisplay.MonGridId & 0xFFFF0000u) + Id++;
                    
                    // Id was already incremented, so names are 1-based while the id's low part is
                    // 0-based: the first kept grid gets low part 0 and name DisplayName.1.
                    gridRect.Name = DisplayName + "." + (Id).ToString(); //grid indexes in display rectangles names start with 1
                    m_Rects.Add(gridRect);
                }
            }

            //single display grid would not have an index
            if (m_Rects.Count == 1)
            {
                // A lone grid carries just the display name.
                m_Rects[0].Name = DisplayName;
            }

            // Traversal rects depend on the fresh m_Rects, so they are recomputed after every
            // rebuild.
            initTraversalRectsCollection();
        }

        //populate VertLines and HorizonLines collections from gridRects rectangles list
        public void initLinesCollection(List<Rect> gridRects)
        {
            // Appends to VertLines and HorizonLines without clearing them, so both must be empty
            // on entry, as after construction or after the Clear calls in the template methods.
            if (gridRects.Count == 0)
            {
                throw new Exception(); //should never happen
            }

            List<LineData> vertLines = new List<LineData>();
            List<LineData> horizonLines = new List<LineData>();

            // Each rect contributes its left and right edges as vertical lines and its top and
            // bottom edges as horizontal lines, so a shared border appears once per grid touching
            // it.
            foreach (Rect r in gridRects)
            {
                LineData l1 = new LineData(r.TopLeft, r.BottomLeft);
                LineData l2 = new LineData(r.TopRight, r.BottomRight);
                vertLines.Add(l1);
                vertLines.Add(l2);

                LineData l3 = new LineData(r.TopLeft, r.TopRight);
                LineData l4 = new LineData(r.BottomLeft, r.BottomRight);
                horizonLines.Add(l3);
                horizonLines.Add(l4);
            }

            vertLines.Sort(vertGreater);
            horizonLines.Sort(horizGreater);

            // d is an element of the list and is grown in place by Union while the next line
            // starts on or inside it (tested with its P1); otherwise d is emitted and a new run
            // begins. Example with rects (0,0,960,1080) and (960,0,960,1080): verticals x0, x960,
            // x960, x1920 merge into three lines, and top edges 0..960 and 960..1920 merge because
            // (960,0) lies on the first, giving full-width lines at y0 and y1080.
            LineData d = vertLines[0];
            for (int i = 1; i < vertLines.Count; i++)
            {
                if (d.Contains(vertLines[i].P1))
                {
                    d.Union(vertLines[i]);
                }
                else
                {
                    m_VertLines.Add(d);
                    d = vertLines[i];
                }
            }
            // The last run is still open when the loop ends, so it is emitted here.
            m_VertLines.Add(d);

            d = horizonLines[0];
            for (int i = 1; i < horizonLines.Count; i++)
            {
                if (d.Contains(horizonLines[i].P1))
                {
                    d.Union(horizonLines[i]);
                }
                else
                {
                    m_HorizonLines.Add(d);
                    d = horizonLines[i];
                }
            }
            m_HorizonLines.Add(d);
        }

        //clear grids on display
        public void clear()
        {
            // Leaves exactly one grid that covers the whole display.
            dump();
            this.createTemplate(1, 1);
        }

        //create rectangular grid of specified size
        public void createTemplate(int rows, int columns)
        {
            // rows and columns must be positive; cells split DisplaySize evenly, e.g. 1920x1080
            // with 2 rows and 3 columns gives 640x540 cells. Both collections are cleared first
            // because initLinesCollection only appends.
            dump();

            VertLines.Clear();
            HorizonLines.Clear();
            Rects.Clear();

            Rect templ = new Rect(0, 0, DisplaySize.Width / columns, DisplaySize.Height / rows);
            List<Rect> rects = createTemplateRects(templ, rows, columns);

            initRectsCollection(rects);
            initLinesCollection(rects);
            dump();
            // SetGrids receives the rects only after both the lines and the grids have been
            // rebuilt from them.
            Interop.Nview.SetGrids(this.ParentDisplay.ParentDesktop.DesktopHandle, this.ParentDisplay.DisplayIdx, rects);
        }

        public void createTTemplate(bool left, bool half)
        {
            // Builds three grids: one column split into an upper and a lower half, and the rest of
            // the display as a single full-height grid. left puts the split column on the left
            // side; half makes it half the width instead of a third.
            VertLines.Clear();
            HorizonLines.Clear();
            Rects.Clear();

            List<Rect> rects = new List<Rect>();

            // Example for 1920x1080 with left and not half: columnWidth 640 and cH 540 give
            // (0,0,640,540), (0,540,640,540) and (640,0,1280,1080).
            double columnDivisor = half ? 2.0 : 3.0;
            double columnWidth = DisplaySize.Width / columnDivisor;
            double cH = DisplaySize.Height / 2;

            if (left)
            {
                rects.Add(new Rect(0,0,    columnWidth, cH));
                rects.Add(new Rect(0,cH,   columnWidth, cH));
                rects.Add(new Rect(columnWidth, 0, DisplaySize.Width - columnWidth, DisplaySize.Height));
            }
            else
            {
                rects.Add(new Rect(0, 0, DisplaySize.Width - columnWidth, DisplaySize.Height));
                rects.Add(new Rect(DisplaySize.Width - columnWidth, 0,   columnWidth, cH));
                rects.Add(new Rect(DisplaySize.Width - columnWidth, cH,  columnWidth, cH));
            }

            initRectsCollection(rects);
            initLinesCollection(rects);
            dump();
            Interop.Nview.SetGrids(this.ParentDisplay.ParentDesktop.DesktopHandle, this.ParentDisplay.DisplayIdx, rects);
        }

        /// <summary>
        /// Tiles rows times columns copies of rect, row by row from the origin, stepping by its
        /// width and height. Rect is a struct, so each Add stores the position at that moment and
        /// later changes to X and Y affect only the next cell.
        /// </summary>
        private List<Rect> createTemplateRects(Rect rect, int rows, int columns)
        {
            List<Rect> rects = new List<Rect>();
            
            double width = rect.Width;
            double height = rect.Height;

            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    rects.Add(rect);
                    rect.X += width;
                }

                rect.X = 0;
                rect.Y += height;
            }

            return rects;
        }

        //following are a series of methods for moving grid lines
        //and deleting grid lines by dragging; add and remove emulate so for the editing

        private void deleteConnectedVLines(double Y)
        {
            // Removes every vertical line with an end at Y, wherever it lies in X, and for each
            // recursively removes horizontal lines ending at its X, so a deleted border takes
            // along the borders that only met it. Recursion can shrink the list by several lines,
            // so i is clamped to Count before stepping: at i=4 with five lines, removing three in
            // total leaves Count 2 and the next i is 1. Each call removes its line before
            // recursing, so the recursion ends.
            for (int i = m_VertLines.Count-1; i >= 0; i = Math.Min(i, m_VertLines.Count) - 1)
            {
                LineData line = m_VertLines[i];
                if (line.Y1 == Y || line.Y2 == Y)
                {
                    m_VertLines.Remove(line);
                    deleteConnectedHLines(line.X1); //X1 == X2
                }
            }
        }

        private void deleteConnectedHLines(double X)
        {
            // Mirror of deleteConnectedVLines for horizontal lines that end at X.
            for (int i = m_HorizonLines.Count-1; i >= 0; i = Math.Min(i, m_HorizonLines.Count) - 1)
            {
                LineData line = m_HorizonLines[i];
                if (line.X1 == X || line.X2 == X)
                {
                    m_HorizonLines.Remove(line);
                    deleteConnectedVLines(line.Y1); //Y1 == Y2
                }
            }
        }

        /// <summary>
        /// Removes the line, cascades removal of lines that end on it, then rebuilds grids from
        /// what remains; an exception from createRectsFromLines is not caught here and leaves the
        /// lines already changed.
        /// </summary>
        internal void removeLine(LineData lineData)
        {
            if (lineData.isHorizontal())
            {
                this.m_HorizonLines.Remove(lineData);
                deleteConnectedVLines(lineData.Y1);
            }
            else
            {
                this.m_VertLines.Remove(lineData);
                deleteConnectedHLines(lineData.X1);
            }
            this.applyGridLines();

        }

        /// <summary>
        /// Rebuilds grids from the current lines and passes them to SetGrids; the lines themselves
        /// are not regenerated from the new rects. Too small grids or too many grids throw out of
        /// createRectsFromLines before m_Rects is touched.
        /// </summary>
        public void applyGridLines()
        {
            List<LineData> hLines = new List<LineData>(m_HorizonLines);
            List<LineData> vLines = new List<LineData>(m_VertLines);

            List<Rect> rects = createRectsFromLines(hLines, vLines);
            this.initRectsCollection(rects);

            Interop.Nview.SetGrids(ParentDisplay.ParentDesktop.DesktopHandle, ParentDisplay.DisplayIdx, rects);
        }

        /// <summary>
        /// Clips the stroke to the display, lets the insert helper stretch it to the borders around
        /// it, and returns false with lines and grids unchanged when no enclosing borders exist or
        /// the resulting grids break the size or count limits.
        /// </summary>
        internal bool addLine(Point p1, Point p2)
        {
            double dx = Math.Abs(p2.X - p1.X);
            double dy = Math.Abs(p2.Y - p1.Y);

            List<Rect> rects = new List<Rect>();
            LineData newLine = new LineData(p1, p2);
            Rect displayRect = new Rect() {X= 0, Y=0, Width = DisplaySize.Width, Height = DisplaySize.Height};
            
            newLine.clipTo(displayRect);

            try 
            {
                if (newLine.isHorizontal())
                {
                    // Rects are computed from the updated copy before the observable collection is
                    // replaced, so any throw leaves m_HorizonLines as it was.
                    List<LineData> updatedHLines = insertHLine(newLine);
                    List<LineData> copyVLines = new List<LineData>(this.m_VertLines);
                    rects = createRectsFromLines(updatedHLines, copyVLines);
                    m_HorizonLines.Clear();
                    foreach (LineData l in updatedHLines) { m_HorizonLines.Add(l); }
                }
                else if (newLine.isVertical())
                {
                    // Same order as the horizontal case: the new list is validated before
                    // m_VertLines is replaced.
                    List<LineData> copyHLines = new List<LineData>(this.m_HorizonLines);
                    List<LineData> updatedVLines = insertVLine(newLine);
                    rects = createRectsFromLines(copyHLines, updatedVLines);
                    m_VertLines.Clear();
                    foreach (LineData l in updatedVLines) { m_VertLines.Add(l); }
                }
            }
            catch (Exception)
            {
                return false;
            }

            this.initRectsCollection(rects);
            dump();
            Interop.Nview.SetGrids(ParentDisplay.ParentDesktop.DesktopHandle, ParentDisplay.DisplayIdx, rects);
            return true;
        }

        //Main grid editing algorythm; 
        //given field bounds and lists of vertical and horizontal lines creates a list
        //of rectangles corresponding to grids in the given field.
        //uses few simple heuristics so the created grids are well formed.
        public List<Rect> createRectsFromLines(List<LineData> hLines, List<LineData> vLines)
        {
            // Expects both lists sorted as VertLines and HorizonLines are. Each horizontal line
            // except the last is the top of a row of grids, walked left to right: the left edge is
            // the next vertical from vIdx that crosses it and runs below it, the bottom is the
            // first later horizontal that this vertical crosses and that reaches past it to the
            // right, and the right edge is the next such vertical. vIdx stays on the right edge,
            // which becomes the next left edge.
            List<Rect> gridRects = new List<Rect>();

            for (int h = 0; h < hLines.Count - 1; h++)
            {
                LineData hLine = hLines[h];

                Point topLeft = hLine.P1;
                int vIdx = 0;
                // Example: y0 and y1080 over 0..1920, y500 over 0..960, verticals x0, x960, x1920
                // over 0..1080. From y0 it yields (0,0,960,500) and (960,0,960,1080), because y500
                // ends at 960 and is skipped as a bottom there; from y500 it yields
                // (0,500,960,580) and stops at x960, the end of that line.
                while (topLeft.X < hLine.X2)
                {
                    Point bottomLeft = new Point();
                    for (; vIdx < vLines.Count; vIdx++)
                    {
                        LineData vLine = vLines[vIdx];
                        
                        // A vertical that ends at or above this line cannot bound a grid below it.
                        if (vLine.Y2 <= hLine.Y2)
                        {
                            continue;
                        }

                        if (!hLine.IntersectsWith(vLine))
                        {
                            continue;
                        }

                        for (int j = h + 1; j < hLines.Count; j++)
                        {
                            LineData hLine2 = hLines[j];

                            // The bottom edge must continue to the right of the left edge; a line
                            // ending on that edge belongs to the grid to its left.
                            if (hLine2.X2 <= vLine.X2)
                            {
                                continue;
                            }

                            if (!vLine.IntersectsWith(hLine2))
                            {
                                continue;
                            }

                            bottomLeft.X = vLine.X1;
                            bottomLeft.Y = hLine2.Y1;

                            break;
                        }

                        break;
                    }

                    Point topRight = new Point();
                    // Steps past the left edge so the search below finds the next vertical to the
                    // right.
                    vIdx++; 

                    for (; vIdx < vLines.Count; vIdx++)
                    {
                        LineData vLine = vLines[vIdx];
                        if (vLine.Y2 <= hLine.Y2)
                        {
                            continue;
                        }

                        if (!hLine.IntersectsWith(vLine))
                        {
                            continue;
                        }

                        topRight.X = vLine.X1;
                        topRight.Y = hLine.Y1;

                        break;

                    }

                    // A point whose edge was not found stays at (0,0), so the size computed here
                    // comes out zero or negative.
                    Rect rect = new Rect();
                    rect.X = topLeft.X;
                    rect.Y = topLeft.Y;
                    rect.Width = topRight.X - topLeft.X;
                    rect.Height = bottomLeft.Y - topLeft.Y;

                    // Throwing instead of returning a partial list lets addLine turn any violation
                    // into a false result.
                    if (rect.Width < Interop.Nview.NVIEW_MIN_GRID_EXTENT)
                    {
                        throw new Exception("min grid width");
                    }
                    if (rect.Height < Interop.Nview.NVIEW_MIN_GRID_EXTENT)
                    {
                        throw new Exception("min height");
                    }

                    gridRects.Add(rect);

                    // Tested after the Add, so the list may hold NVIEW_MAX_GRID_RECTS entries but
                    // not one more.
                    if (gridRects.Count > Interop.Nview.NVIEW_MAX_GRID_RECTS)
                    {
                        throw new Exception("max grid count exceeded");
                    }
                    
                    topLeft = topRight;
                }
            }

            return gridRects;
        }

        /// <summary>
        /// Moves a vertical line to newX, clamped to stay at least NVIEW_MIN_GRID_EXTENT from every
        /// vertical whose Y range overlaps it, then drags along the horizontal line ends lying on
        /// it. Only line coordinates change; rects and SetGrids are not updated here. Example:
        /// lines at 0, 960 and 1920 over the full height, moving 960 to within the minimum extent
        /// of 1920 puts it at 1920 minus that extent.
        /// </summary>
        internal void moveVLine(LineData vLine, double newX)
        {
            LineData movedLine = new LineData()
            {
                X1 = newX,
                Y1 = vLine.Y1,
                X2 = newX,
                Y2 = vLine.Y2
            };

            int i;
            for (i = 0; i < this.m_VertLines.Count; i++)
            {// compare against the vlines left of this one and find the neighbors with the y range intersection. 
                LineData line = m_VertLines[i];
                // vLine is found by its X rather than by reference, so the scan stops at the first
                // line with that X; the sort order guarantees the lines before it lie to the left.
                if (vLine.X1 == line.X1)
                {// lines right of this one are checked below
                    i++;
                    break;
                }

                double dist = movedLine.X1 - line.X1;
                if (line.YRangeOverlaps(movedLine))
                {
                    if (dist < Interop.Nview.NVIEW_MIN_GRID_EXTENT || dist < 0)
                    {
                        movedLine.X1 = line.X1 + Interop.Nview.NVIEW_MIN_GRID_EXTENT;
                        movedLine.X2 = movedLine.X1;
                    }
                }
            }

            // Scans the lines after vLine; the first too-close overlapping one clamps and ends the
            // scan, so a right-side clamp overrides any left-side clamp.
            for (; i < m_VertLines.Count; i++)
            {
                LineData line2 = m_VertLines[i];

                double dist2 = line2.X1 - movedLine.X1;
                if (line2.YRangeOverlaps(movedLine))
                {
                    if (dist2 < Interop.Nview.NVIEW_MIN_GRID_EXTENT || dist2 < 0)
                    {
                        movedLine.X1 = line2.X1 - Interop.Nview.NVIEW_MIN_GRID_EXTENT;
                        movedLine.X2 = movedLine.X1;
                        break;
                    }
                }
            }

            // Horizontal ends lying on the old position of vLine move with it, at most one end per
            // line; the first and last horizontal lines are left alone.
            for (i = 1; i < m_HorizonLines.Count - 1; i++)
            {
                if (vLine.Contains(m_HorizonLines[i].P1))
                {
                    m_HorizonLines[i].X1 = movedLine.X1;
                }
                else if (vLine.Contains(m_HorizonLines[i].P2))
                {
                    m_HorizonLines[i].X2 = movedLine.X2;
                }
            }

            // vLine is updated last so the Contains checks above still test its old X.
            vLine.X1 = movedLine.X1;
            vLine.X2 = movedLine.X2;

            return;
        }

        /// <summary>
        /// Mirror of moveVLine along Y: clamps against horizontal lines whose X ranges overlap,
        /// then moves the ends of vertical lines lying on the old position, skipping the first and
        /// last vertical lines; rects are not rebuilt here.
        /// </summary>
        internal void moveHLine(LineData hLine, double newY)
        {
            LineData movedLine = new LineData()
            {
                X1 = hLine.X1,
                Y1 = newY,
                X2 = hLine.X2,
                Y2 = newY
            };

            int i;
            for (i = 0; i < this.m_HorizonLines.Count; i++)
            {
                LineData line = m_HorizonLines[i];

                if (hLine.Y1 == line.Y1)
                {// lines below this one are checked below
                    i++;
                    break;
                }

                if (!line.XRangeOverlaps(movedLine))  // compare against the hlines above and find the neighbors with the x range intersection. 
                    continue;

                double dist = movedLine.Y1 - line.Y1;

                if (dist < Interop.Nview.NVIEW_MIN_GRID_EXTENT || dist < 0)
                {
                    movedLine.Y1 = line.Y1 + Interop.Nview.NVIEW_MIN_GRID_EXTENT;
                    movedLine.Y2 = movedLine.Y1;
                }
            }

            for (; i < m_HorizonLines.Count; i++)
            {
                LineData line2 = m_HorizonLines[i];

                if (line2.XRangeOverlaps(movedLine))
                {
                    double dist2 = line2.Y1 - movedLine.Y1;

                    if (dist2 < Interop.Nview.NVIEW_MIN_GRID_EXTENT || dist2 < 0)
                    {
                        movedLine.Y1 = line2.Y1 - Interop.Nview.NVIEW_MIN_GRID_EXTENT;
                        movedLine.Y2 = movedLine.Y1;
                        break;
                    }
                }
            }

            for (i = 1; i < m_VertLines.Count - 1; i++)
            {
                if (hLine.Contains(m_VertLines[i].P1))
                {
                    m_VertLines[i].Y1 = movedLine.Y1;
                }
                else if (hLine.Contains(m_VertLines[i].P2))
                {
                    m_VertLines[i].Y2 = movedLine.Y1;
                }
            }

            // Updated last so the Contains checks above match the old Y.
            hLine.Y1 = movedLine.Y1;
            hLine.Y2 = movedLine.Y1;

            return;
        }

        //helper; convert gridCollection rect to rect
        private List<Rect> getRectsFromCollection()
        {
            List<Rect> rects = new List<Rect>();
            foreach (GridRect r in m_Rects)
            {
                rects.Add(r.rect);
            }

            return rects;
        }

        //helper; inserts horizontal line newHLine to a list of horizontal lines
        private List<LineData> insertHLine(LineData newHLine)
        {
            // Returns a new list with newHLine stretched and inserted; m_HorizonLines is not
            // touched. The left end snaps to the rightmost vertical at or left of its start whose
            // Y range strictly contains its Y, the right end to the leftmost such vertical at or
            // right of its end. Any missing border throws, which addLine reports as false.
            bool exit = false;
            double X1 = 0;

            //find left end of the new line
            for (int i = this.m_VertLines.Count - 1; i >= 0; i--)
            {
                LineData line = m_VertLines[i];
                // Strict Y bounds mean a stroke at the top or bottom end of a vertical finds no
                // enclosing border. Example: verticals x0, x960, x1920 over 0..1080 and a stroke
                // from (100,500) to (800,500) give a line from 0 to 960.
                if (line.X1 <= newHLine.X1 && (newHLine.Y1 > line.Y1 && newHLine.Y1 < line.Y2))
                {
                    exit = true;
                    X1 = line.X1;
                    break;
                }   
            }
            if (!exit)
            {
                throw new Exception();
            }

            //find right end of the new line
            exit = false;
            for (int i = 0; i < this.m_VertLines.Count; i++)
            {
                LineData line = m_VertLines[i];
                if (line.X1 >= newHLine.X2 && (newHLine.Y1 > line.Y1 && newHLine.Y1 < line.Y2))
                {
                    exit = true;
                    newHLine.X1 = X1;
                    newHLine.X2 = line.X1;
                    break;
                }
            }
            if (!exit)
            {
                throw new Exception();
            }

            //compose updated HLines collection
            exit = false;
            List<LineData> newList = new List<LineData>();
            // Inserted just before the first line with a greater Y, after any lines with equal Y;
            // when no line lies lower the insert fails.
            for (int i = 0; i < this.m_HorizonLines.Count; i++)
            {
                if (m_HorizonLines[i].Y1 > newHLine.Y1 && !exit)
                {
                    newList.Add(newHLine);
                    exit = true;
                }
                newList.Add(m_HorizonLines[i]);
            }
            if (!exit)
            {
                throw new Exception();
            }

            return newList;
        }

        //helper inserts vertical line; see insertHLine above
        private List<LineData> insertVLine(LineData newVLine)
        {
            // Same as insertHLine with the axes swapped: the top snaps to a horizontal above, the
            // bottom to one below, and the line goes before the first vertical with a greater X.
            bool exit = false;
            double Y1 = 0;

            for (int i = this.m_HorizonLines.Count - 1; i >= 0; i--)
            {
                LineData line = m_HorizonLines[i];
                if (line.Y1 <= newVLine.Y1 && (newVLine.X1 > line.X1 && newVLine.X1 < line.X2))
                {
                    exit = true;
                    Y1 = line.Y1;
                    break;
                }
            }
            if (!exit)
            {
                throw new Exception();
            }

            exit = false;
            for (int i = 0; i < this.m_HorizonLines.Count; i++)
            {
                LineData line = m_HorizonLines[i];
                if (line.Y1 >= newVLine.Y2 && (newVLine.X1 > line.X1 && newVLine.X1 < line.X2))
                {
                    exit = true;
                    newVLine.Y1 = Y1;
                    newVLine.Y2 = line.Y1;
                    break;
                }
            }
            if (!exit)
            {
                throw new Exception();
            }

            exit = false;
            List<LineData> newList = new List<LineData>();
            for (int i = 0; i < this.m_VertLines.Count; i++)
            {
                if (m_VertLines[i].X1 > newVLine.X1 && !exit)
                {
                    exit = true;
                    newList.Add(newVLine);
                }
                newList.Add(m_VertLines[i]);
            }
            if (!exit)
            {
                throw new Exception();
            }

            return newList;
        }

        //helper, used for debugging
        private void dump()
        {
        }

        //these 4 helpers are for traversal grid building

        private bool isHorizontalNeighbour(Rect r1, Rect r2, ref Rect intersectLine)
        {
            // Detects two grids side by side and returns in intersectLine a strip 1 wide along
            // their shared border segment; X left at 0 serves as the mark for no shared edge.
            intersectLine.X = 0;
            intersectLine.Width = 1;
            if (r1.Left == r2.Right)
            {
                intersectLine.X = r1.Left;
            }
            if (r1.Right == r2.Left)
            {
                intersectLine.X = r1.Right;
            }
            if (intersectLine.Left != 0)
            {
                // The Y ranges must overlap by more than a point, and that overlap becomes the
                // strip's Y and Height, e.g. (0,0,960,1080) and (960,0,960,540) give
                // (960,0,1,540).
                if (r1.Top < r2.Bottom && r1.Bottom > r2.Top)
                {
                    intersectLine.Y = Math.Max(r1.Top, r2.Top);
                    intersectLine.Height = Math.Min(r1.Bottom, r2.Bottom) - intersectLine.Top;
                    return true;
                }
            }
            return false;
        }

        private bool isVerticalNeighbour(Rect r1, Rect r2, ref Rect intersectLine)
        {
            // Counterpart for grids stacked vertically: a strip 1 high along the shared horizontal
            // border, with Y left at 0 meaning none.
            intersectLine.Y = 0;
            intersectLine.Height = 1;
            if (r1.Top == r2.Bottom)
            {
                intersectLine.Y = r1.Top;
            }
            if (r1.Bottom == r2.Top)
            {
                intersectLine.Y = r1.Bottom;
            }

            if (intersectLine.Top != 0)
            {
                if (r1.Left < r2.Right && r1.Right > r2.Left)
                {
                    intersectLine.X = Math.Max(r1.Left, r2.Left);
                    intersectLine.Width = Math.Min(r1.Right, r2.Right) - intersectLine.Left;
                    return true;
                }
            }

            return false;
        }

        private bool containsPrecise(Rect r, Point p)
        {
            // Inclusive on every edge, so a grid whose border or corner passes through p counts.
            if (p.X >= r.Left && p.X <= r.Right && p.Y >= r.Top && p.Y <= r.Bottom)
            {
                return true;
            }
            return false;
        }

        //create list of traversal grid rectangles
        private void initTraversalRectsCollection()
        {
            // Builds one traversal rect per pair of adjacent grids whose shared border is at least
            // 70 long, plus, for each end of that border lying in a third grid, a larger rect
            // covering that grid too; index numbers all entries from 0 in creation order.
            m_TraversalGridRects.Clear();

            // A single grid has no neighbours to traverse to.
            if (m_Rects.Count <= 1)
            {
                return;
            }

            int index = 0;

            for (int i = 0; i < m_Rects.Count; i++)
            {
                Rect r1 = m_Rects[i].rect;
                for (int j = i + 1; j < m_Rects.Count; j++)
                {
                    Rect r2 = m_Rects[j].rect;

                    Rect intersectLine = new Rect(); //holds common bounding line between the rects
                    if (isHorizontalNeighbour(r1, r2, ref intersectLine))
                    {
                        // The hot spot is inset 30 at each end, so 70 keeps its height at least
                        // 10; a shorter border would give a negative height, which the Rect
                        // constructor rejects.
                        if (intersectLine.Height < 70)
                        {
                            continue;
                        }
                        TraversalGridRect tgr = new TraversalGridRect();
                        Rect unionRect = r1;

                        unionRect.Union(r2);
                        tgr.rect = unionRect;
                        // Hot spot is a band 60 wide centred on the border. Example: grids
                        // (0,0,960,1080) and (960,0,960,1080) give union (0,0,1920,1080) and hot
                        // spot (930,30,60,1020).
                        Rect hotRect = new Rect(intersectLine.Left - 30, intersectLine.Top + 30, 60, intersectLine.Height - 60);
                        tgr.hotSpotRect = hotRect;

                        tgr.index = index++;
                        m_TraversalGridRects.Add(tgr);

                        // The first other grid containing the border's upper end is merged in,
                        // with a 60x60 hot spot centred on that corner.
                        Point pUpper = new Point(intersectLine.Left, intersectLine.Top);
                        for (int k = 0; k < m_Rects.Count; k++)
                        {
                            if (k == i || k == j)
                            {
                                continue; //skip neighbours
                            }
                            Rect r3 = m_Rects[k].rect;
                            if (containsPrecise(r3, pUpper))
                            {
                                TraversalGridRect tgr2 = new TraversalGridRect();
                                unionRect.Union(r3);
                                tgr2.rect = unionRect;
                                Rect hotRect2 = new Rect(pUpper.X - 30, pUpper.Y - 30, 60, 60);
                                tgr2.hotSpotRect = hotRect2;

                                tgr2.index = index++;
                                m_TraversalGridRects.Add(tgr2);
                                break;
                            }
                        }
                        Point pLower = new Point(intersectLine.Left, intersectLine.Bottom);
                        for (int k = 0; k < m_Rects.Count; k++)
                        {
                            if (k == i || k == j)
                            {
                                continue; //skip neighbours
                            }
                            Rect r3 = m_Rects[k].rect;
                            if (containsPrecise(r3, pLower))
                            {
                                TraversalGridRect tgr2 = new TraversalGridRect();
                                // unionRect is not reset, so this entry also covers any grid
                                // merged at the upper end and can span four grids.
                                unionRect.Union(r3);
                                tgr2.rect = unionRect;
                                Rect hotRect2 = new Rect(pLower.X - 30, pLower.Y - 30, 60, 60);
                                tgr2.hotSpotRect = hotRect2;

                                tgr2.index = index++;
                                m_TraversalGridRects.Add(tgr2);
                                break;
                            }
                        }
                    }
                    else if (isVerticalNeighbour(r1, r2, ref intersectLine))
                    {
                        // Same rules for stacked grids: the hot spot is a band 60 high across the
                        // border, inset 30 from each side, and its left and right ends are tested
                        // for a third grid.
                        if (intersectLine.Width < 70)
                        {
                            continue;
                        }
                        TraversalGridRect tgr = new TraversalGridRect();
                        Rect unionRect = r1;

                        unionRect.Union(r2);
                        tgr.rect = unionRect;

                        Rect hotRect = new Rect(intersectLine.Left + 30, intersectLine.Top - 30, intersectLine.Width - 60, 60);
                        tgr.hotSpotRect = hotRect;

                        tgr.index = index++;
                        m_TraversalGridRects.Add(tgr);

                        Point pLeft = new Point(intersectLine.Left, intersectLine.Top);
                        for (int k = 0; k < m_Rects.Count; k++)
                        {
                            if (k == i || k == j)
                            {
                                continue; //skip neighbours
                            }
                            Rect r3 = m_Rects[k].rect;
                            if (containsPrecise(r3, pLeft))
                            {
                                TraversalGridRect tgr2 = new TraversalGridRect();
                                unionRect.Union(r3);
                                tgr2.rect = unionRect;

                                Rect hotRect2 = new Rect(pLeft.X - 30, pLeft.Y - 30, 60, 60);
                                tgr2.hotSpotRect = hotRect2;
                                tgr2.index = index++;
                                m_TraversalGridRects.Add(tgr2);
                                break;
                            }
                        }

                        Point pRight = new Point(intersectLine.Right, intersectLine.Top);
                        for (int k = 0; k < m_Rects.Count; k++)
                        {
                            if (k == i || k == j)
                            {
                                continue; //skip neighbours
                            }
                            Rect r3 = m_Rects[k].rect;
                            if (containsPrecise(r3, pRight))
                            {
                                TraversalGridRect tgr2 = new TraversalGridRect();
                                unionRect.Union(r3);
                                tgr2.rect = unionRect;

                                Rect hotRect2 = new Rect(pRight.X - 30, pRight.Y - 30, 60, 60);
                                tgr2.hotSpotRect = hotRect2;
                                tgr2.index = index++;
                                m_TraversalGridRects.Add(tgr2);
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
