/*
 * Mirrors the desktops, displays and windows reported by the Nview interop layer into observable
 * collections and zoom properties for a WPF bird's-eye view, reached through the single Instance.
 * GetAllDesktops must run first because it builds desktopList, and updateDesktopNames,
 * updateWindows, reorderWindow, moveWindow and updateVOA return early while that list is null.
 * updateWindows rebuilds the flat AllWindows list and every desktop's Windows list from a fresh
 * depth-sorted enumeration, then regroups the AllWindows default view by AppName and filters it
 * with the search text. adjustZoom steps Zoom and derives Scale from ScaleToFitA, and the Scale
 * setter clamps to the smaller fit scale and raises change notifications for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Interop;
using System.Windows.Resources;
using System.IO;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Shapes;

using nUtils;


namespace BEV
{
    /// <summary>
    /// Raises PropertyChanged from its setters so WPF bindings on the zoom, opacity, tool and
    /// scroll properties refresh.
    /// </summary>
    public class BEVModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Maps each application name to the first window in AllWindows that carries it.
        /// updateAppList replaces this dictionary on every call.
        /// </summary>
        public Dictionary<String, WindowViewModel> AppList;
        /// <summary>
        /// Text tested against each window by the AllWindows view filter. It is set only through
        /// searchWindows.
        /// </summary>
        private string searchCriteria;
        /// <summary>
        /// Cached handle of the application's main window, filled lazily by mainhWnd.
        /// </summary>
        private IntPtr _mainhWnd;

        private ObservableCollection<WindowViewModel> interactiveWindows = new ObservableCollection<WindowViewModel>();

        /// <summary>
        /// Backing list exposed as AllWindows. It is cleared and refilled on each updateWindows
        /// call.
        /// </summary>
        private ObservableCollection<WindowViewModel> windows = new ObservableCollection<WindowViewModel>();

        /// <summary>
        /// Stays null until GetAllDesktops runs, which is why most update methods check it first.
        /// </summary>
        private ObservableCollection<Desktop> desktopList;

        private static BEVModel instance;

        private ScrollBarVisibility _scrollEnabled;
        /// <summary>
        /// Width holds the widest desktop and Height the sum of all desktop heights, because
        /// desktops are laid out stacked vertically. GetAllDesktops uses it to derive DefaultScale.
        /// </summary>
        private Rect AllDesktopBounds;

        private double DefaultScale = 1;

        /// <summary>
        /// Zero until the first GetAllDesktops call sets it to DefaultScale.
        /// </summary>
        private double _scale;
        /// <summary>
        /// Starts from the persisted zoom setting, so the view reopens at the last saved zoom.
        /// </summary>
        private double _zoom = cyvoRio.Properties.Settings.Default.BEV_Zoom;

        private bool _canZoomIn = true;
        private bool _belowMaxDesktopLimit = true;
        private bool _canZoomOut = true;

        private bool _HorizontalList;
        private byte _opacity = 255;

        /// <summary>
        /// Upper bound for Zoom, enforced by both the Zoom setter and adjustZoom.
        /// </summary>
        private const double maxZoom = 5;

        private ToolType _activeTool;


        /// <summary>
        /// Tool selections 0 to 9. DrawingTools lists one entry per value, in the same order.
        /// </summary>
        public enum ToolType
        {
            windowDragger=0,
            lineTool,
            clearDisplay,
            template1x2,
            template1x3,
            template2x2,
            templateLT,
            templateSmallLT,
            templateRT,
            templateSmallRT
        };

        /// <summary>
        /// Describes one toolbar entry. row and col are set only for the grid templates 1x2, 1x3
        /// and 2x2 and stay 0 for every other tool.
        /// </summary>
        public class DrawingTool
        {
            private string _itemIcon;
            public ToolType toolType;
            public string itemName { get; set; }
            public string itemIcon
            {
                get
                {
                    return _itemIcon;
                }
                set
                {
                    _itemIcon = value;
                }
            }
            public string itemToolTip;
            public int col;
            public int row;
        }
        private ObservableCollection<DrawingTool> drawingTools;

        private System.Windows.Input.Cursor stampCursor;

        /// <summary>
        /// Matches each existing desktop to the fresh Nview desktop data by handle and copies the
        /// name across. It assigns only when the name differs, so unchanged desktops are left
        /// untouched.
        /// </summary>
        public void updateDesktopNames()
        {
            if (desktopList == null)
                return;

            DesktopDataList desktops = Nview.getDesktopData();

            foreach (Desktop d in desktopList)
            {
                foreach (DesktopData n in desktops)
                {
                    if (d.DesktopHandle == n.m_hDesktop)
                    {
                        if (d.Name != n.strDesktopName)
                            d.Name = n.strDesktopName;
                        // Stops at the first desktop data entry whose handle matches.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole window model from a fresh native enumeration. It clears the flat list
        /// and every desktop list, re-adds each window, rebuilds AppList, carries the current
        /// desktop's selection over to every desktop, and reapplies grouping and filtering on
        /// AllWindows.
        /// </summary>
        public void updateWindows()
        {
            if (desktopList == null)
                return;

            WindowDataList windowlist = new WindowDataList();

            // Get sorted window list (Z-Order)
            windowlist.getDepthSortedProfileWindows();

            // Get taskbar windows
            windowlist.getTaskbarWindows();

            windows.Clear();

            WindowViewModel w;

            // Clear window lists on all desktops
            foreach (Desktop d in this.desktopList)
            {
                d.Windows.Clear();
            }

            for (int i = windowlist.Count - 1; i >= 0; i--) // Add in reverse order so topmost goes at end
            {
                WindowData wl = windowlist[i];

                // Skips the application's own main window and the windows held by
                // BEVControl.topWindow, middleWindow and baseWindow, so none of them show up as
                // entries.
                if (wl.hwnd == mainhWnd)
                    continue;

                if (BEVControl.topWindow != null && wl.hwnd == BEVControl.topWindow.hwnd)
                    continue;

                if (BEVControl.middleWindow != null && wl.hwnd == BEVControl.middleWindow.hwnd)
                    continue;

                if (BEVControl.baseWindow != null && wl.hwnd == BEVControl.baseWindow.hwnd)
                    continue;

                WindowViewModel w1 = new WindowViewModel(wl.hwnd)
                {
                    actualRect = WindowData.getRect(wl.hwnd),
                    AppName = wl.m_strAppName,
                    IsMinimized = nUtils.nativeCalls.IsIconic(wl.hwnd) > 0,
                    IsTaskbar = wl.m_bIsTaskbar,
                    restoreRect = wl.m_RestoreRect,
                    stateFlags = wl.dwWindowStateFlags,
                    desktopCount = this.desktopList.Count
                };
                // A failure while reading the icon or the name from the executable is swallowed.
                // In that case the window keeps the name from the window data and has no icon
                // bitmap.
                String sAppPath = cyvoRio.WindowData.getExeFromCmdLine(wl.strCmdLine);
                cyvoRio.WindowData wdAppInfo = new cyvoRio.WindowData();
                try
                {
                    wdAppInfo.extractIconFromExe(sAppPath, wl.m_strAppName, wl.strModernAppPath);
                    wdAppInfo.extractAppNameFromExe(sAppPath, wl.m_strAppName, wl.strModernAppPath);
                    w1.AppName = wdAppInfo.AppName;
                    w1.IconBitmap = wdAppInfo.AppIconBitmap;
                }
                catch
                {
                }
                // Every enumerated window goes into the flat list, whichever desktop it belongs
                // to.
                windows.Add(w1);

                // A visible-on-all window is added to every desktop, and the same view model
                // instance is shared by all of those lists.
                if (wl.m_bVisibleOnAll)
                {
                    // Add MinimizedWindows because they may become restored by another desktop without adding them to the AllWindows list.
                    foreach (Desktop d in this.desktopList)
                    {
                        d.AddWindow(w1, forceAddIfMinimized: true);
                    }
                }
                else
                {
                    // A window on another desktop is always added. On the current desktop, a
                    // cloaked window is added only when the CloakedWinView setting is on. For
                    // example, a cloaked window reported for the current desktop is skipped while
                    // that setting is off.
                    bool bCloakedWindowsViewEnabled = cyvoRio.Properties.Settings.Default.CloakedWinView;

                    if ((CurrentDesktopIdx != wl.m_desktopIdx) ||
                        bCloakedWindowsViewEnabled || !wl.m_bCloaked)
                    {
                        // m_desktopIdx is used directly as an index into desktopList, so it must
                        // fall inside that list.
                        this.desktopList[wl.m_desktopIdx].AddWindow(w1, forceAddIfMinimized: true);
                    }
                }
            }

            // Runs only after the flat list is complete, so AppList sees every window.
            updateAppList();

            foreach (Desktop d in this.desktopList)
            {
                d.updateAppList();
            }

            // Set newly selected windows across all desktops based on desktop with a selected window 
            w = (WindowViewModel)desktopList[CurrentDesktopIdx].WindowsView.CurrentItem;
            if (w != null)
            {
                foreach (Desktop dl in this.desktopList)
                {
                    dl.selectWindowByHwnd(w.hwnd);
                }
            }

            // Update list of windows grouped by appName using GroupDescription on CollectionView
            ICollectionView view = CollectionViewSource.GetDefaultView(AllWindows);
            view.GroupDescriptions.Clear();
            view.GroupDescriptions.Add(new PropertyGroupDescription("AppName"));

            view.Filter = new Predicate<object>(applySearchCriteria);
        }

        /// <summary>
        /// On each desktop that holds hwnd, moves that window to the top and optionally moves the
        /// real window as well. Desktops that do not hold it have their selection cleared. If no
        /// desktop holds hwnd, the calling thread blocks for one second and then rebuilds
        /// everything with updateWindows.
        /// </summary>
        public void reorderWindow(IntPtr hwnd, bool moveActualWindow = false)
        // Move windows z order
        {
            bool bFound = false;

            if (desktopList == null)
                return;

            foreach (Desktop d in this.desktopList)
            {
                bool bFoundOnDesktop = false;

                foreach (WindowViewModel w in d.Windows)
                {
                    if (w.hwnd == hwnd)
                    {

                        d.moveWindowToTop(w, moveActualWindow); // Move selected window to top of desktop and tell nView to activate it

                        bFound = true;
                        bFoundOnDesktop = true;
                        break;
                    }
                }
                if (!bFoundOnDesktop)
                {
                    d.WindowsView.MoveCurrentTo(null); // deselect items that went off the desktop
                }
            }
            if (!bFound)
            {
                System.Threading.Thread.Sleep(1000);    // Give a chance for a new window to be set
                updateWindows();                        // Update window list to reflect new window (ie: not clicked from BEV window list)
            }
        }
        /// <summary>
        /// Brings the model of hwnd on each desktop in line with the native window. It syncs the
        /// minimized, maximized and pseudo-maximized flags, then the desktop-relative rectangle,
        /// then refreshes that desktop's per-display lists. The outer loop keeps going, so
        /// visible-on-all copies on other desktops are updated too.
        /// </summary>
        public void moveWindow(IntPtr hwnd)
        {
            if (desktopList == null)
                return;

            foreach (Desktop d in desktopList)
            {
                foreach (WindowViewModel w in d.Windows)
                {
                    if (w.hwnd == hwnd)
                    {
                        // A window that is no longer visible is removed from this desktop's list.
                        // The break is required because the collection has just changed while it
                        // was being enumerated.
                        if(nUtils.nativeCalls.IsWindowVisible(hwnd) == 0)
                        {
                            d.Windows.Remove(w);
                            break;
                        }

                        if (nUtils.nativeCalls.IsIconic(hwnd) > 0)
                        {
                            // Minimize flags are set only when the minimized flag is not set yet,
                            // which avoids resetting them on every move event.
                            if ((w.stateFlags & Nview.NVIEW_APPFLAG_MINIMIZED) == 0)
                            {
                                w.setMinimizeFlags();
                            }
                        }
                        else
                        {
                            if ((w.stateFlags & Nview.NVIEW_APPFLAG_MINIMIZED) > 0)
                            {
                                // The window still carries the minimized flag but is no longer
                                // iconic, meaning it has just been restored, so it is selected.
                                d.selectWindow(w);
                            }
                            if (nUtils.nativeCalls.IsZoomed(hwnd) > 0) // Normal Maximized
                            {
                                if ((w.stateFlags & Nview.NVIEW_APPFLAG_MAXDISPLAY) == 0)
                                {
                                    w.setMaxToDisplayFlags();
                                }
                            }
                            else
                            {
                                // Zero means neither maximized nor pseudo-maximized. The three
                                // branches below handle grid, desktop and rectangle
                                // pseudo-maximize, and any other value leaves the flags unchanged.
                                int flgs = WindowData.getPseudoMaxState(hwnd);
                                if( flgs == 0) // Not maximized or pseudoMaximized
                                {
                                    w.setRestoreFlags();
                                }
                                else
                                if( flgs == Nview.NVIEW_APPFLAG_PSEUDOMAXGRID) // Pseudo Maximized to grid
                                {
                                    if ((w.stateFlags & Nview.NVIEW_APPFLAG_PSEUDOMAXGRID) == 0)
                                    {
                                        w.setPseudoMaxToGridFlags();
                                    }
                                }
                                else
                                if (flgs == Nview.NVIEW_APPFLAG_PSEUDOMAXDESKTOP)       // Pseudo Maximized to desktop
                                {
                                    if ((w.stateFlags & Nview.NVIEW_APPFLAG_PSEUDOMAXDESKTOP) == 0)
                                    {
                                        w.setPseudoMaxToDesktopFlags();
                                    }
                                }
                                else
                                if (flgs == Nview.NVIEW_APPFLAG_PSEUDOMAXRECT)          // Pseudo Maximized to rectangle
                                {
                                    if ((w.stateFlags & Nview.NVIEW_APPFLAG_PSEUDOMAXRECT) == 0)
                                    {
                                        w.setPseudoMaxToRectFlags();
                                    }
                                }
                            }
                        }

                        // This is the actual (current) x,y position of the window.
                        Rect r2 = WindowData.getRect(hwnd);

                        // Translate from all Desktop Bounds to current Desktop Bounds (0,0 based window positions)
                        r2.Offset(-d.Bounds.X, -d.Bounds.Y);

                        // For example, with desktop bounds starting at X=-1920 and the window at
                        // (-1800, 100), the stored rectangle starts at (120, 100).
                        w.actualRect = r2;

                        d.updatePerDisplayWindowList();
                        d.showPerDisplayWindowLists(true);

                        // Ends the search on this desktop only. The outer loop still visits the
                        // remaining desktops.
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the visible-on-all copies for a single hwnd, or for every enumerated window
        /// when hwnd is IntPtr.Zero. A set flag adds a shared copy to every desktop that lacks it.
        /// A cleared flag removes the copies from every desktop except the one the window belongs
        /// to.
        /// </summary>
        public void updateVOA(IntPtr hwnd)
        // Set/Reset Visible On All
        {
            if (desktopList == null)
                return;

            WindowDataList windowlist = new WindowDataList();
            // Get sorted window list (Z-Order)
            windowlist.getDepthSortedProfileWindows();

            if (hwnd != IntPtr.Zero)
            {
                // Filters the list in place so only the matching hwnd remains. The i-- makes up
                // for the shift caused by RemoveAt.
                for (int i=0;i<windowlist.Count;i++)
                {
                    if( windowlist[i].hwnd != hwnd)
                    {
                        windowlist.RemoveAt(i);
                        i--;
                    }
                }
            }

            for (int i = 0; i < windowlist.Count; i++) 
            {
                bool bVOA = windowlist[i].m_bVisibleOnAll;
                int desktopIdx = windowlist[i].m_desktopIdx;
                bool bFound = false;
                int iWin = 0;
                int desktopIdxActual = 0;

                // A window reported with desktop index -1 is never looked up, so bFound stays
                // false and the window is skipped.
                if (desktopIdx != -1)
                {
                    // Find the actual window on any desktop from nViewApp in the AllWindows list so that other desktop can make a copy
                    foreach (Desktop d in this.desktopList)
                    {
                        iWin = 0;
                        foreach (WindowViewModel wvm in d.Windows)
                        {
                            if (wvm.hwnd == windowlist[i].hwnd)
                            {
                                bFound = true;
                                break;
                            }
                            iWin++;
                        }
                        if (bFound)
                            break;
                        desktopIdxActual++;
                    }
                }
                if (bFound)
                {
                    if (bVOA)
                    {
                        // Set or Reset NVIEW_APPFLAG_VOA flag for window on every desktop
                        desktopList[desktopIdxActual].Windows[iWin].stateFlags |= Nview.NVIEW_APPFLAG_VOA;    // Make sure actual window has flag set

                        foreach (Desktop d in desktopList)
                        {
                            bFound = false;
                            foreach (WindowViewModel tmpW in d.Windows)
                            {
                                if (tmpW.hwnd == windowlist[i].hwnd)
                                {
                                    tmpW.stateFlags |= Nview.NVIEW_APPFLAG_VOA;
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                // Desktops that lack the window receive the same view model
                                // instance, so all copies share state.
                                d.AddWindow(desktopList[desktopIdxActual].Windows[iWin], false, true);    // Add a new shadow window because VOA == true
                            }
                        }
                    }
                    else
                    {
                        // Remove all windows from other desktops but the actual desktop
                        desktopIdxActual = 0;
                        // desktopIdxActual is reused here as a running desktop position. The copy
                        // on the desktop whose position equals the reported desktopIdx keeps the
                        // window with its VOA flag cleared, and copies on every other desktop are
                        // removed. The break after Remove avoids continuing to enumerate a
                        // collection that has just changed.
                        foreach (Desktop d in this.desktopList)
                        {
                            foreach (WindowViewModel wvm in d.Windows)
                            {
                                if (wvm.hwnd == windowlist[i].hwnd)
                                {
                                    if (desktopIdxActual == desktopIdx)
                                    {
                                        wvm.stateFlags &= ~Nview.NVIEW_APPFLAG_VOA;  // Make sure flag is cleared
                                        break;
                                    }
                                    else
                                    {
                                        // Remove window from other desktop lists
                                        d.Windows.Remove(wvm);
                                        break;
                                    }
                                }
                            }
                            desktopIdxActual++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a fresh dictionary in which the first window seen for each AppName wins and later
        /// duplicates are ignored.
        /// </summary>
        public void updateAppList()
        {
            AppList = new Dictionary<string, WindowViewModel>();

            foreach (WindowViewModel w in windows)
            {
                if (!AppList.ContainsKey(w.AppName))
                {
                    AppList.Add(w.AppName, w);
                }
            }
        }


        public ObservableCollection<WindowViewModel> AllWindows
        {
            get { return windows; }
        }

        /// <summary>
        /// Filter predicate for the AllWindows view. It delegates matching to each window using the
        /// current searchCriteria.
        /// </summary>
        private bool applySearchCriteria(object item)
        {
            return ((WindowViewModel)item).IsCriteriaMatched(searchCriteria);
        }
        /// <summary>
        /// The text must be stored before Refresh, because Refresh re-runs applySearchCriteria
        /// against it.
        /// </summary>
        internal void searchWindows(string searchFilter)
        {
            this.searchCriteria = searchFilter;
            CollectionViewSource.GetDefaultView(this.AllWindows).Refresh();
        }

        /// <summary>
        /// Resolves the handle on first use. While the main window has no handle yet the value
        /// stays zero, so the lookup is tried again on the next read.
        /// </summary>
        public IntPtr mainhWnd
        {
            get
            {
                if (_mainhWnd == IntPtr.Zero)
                {// Check if main window has been set always
                    _mainhWnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

                }
                return _mainhWnd;
            }
        }
        public int CurrentDesktopIdx { get; set; }

        public Display CurrentDisplay { get; set; }

        /// <summary>
        /// Reached through the main window's DataContext. GetAllDesktops uses it to read the
        /// per-desktop gridline setting.
        /// </summary>
        private cyvoRio.ViewModel ViewModel
        {
            get
            {
                return (cyvoRio.ViewModel)cyvoRio.MainWindow.getMainWindow().DataContext;
            }
        }

        public ObservableCollection<Desktop> DesktopList
        {
            get { return desktopList; }
        }
        /// <summary>
        /// Replaces desktopList with a new list built from Nview desktop data. Each desktop's
        /// bounds are the union of its monitors, and monitor and work rectangles are shifted to be
        /// relative to that union. The method also sets CurrentDesktopIdx, BelowMaxDesktopLimit and
        /// the default scale.
        /// </summary>
        public ObservableCollection<Desktop> GetAllDesktops()
        {
            this.desktopList = new ObservableCollection<Desktop>();

            DesktopDataList dataList = Nview.getDesktopData();
            this.CurrentDesktopIdx = dataList.getCurrentDesktopIdx();

            this.BelowMaxDesktopLimit = (dataList.Count < Nview.NVIEW_MAX_DESKTOPS);

            // Reset because the loop below grows these bounds cumulatively.
            AllDesktopBounds.Height = AllDesktopBounds.Width = 0;
            foreach (DesktopData data in dataList)
            {
                Desktop desktop = new Desktop()
                {
                    Name = data.strDesktopName,
                    DesktopHandle = data.m_hDesktop
                };

                // Compute bounding rectangle of all monitors for desktop Rectangle

                Rect desktopRectangle = Rect.Empty;
                // Starting from Rect.Empty, the union gives the smallest rectangle that covers
                // every monitor of the desktop.
                foreach (DisplayData displayData in data.m_DisplayDataList)
                    desktopRectangle.Union(displayData.m_Rect);

                // Adjust desktop bounds for bounding rectangle of all desktops
                desktop.Bounds = desktopRectangle;

                //Allways make width of desktop bounds largest of all desktops
                if (AllDesktopBounds.Width < desktopRectangle.Width)
                    AllDesktopBounds.Width = desktopRectangle.Width;

                // Add all heights of desktops
                AllDesktopBounds.Height += desktopRectangle.Height;   // That's the number of desktops stacked on top of each other

                uint monitorIdx = 0;

                foreach (DisplayData monitorData in data.m_DisplayDataList)
                {
                    // Make all rectangles relative... Sometime they don't come from 0,0 ... :(...
                    Rect monitorRect = monitorData.m_Rect;
                    // For example, monitors at (-1920, 0) and (0, 0), each 1920 wide, give a
                    // desktop X of -1920, so the monitors become (0, 0) and (1920, 0).
                    monitorRect.Offset(-desktopRectangle.X, -desktopRectangle.Y);
                    Rect monitorWorkRect = monitorData.m_WorkAreaRect;
                    monitorWorkRect.Offset(-desktopRectangle.X, -desktopRectangle.Y);

                    Display display = new Display()
                    {
                        Name = monitorData.m_strMonitorName,
                        DisplayIdx = monitorIdx,
                        MonGridId = monitorData.m_dwMonGridID,
                        ParentDesktop = desktop,
                        Rectangle = monitorRect,
                        WorkRectangle = monitorWorkRect,
                        Wallpaper = data.strWallpaper
                    };

                    // Grids are built for the first desktop, or for every desktop when per-desktop
                    // gridlines are enabled. Otherwise each display shares desktop 0's grid
                    // collection at the same monitor index, which requires desktop 0 to have at
                    // least that many displays.
                    if ((desktopList.Count == 0 || ViewModel.GeneralData.PerDesktopGridlinesEnabled))
                    {
                        Vector start = new Vector(monitorData.m_Rect.X, monitorData.m_Rect.Y);  // start of nView grid pattern
                        start.X -= desktopRectangle.X;
                        start.Y -= desktopRectangle.Y;
                        Size displaySize = new Size(monitorRect.Width, monitorRect.Height);  // Display size in pixels
                        List<Rect> nViewGrid = new List<Rect>();
                        foreach (GridData g in monitorData.m_GridData)
                        {
                            nViewGrid.Add(g.m_Rect);    // Rectangle describing one nView grid (all in pixels)
                        }

                        display.Grids = new GridCollection();

                        display.Grids.init(display, (Vector)desktopRectangle.TopLeft, start, nViewGrid, displaySize); // Add gridlines to display (in pixels)

                    }
                    else
                    {
                        display.Grids = desktopList[0].Displays[(int)monitorIdx].Grids;
                    }

                    // The same monitor index on desktop 0 supplies the wallpaper, so desktop 0
                    // needs a display at that index.
                    if (desktopList.Count != 0 && display.Wallpaper.Length == 0)
                    {   // Use Desktop 0 wallpaper if one desktop has no wallpaper
                        display.Wallpaper = desktopList[0].Displays[(int)monitorIdx].Wallpaper;
                    }

                    monitorIdx++;
                    desktop.Displays.Add(display);
                }
                desktopList.Add(desktop);
            }

            // Determine Default Scale
            double horizFit = 1300d / AllDesktopBounds.Width;
            // For example, combined bounds of 3840 by 2160 give 1300/3840 ≈ 0.339 and 900/2160 ≈
            // 0.417, so DefaultScale becomes about 0.339, the fit that keeps both dimensions
            // inside the 1300 by 900 area.
            double vertFit = 900d / AllDesktopBounds.Height;

            DefaultScale = Math.Min(horizFit, vertFit);
            // Only the first call sets the scale, so later rebuilds keep the user's current scale.
            if (this._scale == 0)
                this._scale = DefaultScale;

            this.CanZoomIn = Zoom < maxZoom;

            return desktopList;
        }

        /// <summary>
        /// Makes the desktop with the given handle current and rebuilds the windows. A handle that
        /// matches no desktop changes nothing.
        /// </summary>
        public void updateCurrentDesktop(uint desktopHandle)
        {
            foreach (Desktop d in desktopList)
            {
                if( desktopHandle == d.DesktopHandle)
                {
                    CurrentDesktopIdx = desktopList.IndexOf(d);
                    updateWindows();
                    return;
                }
            }
        }
        /// <summary>
        /// Created on first access, and every caller shares that one model.
        /// </summary>
        public static BEVModel Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BEVModel();
                }
                return instance;
            }
        }

        /// <summary>
        /// Has no getter and ignores the value. Setting it only raises a Scroll change
        /// notification.
        /// </summary>
        public bool Scroll {
            set { OnPropertyChanged("Scroll"); }}

        public ScrollBarVisibility ScrollEnabled {
            get
            {
                return _scrollEnabled;
            }
            set
            {
                if (value != _scrollEnabled)
                {
                    _scrollEnabled = value;
                    OnPropertyChanged("ScrollEnabled"); }
                }
            }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
 
        /// <summary>
        /// Clamps the value to the smaller of the two fit scales. CanZoomOut turns false once the
        /// scale is within 0.00001 of that floor. For example, with ScaleToFitA 0.5, ScaleToFitB
        /// 0.4 and a value of 0.3, the scale becomes 0.4 and zooming out is disabled.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                double minScale = Math.Min(ScaleToFitA, ScaleToFitB);

                this._scale = value < minScale ? minScale : value;

                if( _scale - minScale < 0.00001)
                    this.CanZoomOut = false;
                else
                    this.CanZoomOut = true;

                OnPropertyChanged("Scale");
                OnPropertyChanged("RecipScale");
                OnPropertyChanged("Zoom");
            }

        }
        /// <summary>
        /// The inverse of the scale, for example 4 when the scale is 0.25. The Scale setter raises
        /// its change notification.
        /// </summary>
        public double RecipScale
        {
            get
            {
                return 1d / _scale;
            }

        }
        /// <summary>
        /// Assigned from outside. The Scale setter and adjustZoom read both of them to compute the
        /// smallest allowed scale.
        /// </summary>
        public double ScaleToFitA { get; set; }
        public double ScaleToFitB { get; set; }
        
        public bool HorizontalList
        {
            get
            {
                return this._HorizontalList;
            }
            set
            {
                this._HorizontalList = value;
            }
        }

        /// <summary>
        /// Caps the value at maxZoom and recomputes CanZoomIn. No lower bound is applied here, and
        /// no Zoom notification is raised here. The Scale setter raises that one instead.
        /// </summary>
        public double Zoom
        {
            get
            {
                return this._zoom;
            }
            set
            {
                if (value > maxZoom)
                    value = maxZoom;
                this._zoom = value;
                this.CanZoomIn = (_zoom >= maxZoom ? false : true);
            }
        }
        public bool CanZoomIn
        {
            get
            {
                return this._canZoomIn;
            }
            set
            {
                this._canZoomIn = value;
                this.OnPropertyChanged("CanZoomIn");
            }
        }
        public bool BelowMaxDesktopLimit
        {
            get
            {
                return this._belowMaxDesktopLimit;
            }
            set
            {
                this._belowMaxDesktopLimit = value;
                this.OnPropertyChanged("BelowMaxDesktopLimit");
            }
        }
        public bool CanZoomOut
        {
            get
            {
                return this._canZoomOut;
            }
            set
            {
                this._canZoomOut = value;
                this.OnPropertyChanged("CanZoomOut");
            }
        }
        /// <summary>
        /// Refreshes the per-display window lists on every desktop after a zoom change.
        /// </summary>
        public void updateWindowListButtons()
        {
            foreach (Desktop d in BEVModel.Instance.DesktopList)
            {
                d.showPerDisplayWindowLists(true);
            }
        }

        /// <summary>
        /// Steps zoom by 0.2 below 1 and by 1 at or above 1. A step that would cross 1 snaps to
        /// exactly 1. For example, 0.9 zooms in to 1, 1 zooms in to 2, 1.5 zooms out to 1, and 1
        /// zooms out to 0.8. Scale is then derived from the new zoom.
        /// </summary>
        public void adjustZoom(bool bZoomIn)
        {
            // Adjust all windows to reflect zoom in or out

            double zoom = this.Zoom;

            if (bZoomIn)
            {
                zoom += this.Zoom < 1 ? 0.2 : 1;

                if (zoom >= maxZoom)
                    zoom = maxZoom;
            }
            else
            {
                this.CanZoomIn = true;
                zoom -= this.Zoom <= 1 ? 0.2 : 1;

                // Keeps zoom above zero. It is replaced by a tiny positive value rather than 0.
                if (zoom < 0)
                    zoom = 0.000000001;

                // adjust zoom for scale to fit
                double scale = Math.Min(ScaleToFitA, ScaleToFitB);

                // Stops zooming out past the fit scale. For example, with ScaleToFitA 0.5,
                // ScaleToFitB 0.4 and zoom 0.6, the product 0.3 is below 0.4, so zoom becomes 0.8.
                if(ScaleToFitA * zoom - scale < 0.00001)
                    zoom = scale / ScaleToFitA;
            }
            if (this.Zoom < 1 && zoom > 1)
                zoom = 1;
            if (this.Zoom > 1 && zoom < 1)
                zoom = 1;

            this.Zoom = zoom;
            // Scale always follows ScaleToFitA times Zoom. The Scale setter still clamps the
            // result to the minimum fit scale.
            this.Scale = this.ScaleToFitA * this.Zoom; 

            updateWindowListButtons();
        }

        public byte OpacityBGWindows
        {
            get
            {
                return this._opacity;
            }
            set
            {
                this._opacity = value;
                this.OnPropertyChanged("OpacityBGWindows");
            }
        }

        /// <summary>
        /// The foreground window is always fully opaque. Only the background opacity can be
        /// changed.
        /// </summary>
        public byte OpacityFGWindow
        {
            get
            {
                return 0xFF;
            }
        }


        public ToolType ActiveTool
        {
            get
            {
                return _activeTool;
            }
            set
            {
                _activeTool = value;
                OnPropertyChanged("ActiveTool");
            }
        }

        /// <summary>
        /// Built once on first access. Entries appear in the same order as the ToolType values, and
        /// only the three grid templates carry row and col.
        /// </summary>
        public ObservableCollection<DrawingTool> DrawingTools
        {
            get
            {
                if (drawingTools == null)
                {
                    drawingTools = new ObservableCollection<DrawingTool>();
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.windowDragger,
                        itemName = "hand",
                        itemIcon = "/Resources/hand.png",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.lineTool,
                        itemName = "line",
                        itemIcon = "/Resources/line-enabled.png",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.clearDisplay,
                        itemName = "clear display",
                        itemIcon = "/Resources/eraser.png",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.template1x2,
                        itemName = "1x2",
                        row = 1,
                        col = 2,
                        itemIcon = "/Resources/template1by2.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.template1x3,
                        itemName = "1x3",
                        row = 1,
                        col = 3,
                        itemIcon = "/Resources/template1by3.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.template2x2,
                        itemName = "2x2",
                        row = 2,
                        col = 2,
                        itemIcon = "/Resources/template2by2.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.templateLT,
                        itemName = "LT",
                        itemIcon = "/Resources/templateLT.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.templateSmallLT,
                        itemName = "sLT",
                        itemIcon = "/Resources/templateLLT.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.templateRT,
                        itemName = "RT",
                        itemIcon = "/Resources/templateRT.bmp",
                    });
                    drawingTools.Add(new DrawingTool
                    {
                        toolType = ToolType.templateSmallRT,
                        itemName = "sRT",
                        itemIcon = "/Resources/templateRRT.bmp",
                    });

                }
                return drawingTools;
            }
        }

        /// <summary>
        /// Loaded from the application resource on first access, then cached and reused.
        /// </summary>
        public System.Windows.Input.Cursor StampCursor { 
            get
            {
                if (this.stampCursor == null)
                {
                    StreamResourceInfo d = Application.GetResourceStream(new Uri("/Resources/Cursor1.cur", UriKind.Relative));
                    stampCursor = new System.Windows.Input.Cursor(d.Stream);
                }
                return stampCursor;
            }
        }
    }

}
