/*
 * Data holder for a rectangle with its hot-spot area and an index.
 */
using System.Windows;

namespace BEV
{
    public class TraversalGridRect
    {
        public Rect rect { get; set; }
        public Rect hotSpotRect { get; set; }
        public int index { get; set; }
    }
}
