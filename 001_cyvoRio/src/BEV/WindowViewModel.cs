/*
 * Tracks one top-level window, identified by its handle, for display and editing: its rectangle, Z
 * order, desktop count, state flags, minimized status, title and app name. Most setters raise
 * PropertyChanged so bound views refresh. Each action method first calls into Interop.WindowData
 * or nUtils.nativeCalls, then calls its matching set…Flags method, then stores the resulting
 * rectangle in actualRect. Rectangles given with a desktopOrg are shifted into screen coordinates
 * for the native call and shifted back before being stored. The flag methods clear the minimized
 * bit and the NVIEW_APPFLAGMASK_MAX bits before OR-ing in the new state bit.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Diagnostics;

namespace BEV
{
    public class WindowViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Chains to the handle constructor, so hwnd stays IntPtr.Zero until assigned.
        /// </summary>
        public WindowViewModel()
            : this(IntPtr.Zero)
        { }

        public WindowViewModel(IntPtr hwnd)
        {
            this.hwnd = hwnd;

        }

        /// <summary>
        /// MemberwiseClone copies the Rect and Point structs by value but shares reference fields
        /// such as IconBitmap, and the PropertyChanged delegate, so the copy notifies the handlers
        /// subscribed at copy time.
        /// </summary>
        public WindowViewModel ShallowCopy()
        {
            return (WindowViewModel)this.MemberwiseClone();
        }

        public IntPtr hwnd { get; set; }

        /// <summary>
        /// Shifts the stored rectangle in place without raising PropertyChanged, unlike assigning
        /// actualRect. For example, (10,20,100,50) offset by (5,-5) becomes (15,15,100,50).
        /// </summary>
        public void offset(double x, double y)
        {
            m_Rect.Offset(x, y);
        }

        private Rect m_Rect;
        /// <summary>
        /// While minimized, the getter reports a zero rectangle but m_Rect keeps the last position,
        /// which RestoredOrMaxedRect still exposes. The setter raises PropertyChanged even when the
        /// value is unchanged.
        /// </summary>
        public Rect actualRect
        {
            get
            {
                if (IsMinimized)
                    return new Rect();
                else
                    return m_Rect;
            }
            set
            {
                m_Rect = value;
                this.OnPropertyChanged("actualRect");
            }
        }

        /// <summary>
        /// Starts at 1, not 0.
        /// </summary>
        private long m_desktopCount = 1;
        public long desktopCount
        {
            get
            {
                return m_desktopCount;
            }
            set
            {
                m_desktopCount = value;
                this.OnPropertyChanged("desktopCount");
            }
        }

        private long m_stateFlags = 0;
        public long stateFlags
        {
            get
            {
                return m_stateFlags;
            }
            set
            {
                m_stateFlags = value;
                this.OnPropertyChanged("stateFlags");
            }
        }

        private Rect m_RestoreRect = new Rect();
        public Rect restoreRect
        {
            get
            {
                return m_RestoreRect;
            }
            set
            {
                m_RestoreRect = value;
                this.OnPropertyChanged("restoreRect");
            }
        }

        /// <summary>
        /// Ignores IsMinimized, and has no change notification of its own.
        /// </summary>
        public Rect RestoredOrMaxedRect {
            get
            {
                return m_Rect;
            }
        }

        private int m_Z;
        public int Z
        {
            get
            {
                return m_Z;
            }
            set
            {
                m_Z = value;
                this.OnPropertyChanged("Z");
            }
        }

        
        private bool _IsMinimized = false;
        /// <summary>
        /// Only a real change raises PropertyChanged. The actualRect getter reads this value.
        /// </summary>
        public bool IsMinimized
        {
            get
            {
                return _IsMinimized;
            }
            set
            {
                if (_IsMinimized != value)
                {
                    _IsMinimized = value;
                    this.OnPropertyChanged("IsMinimized");
                }
            }
        }

        private bool _IsTaskbar = false;
        /// <summary>
        /// Raises no notification. IsNotTaskbar is derived from this value.
        /// </summary>
        public bool IsTaskbar
        {
            get
            {
                return _IsTaskbar;
            }
            set
            {
                if (_IsTaskbar != value)
                {
                    _IsTaskbar = value;
                }
            }
        }

        public bool IsNotTaskbar {
            get
            {
                return !_IsTaskbar;
            }
        }

        private string _Title;
        private string _LowerTitle;
        private string _AppName;
        private string _LowerAppName;
        private System.Windows.Point _center;
        /// <summary>
        /// The window text is fetched natively on first read and cached. _LowerTitle is taken
        /// before an empty text is replaced by a single space, so an untitled window yields _Title
        /// " " and _LowerTitle "", and later reads do not fetch again.
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(_Title))
                {
                    _Title = Interop.WindowData.getWindowText(hwnd);
                    _LowerTitle = _Title.ToLower();
                    if (string.IsNullOrEmpty(_Title))
                    {
                        _Title = " ";
                    }
                }
                return _Title;
            }
        }

        /// <summary>
        /// Reading Title fills _LowerTitle on first use. Matching is a case-sensitive substring
        /// test against lower-cased names, so "note" matches the title "Notes" but "Note" does not.
        /// A null or empty criteria matches every window.
        /// </summary>
        public bool IsCriteriaMatched(string criteria)
        {
            if (string.IsNullOrEmpty(_LowerTitle))
            {
                string title = Title;
            }
            return (string.IsNullOrEmpty(criteria) || _LowerAppName.Contains(criteria) || _LowerTitle.Contains(criteria));
        }

        public string AppName
        {
            get
            {
                return _AppName;
            }
            // If the value is a path to an existing file, the file's FileDescription is used
            // instead. An empty description falls back to the given value, so "app.exe" with the
            // description "My App" yields "My App" and "my app".
            set
            {
                _AppName = value;
                if (File.Exists(_AppName))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_AppName);
                    _AppName = versionInfo.FileDescription;
                }
                if (string.IsNullOrEmpty(_AppName))
                {
                    _AppName = value;
                }
                _LowerAppName = _AppName.ToLower();
            }
        }

        /// <summary>
        /// targetRect is a struct copy, so offsetting it changes only the local value. With
        /// desktopOrg (100,0) and target (10,10), the native call gets (110,10) and actualRect
        /// stores (10,10).
        /// </summary>
        public void moveWindow(Vector desktopOrg, Rect targetRect)
        {
            targetRect.Offset(desktopOrg);

            Interop.WindowData.setWindowPos(hwnd, targetRect);

            targetRect.Offset(-desktopOrg);
            actualRect = targetRect;

        }

        public void toggleTransparency()
        {
            Interop.WindowData.toggleTransparency(hwnd);
        }

        public void toggleVOA()
        {

            Interop.WindowData.toggleVOA(hwnd);
            // Lets the shared model refresh its state for this handle after the toggle.
            BEVModel.Instance.updateVOA(hwnd);
            
        }


        /// <summary>
        /// After this runs, actualRect reads as a zero rectangle because IsMinimized is true.
        /// </summary>
        internal void minimize()
        {
            nUtils.nativeCalls.ShowWindow(hwnd, nUtils.nativeCalls.WindowShowStyle.Minimize);
            setMinimizeFlags();
        }
        public void setMinimizeFlags()
        {
            // minimized windows are a bit different, we need to mark as minimized and nuke stateflags
            IsMinimized = true;
            stateFlags &= ~Interop.Nview.NVIEW_APPFLAGMASK_MAX; // since it was maxed before getting min'ed
            stateFlags |= Interop.Nview.NVIEW_APPFLAG_MINIMIZED;
        }

        /// <summary>
        /// Flags are reset before actualRect is assigned, so the getter returns the new rectangle.
        /// That rectangle is read back from the native window and made relative to desktopOrg.
        /// </summary>
        internal void restore(Vector desktopOrg)
        {
            Interop.WindowData.nvMaxRestore(hwnd);
            nUtils.nativeCalls.ShowWindow(hwnd, nUtils.nativeCalls.WindowShowStyle.ShowNormalNoActivate);
            setRestoreFlags();

            Rect rect= Interop.WindowData.getRect(hwnd);

            rect.Offset(-desktopOrg);
            actualRect = rect;

        }
        public void setRestoreFlags()
        {
            IsMinimized = false;
            stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
        }

        /// <summary>
        /// The given work-area rectangle is stored as-is rather than read back from the window.
        /// </summary>
        public void maxToDisplay(uint displayIdx, Rect displayWorkAreaRect)
        {
            Interop.WindowData.maxToDisplay(hwnd, displayIdx);
            setMaxToDisplayFlags();
            actualRect = displayWorkAreaRect;
        }
        public void setMaxToDisplayFlags()
        {
            IsMinimized = false;
            stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
            stateFlags |= Interop.Nview.NVIEW_APPFLAG_MAXDISPLAY;
        }

        //ugly legacy
        public void pseudoMaxToGrid()
        {
            // The rectangle is read back from the window and stored as returned, with no desktop
            // origin subtracted.
            Interop.WindowData.nvMaxToGrid(hwnd);
            setPseudoMaxToGridFlags();
            actualRect = Interop.WindowData.getRect(hwnd);

        }

        //ugly legacy
        public void pseudoMaxToGrid(uint monGridId, Rect targetRect)
        {
            // Stores the caller's targetRect without reading the window back.
            Interop.WindowData.maxToGrid(hwnd, monGridId);
            setPseudoMaxToGridFlags();
            
            actualRect = targetRect;
        }
        
        public void setPseudoMaxToGridFlags()
        {
            IsMinimized = false;
            stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
            stateFlags |= Interop.Nview.NVIEW_APPFLAG_PSEUDOMAXGRID;
        }

        //ugly legacy
        public void pseudoMaxToDesktop()
        {
            Interop.WindowData.nvMaxToDesktop(hwnd);
            setPseudoMaxToDesktopFlags();

            actualRect = Interop.WindowData.getRect(hwnd);
        }
        public void setPseudoMaxToDesktopFlags()
        {
            IsMinimized = false;
            stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
            stateFlags |= Interop.Nview.NVIEW_APPFLAG_PSEUDOMAXDESKTOP;
        }

        /// <summary>
        /// The snap rectangle is shifted to screen coordinates for the native call and shifted back
        /// before storing. maxRect is passed as a zero rectangle and is not read afterward.
        /// </summary>
        public void pseudoMaxToRect(Vector desktopOrg, Rect snapRect)
        {
            snapRect.Offset(desktopOrg);

            Rect maxRect = new Rect(0, 0, 0, 0);
            Interop.WindowData.nvMaxToRect(hwnd, snapRect, maxRect);

            setPseudoMaxToRectFlags();

            snapRect.Offset(-desktopOrg);
            actualRect = snapRect;
        }

        public void setPseudoMaxToRectFlags()
        {
            IsMinimized = false;
            stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
            stateFlags |= Interop.Nview.NVIEW_APPFLAG_PSEUDOMAXRECT;
        }

        internal void close()
        {
            // PostMessage queues SC_CLOSE and returns without waiting, so the window may still
            // exist, or may prompt the user, after this returns.
            nUtils.nativeCalls.PostMessage(hwnd, nUtils.nativeCalls.WM_SYSCOMMAND, (IntPtr)nUtils.nativeCalls.SC_CLOSE, System.IntPtr.Zero);
        }

        public void ripOffWindow(Vector desktopOrg, Point targetPos)
        {
            Rect newRect;
            newRect = new Rect();
            // State changes only when the native rip-off reports success.
            if (Interop.WindowData.ripOff(hwnd, targetPos, ref newRect))
            {
                stateFlags &= ~(Interop.Nview.NVIEW_APPFLAG_MINIMIZED | Interop.Nview.NVIEW_APPFLAGMASK_MAX);
                // Moves the rectangle up and left by half its size. For example, (500,300,200,100)
                // becomes (400,250,200,100).
                newRect.Offset(-(newRect.Width / 2), -(newRect.Height / 2));
                actualRect = newRect;
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public so that callers outside the property setters can raise notifications too.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public System.Windows.Media.ImageSource IconBitmap { get; set; }

        public Point Center {
            get
            {
                return _center;
            }
        }

        ~WindowViewModel()
        {
        }


        /// <summary>
        /// Derived from restoreRect, not actualRect, and raises no notification, so it must be
        /// called after restoreRect changes. For example, (0,0,200,100) gives (100,50).
        /// </summary>
        public void updateCenter()
        {
            _center.X = m_RestoreRect.X + (m_RestoreRect.Width / 2);
            _center.Y = m_RestoreRect.Y + (m_RestoreRect.Height / 2);
        }

        /// <summary>
        /// Reads the window text natively on every call instead of using the cached Title.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("hwnd(0x{0}) ", hwnd.ToString("x"));
            sb.AppendFormat("rect({0}) ", m_Rect);
            sb.AppendFormat("z({0}) ", Z);
            sb.Append(Interop.WindowData.getWindowText(hwnd));
            return sb.ToString();
        }

        /// <summary>
        /// Returns fresh window text each time, unlike the cached Title property.
        /// </summary>
        internal string getWindowTitle()
        {
            return Interop.WindowData.getWindowText(hwnd);
        }
    }
}
