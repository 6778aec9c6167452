// Stand-in for the desktop-manager engine of the display driver, a host this machine lacks.
// Hotkeys: the engine's table of actions and its registered hotkey commands.

using System;
using System.Collections.Generic;
using System.IO;

namespace Interop
{
    public class HotkeyAction
    {
        private enum Group
        {
            Desktop,
            Window,
            Miscellaneous
        }

        private enum Param
        {
            None,
            App,
            Profile,
            Monitor,
            Desktop
        }

        private sealed class Row
        {
            public string Id;
            public string Name;
            public string Description;
            public Group Group;
            public Param Param;

            public Row(string id, string name, string description, Group group, Param param)
            {
                Id = id;
                Name = name;
                Description = description;
                Group = group;
                Param = param;
            }
        }

        private static readonly Row[] Rows =
        {
            new Row("SwitchToDesktop", "Switch to desktop", "Makes the chosen desktop the active one.", Group.Desktop, Param.Desktop),
            new Row("NextDesktop", "Next desktop", "Switches to the next desktop.", Group.Desktop, Param.None),
            new Row("NewDesktop", "New desktop", "Adds a desktop.", Group.Desktop, Param.None),
            new Row("MaximizeToGrid", "Maximize to grid", "Maximizes the active window to the grid cell it is in.", Group.Window, Param.None),
            new Row("MoveToDisplay", "Move to display or grid", "Moves the active window to the chosen display or grid cell.", Group.Window, Param.Monitor),
            new Row("ToggleVisibleOnAll", "Visible on all desktops", "Shows the active window on every desktop, or on its own only.", Group.Window, Param.None),
            new Row("LaunchApplication", "Launch application", "Starts the chosen program.", Group.Miscellaneous, Param.App),
            new Row("LoadProfile", "Load profile", "Loads the chosen profile.", Group.Miscellaneous, Param.Profile),
            new Row("IdentifyDisplays", "Identify displays", "Shows each display's number on it.", Group.Miscellaneous, Param.None)
        };

        public string ActionIDName { get; set; }
        public string ActionName { get; set; }
        public string ActionDescription { get; set; }

        /// <summary>
        /// Fills the action from row index of the engine's table; false past the end.
        /// </summary>
        public static bool enumActions(int index, HotkeyAction action)
        {
            if (index < 0 || index >= Rows.Length)
            {
                return false;
            }
            action.ActionIDName = Rows[index].Id;
            action.ActionName = Rows[index].Name;
            action.ActionDescription = Rows[index].Description;
            return true;
        }

        internal static HotkeyAction FromId(string id)
        {
            HotkeyAction action = new HotkeyAction();
            int index = Array.FindIndex(Rows, r => r.Id == id);
            if (index >= 0)
            {
                enumActions(index, action);
            }
            return action;
        }

        public bool IsDesktopHotkey()
        {
            return Is(Group.Desktop);
        }

        public bool IsWindowHotkey()
        {
            return Is(Group.Window);
        }

        public bool IsMiscellaneousHotkey()
        {
            return Is(Group.Miscellaneous);
        }

        public bool IsParamApp()
        {
            return Needs(Param.App);
        }

        public bool IsParamProfile()
        {
            return Needs(Param.Profile);
        }

        public bool IsParamMonitor()
        {
            return Needs(Param.Monitor);
        }

        public bool IsParamDesktop()
        {
            return Needs(Param.Desktop);
        }

        private Row FindRow()
        {
            return Array.Find(Rows, r => r.Id == ActionIDName);
        }

        private bool Is(Group group)
        {
            Row row = FindRow();
            return row != null && row.Group == group;
        }

        private bool Needs(Param param)
        {
            Row row = FindRow();
            return row != null && row.Param == param;
        }
    }

    public class HotkeyCommand
    {
        private sealed class Registered
        {
            public uint Handle;
            public uint Hotkey;
            public string ActionId;
            public string SzParameter;
            public uint UiParameter;
            public uint UiMonGridId;
        }

        // The highest id an application may give RegisterHotKey; the stand-in holds no other.
        private const int ProbeHotkeyId = 0xBFFF;

        private static readonly List<Registered> Commands = new List<Registered>();
        private static uint nextCommand = 1;

        public HotkeyAction action { get; set; }
        public uint hCommand { get; set; }
        // Virtual key << 16 | modifier flags (low 8 bits); 0 = no key.
        public uint hotkey { get; set; }
        public string szParameter { get; set; }
        public uint uiParameter { get; set; }
        public uint uiMonGridID { get; set; }

        /// <summary>
        /// Replaces the registered command with the same hCommand, or registers this one under a
        /// new hCommand.
        /// </summary>
        public void apply()
        {
            Registered registered = new Registered
            {
                Hotkey = hotkey,
                ActionId = action.ActionIDName,
                SzParameter = szParameter,
                UiParameter = uiParameter,
                UiMonGridId = uiMonGridID
            };
            int index = Commands.FindIndex(c => c.Handle == hCommand);
            if (index >= 0)
            {
                registered.Handle = hCommand;
                Commands[index] = registered;
            }
            else
            {
                hCommand = nextCommand++;
                registered.Handle = hCommand;
                Commands.Add(registered);
            }
        }

        public void remove()
        {
            Commands.RemoveAll(c => c.Handle == hCommand);
        }

        /// <summary>
        /// Fills the command from registered command index (its action a fresh HotkeyAction of
        /// that row); false past the end.
        /// </summary>
        public static bool enumHotkeyCommands(int index, HotkeyCommand cmd)
        {
            if (index < 0 || index >= Commands.Count)
            {
                return false;
            }
            Registered registered = Commands[index];
            cmd.hCommand = registered.Handle;
            cmd.hotkey = registered.Hotkey;
            cmd.action = HotkeyAction.FromId(registered.ActionId);
            cmd.szParameter = registered.SzParameter;
            cmd.uiParameter = registered.UiParameter;
            cmd.uiMonGridID = registered.UiMonGridId;
            return true;
        }

        /// <summary>
        /// True when a registered command holds the combination or the system refuses to register
        /// it.
        /// </summary>
        public static bool isSystemHotkey(uint virtualKey, uint modifiers)
        {
            uint combination = (virtualKey << 16) | modifiers;
            if (Commands.Exists(c => c.Hotkey == combination))
            {
                return true;
            }
            if (!Native.RegisterHotKey(IntPtr.Zero, ProbeHotkeyId, modifiers, virtualKey))
            {
                return true;
            }
            Native.UnregisterHotKey(IntPtr.Zero, ProbeHotkeyId);
            return false;
        }

        public static void disableHotkeys()
        {
            Engine.HotkeysEnabled = false;
        }

        public static void enableHotkeys()
        {
            Engine.HotkeysEnabled = true;
        }

        public static bool isValidBinary(string path)
        {
            return File.Exists(path) && string.Equals(Path.GetExtension(path), ".exe", StringComparison.OrdinalIgnoreCase);
        }
    }
}
