/*
 * Builds the data for the hotkey editor. Available actions are enumerated from the Interop layer,
 * given localized names and descriptions, and sorted into desktop, window and miscellaneous groups
 * whose views filter by a search string. HotkeyCommand wraps one assigned hotkey: a WPF key press
 * becomes a packed value with the virtual key in the upper 16 bits and the modifier flags in the
 * low bits, and the display string derived from it is cached. HotkeyCommandList holds the assigned
 * commands, fills itself from the Interop enumeration or from a profile, and calls each command's
 * apply or remove before it changes the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows;
using System.Windows.Input;
using Interop;
using System.ComponentModel;

using Translated_Resources.Properties;

namespace cyvoRio
{
    public class HotkeyActionResMan
    {
        /// <summary>
        /// Replaces an action's name and description with localized text looked up by resource key
        /// for intl.Culture. ResourceManager.GetString returns null for a missing key, and in that
        /// case the value already on the action is kept. For an ActionIDName of X the keys are HK_X
        /// and HK_XDesc.
        /// </summary>
        public static void updateStrings(Interop.HotkeyAction hka)
        {
            string resString;
            // update the name
            string resName = "HK_" + hka.ActionIDName;
            resString = intl.ResourceManager.GetString(resName, intl.Culture);
            if (resString != null)
            {
                hka.ActionName = resString;
            }

            // update the description
            resName = "HK_" + hka.ActionIDName + "Desc";
            resString = intl.ResourceManager.GetString(resName, intl.Culture);
            if (resString != null)
            {
                hka.ActionDescription = resString;
            }
        }
    }
    /// <summary>
    /// Interop action with an added IsExpanded flag that starts true. The flag raises
    /// PropertyChanged on every set, even when the value does not change.
    /// </summary>
    public class HotkeyAction : Interop.HotkeyAction, INotifyPropertyChanged
    {
        private bool _IsExpanded = true;
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                _IsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    public class HotkeyActionGroup : INotifyPropertyChanged
    {
        public string Title { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<HotkeyAction> actions { get; set; }

        private bool _IsExpanded = true;
       

        public HotkeyActionGroup(string title)
        {
            this.Title = title;
            this.actions = new System.Collections.ObjectModel.ObservableCollection<HotkeyAction>();
        }
        /// <summary>
        /// Asks Interop for actions by index from 0 upward, each into a fresh HotkeyAction, and
        /// stops at the first index for which enumActions returns false. Each action is localized
        /// before it is added. The list is not cleared first, so a second call appends the same
        /// actions again.
        /// </summary>
        public void update()
        {
            int i = 0;
            while (true)
            {
                HotkeyAction action = new HotkeyAction();
                if (!Interop.HotkeyAction.enumActions(i++, action))
                {
                    break;
                }
                HotkeyActionResMan.updateStrings(action);
                actions.Add(action);
            }
        }

        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                _IsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
 
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class SortedActions
    {
        HotkeyActionGroup DesktopGroup;
        HotkeyActionGroup WindowGroup;
        HotkeyActionGroup MiscGroup;
       

        private List<HotkeyActionGroup> _Groups;
        public SortedActions()
        {
            DesktopGroup = new HotkeyActionGroup(intl.Desktop_Manager);
            WindowGroup = new HotkeyActionGroup(intl.Window_Manager);

            MiscGroup = new HotkeyActionGroup(intl.ZZ_Miscellaneous);

            // The filter is attached before any action is added. GetDefaultView returns this same
            // view later, so the Refresh in SearchFilter re-runs this predicate.
            CollectionViewSource.GetDefaultView(DesktopGroup.actions).Filter = ActionNameFilter;
            CollectionViewSource.GetDefaultView(WindowGroup.actions).Filter = ActionNameFilter;
            CollectionViewSource.GetDefaultView(MiscGroup.actions).Filter = ActionNameFilter;

            HotkeyActionGroup group = new HotkeyActionGroup("all");
            
            group.update();
            // The three checks are independent. One action can land in several groups, or in none
            // if all three return false.
            foreach (HotkeyAction action in group.actions)
            {
                if (action.IsDesktopHotkey())
                {
                    DesktopGroup.actions.Add(action);
                }
                if (action.IsWindowHotkey())
                {
                    WindowGroup.actions.Add(action);
                }
                if (action.IsMiscellaneousHotkey())
                {
                    MiscGroup.actions.Add(action);
                }
            }

            // Groups keeps the order desktop, window, miscellaneous and leaves out any group that
            // received no actions. It is built once here.
            _Groups = new List<HotkeyActionGroup>();
            if (DesktopGroup.actions.Count > 0)
            {
                _Groups.Add(DesktopGroup);
            }
            if (WindowGroup.actions.Count > 0)
            {
                _Groups.Add(WindowGroup);
            }
            if (MiscGroup.actions.Count > 0)
            {
                _Groups.Add(MiscGroup);
            }
        }

        public List<HotkeyActionGroup> Groups
        {
            get { return _Groups; }
        }
        private string _SearchFilter;
        public string SearchFilter
        {
            get { return _SearchFilter; }
            set {
                _SearchFilter = value;
                RaisePropertyChanged("SearchFilter");
                // Each group's default view is refreshed to re-run ActionNameFilter. Every group is
                // expanded so matches are not hidden inside a collapsed group.
                foreach (HotkeyActionGroup g in Groups)
                {
                    CollectionViewSource.GetDefaultView(g.actions).Refresh();
                    g.IsExpanded = true;
                }
            }
        }
        /// <summary>
        /// Case-insensitive substring match on ActionName, with both sides upper-cased in the
        /// invariant culture, so a filter of "win" matches "Move Window". A null or empty filter
        /// accepts every item.
        /// </summary>
        public bool ActionNameFilter(object item)
        {
            HotkeyAction p = item as HotkeyAction;
            return String.IsNullOrEmpty(_SearchFilter) || p.ActionName.ToUpperInvariant().Contains(_SearchFilter.ToUpperInvariant());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One hotkey assignment as edited in the UI. hotkeyString caches the display text of hotkey
    /// and is rebuilt on the next read after it is set to null.
    /// </summary>
    public class HotkeyCommand : Interop.HotkeyCommand, INotifyPropertyChanged
    {
        List<MonGridData> _MonitorGridList;

        List<DesktopData> _DesktopList;
        ProfileNameList _ProfileNameList;

        string _hotkeyString;
        public HotkeyCommand()
        {
        }
        /// <summary>
        /// Copies the cached display string too, so the copy shows the same text without
        /// regenerating it. action is assigned after the notifications are raised.
        /// </summary>
        public void copy(HotkeyCommand _cmd)
        {
            this.hCommand = _cmd.hCommand;
            this.hotkey = _cmd.hotkey;
            this.hotkeyString = _cmd.hotkeyString;
            RaisePropertyChanged("hotkey");
            this.szParameter = _cmd.szParameter;
            this.uiParameter = _cmd.uiParameter;
            this.uiMonGridID = _cmd.uiMonGridID;
            RaisePropertyChanged("paramToString");


            this.action = _cmd.action;
        }
        /// <summary>
        /// Chooses the text by the action's parameter kind. App and profile parameters show
        /// szParameter as is, while monitor and desktop parameters are looked up by ID. With no
        /// action, or a kind not covered here, the result is an empty string.
        /// </summary>
        public string paramToString
        {
            get
            {
                if (this.action != null)
                {
                    if (action.IsParamApp())
                    {
                        return this.szParameter;
                    }
                    else if (action.IsParamProfile())
                    {
                        return this.szParameter;
                    }
                    else if (action.IsParamMonitor())
                    {
                        return ToMonitorGridString();
                    }
                    else if (action.IsParamDesktop())
                    {
                        return ToDesktopString();
                    }
                }
                return "";
            }
        }
        public List<MonGridData> MonitorGridList
        {
            get
            {
                if (_MonitorGridList == null)
                {
                    _MonitorGridList = new List<MonGridData>();
                    Nview.getMonitorNames(_MonitorGridList);
                }
                return _MonitorGridList;
            }
        }
        /// <summary>
        /// First throws when no monitor has uiMonGridID. The catch turns that, or any failure while
        /// loading the list, into a fixed placeholder.
        /// </summary>
        private string ToMonitorGridString()
        {
            try
            {
                return MonitorGridList.First(item => item.MonGridID == uiMonGridID).MonGridName;
            }catch
            {
                return "<unknown display name>";
            }
        }
        public List<DesktopData> DesktopList
        {
            get
            {
                if (_DesktopList == null)
                    {
                    _DesktopList = Nview.getDesktopData();
                }
                return _DesktopList;
            }
        }
        public ProfileNameList ProfileNameList
        {
            get
            {
                if (_ProfileNameList == null)
                {
                    _ProfileNameList = Nview.getProfileNames();
                }
                return _ProfileNameList;
            }
        }
        /// <summary>
        /// Fetches the desktops from Nview on each call. List.Find returns null when no desktop
        /// matches uiParameter, which gives the placeholder.
        /// </summary>
        private string ToDesktopString()
        {
            DesktopData data = Nview.getDesktopData().Find(i => i.m_hDesktop == uiParameter);
            if (data == null)
            {
                return "<unknown>";
            }
            return data.strDesktopName;
        }
        /// <summary>
        /// Accepts a combination only if it has a modifier other than Shift alone, and only if the
        /// Interop layer does not report it as a system hotkey.
        /// </summary>
        bool isValid(Key k,ModifierKeys modKey)
        {

            // Don't allow unmodified modkeys        
            if (modKey == ModifierKeys.None || modKey == ModifierKeys.Shift)
            {
                return false;
            }
            
            // Confirm the combination is not one 
            // already registered by the system                  
            if (Interop.HotkeyCommand.isSystemHotkey((uint)KeyInterop.VirtualKeyFromKey(k), (uint)modKey))
            {
                return false;
            }
            return true;
        }
        bool isModifierKey(Key k)
        {
            if (k >= Key.LeftShift && k <= Key.RightAlt)
            {
                return true;
            }
            if (k == Key.LWin || k == Key.RWin)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Steps run in this order. A lone modifier key shows the held modifiers and clears hotkey.
        /// Delete or Backspace clears the assignment even when modifiers are held. Any other key is
        /// packed if valid; if not, it is cleared and a warning is appended to its text.
        /// </summary>
        public void setKey(Key key)
        {
            if (isModifierKey(key))
            {
                key = Key.None;
                hotkeyString = hotkeyToString(key, Keyboard.Modifiers);
                this.hotkey = 0;
                return;
            }
            if (key == Key.Delete || key == Key.Back)
            {
                this.hotkey = 0;
                hotkeyString = null; // reset this so it will regenerate.
                return;
            }
            if (isValid(key, Keyboard.Modifiers))
            {
                // Example: Ctrl+Alt+K gives virtual key 0x4B and ModifierKeys Alt|Control = 3, so
                // hotkey = 0x4B << 16 | 3 = 0x004B0003.
                this.hotkey = ((uint)KeyInterop.VirtualKeyFromKey(key)) << 16;
                this.hotkey |= ((uint)Keyboard.Modifiers);
                RaisePropertyChanged("hotkey");

                hotkeyString = null; // reset this so it will regenerate.

            }
            else
            {
                this.hotkey = 0;
                hotkeyString = hotkeyToString(key, Keyboard.Modifiers) + " ";
                hotkeyString += intl.HK_Warn1;
            }
        }
        /// <summary>
        /// Puts the modifier prefixes in the fixed order Control, Alt, Shift, Windows, whatever
        /// order the keys were pressed in, followed by the Key enum name.
        /// </summary>
        public static string hotkeyToString(Key key,ModifierKeys modKey)
        {
            return
                (modKey.HasFlag(ModifierKeys.Control) ? intl.Control_plus : "") +
                (modKey.HasFlag(ModifierKeys.Alt) ? intl.Alt_plus : "") +
                (modKey.HasFlag(ModifierKeys.Shift) ? intl.Shift_plus : "") +
                (modKey.HasFlag(ModifierKeys.Windows) ? intl.Win_plus : "") +
                key.ToString();
        }
        /// <summary>
        /// The getter fills the cache lazily. A non-zero hotkey is decoded back into key and
        /// modifiers, and zero gives the click-to-assign prompt. The setter notifies bindings,
        /// which is how assigning null makes the shown text regenerate.
        /// </summary>
        public string hotkeyString
        {
            get
            {
                if (_hotkeyString == null)
                {
                    if (this.hotkey != 0)
                    {
                        // The shift recovers the virtual key and the mask keeps the low byte of
                        // modifier flags, so 0x004B0003 decodes to K with Control and Alt.
                        Key k = KeyInterop.KeyFromVirtualKey((Int16)((ulong)this.hotkey >> 16));
                        _hotkeyString = hotkeyToString(k, (ModifierKeys)(this.hotkey & 0xFF));
                    }
                    else
                    {
                        _hotkeyString = intl.HK_ClickToAssignKeystroke;
                    }
                }
                return _hotkeyString;
            }
            set
            {
                _hotkeyString = value;
                RaisePropertyChanged("hotkeyString");
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    public class HotkeyCommandList : System.Collections.ObjectModel.ObservableCollection<HotkeyCommand>
    {

        /// <summary>
        /// Uses the same index enumeration as HotkeyActionGroup.update and stops when
        /// enumHotkeyCommands returns false. Existing items are kept.
        /// </summary>
        public void update()
        {
            int i = 0;
            while (true)
            {
                HotkeyCommand cmd = new HotkeyCommand();
                if (!Interop.HotkeyCommand.enumHotkeyCommands(i++, cmd))
                {
                    break;
                }
                HotkeyActionResMan.updateStrings(cmd.action);
                base.Add(cmd);
            }
        }
        /// <summary>
        /// Copies each profile entry's fields into a new command. hotkeyString is left null, so it
        /// is derived from hotkey on first read.
        /// </summary>
        public void update(ProfileData profileData)
        {

            foreach (Interop.HotkeyCommand item in profileData.HotkeyDataList)
            {
                HotkeyCommand cmd = new HotkeyCommand();
                cmd.hCommand = item.hCommand;
                cmd.hotkey = item.hotkey;
                cmd.uiMonGridID = item.uiMonGridID;
                cmd.szParameter = item.szParameter;
                cmd.uiParameter = item.uiParameter;
                cmd.action = item.action;
                HotkeyActionResMan.updateStrings(cmd.action);
                base.Add(cmd);
            }
        }
        /// <summary>
        /// apply runs before the insert. The position is the first item whose display text compares
        /// greater under the culture-sensitive String.Compare. A list already sorted by
        /// hotkeyString therefore stays sorted, and the new command goes after items with equal
        /// text.
        /// </summary>
        public void add(HotkeyCommand cmd)
        {
            cmd.apply();

            // find where the cmd should be on the list
            int i = 0;
            foreach (HotkeyCommand item in this)
            {
                if (String.Compare(item.hotkeyString,cmd.hotkeyString) > 0)
                {
                    break;
                }
                i++;
            }

            this.Insert(i, cmd);
        }
        public void remove(HotkeyCommand cmd)
        {
            cmd.remove();
            base.Remove(cmd);
        }

        /// <summary>
        /// Calls remove on every command through Items, then Clear empties the collection with one
        /// reset notification rather than one per item.
        /// </summary>
        public void removeAll()
        {
            for (int i = 0; i < this.Items.Count;i++ )
            {
                this.Items[i].remove();
            }
            this.Clear();
        }
    }
}
