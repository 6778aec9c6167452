// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// The engine facade: switch, options, notifications, desktops and grids, constants.

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace Interop
{
    public partial class Nview
    {
        public const int NVIEW_APPFLAG_MINIMIZED = 0x01;
        public const int NVIEW_APPFLAG_MAXDISPLAY = 0x02;
        public const int NVIEW_APPFLAG_PSEUDOMAXGRID = 0x04;
        public const int NVIEW_APPFLAG_PSEUDOMAXDESKTOP = 0x08;
        public const int NVIEW_APPFLAG_PSEUDOMAXRECT = 0x10;
        public const int NVIEW_APPFLAG_VOA = 0x20;
        public const int NVIEW_APPFLAGMASK_MAX = NVIEW_APPFLAG_MAXDISPLAY | NVIEW_APPFLAG_PSEUDOMAXGRID |
                                                 NVIEW_APPFLAG_PSEUDOMAXDESKTOP | NVIEW_APPFLAG_PSEUDOMAXRECT;

        public const int NVIEW_MAX_DESKTOPS = 32;
        public const int NVIEW_MAX_GRID_RECTS = 32;
        public const int NVIEW_MIN_GRID_EXTENT = 100;

        public const uint NVIEW_WS_REPOSITION_NONE = 0;

        // Window messages, above WM_APP (0x8000).
        public const uint NVIEW_WM_TWINVIEW_NOTIFICATION = 0x8401;
        public const uint NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED = 0x8402;
        public const uint NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED = 0x8403;
        public const uint NVIEW_WM_TWINVIEW_NOTIFY_APP_DESTROYED = 0x8404;
        public const uint NVIEW_WM_TWINVIEW_NOTIFY_APP_ACTIVATED = 0x8405;
        public const uint NVIEW_WM_TWINVIEW_NOTIFY_APP_CHANGED_DESKTOP = 0x8406;

        // Codes in wParam of NVIEW_WM_TWINVIEW_NOTIFICATION.
        public const uint NVIEW_TVMSG_DESKTOP_ADDED = 1;
        public const uint NVIEW_TVMSG_DESKTOP_REMOVED = 2;
        public const uint NVIEW_TVMSG_DESKTOP_NAME_CHANGED = 3;
        public const uint NVIEW_TVMSG_ACTIVE_DESKTOP_CHANGED = 4;
        public const uint NVIEW_TVMSG_DESKTOP_LIST_CHANGED = 5;
        public const uint NVIEW_TVMSG_DISPLAY_CHANGED = 6;
        public const uint NVIEW_TVMSG_WALLPAPER_CHANGED = 7;

        // File names of the engine's binaries; the stand-in has none of them.
        public const string NVIEW_NV_NVIEW32_API_DLL = "dmapi32.dll";
        public const string NVIEW_NV_NVIEW32_HOOK_DLL = "dmhook32.dll";
        public const string NVIEW_NV_NVIEW32_EXE = "dmhost32.exe";
        public const string NVIEW_NV_NVIEW64_API_DLL = "dmapi64.dll";
        public const string NVIEW_NV_NVIEW64_HOOK_DLL = "dmhook64.dll";
        public const string NVIEW_NV_NVIEW64_EXE = "dmhost64.exe";
        public const string NVIEW_NV_SHELL_DLL = "dmshell.dll";
        public const string NVIEW_NV_WIZARD_EXE = "dmwizard.exe";
        public const string NVIEW_NV_DMCPL_EXE = "dmcpl.exe";

        public enum nvGWL
        {
            nvGWL_EXSTYLE = -20
        }

        public enum LAYEREDWINEXFLAGS
        {
            WS_EX_TRANSPARENT = 0x20,
            WS_EX_TOOLWINDOW = 0x80
        }

        // Switch

        public static bool GetNviewEnabled()
        {
            return Engine.Enabled;
        }

        public static void SetNviewEnabled(bool enable)
        {
            Engine.Enabled = enable;
            Engine.SaveState();
            Engine.Notify(NVIEW_TVMSG_DESKTOP_LIST_CHANGED, 0);
        }

        public static void initDataNoHooking()
        {
            // The engine loads its data without installing window hooks; the stand-in's data is
            // in memory already and it has no hooks.
        }

        public static bool GetUiNthLaunch()
        {
            return Engine.UiNthLaunch;
        }

        public static void SetUiNthLaunch(bool value)
        {
            Engine.UiNthLaunch = value;
            Engine.SaveState();
        }

        // Notifications

        public static void RegisterNotificationWindow(IntPtr hwnd)
        {
            Engine.NotificationWindow = hwnd;
            Engine.HookWindowEvents(true);
        }

        public static void UnregisterNotificationWindow(IntPtr hwnd)
        {
            if (Engine.NotificationWindow == hwnd)
            {
                Engine.NotificationWindow = IntPtr.Zero;
                Engine.HookWindowEvents(false);
            }
        }

        // Options

        public bool GetEdgeSnapEnabled()
        {
            return Engine.Options.EdgeSnap;
        }

        public void SetEdgeSnapEnabled(bool value)
        {
            Engine.Options.EdgeSnap = value;
        }

        public bool GetButtonBarEnabled()
        {
            return Engine.Options.ButtonBar;
        }

        public void SetButtonBarEnabled(bool value)
        {
            Engine.Options.ButtonBar = value;
        }

        public bool GetWindowSpanningPreventionEnabled()
        {
            return Engine.Options.WindowSpanningPrevention;
        }

        public void SetWindowSpanningPreventionEnabled(bool value)
        {
            Engine.Options.WindowSpanningPrevention = value;
        }

        public bool GetPerDesktopGridlinesEnabled()
        {
            return Engine.Options.PerDesktopGridlines;
        }

        public void SetPerDesktopGridlinesEnabled(bool value)
        {
            Engine.Options.PerDesktopGridlines = value;
        }

        public bool GetNoOffscreenOpening()
        {
            return Engine.Options.NoOffscreenOpening;
        }

        public void SetNoOffscreenOpening(bool value)
        {
            Engine.Options.NoOffscreenOpening = value;
        }

        public bool GetSysMenuExtensionsEnabled()
        {
            return Engine.Options.SysMenuExtensions;
        }

        public void SetSysMenuExtensionsEnabled(bool value)
        {
            Engine.Options.SysMenuExtensions = value;
        }

        public bool GetWindowTransparentDragEnabled()
        {
            return Engine.Options.WindowTransparentDrag;
        }

        public void SetWindowTransparentDragEnabled(bool value)
        {
            Engine.Options.WindowTransparentDrag = value;
        }

        public uint GetOpenWindowsOn()
        {
            return Engine.Options.OpenWindowsOn;
        }

        public void SetOpenWindowsOn(uint value)
        {
            Engine.Options.OpenWindowsOn = value;
        }

        public uint GetPixelAlign()
        {
            return Engine.Options.PixelAlign;
        }

        public void SetPixelAlign(uint value)
        {
            Engine.Options.PixelAlign = value;
        }

        public static uint GetDialogRepositioning()
        {
            return Engine.Options.DialogRepositioning;
        }

        public static void SetDialogRepositioning(uint mode)
        {
            Engine.Options.DialogRepositioning = mode;
        }

        public static bool GetCenterDialog()
        {
            return Engine.Options.CenterDialog;
        }

        public static void SetCenterDialog(bool value)
        {
            Engine.Options.CenterDialog = value;
        }

        public static bool getDetectPhyMon()
        {
            return Engine.Options.DetectPhyMon;
        }

        public static void setDetectPhyMon(bool value)
        {
            Engine.Options.DetectPhyMon = value;
        }

        public static bool getModKeysForMaxClick()
        {
            return Engine.Options.ModKeysForMaxClick;
        }

        public static void setModKeysForMaxClick(bool value)
        {
            Engine.Options.ModKeysForMaxClick = value;
        }

        public static string GetStartupProfile()
        {
            return Engine.StartupProfile;
        }

        public static void SetStartupProfile(string profileName)
        {
            Engine.StartupProfile = profileName ?? "";
        }

        public static bool isMosaicEnabled()
        {
            // The stand-in has no surface spanning several displays.
            return false;
        }

        // Desktops, displays and grids

        public static DesktopDataList getDesktopData()
        {
            return new DesktopDataList(false);
        }

        /// <summary>
        /// Appends each display of the active desktop and, where a display has more than one grid
        /// cell, each cell ("Display 1.1", "Display 1.2"...).
        /// </summary>
        public static void getMonitorNames(List<MonGridData> monitorGridList)
        {
            EngineDesktop desktop = Engine.FindDesktop(Engine.ActiveDesktop);
            for (int i = 0; i < Engine.Displays.Count; i++)
            {
                EngineDisplay display = Engine.Displays[i];
                monitorGridList.Add(new MonGridData { MonGridID = display.MonGridId, MonGridName = display.Name });
                List<GridCell> cells = Engine.Cells(desktop, i);
                if (cells.Count > 1)
                {
                    for (int k = 0; k < cells.Count; k++)
                    {
                        monitorGridList.Add(new MonGridData { MonGridID = cells[k].MonGridId, MonGridName = display.Name + "." + (k + 1) });
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the rectangles (display-relative pixels, each edge rounded to a whole pixel) for
        /// one display of one desktop, or of every desktop while per-desktop gridlines are off.
        /// </summary>
        public static void SetGrids(uint desktopHandle, uint displayIdx, List<Rect> rects)
        {
            rects = rects.ConvertAll(r => new Rect(new Point(Math.Round(r.Left), Math.Round(r.Top)),
                                                   new Point(Math.Round(r.Right), Math.Round(r.Bottom))));
            EngineDesktop desktop = Engine.FindDesktop(desktopHandle);
            if (desktop == null || displayIdx >= Engine.Displays.Count)
            {
                return;
            }
            if (Engine.Options.PerDesktopGridlines)
            {
                desktop.Grids[(int)displayIdx] = new List<Rect>(rects);
            }
            else
            {
                foreach (EngineDesktop d in Engine.Desktops)
                {
                    d.Grids[(int)displayIdx] = new List<Rect>(rects);
                }
            }
        }

        public static void SaveGrids()
        {
            // The engine writes its grids to its store here; SetGrids has already kept them in
            // memory, so nothing is left to do.
        }

        // Miscellaneous

        /// <summary>
        /// The folder of the Interop assembly, without trailing separator.
        /// </summary>
        public static string getNViewExecutablePath()
        {
            return Path.GetDirectoryName(typeof(Nview).Assembly.Location);
        }

        public static string getSystemInfo()
        {
            return "Operating system: " + Environment.OSVersion.VersionString + "\n" +
                   "64-bit operating system: " + (Environment.Is64BitOperatingSystem ? "yes" : "no") + "\n" +
                   ".NET runtime: " + Environment.Version + "\n" +
                   "Processors: " + Environment.ProcessorCount;
        }
    }
}
