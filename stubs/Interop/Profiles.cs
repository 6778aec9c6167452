// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// Profiles: named snapshots of the options, the grids and the apps of the managed windows.

using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace Interop
{
    public class ProfileNameList : List<string>
    {
    }

    public class ProfileData
    {
        public List<HotkeyCommand> HotkeyDataList = new List<HotkeyCommand>();
    }

    public partial class Nview
    {
        /// <summary>
        /// Keeps what it is asked to save under the name, replacing a profile of that name in
        /// place. The apps are those of the managed windows (bottom first), less this process's
        /// own windows.
        /// </summary>
        public static void SaveProfile(string profileName, bool saveCoreSettings, bool saveApps, bool saveGrids, bool minimizeExistingApps)
        {
            EngineProfile profile = new EngineProfile { Name = profileName, MinimizeExistingApps = minimizeExistingApps };
            profile.Desktops = Engine.Desktops.ConvertAll(d => d.Name);
            if (saveCoreSettings)
            {
                profile.Options = Engine.Options.Clone();
            }
            if (saveGrids)
            {
                profile.Grids = new Dictionary<string, List<List<Rect>>>();
                foreach (EngineDesktop desktop in Engine.Desktops)
                {
                    if (!profile.Grids.ContainsKey(desktop.Name))
                    {
                        profile.Grids.Add(desktop.Name, Engine.CopyGrids(desktop.Grids));
                    }
                }
            }
            if (saveApps)
            {
                List<ManagedWindow> windows = Engine.ZOrder();
                windows.Reverse();
                uint ownProcess = (uint)Process.GetCurrentProcess().Id;
                foreach (ManagedWindow window in windows)
                {
                    if (window.ProcessId == ownProcess)
                    {
                        continue;
                    }
                    profile.Apps.Add(new ProfileAppData
                    {
                        strApp = window.AppName,
                        strDesktop = Engine.DesktopOf(window).Name,
                        strCmdLine = window.CmdLine,
                        strModernAppPath = window.ModernAppPath,
                        rcApp = Engine.RestoreRect(window)
                    });
                }
            }

            int index = Engine.Profiles.FindIndex(p => p.Name == profileName);
            if (index >= 0)
            {
                Engine.Profiles[index] = profile;
            }
            else
            {
                Engine.Profiles.Add(profile);
            }
        }

        /// <summary>
        /// Re-creates the profile's missing desktops (while there is room), puts the saved options
        /// and grids back, minimizes the managed windows if the profile asks for it, and launches
        /// the saved apps.
        /// </summary>
        public static void LoadProfile(string profileName)
        {
            EngineProfile profile = Engine.Profiles.Find(p => p.Name == profileName);
            if (profile == null)
            {
                return;
            }
            foreach (string name in profile.Desktops)
            {
                if (!Engine.Desktops.Exists(d => d.Name == name) && Engine.Desktops.Count < NVIEW_MAX_DESKTOPS)
                {
                    Engine.Notify(NVIEW_TVMSG_DESKTOP_ADDED, Engine.AddDesktop(name).Handle);
                }
            }
            if (profile.Options != null)
            {
                Engine.Options = profile.Options.Clone();
            }
            if (profile.Grids != null)
            {
                foreach (EngineDesktop desktop in Engine.Desktops)
                {
                    List<List<Rect>> grids;
                    if (profile.Grids.TryGetValue(desktop.Name, out grids))
                    {
                        desktop.Grids = Engine.CopyGrids(grids);
                    }
                }
            }
            if (profile.MinimizeExistingApps)
            {
                uint ownProcess = (uint)Process.GetCurrentProcess().Id;
                foreach (ManagedWindow window in Engine.ZOrder())
                {
                    if (window.ProcessId != ownProcess)
                    {
                        Native.ShowWindow(window.Hwnd, Native.SW_SHOWMINNOACTIVE);
                    }
                }
            }
            foreach (ProfileAppData app in profile.Apps)
            {
                Engine.Launch(app);
            }
            Engine.Notify(NVIEW_TVMSG_DESKTOP_LIST_CHANGED, 0);
        }

        public static void DeleteProfile(string profileName)
        {
            Engine.Profiles.RemoveAll(p => p.Name == profileName);
        }

        public static ProfileNameList getProfileNames()
        {
            ProfileNameList names = new ProfileNameList();
            foreach (EngineProfile profile in Engine.Profiles)
            {
                names.Add(profile.Name);
            }
            return names;
        }

        /// <summary>
        /// Replaces the parameters (the command line after the program path) of the profile's
        /// first app of that name, and of the app's managed windows, or removes that app when
        /// they are "#DELETE#".
        /// </summary>
        public static void updateProfileApp(string profileName, string appName, string parameters)
        {
            EngineProfile profile = Engine.Profiles.Find(p => p.Name == profileName);
            if (profile == null)
            {
                return;
            }
            int index = profile.Apps.FindIndex(a => a.strApp == appName);
            if (index < 0)
            {
                return;
            }
            if (parameters == "#DELETE#")
            {
                profile.Apps.RemoveAt(index);
                return;
            }
            string oldParameters;
            string exe = Engine.SplitCommandLine(profile.Apps[index].strCmdLine, out oldParameters);
            string cmdLine = "\"" + exe + "\"";
            if (!string.IsNullOrWhiteSpace(parameters))
            {
                cmdLine += " " + parameters.Trim();
            }
            profile.Apps[index].strCmdLine = cmdLine;
            foreach (ManagedWindow window in Engine.Windows.Values)
            {
                if (window.AppName == appName)
                {
                    window.CmdLine = cmdLine;
                }
            }
        }

        public static void loadProfileApp(string profileName, string appName)
        {
            EngineProfile profile = Engine.Profiles.Find(p => p.Name == profileName);
            if (profile == null)
            {
                return;
            }
            ProfileAppData app = profile.Apps.Find(a => a.strApp == appName);
            if (app != null)
            {
                Engine.Launch(app);
            }
        }
    }
}
