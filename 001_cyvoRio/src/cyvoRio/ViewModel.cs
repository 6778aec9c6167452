using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Shapes;
using Interop;
using BEV;

using Translated_Resources.Properties;

namespace cyvoRio
{
    /// <summary>
    /// DataContext of the main window. GeneralData, Desktops and Desktops.Collection are never
    /// replaced, since pages subscribe to them; Profiles is replaced with a PropertyChanged.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        private ProfileCollection _Profiles;
        private bool _AutoWindowUpdates;
        private string _SelectedProfileName;

        public ViewModel()
        {
            GeneralData = new NViewGeneralData();
            GeneralData.FillGeneralDataFromNview();
            // From here on option changes made in the UI are written to the backend.
            GeneralData.m_bApply = true;

            Desktops = new DesktopCollection();
            loadDesktops();

            Profiles = new ProfileCollection();

            HotkeyCommandList = new HotkeyCommandList();
            HotkeyCommandList.update();

            GeneralData.PropertyChanged += GeneralData_PropertyChanged;
        }

        public NViewGeneralData GeneralData { get; private set; }
        public DesktopCollection Desktops { get; private set; }
        public HotkeyCommandList HotkeyCommandList { get; private set; }

        public ProfileCollection Profiles
        {
            get { return _Profiles; }
            private set
            {
                _Profiles = value;
                OnPropertyChanged("Profiles");
            }
        }

        /// <summary>
        /// While true the app windows of the desktops and displays follow the live windows.
        /// Switching it on refreshes them once.
        /// </summary>
        public bool AutoWindowUpdates
        {
            get { return _AutoWindowUpdates; }
            set
            {
                bool start = value && !_AutoWindowUpdates;
                _AutoWindowUpdates = value;
                if (start)
                {
                    updateAppWindows();
                }
            }
        }

        /// <summary>
        /// The profile selected on the Profiles page, null for none. The app windows carry it as
        /// their ProfileName (intl.Auto_Save while none is), so a change refreshes them.
        /// </summary>
        public string SelectedProfileName
        {
            get { return _SelectedProfileName; }
            set
            {
                _SelectedProfileName = value;
                if (AutoWindowUpdates)
                {
                    updateAppWindows();
                }
            }
        }

        public void ExternalUpdate(int wParam, int lParam)
        {
            // The auto-save profile is listed only while disabled, so the profiles follow the
            // state. The NviewEnabled change itself ends the main window's enable/disable wait.
            bool enabled = Nview.GetNviewEnabled();
            if (enabled != GeneralData.NviewEnabled)
            {
                Profiles = new ProfileCollection();
            }
            GeneralData.NviewEnabled = enabled;
            // A profile load and the switch change the options too.
            if ((uint)wParam == Nview.NVIEW_TVMSG_DESKTOP_LIST_CHANGED)
            {
                GeneralData.FillGeneralDataFromNview();
            }

            switch ((uint)wParam)
            {
                case Nview.NVIEW_TVMSG_DESKTOP_ADDED:
                case Nview.NVIEW_TVMSG_DESKTOP_REMOVED:
                case Nview.NVIEW_TVMSG_DESKTOP_LIST_CHANGED:
                case Nview.NVIEW_TVMSG_DISPLAY_CHANGED:
                    reloadDesktops();
                    break;
                case Nview.NVIEW_TVMSG_DESKTOP_NAME_CHANGED:
                    updateDesktopNames();
                    break;
            }
        }

        public void onTwinviewAppNotification()
        {
            if (AutoWindowUpdates)
            {
                updateAppWindows();
            }
        }

        private void GeneralData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shared grid lines are the same objects on every desktop, per-desktop ones are not,
            // so the lines are loaded anew when the mode changes.
            if (e.PropertyName == "PerDesktopGridlinesEnabled")
            {
                reloadDesktops();
            }
        }

        private void reloadDesktops()
        {
            loadDesktops();
            if (AutoWindowUpdates)
            {
                updateAppWindows();
            }
        }

        /// <summary>
        /// Refills Desktops.Collection in place. Desktop 0 (and every desktop with per-desktop
        /// gridlines) gets grid lines of its own; the others get desktop 0's line objects of the
        /// same display index, as BEVModel.GetAllDesktops shares its grids.
        /// </summary>
        private void loadDesktops()
        {
            Desktops.Collection.Clear();

            foreach (DesktopData data in Nview.getDesktopData())
            {
                Rect desktopRect = Rect.Empty;
                foreach (DisplayData displayData in data.m_DisplayDataList)
                {
                    desktopRect.Union(displayData.m_Rect);
                }

                NViewDesktopData desktop = new NViewDesktopData()
                {
                    DesktopHandle = data.m_hDesktop,
                    DesktopName = data.strDesktopName,
                    DesktopRect = desktopRect
                };

                int displayIdx = 0;
                foreach (DisplayData displayData in data.m_DisplayDataList)
                {
                    Rect displayRect = displayData.m_Rect;
                    displayRect.Offset(-desktopRect.X, -desktopRect.Y);

                    NViewDisplayData display = new NViewDisplayData()
                    {
                        DesktopHandle = data.m_hDesktop,
                        DisplayIdx = (uint)displayIdx,
                        MonitorName = displayData.m_strMonitorName,
                        DisplayRect = displayRect
                    };

                    if (Desktops.Collection.Count == 0 || GeneralData.PerDesktopGridlinesEnabled)
                    {
                        loadGrids(display, displayData.m_GridData);
                    }
                    else
                    {
                        NViewDisplayData shared = Desktops.Collection[0].Displays[displayIdx];
                        foreach (NViewGridLineData line in shared.GridLines)
                        {
                            display.GridLines.Add(line);
                        }
                        foreach (NViewGridData grid in shared.Grids)
                        {
                            display.Grids.Add(grid);
                        }
                    }

                    desktop.Displays.Add(display);
                    displayIdx++;
                }
                Desktops.Collection.Add(desktop);
            }
        }

        /// <summary>
        /// Fills Grids with the display's grid rectangles and GridLines with the inner lines
        /// between them (BEV.GridCollection.initLinesCollection; the display border is no line).
        /// No grids, or one empty grid, mean a single grid covering the display.
        /// </summary>
        private static void loadGrids(NViewDisplayData display, IEnumerable<GridData> gridData)
        {
            double width = display.DisplayRect.Width;
            double height = display.DisplayRect.Height;

            List<Rect> rects = new List<Rect>();
            foreach (GridData grid in gridData)
            {
                rects.Add(grid.m_Rect);
            }
            if (rects.Count == 0 || (rects.Count == 1 && (rects[0].Width == 0 || rects[0].Height == 0)))
            {
                rects.Clear();
                rects.Add(new Rect(0, 0, width, height));
            }

            display.setGrids(rects);

            GridCollection gridCollection = new GridCollection();
            gridCollection.initLinesCollection(rects);

            List<LineData> lines = new List<LineData>(gridCollection.VertLines);
            lines.AddRange(gridCollection.HorizonLines);
            foreach (LineData l in lines)
            {
                if (l.isVertical() ? (l.X1 == 0 || l.X1 == width) : (l.Y1 == 0 || l.Y1 == height))
                {
                    continue;
                }
                display.GridLines.Add(new NViewGridLineData()
                {
                    GridLine = new Line() { X1 = l.X1, Y1 = l.Y1, X2 = l.X2, Y2 = l.Y2 }
                });
            }
        }

        /// <summary>
        /// Turns the display's grid lines into grids and gives them to the engine; while gridlines
        /// are shared, the display of the same index on every desktop gets them too. Returns a
        /// GridEditConstraintCode; on an error nothing changes.
        /// </summary>
        public uint ApplyNviewGridData(NViewDisplayData display)
        {
            List<Rect> rects;
            uint code = NViewDisplayData.createGridRects(display.GridLines.Select(NViewDisplayData.toLineData), display.DisplayRect.Size, out rects);
            if (code != (uint)GridEditConstraintCode.NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE)
            {
                return code;
            }
            foreach (NViewDisplayData target in gridlineDisplays(display, (int)display.DisplayIdx))
            {
                target.setGrids(rects);
                Nview.SetGrids(target.DesktopHandle, target.DisplayIdx, rects);
            }
            return code;
        }

        public void removeGridlines(NViewDisplayData display, int displayIndex)
        {
            foreach (NViewDisplayData target in gridlineDisplays(display, displayIndex))
            {
                target.GridLines.Clear();
            }
        }

        /// <summary>
        /// Removes the line at gridLineIndex and, over and over, every line at right angles that
        /// ends on a removed line, so that no line is left floating.
        /// </summary>
        public void removeGridline(NViewDisplayData display, int displayIndex, int gridLineIndex)
        {
            List<LineData> lines = display.GridLines.Select(NViewDisplayData.toLineData).ToList();
            List<int> removed = new List<int>() { gridLineIndex };
            for (int r = 0; r < removed.Count; r++)
            {
                LineData cut = lines[removed[r]];
                for (int i = 0; i < lines.Count; i++)
                {
                    if (!removed.Contains(i) && lines[i].isVertical() != cut.isVertical() &&
                        (cut.Contains(lines[i].P1) || cut.Contains(lines[i].P2)))
                    {
                        removed.Add(i);
                    }
                }
            }

            // Shared lines are the same objects on every desktop.
            List<NViewGridLineData> removedLines = removed.Select(i => display.GridLines[i]).ToList();
            foreach (NViewDisplayData target in gridlineDisplays(display, displayIndex))
            {
                foreach (NViewGridLineData line in removedLines)
                {
                    target.GridLines.Remove(line);
                }
            }
        }

        /// <summary>
        /// The displays that share the display's grid lines: itself, or while gridlines are not
        /// per desktop, the display at displayIndex on every desktop.
        /// </summary>
        private IEnumerable<NViewDisplayData> gridlineDisplays(NViewDisplayData display, int displayIndex)
        {
            if (GeneralData.PerDesktopGridlinesEnabled)
            {
                return new NViewDisplayData[] { display };
            }
            return Desktops.Collection.Select(desktop => desktop.Displays[displayIndex]).ToList();
        }

        private void updateDesktopNames()
        {
            foreach (DesktopData data in Nview.getDesktopData())
            {
                foreach (NViewDesktopData desktop in Desktops.Collection)
                {
                    if (desktop.DesktopHandle == data.m_hDesktop)
                    {
                        desktop.DesktopName = data.strDesktopName;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds AppWindows of every desktop and display from the live windows, as
        /// BEVModel.updateWindows does: the main and BEV windows are left out, a window visible on
        /// all desktops is listed on each, and a window goes to the display it overlaps most.
        /// </summary>
        private void updateAppWindows()
        {
            WindowDataList windowList = new WindowDataList();
            windowList.getDepthSortedProfileWindows();

            IntPtr mainhWnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;

            foreach (NViewDesktopData desktop in Desktops.Collection)
            {
                desktop.AppWindows.Clear();
                foreach (NViewDisplayData display in desktop.Displays)
                {
                    display.AppWindows.Clear();
                }
            }

            // Added in reverse order so the topmost window goes last
            for (int i = windowList.Count - 1; i >= 0; i--)
            {
                Interop.WindowData wl = windowList[i];
                if (wl.hwnd == mainhWnd || BEVControl.isBevWindow(wl.hwnd))
                {
                    continue;
                }

                WindowData appWindow = new WindowData()
                {
                    AppName = wl.m_strAppName,
                    ExclusiveAppName = wl.m_strAppName,
                    AppParameters = WindowData.getParamsFromCmdLine(wl.strCmdLine),
                    ProfileName = SelectedProfileName ?? intl.Auto_Save,
                    AppWindowStateFlags = wl.dwWindowStateFlags
                };
                string appPath = WindowData.getExeFromCmdLine(wl.strCmdLine);
                // Without icon or name the window is still listed, under its backend name.
                try
                {
                    appWindow.extractIconFromExe(appPath, wl.m_strAppName, wl.strModernAppPath);
                    appWindow.extractAppNameFromExe(appPath, wl.m_strAppName, wl.strModernAppPath);
                }
                catch
                {
                }

                Rect windowRect = Interop.WindowData.getRect(wl.hwnd);
                for (int d = 0; d < Desktops.Collection.Count; d++)
                {
                    if (wl.m_bVisibleOnAll || d == wl.m_desktopIdx)
                    {
                        NViewDesktopData desktop = Desktops.Collection[d];
                        desktop.AppWindows.Add(appWindow);

                        NViewDisplayData display = getDisplayByOverlap(desktop, windowRect);
                        if (display == null)
                        {
                            display = getDisplayByOverlap(desktop, wl.m_RestoreRect);
                        }
                        if (display != null)
                        {
                            display.AppWindows.Add(appWindow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The display of the desktop with the largest overlap with a screen rectangle, or null
        /// when none overlaps by any area. Ties go to the earlier display.
        /// </summary>
        private static NViewDisplayData getDisplayByOverlap(NViewDesktopData desktop, Rect screenRect)
        {
            NViewDisplayData maxOverlapDisplay = null;
            double maxOverlapArea = 0;
            foreach (NViewDisplayData display in desktop.Displays)
            {
                Rect displayRect = display.DisplayRect;
                displayRect.Offset(desktop.DesktopRect.X, desktop.DesktopRect.Y);
                Rect overlap = Rect.Intersect(displayRect, screenRect);
                double area = overlap.IsEmpty ? 0 : overlap.Width * overlap.Height;
                if (area > maxOverlapArea)
                {
                    maxOverlapArea = area;
                    maxOverlapDisplay = display;
                }
            }
            return maxOverlapDisplay;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
