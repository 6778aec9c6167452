using System.Collections.ObjectModel;
using System.Windows;

namespace cyvoRio
{
    /// <summary>
    /// One display of a desktop. DisplayRect is relative to the desktop's top-left; grid lines and
    /// grid rectangles are relative to the display itself.
    /// </summary>
    public class NViewDisplayData
    {
        public NViewDisplayData()
        {
            GridLines = new ObservableCollection<NViewGridLineData>();
            Grids = new ObservableCollection<NViewGridData>();
            AppWindows = new ObservableCollection<WindowData>();
        }

        public uint DesktopHandle { get; set; }
        public uint DisplayIdx { get; set; }
        public string MonitorName { get; set; }
        public Rect DisplayRect { get; set; }

        public ObservableCollection<NViewGridLineData> GridLines { get; private set; }
        public ObservableCollection<NViewGridData> Grids { get; private set; }
        public ObservableCollection<WindowData> AppWindows { get; private set; }
    }
}
