/*
 * Wraps one WPF Line shape for a grid line.
 */
using System.Windows.Shapes;

namespace cyvoRio
{
    public class NViewGridLineData
    {
        public Line GridLine { get; set; }
    }

}
