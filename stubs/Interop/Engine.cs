// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// The engine's state, kept in memory for the life of the process: switch, options, displays,
// desktops with their grids, the table of managed windows, profiles and notifications.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace Interop
{
    internal sealed class EngineOptions
    {
        public bool EdgeSnap;
        public bool ButtonBar;
        public bool WindowSpanningPrevention;
        public bool PerDesktopGridlines;
        public bool NoOffscreenOpening;
        public bool SysMenuExtensions;
        public bool WindowTransparentDrag;
        public bool CenterDialog;
        public bool DetectPhyMon;
        public bool ModKeysForMaxClick;
        public uint OpenWindowsOn;
        public uint PixelAlign;
        public uint DialogRepositioning;

        public EngineOptions Clone()
        {
            return (EngineOptions)MemberwiseClone();
        }
    }

    internal sealed class EngineDisplay
    {
        public string Name;
        public uint MonGridId;
        public Rect Rect;
        public Rect WorkArea;
    }

    internal sealed class EngineDesktop
    {
        public uint Handle;
        public string Name;
        // One list of display-relative rectangles per display, as last given to SetGrids.
        public List<List<Rect>> Grids;
    }

    internal sealed class GridCell
    {
        public uint MonGridId;
        public Rect Rect;
    }

    internal sealed class ManagedWindow
    {
        public IntPtr Hwnd;
        public uint Desktop;
        public uint ProcessId;
        public string AppName;
        public string CmdLine;
        public string ModernAppPath = "";
        public bool VisibleOnAll;
        public bool Transparent;
        public bool HadLayeredStyle;
        // The engine max mode (one NVIEW_APPFLAG_* max bit, or 0) and the rectangle before it.
        public int MaxMode;
        public Rect RectBeforeMax;
    }

    internal sealed class EngineProfile
    {
        public string Name;
        public EngineOptions Options;
        // Grids by desktop name; null when the profile was saved without grids.
        public Dictionary<string, List<List<Rect>>> Grids;
        public ProfileAppDataList Apps = new ProfileAppDataList();
        public bool MinimizeExistingApps;
    }

    internal static class Engine
    {
        internal static bool Enabled = true;
        internal static bool UiNthLaunch;
        internal static bool HotkeysEnabled = true;
        internal static string StartupProfile = "";
        internal static EngineOptions Options = new EngineOptions();
        internal static IntPtr NotificationWindow = IntPtr.Zero;

        internal static readonly List<EngineDisplay> Displays = new List<EngineDisplay>
        {
            new EngineDisplay
            {
                Name = "Display 1",
                MonGridId = 1u << 16,
                Rect = new Rect(0, 0, 1920, 1080),
                WorkArea = new Rect(0, 0, 1920, 1040)
            }
        };

        internal static readonly List<EngineDesktop> Desktops = new List<EngineDesktop>();
        internal static uint ActiveDesktop;
        internal static readonly Dictionary<IntPtr, ManagedWindow> Windows = new Dictionary<IntPtr, ManagedWindow>();
        internal static readonly List<EngineProfile> Profiles = new List<EngineProfile>();

        private static uint nextDesktopHandle = 1;

        static Engine()
        {
            ActiveDesktop = AddDesktop("Desktop 1").Handle;
        }

        internal static void Post(uint msg, uint wParam, IntPtr lParam)
        {
            if (NotificationWindow != IntPtr.Zero)
            {
                Native.PostMessage(NotificationWindow, msg, new IntPtr(wParam), lParam);
            }
        }

        internal static void Notify(uint code, uint lParam)
        {
            Post(Nview.NVIEW_WM_TWINVIEW_NOTIFICATION, code, new IntPtr(lParam));
        }

        internal static EngineDesktop FindDesktop(uint handle)
        {
            return Desktops.Find(d => d.Handle == handle);
        }

        internal static EngineDesktop DesktopOf(ManagedWindow window)
        {
            return (window != null ? FindDesktop(window.Desktop) : null) ?? FindDesktop(ActiveDesktop);
        }

        /// <summary>
        /// Adds a desktop (no notification) with a copy of the first desktop's grids, or empty
        /// grids for the first one.
        /// </summary>
        internal static EngineDesktop AddDesktop(string name)
        {
            EngineDesktop desktop = new EngineDesktop { Handle = nextDesktopHandle++, Name = name };
            desktop.Grids = Desktops.Count > 0 ? CopyGrids(Desktops[0].Grids) : new List<List<Rect>>();
            while (desktop.Grids.Count < Displays.Count)
            {
                desktop.Grids.Add(new List<Rect>());
            }
            Desktops.Add(desktop);
            return desktop;
        }

        internal static List<List<Rect>> CopyGrids(List<List<Rect>> grids)
        {
            List<List<Rect>> copy = new List<List<Rect>>();
            foreach (List<Rect> rects in grids)
            {
                copy.Add(new List<Rect>(rects));
            }
            return copy;
        }

        /// <summary>
        /// The grid cells of a display as the program's GridCollection numbers them: no grids (or
        /// one empty rectangle) mean one cell over the whole display; cells are clipped to the
        /// work area, those outside it are dropped, and the rest take the display's id plus 0, 1,
        /// 2... Rectangles are display-relative.
        /// </summary>
        internal static List<GridCell> Cells(EngineDesktop desktop, int displayIdx)
        {
            EngineDisplay display = Displays[displayIdx];
            List<Rect> rects = new List<Rect>(desktop.Grids[displayIdx]);
            Rect whole = new Rect(0, 0, display.Rect.Width, display.Rect.Height);
            if (rects.Count == 0)
            {
                rects.Add(whole);
            }
            else if (rects.Count == 1 && (rects[0].Width == 0 || rects[0].Height == 0))
            {
                rects[0] = whole;
            }

            Rect work = display.WorkArea;
            work.Offset(-display.Rect.X, -display.Rect.Y);
            List<GridCell> cells = new List<GridCell>();
            foreach (Rect r in rects)
            {
                Rect clipped = r;
                clipped.Intersect(work);
                if (!clipped.IsEmpty)
                {
                    cells.Add(new GridCell { MonGridId = (display.MonGridId & 0xFFFF0000u) + (uint)cells.Count, Rect = clipped });
                }
            }
            return cells;
        }

        /// <summary>
        /// The managed windows, topmost first. Windows that no longer exist leave the table. No
        /// Win32 call is made while the table is empty.
        /// </summary>
        internal static List<ManagedWindow> ZOrder()
        {
            List<ManagedWindow> ordered = new List<ManagedWindow>();
            if (Windows.Count == 0)
            {
                return ordered;
            }
            Native.EnumWindows((hwnd, lParam) =>
            {
                ManagedWindow window;
                if (Windows.TryGetValue(hwnd, out window))
                {
                    ordered.Add(window);
                }
                return true;
            }, IntPtr.Zero);

            Windows.Clear();
            foreach (ManagedWindow window in ordered)
            {
                Windows.Add(window.Hwnd, window);
            }
            return ordered;
        }

        /// <summary>
        /// Takes a window into the table with the path of its process as app name; null when the
        /// handle is no window.
        /// </summary>
        internal static ManagedWindow TakeWindow(IntPtr hwnd, uint desktop)
        {
            uint processId;
            Native.GetWindowThreadProcessId(hwnd, out processId);
            if (processId == 0)
            {
                return null;
            }
            Process process = Process.GetProcessById((int)processId);
            string path;
            try
            {
                path = process.MainModule.FileName;
            }
            catch (Win32Exception)
            {
                // The modules of an elevated process cannot be read; its name must do.
                path = process.ProcessName;
            }
            ManagedWindow window = new ManagedWindow
            {
                Hwnd = hwnd,
                Desktop = desktop,
                ProcessId = processId,
                AppName = path,
                CmdLine = "\"" + path + "\""
            };
            Windows[hwnd] = window;
            return window;
        }

        internal static Rect RestoreRect(ManagedWindow window)
        {
            return window.MaxMode != 0 ? window.RectBeforeMax : Native.NormalRect(window.Hwnd);
        }

        /// <summary>
        /// An engine maximize: a minimized or maximized window is restored first, the rectangle
        /// before is remembered (unless already engine-maximized), the window is placed on the
        /// target and the mode kept. Windows outside the table are placed but keep no mode.
        /// </summary>
        internal static void Maximize(IntPtr hwnd, Rect target, int mode)
        {
            ManagedWindow window;
            Windows.TryGetValue(hwnd, out window);
            if (Native.IsZoomed(hwnd) || Native.IsIconic(hwnd))
            {
                Native.ShowWindow(hwnd, Native.SW_SHOWNOACTIVATE);
            }
            if (window != null && window.MaxMode == 0)
            {
                window.RectBeforeMax = WindowData.getRect(hwnd);
            }
            Native.Place(hwnd, target);
            if (window != null)
            {
                window.MaxMode = mode;
            }
        }

        /// <summary>
        /// Splits a command line as the engine writes it ("path" parameters) into the program path
        /// and the parameters.
        /// </summary>
        internal static string SplitCommandLine(string cmdLine, out string parameters)
        {
            string[] parts = cmdLine.Split(new char[] { '"' }, 3);
            parameters = parts.Length > 2 ? parts[2].Trim() : "";
            return parts.Length > 1 ? parts[1] : cmdLine;
        }

        /// <summary>
        /// Launches a profile app from its command line; its main window goes into the table on
        /// the app's desktop (created when missing and there is room, else the first desktop) and
        /// is placed at the saved rectangle. A program that does not exist is skipped.
        /// </summary>
        internal static void Launch(ProfileAppData app)
        {
            string parameters;
            string exe = SplitCommandLine(app.strCmdLine, out parameters);
            if (!File.Exists(exe))
            {
                return;
            }
            Process process = Process.Start(new ProcessStartInfo(exe, parameters));
            if (process == null)
            {
                return;
            }
            IntPtr hwnd = IntPtr.Zero;
            for (int i = 0; i < 100 && hwnd == IntPtr.Zero && !process.HasExited; i++)
            {
                Thread.Sleep(100);
                process.Refresh();
                hwnd = process.MainWindowHandle;
            }
            if (hwnd == IntPtr.Zero)
            {
                return;
            }

            EngineDesktop desktop = Desktops.Find(d => d.Name == app.strDesktop);
            if (desktop == null && app.strDesktop != null && Desktops.Count < Nview.NVIEW_MAX_DESKTOPS)
            {
                desktop = AddDesktop(app.strDesktop);
                Notify(Nview.NVIEW_TVMSG_DESKTOP_ADDED, desktop.Handle);
            }
            Windows[hwnd] = new ManagedWindow
            {
                Hwnd = hwnd,
                Desktop = (desktop ?? Desktops[0]).Handle,
                ProcessId = (uint)process.Id,
                AppName = app.strApp,
                CmdLine = app.strCmdLine,
                ModernAppPath = app.strModernAppPath ?? ""
            };
            if (app.rcApp is Rect)
            {
                Native.Place(hwnd, (Rect)app.rcApp);
            }
            Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED, 0, hwnd);
        }
    }
}
