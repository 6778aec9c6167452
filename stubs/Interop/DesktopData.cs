// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// Desktops, displays and grid cells as the engine reports them, and the desktop operations.

using System;
using System.Collections.Generic;
using System.Windows;

namespace Interop
{
    public class DesktopData
    {
        public uint m_hDesktop;
        public string strDesktopName;
        public string strWallpaper = "";
        public List<DisplayData> m_DisplayDataList = new List<DisplayData>();

        public override string ToString()
        {
            return strDesktopName;
        }

        /// <summary>
        /// Adds "Desktop N" (the lowest N not in use) while there are fewer than
        /// NVIEW_MAX_DESKTOPS.
        /// </summary>
        public static void addDesktop()
        {
            if (Engine.Desktops.Count >= Nview.NVIEW_MAX_DESKTOPS)
            {
                return;
            }
            int n = 1;
            while (Engine.Desktops.Exists(d => d.Name == "Desktop " + n))
            {
                n++;
            }
            EngineDesktop desktop = Engine.AddDesktop("Desktop " + n);
            Engine.Notify(Nview.NVIEW_TVMSG_DESKTOP_ADDED, desktop.Handle);
        }

        /// <summary>
        /// Removes a desktop, never the last one; its windows go to the first remaining desktop,
        /// which also becomes the active one if the removed desktop was.
        /// </summary>
        public static void removeDesktop(uint hDesktop)
        {
            EngineDesktop desktop = Engine.FindDesktop(hDesktop);
            if (desktop == null || Engine.Desktops.Count == 1)
            {
                return;
            }
            Engine.Desktops.Remove(desktop);
            uint first = Engine.Desktops[0].Handle;
            foreach (ManagedWindow window in Engine.Windows.Values)
            {
                if (window.Desktop == hDesktop)
                {
                    window.Desktop = first;
                }
            }
            Engine.Notify(Nview.NVIEW_TVMSG_DESKTOP_REMOVED, hDesktop);
            if (Engine.ActiveDesktop == hDesktop)
            {
                Engine.ActiveDesktop = first;
                Engine.Notify(Nview.NVIEW_TVMSG_ACTIVE_DESKTOP_CHANGED, first);
            }
        }

        public static void renameDesktop(uint hDesktop, string name)
        {
            EngineDesktop desktop = Engine.FindDesktop(hDesktop);
            if (desktop == null)
            {
                return;
            }
            desktop.Name = name ?? "";
            Engine.Notify(Nview.NVIEW_TVMSG_DESKTOP_NAME_CHANGED, hDesktop);
        }

        public static void activateDesktop(uint hDesktop)
        {
            if (Engine.FindDesktop(hDesktop) == null || Engine.ActiveDesktop == hDesktop)
            {
                return;
            }
            Engine.ActiveDesktop = hDesktop;
            Engine.Notify(Nview.NVIEW_TVMSG_ACTIVE_DESKTOP_CHANGED, hDesktop);
        }

        /// <summary>
        /// Puts a window on a desktop; a window the engine does not manage yet enters its table.
        /// </summary>
        public static void moveWindowToDesktop(IntPtr hwnd, uint hDesktop)
        {
            if (hwnd == IntPtr.Zero || Engine.FindDesktop(hDesktop) == null)
            {
                return;
            }
            ManagedWindow window;
            if (Engine.Windows.TryGetValue(hwnd, out window))
            {
                window.Desktop = hDesktop;
            }
            else if (Engine.TakeWindow(hwnd, hDesktop) == null)
            {
                return;
            }
            Engine.Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CHANGED_DESKTOP, 0, hwnd);
        }

        internal static DesktopData From(EngineDesktop desktop)
        {
            DesktopData data = new DesktopData { m_hDesktop = desktop.Handle, strDesktopName = desktop.Name };
            for (int i = 0; i < Engine.Displays.Count; i++)
            {
                EngineDisplay display = Engine.Displays[i];
                DisplayData displayData = new DisplayData
                {
                    m_dwMonGridID = display.MonGridId,
                    m_strMonitorName = display.Name,
                    m_Rect = display.Rect,
                    m_WorkAreaRect = display.WorkArea
                };
                foreach (Rect r in desktop.Grids[i])
                {
                    displayData.m_GridData.Add(new GridData { m_Rect = r });
                }
                data.m_DisplayDataList.Add(displayData);
            }
            return data;
        }
    }

    public class DesktopDataList : List<DesktopData>
    {
        private readonly uint activeDesktop;

        /// <summary>
        /// A snapshot of all desktops. What the flag means to the engine is not known (callers
        /// pass false); the list is the same either way.
        /// </summary>
        public DesktopDataList(bool flag)
        {
            foreach (EngineDesktop desktop in Engine.Desktops)
            {
                Add(DesktopData.From(desktop));
            }
            activeDesktop = Engine.ActiveDesktop;
        }

        public int getCurrentDesktopIdx()
        {
            return FindIndex(d => d.m_hDesktop == activeDesktop);
        }
    }

    public class DisplayData
    {
        public uint m_dwMonGridID;
        public string m_strMonitorName;
        public Rect m_Rect;
        public Rect m_WorkAreaRect;
        public List<GridData> m_GridData = new List<GridData>();
    }

    public class GridData
    {
        public Rect m_Rect;
    }

    public class MonGridData
    {
        public uint MonGridID { get; set; }
        public string MonGridName { get; set; }
    }

    public enum GridEditConstraintCode : uint
    {
        NViewContstants_NVIEW_NEW_GRIDLINE_NO_ERROR_CODE = 0,
        NViewContstants_NVIEW_MAX_GRID_COUNT_ERROR = 1,
        NViewContstants_NVIEW_MIN_GRID_WIDTH_ERROR = 2,
        NViewContstants_NVIEW_MIN_GRID_HEIGHT_ERROR = 3
    }

    public enum GridRectConstraintCode : uint
    {
        NvDal_GridRect_Valid = 0,
        NvDal_GridRect_Invalid = 1
    }
}
