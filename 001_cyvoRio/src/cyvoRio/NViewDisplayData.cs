using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BEV;
using Interop;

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

        /// <summary>
        /// Rebuilds Grids from GridLines; on an error Grids stay as they are.
        /// </summary>
        public void UpdateGridDataFromGridLineData()
        {
            validateGridRectConstraints(GridLines, true);
        }

        /// <summary>
        /// Valid when the lines divide the display into grids that are each at least
        /// NVIEW_MIN_GRID_EXTENT wide and high, and no more than NVIEW_MAX_GRID_RECTS of them. With
        /// apply, valid lines also become Grids.
        /// </summary>
        public uint validateGridRectConstraints(ObservableCollection<NViewGridLineData> newGridLines, bool apply)
        {
            List<Rect> rects;
            if (createGridRects(newGridLines.Select(toLineData), DisplayRect.Size, out rects) != (uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE)
            {
                return (uint)GridRectConstraintCode.NvDal_GridRect_Invalid;
            }
            if (apply)
            {
                setGrids(rects);
            }
            return (uint)GridRectConstraintCode.NvDal_GridRect_Valid;
        }

        /// <summary>
        /// Turns the grid lines of a display of the given size into grid rectangles with BEV's
        /// grid algorithm, which wants the display border among the lines and each kind sorted:
        /// horizontal ones by Y then X, the others by X then Y. Returns a GridEditConstraintCode;
        /// rects is null on an error.
        /// </summary>
        internal static uint createGridRects(IEnumerable<LineData> gridLines, Size size, out List<Rect> rects)
        {
            double width = size.Width;
            double height = size.Height;

            List<LineData> lines = gridLines.ToList();
            lines.Add(new LineData(new Point(0, 0), new Point(width, 0)));
            lines.Add(new LineData(new Point(0, height), new Point(width, height)));
            lines.Add(new LineData(new Point(0, 0), new Point(0, height)));
            lines.Add(new LineData(new Point(width, 0), new Point(width, height)));

            List<LineData> hLines = lines.Where(l => l.isHorizontal()).OrderBy(l => l.Y1).ThenBy(l => l.X1).ToList();
            List<LineData> vLines = lines.Where(l => !l.isHorizontal()).OrderBy(l => l.X1).ThenBy(l => l.Y1).ToList();

            rects = null;
            try
            {
                rects = new GridCollection().createRectsFromLines(hLines, vLines);
            }
            catch (Exception e)
            {
                switch (e.Message)
                {
                    case "max grid count exceeded":
                        return (uint)GridEditConstraintCode.NViewContstants_NVIEW_MAX_GRID_COUNT_ERROR;
                    case "min height":
                        return (uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_HEIGHT_ERROR;
                    default:
                        // "min grid width", and the InvalidOperationException of a line that is
                        // neither horizontal nor vertical.
                        return (uint)GridEditConstraintCode.NViewContstants_NVIEW_MIN_GRID_WIDTH_ERROR;
                }
            }
            return (uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE;
        }

        /// <summary>
        /// Replaces Grids, named as BEV names them: "monitor.1", "monitor.2"... or just "monitor"
        /// for one grid.
        /// </summary>
        internal void setGrids(List<Rect> rects)
        {
            Grids.Clear();
            for (int i = 0; i < rects.Count; i++)
            {
                Grids.Add(new NViewGridData()
                {
                    GridRect = rects[i],
                    GridName = (rects.Count == 1) ? MonitorName : MonitorName + "." + (i + 1)
                });
            }
        }

        internal static LineData toLineData(NViewGridLineData line)
        {
            return new LineData(new Point(line.GridLine.X1, line.GridLine.Y1), new Point(line.GridLine.X2, line.GridLine.Y2));
        }
    }
}
