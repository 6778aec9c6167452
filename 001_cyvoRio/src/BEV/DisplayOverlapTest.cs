/*
 * Measures how a rectangle overlaps a set of displays, and moves it back onto a display when
 * needed. The constructor adds up the fraction of the rectangle's area that falls inside each
 * display's full rectangle and inside its work rectangle, and it records the work rectangle of the
 * display with the largest share. moveRectInsideMaxOverlapRect then uses that recorded rectangle.
 * It must therefore be called on an instance built from the same displays and rectangle.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace BEV
{
    class DisplayOverlapTest
    {
        public double totalWorkRectOverlapPercentage = 0.0;
        public double totalOverlapPercentage = 0.0;
        public double maxOverlapPercentage = 0.0;
        public Rect maxOverlapDisplayRect;

        public DisplayOverlapTest(ObservableCollection<Display> displays, Rect r)
        {
            double percentage;
            double rectArea;

            // Each overlap is divided by this area to give a fraction of the rectangle. Example: a
            // 200x100 rectangle split evenly across two displays gives 0.5 for each, a total of
            // 1.0, and the first display as the maximum, since a tie does not replace it.
            rectArea = r.Width * r.Height;
            foreach( Display disp in displays)
            {
                if( disp.Rectangle.IntersectsWith(r))
                {
                    Rect intersection = r;

                    //find full rect overlap area
                    intersection.Intersect(disp.Rectangle);
                    percentage = (intersection.Width * intersection.Height) / rectArea;
                    if( percentage > maxOverlapPercentage)
                    {
                        maxOverlapPercentage = percentage;
                        maxOverlapDisplayRect = disp.WorkRectangle;
                    }
                    totalOverlapPercentage += percentage;
                    
                    // find workrect overlap area
                    if( disp.WorkRectangle.IntersectsWith(r))
                    {
                        intersection = r;
                        intersection.Intersect(disp.WorkRectangle);
                        percentage = (intersection.Width * intersection.Height) / rectArea;
                        totalWorkRectOverlapPercentage += percentage;
                    }                    
                }
            }
        }

        /// <summary>
        /// Rect.Contains counts points on the edge, so a top-left corner lying exactly on a display
        /// border counts as inside.
        /// </summary>
        public bool bRectTopIntersectsDesktop(ObservableCollection<Display> displays, Rect r)
        {
            // find window's top-left point
            Point topLeftPoint = new Point(r.Left, r.Top);

            foreach (Display disp in displays)
            {
                if( disp.Rectangle.Contains(topLeftPoint) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns r unchanged unless window spanning prevention is on or r's top-left lies outside
        /// every display. The method also widens the maxOverlapDisplayRect field itself, so each
        /// further call on the same instance widens it again.
        /// </summary>
        public Rect moveRectInsideMaxOverlapRect(ObservableCollection<Display> displays, Rect r, int transparentBorderLeft, int transparentBorderTop, int transparentBorderRight, int transparentBorderBottom)
        {
            /* cannot move windows outside of display boundaries */
            if (cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.WindowSpanningPreventionEnabled ||
                    !bRectTopIntersectsDesktop(displays, r))
            {
                /* windows should not go all the way to the desktop link, make the available size larger to compensate */
                maxOverlapDisplayRect.X -= transparentBorderLeft;
                maxOverlapDisplayRect.Width += (transparentBorderLeft + transparentBorderRight);
                maxOverlapDisplayRect.Y -= transparentBorderTop;
                maxOverlapDisplayRect.Height += (transparentBorderTop + transparentBorderBottom);

                Vector offsetVector;

                /* offset from right and bottom edge of its rectangle */
                offsetVector = r.BottomRight - maxOverlapDisplayRect.BottomRight;

                // Only overshoot past the right or bottom edge counts here. Example: a target of
                // (0,0,1000,800) and r at (900,700) with size 200x200 give (100,100), so r moves
                // to (800,600).
                offsetVector.X = Math.Max(0, offsetVector.X);
                offsetVector.Y = Math.Max(0, offsetVector.Y);

                if (cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.WindowSpanningPreventionEnabled)
                {
                    r.Offset(-offsetVector);
                }

                /* offset from top and left edge of its rectangle */
                offsetVector = r.TopLeft - maxOverlapDisplayRect.TopLeft;

                // Only overshoot past the left or top edge is kept, as a negative amount.
                // Offsetting by its negation moves r back in. Example: r at (-50,-30) moves by
                // (50,30).
                offsetVector.X = Math.Min(0, offsetVector.X);
                offsetVector.Y = Math.Min(0, offsetVector.Y);
                if (!cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.WindowSpanningPreventionEnabled)
                {
                    offsetVector.X = 0; // this prevents going off the left-most display and onto the work/desktop 
                }

                r.Offset(-offsetVector);
                if (cyvoRio.MainWindow.getMainWindow().ViewModel.GeneralData.WindowSpanningPreventionEnabled)
                {
                    // Clips r to the target rectangle, which can shrink a window that is larger
                    // than the display.
                    r.Intersect(maxOverlapDisplayRect);
                }
            }
            return r;
        }
    }
}
