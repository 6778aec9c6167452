/*
 * Tests hotkey actions and commands against the live engine. An action group is loaded, commands
 * are added to and removed from a HotkeyCommandList, and registration is checked by reading a
 * fresh list back from the engine. Hotkey text is checked for modifier order, and parameter text
 * is checked for desktop, display and grid-cell targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using cyvoRio;
using Interop;
using Translated_Resources.Properties;
using Xunit;

namespace cyvoRio.Tests
{
    public class HotkeyTests
    {
        private static HotkeyAction FindAction(System.Func<HotkeyAction, bool> match)
        {
            // A new group filled by update() gives the current action set. First throws
            // InvalidOperationException if no action matches.
            HotkeyActionGroup all = new HotkeyActionGroup("all");
            all.update();
            return all.actions.First(match);
        }

        private static HotkeyCommand NewCommand(Key key, ModifierKeys modifiers)
        {
            HotkeyCommand cmd = new HotkeyCommand();
            // Takes an action that needs no app, profile, display or desktop parameter, so the
            // command needs nothing else set.
            cmd.action = FindAction(a => !a.IsParamApp() && !a.IsParamProfile() && !a.IsParamMonitor() && !a.IsParamDesktop());
            // Packs the key into the upper 16 bits and the WPF modifier flags into the lower bits.
            // For example, Control|Alt is 2|1 = 3 in the low word.
            cmd.hotkey = ((uint)key << 16) | (uint)modifiers;
            cmd.hotkeyString = HotkeyCommand.hotkeyToString(key, modifiers);
            return cmd;
        }

        private static bool Registered(HotkeyCommand cmd)
        {
            // A fresh list filled by update() reflects what the engine holds. A match needs both
            // the command handle and the packed hotkey.
            HotkeyCommandList list = new HotkeyCommandList();
            list.update();
            return list.Any(c => c.hCommand == cmd.hCommand && c.hotkey == cmd.hotkey);
        }

        [Fact]
        public void ActionGroupListsTheEngineActions()
        {
            HotkeyActionGroup group = new HotkeyActionGroup("all");
            group.update();
            Assert.NotEmpty(group.actions);
            Assert.Contains(group.actions, a => a.IsDesktopHotkey());
            Assert.Contains(group.actions, a => a.IsWindowHotkey());
            Assert.Contains(group.actions, a => a.IsMiscellaneousHotkey());
            Assert.All(group.actions, a => Assert.False(string.IsNullOrEmpty(a.ActionName)));
        }

        [Fact]
        public void AddRegistersSortedAndRemoveUnregisters()
        {
            HotkeyCommandList list = new HotkeyCommandList();
            HotkeyCommand f9 = NewCommand(Key.F9, ModifierKeys.Control | ModifierKeys.Alt);
            HotkeyCommand f8 = NewCommand(Key.F8, ModifierKeys.Control | ModifierKeys.Alt);
            list.add(f9);
            list.add(f8);
            // F9 was added first, yet F8 sits at index 0, so add keeps the list ordered rather
            // than appending.
            Assert.Same(f8, list[0]);
            Assert.True(Registered(f9));
            Assert.True(Registered(f8));

            // Removing one command leaves the other registered.
            list.remove(f9);
            Assert.False(Registered(f9));
            Assert.True(Registered(f8));

            // removeAll empties the local list and unregisters every command from the engine.
            list.removeAll();
            Assert.Empty(list);
            Assert.False(Registered(f8));
        }

        [Fact]
        public void HotkeyTextPutsModifiersInFixedOrder()
        {
            ModifierKeys all = ModifierKeys.Windows | ModifierKeys.Shift | ModifierKeys.Alt | ModifierKeys.Control;
            // Flags are given Windows-first, yet the text always reads Control, Alt, Shift, Win,
            // followed by the key name.
            Assert.Equal(intl.Control_plus + intl.Alt_plus + intl.Shift_plus + intl.Win_plus + "F5", HotkeyCommand.hotkeyToString(Key.F5, all));
            Assert.Equal(intl.Shift_plus + intl.Win_plus + "Home", HotkeyCommand.hotkeyToString(Key.Home, ModifierKeys.Windows | ModifierKeys.Shift));
            // A new command with no keystroke shows the click-to-assign prompt.
            Assert.Equal(intl.HK_ClickToAssignKeystroke, new HotkeyCommand().hotkeyString);
        }

        [Fact]
        public void ParameterTextNamesTheDesktopEachDisplayAndGridCellOrAnUnknownDisplay()
        {
            DesktopData desktop = Nview.getDesktopData()[0];
            HotkeyCommand toDesktop = new HotkeyCommand();
            toDesktop.action = FindAction(a => a.IsParamDesktop());
            // For a desktop action, uiParameter holds the desktop handle, and the text is that
            // desktop's name.
            toDesktop.uiParameter = desktop.m_hDesktop;
            Assert.Equal(desktop.strDesktopName, toDesktop.paramToString);

            HotkeyCommand toDisplay = new HotkeyCommand();
            toDisplay.action = FindAction(a => a.IsParamMonitor());
            // An ID matching no display falls back to the fixed unknown-display text.
            toDisplay.uiMonGridID = 0xFFFF0000;
            Assert.Equal("<unknown display name>", toDisplay.paramToString);

            // Sets two cells on display 0 of the first desktop. The test then expects three
            // targets in MonitorGridList, each with an ID that yields its own name.
            Nview.SetGrids(desktop.m_hDesktop, 0, new List<Rect> { new Rect(0, 0, 960, 1040), new Rect(960, 0, 960, 1040) });
            HotkeyCommand toCell = new HotkeyCommand();
            toCell.action = toDisplay.action;
            Assert.Equal(3, toCell.MonitorGridList.Count);
            foreach (MonGridData entry in toCell.MonitorGridList)
            {
                toCell.uiMonGridID = entry.MonGridID;
                Assert.Equal(entry.MonGridName, toCell.paramToString);
            }
            // Clears the grids again so later tests start without cells.
            Nview.SetGrids(desktop.m_hDesktop, 0, new List<Rect>());
        }
    }
}
