/*
 * LineData is a segment with change notification whose constructor normalizes vertical and
 * horizontal input so X1<=X2 and Y1<=Y2, and the grid editor's containment, union, crossing,
 * overlap and clipping tests rely on that order. Switcher keeps a cursor of a display index and a
 * window index into that display's _windows list: updateAltTabWindowList places it on the current
 * window, moveNextWindowToTop advances it with wraparound across displays, and moveWindowToTop
 * raises the window under it.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using System.Linq;
using System.Collections.ObjectModel;

namespace BEV
{
    public class LineData : INotifyPropertyChanged
    {
        private double x1;
        private double y1;
        private double x2;
        private double y2;

        /// <summary>
        /// Straight input is reordered so P1 is the top or left end, e.g. (5,100),(5,20) becomes
        /// X1=X2=5, Y1=20, Y2=100; a zero-length pair takes the vertical branch and any other pair
        /// keeps its given order.
        /// </summary>
        public LineData(Point a, Point b)
        {
            if (a.X == b.X)
            {//vertical line
                X1 = X2 = a.X;
                Y1 = Math.Min(a.Y, b.Y);
                Y2 = Math.Max(a.Y, b.Y);
            }
            else if (a.Y == b.Y)
            {//horizontal line
                X1 = Math.Min(a.X, b.X);
                X2 = Math.Max(a.X, b.X);
                Y1 = Y2 = a.Y;
            }
            else
            {
                X1 = a.X;
                Y1 = a.Y;
                X2 = b.X;
                Y2 = b.Y;
            }
        }

        public LineData()
        {
        }

        public Point P1
        {
            get { return new Point(X1, Y1); }
        }
        public Point P2
        {
            get { return new Point(X2, Y2); }
        }

        public double X1 
        { 
            get 
            {
                return x1;                 
            }
            set
            {
                // Every assignment raises PropertyChanged, even with an unchanged value, so
                // listeners see each edit made by moveVLine or moveHLine.
                x1 = value;
                OnPropertyChanged("X1");
            }

        }

        public double Y1
        {
            get
            {
                return y1;
            }
            set
            {
                y1 = value;
                OnPropertyChanged("Y1");
            }
        }
        public double X2
        {
            get
            {
                return x2;
            }
            set
            {
                x2 = value;
                OnPropertyChanged("X2");
            }
        }
        public double Y2
        {
            get
            {
                return y2;
            }
            set
            {
                y2 = value;
                OnPropertyChanged("Y2");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public override string ToString()
        {
            return string.Format("Line: P1({0}, {1})  P2({2}, {3})", this.X1, this.Y1, this.X2, this.Y2);
        }

        internal bool Contains(Point p)
        {
            // Bounding-box test, inclusive at both ends; it matches points on a straight line only
            // because the coordinates are normalized.
            if (p.X >= X1 && p.X <= X2 && p.Y >= Y1 && p.Y <= Y2)
            {
                return true;
            }
            return false;
        }

        public bool isVertical()
        {
            return X1 == X2;
        }

        public bool isHorizontal()
        {
            return Y1 == Y2;
        }

        //mutate this line so it covers other line as well as original area
        //lines must be vertical or horizontal
        internal void Union(LineData other)
        {
            // Extends only along the line's own axis and keeps the other coordinate; a zero-length
            // line counts as vertical here.
            if (isVertical())
            {
                Y1 = Math.Min(other.Y1, Y1);
                Y2 = Math.Max(other.Y2, Y2);
            }
            else
            {
                X1 = Math.Min(other.X1, X1);
                X2 = Math.Max(other.X2, X2);
            }
        }

        //is lines are not parallel and appear in sequence A B good
        //if lines are parallel then not so good
        internal bool IntersectsWith(LineData other)
        {
            // Only perpendicular pairs are accepted, with inclusive ends, so a T-junction or a
            // shared corner counts as crossing; parallel lines throw InvalidOperationException.
            if (isVertical() && other.isHorizontal())
            {
                if (other.X1 <= X1 && X1 <= other.X2 &&
                    Y1 <= other.Y1 && other.Y1 <= Y2)
                {
                    return true;
                }
                return false;
            }

            if (isHorizontal() && other.isVertical())
            {
                if (other.Y1 <= Y1 && Y1 <= other.Y2 &&
                    X1 <= other.X1 && other.X1 <= X2)
                {
                    return true;
                }
                return false;
            }

            throw new InvalidOperationException();
        }

        //checks y ranges, so can be used for vertical lines in checking intersection range with horizontal ones
        public bool YRangeOverlaps(LineData other)
        {
            // Strict, so ranges that merely touch, such as 0..540 and 540..1080, do not overlap
            // and lines stacked end to end do not clamp each other in moveVLine.
            if (Y1 >= other.Y2 || other.Y1 >= Y2)
            {
                return false;
            }
            return true;
        }

        //analog of YRangeOverlaps for horizontal lines
        internal bool XRangeOverlaps(LineData other)
        {
            if (X1 >= other.X2 || other.X1 >= X2)
            {
                return false;
            }
            return true;
        }

        //applied display rectangle (grid field bounds) to possibly cut edge lines for well-formed grid rectangles.
        //may not be sufficient for some highly crafted grid configurations
        internal void clipTo(Rect rect)
        {
            // Only the end outside rect is pulled in; a line with both ends outside is left
            // unchanged. Example: (100,500)-(2500,500) in a 1920x1080 rect becomes
            // (100,500)-(1920,500).
            if (rect.Contains(P1) && rect.Contains(P2))
            {// both endpoints are within rect - line is inside rect; unmodified
                return;
            }
            else if(rect.Contains(P1) && ! rect.Contains(P2))
            {
                X2 = Math.Min(X2, rect.Right);
                Y2 = Math.Min(Y2, rect.Bottom);
            }
            else if (rect.Contains(P2) && ! rect.Contains(P1))
            {
                X1 = Math.Max(X1, rect.Left);
                Y1 = Math.Max(Y1, rect.Top);
            }
        }
    }

    internal class Switcher
    {
        /// <summary>
        /// Cursor: index into desktop.Displays and index into that display's _windows list.
        /// </summary>
        int currentAltTabDisplay = 0;
        int currentWindowIdx = 0;
        Desktop desktop;

        public Switcher(Desktop _desktop)
        {
            this.desktop = _desktop;
        }

        public void updateAltTabWindowList()
        {
            // Scans displays in order for the window current in WindowsView; the window index
            // restarts for each display, so a window not found leaves the cursor at (0,0).
            this.currentAltTabDisplay = 0;
            this.currentWindowIdx = 0;

            ObservableCollection<Display> displays = this.desktop.Displays;

            bool found = false;
            foreach (Display d in displays)
            {
                foreach (WindowViewModel tw in d._windows)
                {
                    if (this.desktop.WindowsView.CurrentItem == tw)
                    {
                        found = true;
                        break;
                    }
                    this.currentWindowIdx++;
                }

                if (found) break;

                this.currentWindowIdx = 0;
                this.currentAltTabDisplay++;
            }
            if (!found)
            {
                this.currentAltTabDisplay = 0;
            }
        }

        public void moveNextWindowToTop()
        {
            if (this.desktop.Windows.Count == 0) return;

            // Only moves the cursor; displays without enough windows are skipped. Example with
            // displays holding 2 and 3 windows: (0,1) moves to (1,0) and (1,2) wraps to (0,0).
            this.currentWindowIdx++;
            ObservableCollection<Display> displays = this.desktop.Displays;
            while (this.currentWindowIdx >= displays[this.currentAltTabDisplay]._windows.Count)
            {
                this.currentAltTabDisplay++;
                this.currentAltTabDisplay %= displays.Count;
                this.currentWindowIdx = 0;
            }
        }
        public void moveWindowToTop()
        {
            if (this.desktop.Windows.Count == 0) return;

            ObservableCollection<Display> displays = this.desktop.Displays;
            // Does nothing when the cursor lies past the end of that display's window list.
            if (displays[this.currentAltTabDisplay]._windows.Count > this.currentWindowIdx)
            {
                WindowViewModel wvm = displays[this.currentAltTabDisplay]._windows[this.currentWindowIdx];
                this.desktop.moveWindowToTop(wvm, true);
            }
        }
    }
}
