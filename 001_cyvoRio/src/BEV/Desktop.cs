/*
 * Models one virtual desktop: it holds the desktop's displays and window view models, and passes
 * move, activate, remove and rename requests to DesktopData by DesktopHandle. Selection goes
 * through the default collection view of Windows and raises the zValue counter, so a newly
 * selected window gets the highest Z. After windows are added, moved or selected,
 * updatePerDisplayWindowList hands each window to the display it overlaps most, and each display
 * then rebuilds its Z-sorted list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Interop;
using nUtils;
using cyvoRio;

namespace BEV
{
    public class Desktop : INotifyPropertyChanged
    {
        ObservableCollection<Display> _displays;
        ObservableCollection<WindowViewModel> _windows;
        private string _name;

        private string _windowTitle = "";

        /// <summary>
        /// Running Z counter. AddWindow resets it to the window count, and each successful
        /// selectWindow raises it by one, so the latest selection gets the highest Z.
        /// </summary>
        public int zValue;
        /// <summary>
        /// Backing field for ShowMenu. Writing this public field directly skips the PropertyChanged
        /// notification.
        /// </summary>
        public bool showMenu;


        public Desktop()
        {
            _displays = new ObservableCollection<Display>();
            _windows = new ObservableCollection<WindowViewModel>();
        }

        #region Properties
        public string Name
        {
            get { return _name; }

            // The first assignment, while _name is still null, only stores the value. A later
            // assignment with a different name also pushes the new name to DesktopData through
            // rename(). Assigning the same name again takes the else branch, so no rename happens,
            // but PropertyChanged is still raised.
            set
            {
                if (_name != null
                    && _name != value)
                {
                    _name = value;
                    rename();
                }
                else
                {
                    _name = value; /* used for construction */
                }
                OnPropertyChanged("Name");
            }
        }

        public uint DesktopHandle { get; set; }
        public Rect Bounds { get; set; }

        public ObservableCollection<Display> Displays
        {
            get { return _displays; }
        }

        public ObservableCollection<WindowViewModel> Windows
        {
            get { return _windows; }
        }

        /// <summary>
        /// GetDefaultView hands back the same default view for the same collection, so the current
        /// item set here is the same one that bound controls see.
        /// </summary>
        public ICollectionView WindowsView
        {
            get { return CollectionViewSource.GetDefaultView(_windows); }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Moves the native window to this desktop first, then adds win itself and selects it.
        /// Unlike AddWindow, no copy is made, no offset is applied and minimized windows are not
        /// skipped.
        /// </summary>
        public void moveWindowToThisDesktop(WindowViewModel win)
        {
            DesktopData.moveWindowToDesktop(win.hwnd, DesktopHandle);
            Windows.Add(win);
            selectWindow(win);
        }

        /// <summary>
        /// Does nothing when the selection did not come from this program. Otherwise it activates
        /// the desktop, moves the main window onto it and brings the main window to the front.
        /// </summary>
        public void activate(bool bInternalDesktopSelection)
        {
            if (bInternalDesktopSelection)
            {
                DesktopData.activateDesktop(DesktopHandle);
                /* move the app to the newly activated desktop so we continue to receive window updates */
                DesktopData.moveWindowToDesktop(BEVModel.Instance.mainhWnd, DesktopHandle);
                MainWindow.getMainWindow().Activate();
            }
        }

        public void remove()
        {
            DesktopData.removeDesktop(DesktopHandle);
        }

        public void rename()
        {
            DesktopData.renameDesktop(DesktopHandle, Name);
        }


        /// <summary>
        /// Works backwards so RemoveAt does not shift entries that have not been visited yet. It
        /// also edits the caller's dictionary: every hwnd already known is removed from it, so on
        /// return the dictionary holds only windows this desktop does not list yet.
        /// </summary>
        public void updateWindowsInc(Dictionary<IntPtr, Interop.WindowData> windowHashtable)
        {
            // first - remove all windows we know about that are no longer here
            for (int i = _windows.Count - 1; i >= 0; i--)
            {
                if (windowHashtable.ContainsKey(_windows[i].hwnd))
                {
                    windowHashtable.Remove(_windows[i].hwnd);
                }
                else
                {
                    _windows.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Minimized windows are skipped unless forceAddIfMinimized is set. The list receives the
        /// object returned by ShallowCopy, not windowVM itself.
        /// </summary>
        public void AddWindow(WindowViewModel windowVM, bool bOffset = true, bool bSelect = false, bool forceAddIfMinimized = false)
        {
            if (windowVM.IsMinimized && !forceAddIfMinimized)
            {
                return;
            }
            var winVM = windowVM.ShallowCopy();

            // Z is raised to at least the current window count. Example: with 3 windows already
            // listed, an incoming Z of 1 becomes 3, while a Z of 7 stays 7.
            winVM.Z = Windows.Count > windowVM.Z ? Windows.Count : winVM.Z;

            if (bOffset)
            {
                // Called with the negated desktop origin, so window coordinates are stored
                // relative to Bounds.TopLeft.
                winVM.offset(-Bounds.X, -Bounds.Y);
            }

            Windows.Add(winVM);
            // Resets the selection counter, so the next selectWindow call gives a Z of at least
            // count + 1.
            zValue = Windows.Count;
            if (bSelect)
            {
                selectWindow(winVM);
            }
        }

        public void updateAppList()
        {
            // Makes the last window in the list the current item before the per-display lists are
            // rebuilt.
            WindowsView.MoveCurrentToLast();
            updatePerDisplayWindowList();
        }

        public string WindowTitle
        {
            get
            {
                return _windowTitle;
            }
            set
            {
                _windowTitle = value;
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Selects the first window whose hwnd matches. If none matches, selectWindow(null) clears
        /// the selection.
        /// </summary>
        public bool selectWindowByHwnd(IntPtr hwnd)
        {
            foreach (var w in Windows)
            {
                if (w.hwnd == hwnd)
                {
                    return selectWindow(w);
                }
            }
            return selectWindow(null);
        }

        // helper
        public bool selectWindow(WindowViewModel window)
        {
            // select the window in our collection

            if (window != null && window.IsTaskbar)
            {
                WindowsView.MoveCurrentTo(null);
                return false;
            }
            // MoveCurrentTo returns false for null or for a window not in the view, so in those
            // cases Z is not touched. Example: with zValue at 4 and window.Z at 2, zValue becomes
            // 5 and window.Z becomes 5.
            if (WindowsView.MoveCurrentTo(window))
            {
                zValue++;
                window.Z = zValue > window.Z ? zValue : window.Z;
                return true;
            }
            return false;
        }

        public void moveWindowToTop(WindowViewModel window, bool moveActualWindow)
        {
            // select the window in our collection

            if (null == window)
            {
                selectWindow(null);
                return;
            }
            // Windows not in this desktop's list are ignored, and the per-display lists are not
            // rebuilt for them.
            if (!Windows.Contains(window))
            {
                return;
            }
            selectWindow(window);

            // Moves the real window only when asked: a minimized (iconic) window is restored
            // first, using the desktop origin, and then the window is placed behind the main
            // window.
            if (moveActualWindow)
            {
                /* if its minimzed - restore it since the Raise message was the result of a click */
                if (nativeCalls.IsIconic(window.hwnd) > 0)
                {
                    window.restore((Vector)Bounds.TopLeft);
                }

                Interop.WindowData.moveWindowBehindWindow(window.hwnd, BEVModel.Instance.mainhWnd);
            }

            updatePerDisplayWindowList();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (WindowViewModel w in Windows)
            {
                sb.Append(w.ToString());
            }

            return sb.ToString();
        }

        public void showPerDisplayWindowLists(bool bShow)
        {
            foreach (Display disp in _displays)
            {
                disp.showWindowList(bShow);
            }
        }

        /// <summary>
        /// The display lists are rebuilt from scratch on each call. They must be cleared first
        /// because buildSortedWindowList only appends.
        /// </summary>
        public void updatePerDisplayWindowList()
        {

            // first - clear all collections
            foreach (Display disp in _displays)
            {
                disp._windows.Clear();
                disp.Windows.Clear();
            }

            // next - find the display that belongs to this window
            foreach (var winVM in _windows)
            {
                /* we use the center point to detect which display this window belongs too. In extreme cases the window
                 might very well be on 2 displays, so the maximize function uses the maximized portion of the window to
                 determin which display it belongs to as that will guarantee that it is maximized on the right display */
                winVM.updateCenter();
                // Windows that overlap no display are left out of every per-display list.
                var dis = getDisplayByOverlap(winVM);

                if (null != dis)
                {
                    dis._windows.Add(winVM);
                }
            }

            // last - build the sorted list for each display
            foreach (Display disp in _displays)
            {
                disp._windows.Sort(Display.zSort);
                disp.buildSortedWindowList();
            }
        }

        /// <summary>
        /// Picks the display with the largest overlap area with RestoredOrMaxedRect. For a display
        /// where that area is zero, restoreRect is tried instead. Because the comparison is strict,
        /// a tie keeps the earlier display. Returns null when no display overlaps either rectangle.
        /// Example: overlaps of 300x200 with display A and 100x200 with display B choose A.
        /// </summary>
        internal Display getDisplayByOverlap(WindowViewModel windowViewModel)
        {
            double maxOverlapArea = 0;
            Display maxOverlapDisplay = null;

            foreach (Display disp in _displays)
            {
                Rect intersection;
                double intersectionArea = 0;

                intersection = disp.Rectangle;
                intersection.Intersect(windowViewModel.RestoredOrMaxedRect);
                if (intersection.IsEmpty == false)
                {
                    intersectionArea = intersection.Width * intersection.Height;
                }

                // This fallback is judged per display, so one display can be scored with
                // RestoredOrMaxedRect and another with restoreRect.
                if (0 == intersectionArea)
                {
                    intersection = disp.Rectangle;
                    intersection.Intersect(windowViewModel.restoreRect);
                    if (intersection.IsEmpty == true)
                    {
                        continue;
                    }
                    intersectionArea = intersection.Width * intersection.Height;
                }

                if (intersectionArea > maxOverlapArea)
                {
                    maxOverlapArea = intersectionArea;
                    maxOverlapDisplay = disp;
                }
            }
            return maxOverlapDisplay;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #endregion

        public bool ShowMenu
        {
            get { return showMenu; }
            set
            {
                showMenu = value;
                OnPropertyChanged("ShowMenu");
            }
        }
    }
}
