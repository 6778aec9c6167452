// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// The managed windows as the engine reports them, and the window operations.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace Interop
{
    public class WindowData
    {
        public IntPtr hwnd;
        public uint dwWindowStateFlags;
        public int m_desktopIdx;
        public bool m_bCloaked;
        public bool m_bIsTaskbar;
        public bool m_bVisibleOnAll;
        public Rect m_RestoreRect;
        public string m_strAppName;
        public string strCmdLine;
        public string strModernAppPath;

        // Plain Win32 on a window handle

        public static Rect getRect(IntPtr hwnd)
        {
            Native.RECT rect;
            if (!Native.GetWindowRect(hwnd, out rect))
            {
                return new Rect();
            }
            return Native.ToRect(rect);
        }

        /// <summary>
        /// Moves the window to a screen rectangle; it leaves any engine maximize.
        /// </summary>
        public static void setWindowPos(IntPtr hwnd, Rect rect)
        {
            Native.Place(hwnd, rect);
            ManagedWindow window;
            if (Engine.Windows.TryGetValue(hwnd, out window))
            {
                window.MaxMode = 0;
            }
        }

        public static void maximize(IntPtr hwnd)
        {
            Native.ShowWindow(hwnd, Native.SW_MAXIMIZE);
        }

        public static string getWindowText(IntPtr hwnd)
        {
            StringBuilder text = new StringBuilder(Native.GetWindowTextLength(hwnd) + 1);
            Native.GetWindowText(hwnd, text, text.Capacity);
            return text.ToString();
        }

        public static void moveWindowBehindWindow(IntPtr hwnd, IntPtr hwndInsertAfter)
        {
            Native.SetWindowPos(hwnd, hwndInsertAfter, 0, 0, 0, 0, Native.SWP_NOMOVE | Native.SWP_NOSIZE | Native.SWP_NOACTIVATE);
        }

        /// <summary>
        /// The system's minimum tracking size; a window's own WM_GETMINMAXINFO answer cannot be
        /// read from another process.
        /// </summary>
        public static Point getMinimumDimensions(IntPtr hwnd)
        {
            return new Point(Native.GetSystemMetrics(Native.SM_CXMINTRACK), Native.GetSystemMetrics(Native.SM_CYMINTRACK));
        }

        /// <summary>
        /// The invisible resize borders: the window rectangle less the frame DWM draws.
        /// </summary>
        public static void GetWindowTransparentBorderDimensions(IntPtr hwnd, ref int left, ref int top, ref int right, ref int bottom)
        {
            left = top = right = bottom = 0;
            Native.RECT rect;
            Native.RECT frame;
            if (!Native.GetWindowRect(hwnd, out rect) ||
                Native.DwmGetWindowAttribute(hwnd, Native.DWMWA_EXTENDED_FRAME_BOUNDS, out frame, Marshal.SizeOf(typeof(Native.RECT))) != 0)
            {
                return;
            }
            left = frame.Left - rect.Left;
            top = frame.Top - rect.Top;
            right = rect.Right - frame.Right;
            bottom = rect.Bottom - frame.Bottom;
        }

        // Engine window operations

        public static void maxToDisplay(IntPtr hwnd, uint displayIdx)
        {
            if (displayIdx < Engine.Displays.Count)
            {
                Engine.Maximize(hwnd, Engine.Displays[(int)displayIdx].WorkArea, Nview.NVIEW_APPFLAG_MAXDISPLAY);
            }
        }

        /// <summary>
        /// To the grid cell under the window's centre, on the display under it (else the first).
        /// </summary>
        public static void nvMaxToGrid(IntPtr hwnd)
        {
            ManagedWindow window;
            Engine.Windows.TryGetValue(hwnd, out window);
            EngineDesktop desktop = Engine.DesktopOf(window);
            Rect rect = getRect(hwnd);
            Point centre = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            int displayIdx = Math.Max(0, Engine.Displays.FindIndex(d => d.Rect.Contains(centre)));
            Rect displayRect = Engine.Displays[displayIdx].Rect;
            List<GridCell> cells = Engine.Cells(desktop, displayIdx);
            if (cells.Count == 0)
            {
                return;
            }
            Rect target = cells[0].Rect;
            foreach (GridCell cell in cells)
            {
                if (cell.Rect.Contains(centre.X - displayRect.X, centre.Y - displayRect.Y))
                {
                    target = cell.Rect;
                    break;
                }
            }
            target.Offset(displayRect.X, displayRect.Y);
            Engine.Maximize(hwnd, target, Nview.NVIEW_APPFLAG_PSEUDOMAXGRID);
        }

        public static void maxToGrid(IntPtr hwnd, uint monGridId)
        {
            int displayIdx = (int)(monGridId >> 16) - 1;
            if (displayIdx < 0 || displayIdx >= Engine.Displays.Count)
            {
                return;
            }
            ManagedWindow window;
            Engine.Windows.TryGetValue(hwnd, out window);
            GridCell cell = Engine.Cells(Engine.DesktopOf(window), displayIdx).Find(c => c.MonGridId == monGridId);
            if (cell == null)
            {
                return;
            }
            Rect target = cell.Rect;
            target.Offset(Engine.Displays[displayIdx].Rect.X, Engine.Displays[displayIdx].Rect.Y);
            Engine.Maximize(hwnd, target, Nview.NVIEW_APPFLAG_PSEUDOMAXGRID);
        }

        public static void nvMaxToDesktop(IntPtr hwnd)
        {
            Rect target = Rect.Empty;
            foreach (EngineDisplay display in Engine.Displays)
            {
                target.Union(display.WorkArea);
            }
            Engine.Maximize(hwnd, target, Nview.NVIEW_APPFLAG_PSEUDOMAXDESKTOP);
        }

        /// <summary>
        /// To the snap rectangle (screen coordinates); maxRect, always empty from the program, is
        /// not used.
        /// </summary>
        public static void nvMaxToRect(IntPtr hwnd, Rect snapRect, Rect maxRect)
        {
            Engine.Maximize(hwnd, snapRect, Nview.NVIEW_APPFLAG_PSEUDOMAXRECT);
        }

        public static void nvMaxRestore(IntPtr hwnd)
        {
            ManagedWindow window;
            if (Engine.Windows.TryGetValue(hwnd, out window) && window.MaxMode != 0)
            {
                window.MaxMode = 0;
                Native.Place(hwnd, window.RectBeforeMax);
            }
        }

        public static int getPseudoMaxState(IntPtr hwnd)
        {
            ManagedWindow window;
            if (!Engine.Windows.TryGetValue(hwnd, out window))
            {
                return 0;
            }
            return window.MaxMode & (Nview.NVIEW_APPFLAG_PSEUDOMAXGRID | Nview.NVIEW_APPFLAG_PSEUDOMAXDESKTOP | Nview.NVIEW_APPFLAG_PSEUDOMAXRECT);
        }

        public static void toggleVOA(IntPtr hwnd)
        {
            ManagedWindow window;
            if (Engine.Windows.TryGetValue(hwnd, out window))
            {
                window.VisibleOnAll = !window.VisibleOnAll;
            }
        }

        /// <summary>
        /// Makes a managed window translucent as a layered window, or opaque again (dropping the
        /// layered style when the engine added it).
        /// </summary>
        public static void toggleTransparency(IntPtr hwnd)
        {
            ManagedWindow window;
            if (!Engine.Windows.TryGetValue(hwnd, out window))
            {
                return;
            }
            int style = Native.GetWindowLong(hwnd, Native.GWL_EXSTYLE);
            if (!window.Transparent)
            {
                window.HadLayeredStyle = (style & Native.WS_EX_LAYERED) != 0;
                Native.SetWindowLong(hwnd, Native.GWL_EXSTYLE, style | Native.WS_EX_LAYERED);
                Native.SetLayeredWindowAttributes(hwnd, 0, 192, Native.LWA_ALPHA);
            }
            else
            {
                Native.SetLayeredWindowAttributes(hwnd, 0, 255, Native.LWA_ALPHA);
                if (!window.HadLayeredStyle)
                {
                    Native.SetWindowLong(hwnd, Native.GWL_EXSTYLE, style & ~Native.WS_EX_LAYERED);
                }
            }
            window.Transparent = !window.Transparent;
        }

        /// <summary>
        /// A maximized window (by the engine or the system) is restored with its size before,
        /// centred on targetPos; newRect gets that size at targetPos (the caller centres it).
        /// </summary>
        public static bool ripOff(IntPtr hwnd, Point targetPos, ref Rect newRect)
        {
            ManagedWindow window;
            Engine.Windows.TryGetValue(hwnd, out window);
            Rect before;
            if (window != null && window.MaxMode != 0)
            {
                before = window.RectBeforeMax;
                window.MaxMode = 0;
            }
            else if (Native.IsZoomed(hwnd))
            {
                Native.ShowWindow(hwnd, Native.SW_SHOWNOACTIVATE);
                before = getRect(hwnd);
            }
            else
            {
                return false;
            }
            newRect = new Rect(targetPos.X, targetPos.Y, before.Width, before.Height);
            Native.Place(hwnd, new Rect(targetPos.X - before.Width / 2, targetPos.Y - before.Height / 2, before.Width, before.Height));
            return true;
        }
    }

    public class WindowDataList : List<WindowData>
    {
        /// <summary>
        /// Fills the list from the engine's table of managed windows, topmost first.
        /// </summary>
        public void getDepthSortedProfileWindows()
        {
            foreach (ManagedWindow window in Engine.ZOrder())
            {
                uint flags = (uint)window.MaxMode;
                if (Native.IsZoomed(window.Hwnd))
                {
                    flags |= Nview.NVIEW_APPFLAG_MAXDISPLAY;
                }
                if (Native.IsIconic(window.Hwnd))
                {
                    flags |= Nview.NVIEW_APPFLAG_MINIMIZED;
                }
                if (window.VisibleOnAll)
                {
                    flags |= Nview.NVIEW_APPFLAG_VOA;
                }
                Add(new WindowData
                {
                    hwnd = window.Hwnd,
                    dwWindowStateFlags = flags,
                    m_desktopIdx = Math.Max(0, Engine.Desktops.FindIndex(d => d.Handle == window.Desktop)),
                    m_bCloaked = window.Desktop != Engine.ActiveDesktop && !window.VisibleOnAll,
                    m_bVisibleOnAll = window.VisibleOnAll,
                    m_RestoreRect = Engine.RestoreRect(window),
                    m_strAppName = window.AppName,
                    strCmdLine = window.CmdLine,
                    strModernAppPath = window.ModernAppPath
                });
            }
        }

        /// <summary>
        /// Appends the system's taskbars, on every desktop.
        /// </summary>
        public void getTaskbarWindows()
        {
            if (!Engine.HasWindows)
            {
                return;
            }
            int active = Math.Max(0, Engine.Desktops.FindIndex(d => d.Handle == Engine.ActiveDesktop));
            Native.EnumWindows((hwnd, lParam) =>
            {
                StringBuilder className = new StringBuilder(64);
                Native.GetClassName(hwnd, className, className.Capacity);
                if (className.ToString() == "Shell_TrayWnd" || className.ToString() == "Shell_SecondaryTrayWnd")
                {
                    Add(new WindowData
                    {
                        hwnd = hwnd,
                        dwWindowStateFlags = Nview.NVIEW_APPFLAG_VOA,
                        m_desktopIdx = active,
                        m_bIsTaskbar = true,
                        m_bVisibleOnAll = true,
                        m_RestoreRect = WindowData.getRect(hwnd),
                        m_strAppName = "",
                        strCmdLine = "",
                        strModernAppPath = ""
                    });
                }
                return true;
            }, IntPtr.Zero);
        }
    }
}
