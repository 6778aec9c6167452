// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// The engine's state, kept in memory for the life of the process: switch, options, displays,
// desktops with their grids, the table of managed windows, profiles and notifications. The
// switch and the UI-launched flag also last between starts, in one small file.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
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
        public List<string> Desktops = new List<string>();
        public EngineOptions Options;
        // Grids by desktop name; null when the profile was saved without grids.
        public Dictionary<string, List<List<Rect>>> Grids;
        public ProfileAppDataList Apps = new ProfileAppDataList();
        public bool MinimizeExistingApps;
    }

    internal static class Engine
    {
        // Win32 is there only on Windows; where there is no window system (the tests under Mono)
        // the stand-in makes no Win32 call.
        internal static readonly bool HasWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        private static readonly string StateFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cyvoRio", "engine.txt");

        internal static bool Enabled;
        internal static bool UiNthLaunch;
        internal static bool HotkeysEnabled = true;
        internal static string StartupProfile = "";
        internal static EngineOptions Options = new EngineOptions();
        internal static IntPtr NotificationWindow = IntPtr.Zero;

        internal static readonly List<EngineDisplay> Displays = MachineDisplays();

        internal static readonly List<EngineDesktop> Desktops = new List<EngineDesktop>();
        internal static uint ActiveDesktop;
        internal static readonly Dictionary<IntPtr, ManagedWindow> Windows = new Dictionary<IntPtr, ManagedWindow>();
        internal static readonly List<EngineProfile> Profiles = new List<EngineProfile>();

        private static uint nextDesktopHandle = 1;

        // The window event hooks while a window is registered, and their delegate, kept alive.
        private static readonly Native.WinEventProc WinEventCallback = OnWinEvent;
        private static readonly List<IntPtr> WinEventHooks = new List<IntPtr>();

        static Engine()
        {
            ActiveDesktop = AddDesktop("Desktop 1").Handle;
            // No file, as on a new install: switched off, the flag unset.
            string[] state = File.Exists(StateFile) ? File.ReadAllLines(StateFile) : new string[0];
            Enabled = state.Length > 0 && state[0] == bool.TrueString;
            UiNthLaunch = state.Length > 1 && state[1] == bool.TrueString;
        }

        internal static void SaveState()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllLines(StateFile, new string[] { Enabled.ToString(), UiNthLaunch.ToString() });
        }

        /// <summary>
        /// The machine's monitors in the order the system lists them, or one fixed 1920x1080
        /// display where there is no window system. A display's id has its number in the high 16
        /// bits and low bits no grid cell uses.
        /// </summary>
        private static List<EngineDisplay> MachineDisplays()
        {
            List<EngineDisplay> displays = new List<EngineDisplay>();
            if (!HasWindows)
            {
                displays.Add(NewDisplay(1, new Rect(0, 0, 1920, 1080), new Rect(0, 0, 1920, 1040)));
                return displays;
            }
            Native.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (monitor, hdc, rect, lParam) =>
            {
                Native.MONITORINFO info = new Native.MONITORINFO();
                info.cbSize = Marshal.SizeOf(typeof(Native.MONITORINFO));
                if (Native.GetMonitorInfo(monitor, ref info))
                {
                    displays.Add(NewDisplay(displays.Count + 1, Native.ToRect(info.rcMonitor), Native.ToRect(info.rcWork)));
                }
                return true;
            }, IntPtr.Zero);
            return displays;
        }

        private static EngineDisplay NewDisplay(int number, Rect rect, Rect workArea)
        {
            return new EngineDisplay { Name = "Display " + number, MonGridId = ((uint)number << 16) | 0xFFFFu, Rect = rect, WorkArea = workArea };
        }

        /// <summary>
        /// Reports window changes to the registered window while hooked: a new app window shown
        /// enters the table (APP_CREATED), a managed window destroyed leaves it (APP_DESTROYED),
        /// a move or resize, a minimize or restore, a hide (APP_MOVED), the foreground (APP_ACTIVATED).
        /// </summary>
        internal static void HookWindowEvents(bool hook)
        {
            foreach (IntPtr h in WinEventHooks)
            {
                Native.UnhookWinEvent(h);
            }
            WinEventHooks.Clear();
            if (hook && HasWindows)
            {
                WinEventHooks.Add(Native.SetWinEventHook(Native.EVENT_SYSTEM_FOREGROUND, Native.EVENT_SYSTEM_MINIMIZEEND,
                                                         IntPtr.Zero, WinEventCallback, 0, 0, Native.WINEVENT_OUTOFCONTEXT));
                WinEventHooks.Add(Native.SetWinEventHook(Native.EVENT_OBJECT_DESTROY, Native.EVENT_OBJECT_HIDE,
                                                         IntPtr.Zero, WinEventCallback, 0, 0, Native.WINEVENT_OUTOFCONTEXT));
                WinEventHooks.Add(Native.SetWinEventHook(Native.EVENT_OBJECT_LOCATIONCHANGE, Native.EVENT_OBJECT_LOCATIONCHANGE,
                                                         IntPtr.Zero, WinEventCallback, 0, 0, Native.WINEVENT_OUTOFCONTEXT));
            }
        }

        private static void OnWinEvent(IntPtr hook, uint eventType, IntPtr hwnd, int idObject, int idChild, uint eventThread, uint eventTime)
        {
            if (idObject != Native.OBJID_WINDOW || idChild != 0)
            {
                return;
            }
            bool managed = Windows.ContainsKey(hwnd);
            switch (eventType)
            {
                case Native.EVENT_OBJECT_SHOW:
                    if (!managed && IsAppWindow(hwnd) && TakeWindow(hwnd, ActiveDesktop) != null)
                    {
                        Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED, 0, hwnd);
                    }
                    break;
                case Native.EVENT_OBJECT_DESTROY:
                    if (managed)
                    {
                        Windows.Remove(hwnd);
                        Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_DESTROYED, 0, hwnd);
                    }
                    break;
                case Native.EVENT_SYSTEM_MOVESIZEEND:
                case Native.EVENT_SYSTEM_MINIMIZESTART:
                case Native.EVENT_SYSTEM_MINIMIZEEND:
                case Native.EVENT_OBJECT_LOCATIONCHANGE:
                case Native.EVENT_OBJECT_HIDE:
                    if (managed)
                    {
                        Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED, 0, hwnd);
                    }
                    break;
                case Native.EVENT_SYSTEM_FOREGROUND:
                    if (managed)
                    {
                        Post(Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_ACTIVATED, 0, hwnd);
                    }
                    break;
            }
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
        /// 2... Rectangles are display-relative. While per-desktop gridlines are off every desktop
        /// has desktop 0's grids.
        /// </summary>
        internal static List<GridCell> Cells(EngineDesktop desktop, int displayIdx)
        {
            EngineDisplay display = Displays[displayIdx];
            List<Rect> rects = new List<Rect>((Options.PerDesktopGridlines ? desktop : Desktops[0]).Grids[displayIdx]);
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
        /// An app window: a visible top-level window, not cloaked, with a title, no owner, no tool
        /// window and not the shell's desktop window.
        /// </summary>
        internal static bool IsAppWindow(IntPtr hwnd)
        {
            int cloaked;
            return Native.IsWindowVisible(hwnd) && Native.GetWindowTextLength(hwnd) > 0 &&
                   Native.GetAncestor(hwnd, Native.GA_ROOT) == hwnd && hwnd != Native.GetShellWindow() &&
                   Native.GetWindow(hwnd, Native.GW_OWNER) == IntPtr.Zero &&
                   (Native.GetWindowLong(hwnd, Native.GWL_EXSTYLE) & (int)Nview.LAYEREDWINEXFLAGS.WS_EX_TOOLWINDOW) == 0 &&
                   (Native.DwmGetWindowAttribute(hwnd, Native.DWMWA_CLOAKED, out cloaked, sizeof(int)) != 0 || cloaked == 0);
        }

        /// <summary>
        /// The managed windows, topmost first. Every app window not yet in the table enters it on
        /// the active desktop; windows that no longer exist or are hidden leave it. No Win32 call is made where
        /// there is no window system.
        /// </summary>
        internal static List<ManagedWindow> ZOrder()
        {
            List<ManagedWindow> ordered = new List<ManagedWindow>();
            if (!HasWindows)
            {
                return ordered;
            }
            Native.EnumWindows((hwnd, lParam) =>
            {
                ManagedWindow window;
                if ((Windows.TryGetValue(hwnd, out window) && Native.IsWindowVisible(hwnd)) ||
                    (IsAppWindow(hwnd) && (window = TakeWindow(hwnd, ActiveDesktop)) != null))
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
        /// handle is no window or its process has ended.
        /// </summary>
        internal static ManagedWindow TakeWindow(IntPtr hwnd, uint desktop)
        {
            uint processId;
            Native.GetWindowThreadProcessId(hwnd, out processId);
            if (processId == 0)
            {
                return null;
            }
            string path;
            try
            {
                Process process = Process.GetProcessById((int)processId);
                try
                {
                    path = process.MainModule.FileName;
                }
                catch (Win32Exception)
                {
                    // The modules of an elevated process cannot be read; its name must do.
                    path = process.ProcessName;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                return null;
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
