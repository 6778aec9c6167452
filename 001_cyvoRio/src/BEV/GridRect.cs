/*
 * Data holder for a named grid rectangle, its label area and monitor grid id.
 */
using System.Windows;

namespace BEV
{
    public class GridRect
    {
        public Rect rect { get; set; }
        public Rect LabelRect { get; set; }
        public string Name { get; set; }
        public uint MonGridId { get; set; }
    }
}
