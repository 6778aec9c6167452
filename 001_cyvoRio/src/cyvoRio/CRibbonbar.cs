/*
 * Moves a horizontally scrolling ribbon between stops at the edges of its Grid children, or by
 * whole pages. Each scroll call first rebuilds the stops from the current child widths. It then
 * jumps to the nearest stop that lies strictly before or after the current offset. Stops are
 * running sums of Grid widths, capped at the scrollable width.
 */
namespace cyvoRio
{
    using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    
    class CRibbonbar
    {
        /// <summary>
        /// A sorted set with no duplicates, so all sums capped at ScrollableWidth merge into one
        /// stop and index order is ascending offset.
        /// </summary>
        private SortedSet<double> RibbonbarTabstops = null;
        private ScrollViewer Ribbonbar = null;
        private StackPanel RibbonbarStackpanel = null;

        public CRibbonbar(ScrollViewer svRibbonbar, StackPanel spRibbonbarStackpanel)
        {
            this.Ribbonbar = svRibbonbar;
            this.RibbonbarStackpanel = spRibbonbarStackpanel;
            this.RibbonbarTabstops = new SortedSet<double>();
        }

        /// <summary>
        /// Example: Grids 100 and 150 wide with ScrollableWidth 200 give stops {0, 100, 200},
        /// because the sum of 250 is capped at 200. Children that are not Grids add no width and no
        /// stop.
        /// </summary>
        private void UpdateRibbonbarTabstops()
        {
            this.RibbonbarTabstops.Clear();
            double dAccum = 0.0;
            this.RibbonbarTabstops.Add(dAccum);
            foreach (FrameworkElement c in this.RibbonbarStackpanel.Children)
            {
                if (c is Grid)
                {
                    dAccum += c.ActualWidth;
                    if (dAccum > this.Ribbonbar.ScrollableWidth)
                        dAccum = this.Ribbonbar.ScrollableWidth;
                    this.RibbonbarTabstops.Add(dAccum);
                }
            }
        }

        public void ScrollRibbonLeft()
        {
            this.UpdateRibbonbarTabstops();
            // Walking down from the largest stop makes the first match the nearest stop left of
            // the offset; at offset 0 nothing matches and the view stays put.
            for (int i = this.RibbonbarTabstops.Count - 1; i >= 0; i--)
            {
                if (this.RibbonbarTabstops.ElementAt<double>(i) < this.Ribbonbar.HorizontalOffset)
                {
                    this.Ribbonbar.ScrollToHorizontalOffset(this.RibbonbarTabstops.ElementAt(i));
                    return;
                }
            }
        }

        public void ScrollRibbonRight()
        {
            this.UpdateRibbonbarTabstops();
            // The ascending walk finds the nearest stop to the right; once the offset reaches the
            // last stop, nothing matches.
            for (int i = 0; i < this.RibbonbarTabstops.Count; i++)
            {
                if (this.RibbonbarTabstops.ElementAt<double>(i) > this.Ribbonbar.HorizontalOffset)
                {
                    this.Ribbonbar.ScrollToHorizontalOffset(this.RibbonbarTabstops.ElementAt(i));
                    return;
                }
            }
        }

        /// <summary>
        /// Paging is left to ScrollViewer, which moves by the viewport width and ignores the stops.
        /// </summary>
        public void PageRibbonLeft()
        {
            Ribbonbar.PageLeft();
        }
        public void PageRibbonRight()
        {
            Ribbonbar.PageRight();
        }
    }
}
