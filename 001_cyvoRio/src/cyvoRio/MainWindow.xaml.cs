/*
 * Runs the main window of a desktop-management tool on WPF with its own window chrome, and links
 * it to the native nView notification layer and the BEV control. The constructor sets up the view
 * model, the culture and the text direction. Window_Loaded then hooks WndProc, which passes
 * desktop notifications to the ViewModel and to the desktop events and sends application-window
 * changes to the BEV control. A one-second idle timer batches those window changes into one
 * ViewModel refresh. The mouse handlers, the system-menu code and the native structs do the
 * caption, resize, maximize and tear-away work that a borderless window lacks. Enable and disable
 * requests show a progress bar driven by enableTimer until the NviewEnabled property-change
 * arrives or 100 ticks pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Security.Principal;
using System.Windows.Shapes;
using System.Windows.Automation;
using System.ComponentModel;
using nUtils;
using BEV;

namespace cyvoRio
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reports whether a native window is maximized. It decides maximize or restore in the
        /// mouse and button handlers, and its value is saved as the Maximized setting on close.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool IsZoomed(IntPtr hWnd);

        /// <summary>
        /// Carries the desktop value that a notification gives for the active-desktop change.
        /// </summary>
        public class DesktopChangedEventArgs : EventArgs
        {
            public uint Desktop { get; set; }
        }
        /// <summary>
        /// Raised from WndProc while the window is visible and the active desktop changes; Desktop
        /// holds that notification's lParam.
        /// </summary>
        public event EventHandler<DesktopChangedEventArgs> currentDesktopChanged;
        /// <summary>
        /// Raised for desktop added, removed, list changed, display changed and wallpaper changed
        /// notifications.
        /// </summary>
        public event EventHandler desktopsChanged;
        /// <summary>
        /// Raised from Window_Activated whenever the window is not minimized.
        /// </summary>
        public event EventHandler desktopsNameChanged;

        /// <summary>
        /// Batches window-change notifications: WndProc starts it on each one, and the first Tick
        /// stops it and refreshes the ViewModel once, so a burst of messages gives one refresh.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer(DispatcherPriority.SystemIdle);
        /// <summary>
        /// Drives the enable/disable progress bar, adding one per tick until it reaches 100.
        /// </summary>
        DispatcherTimer enableTimer = new DispatcherTimer();


        /// <summary>
        /// Native handle of this window. It stays zero until Window_Loaded sets it, so native calls
        /// made earlier get no valid window.
        /// </summary>
        IntPtr hwndMain;

        /// <summary>
        /// Sets the edge-resize cursors and runs the edge drags, because the window has no system
        /// border.
        /// </summary>
        WindowResizer resizer;
        /// <summary>
        /// Set on every WM_SYSCOMMAND and true only for SC_MAXIMIZE; WM_GETMINMAXINFO uses it to
        /// choose the maximum track size.
        /// </summary>
        bool bMaximizing = false;
        /// <summary>
        /// The dialog now shown in topLevelGrid; null when none is open.
        /// </summary>
        UIElement currentDlg;
        /// <summary>
        /// One dialog set aside while another is shown on top of it; hideDialog puts it back.
        /// </summary>
        UIElement nestedDialog;
        /// <summary>
        /// True once showDialog has hidden the BEV control or found none, so hideDialog knows to
        /// bring it back when the last dialog closes.
        /// </summary>
        bool bevHidden = false;
        /// <summary>
        /// Built on first use by ToString(int) and kept for later lookups.
        /// </summary>
        Dictionary<uint, string> msgStrings;
        /// <summary>
        /// Set by a single caption click while maximized; the next mouse move with the left button
        /// down restores the window and drags it.
        /// </summary>
        bool bTearAway = false;
        /// <summary>
        /// True while DragMove runs (it returns only when the button is released), so no resize
        /// cursor shows during a move.
        /// </summary>
        bool bInDragMove = false;

        public MainWindow()
        {
            // Set before anything else, because the ViewModel property below just casts
            // DataContext.
            DataContext = new ViewModel();

            // When nView reports it is disabled, its data is loaded through the no-hooking path
            // instead.
            if (!Interop.Nview.GetNviewEnabled())
            {
                Interop.Nview.initDataNoHooking();
            }
            
            // specifying locale for QA
            string[] clArgs = System.Environment.GetCommandLineArgs();
            // Looks for "-locale <name>", and the first match wins. For example "-locale ar-SA"
            // sets both cultures, and the line below then picks RightToLeft. An unknown name makes
            // GetCultureInfo throw out of the constructor.
            for (int index = 0; index < clArgs.Count<string>(); index++)
            {
                if (clArgs[index] == "-locale" && index + 1 < clArgs.Count<string>())
                {
                    string localeName = clArgs[index + 1];
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(localeName);
                    Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(localeName);
                    break;
                }
            }
            // for RTL languages
            FlowDirection = Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            // The named elements exist only after this, so the resizer is built afterwards.
            InitializeComponent();
            resizer = new WindowResizer(this);            
        }

        public ViewModel ViewModel
        {
            get { return (ViewModel)DataContext; }
        }

        /// <summary>
        /// Casts the application's main window. The static helpers and handlers below go through it
        /// to reach named elements.
        /// </summary>
        public static MainWindow getMainWindow()
        {
            return (MainWindow)Application.Current.MainWindow;
        }

        /// <summary>
        /// Hidden keeps the curtain's layout space, unlike Collapsed.
        /// </summary>
        public void showCurtain(bool val)
        {
            if (val == true)
            {
                DialogCurtain.Visibility = Visibility.Visible;
            }
            else
            {
                DialogCurtain.Visibility = Visibility.Hidden;
            }
        }

        public bool isDialogActive()
        {
            return currentDlg != null;
        }

        /// <summary>
        /// Hides the BEV control when it is visible, then shows the new dialog. An open dialog is
        /// taken out of the grid and kept in nestedDialog. If the BEV control exists but is already
        /// hidden, bevHidden is left as it was.
        /// </summary>
        public void showDialog(UIElement dialog)
        {
            BEVControl bevControl = (BEVControl)getMainWindow().FindName("myBEVControl");
            if (bevControl == null)
            {
                bevHidden = true;
            }
            else if (bevControl.IsVisible)
            {
                bevControl.Visibility = Visibility.Hidden;
                bevControl.hide();
                bevHidden = true;
            }

            if (currentDlg != null)
            {
                topLevelGrid.Children.Remove(currentDlg);
                nestedDialog = currentDlg;
            }
            topLevelGrid.Children.Add(dialog);
            currentDlg = dialog;
        }

        /// <summary>
        /// Takes the given dialog off the grid and clears currentDlg even if another dialog was
        /// current. It then brings back the set-aside dialog, if any. The BEV control is shown
        /// again only when no dialog remains and nView is enabled, but bevHidden is cleared in
        /// either case.
        /// </summary>
        public void hideDialog(UIElement dialog)
        {
            topLevelGrid.Children.Remove(dialog);
            currentDlg = null;

            if (nestedDialog != null)
            {
                topLevelGrid.Children.Add(nestedDialog);
                currentDlg = nestedDialog;
                nestedDialog = null;
            }
            
            if (bevHidden && currentDlg == null)
            {
                if (ViewModel.GeneralData.NviewEnabled == true)
                {
                    // re-enable bev
                    BEVControl bevControl = (BEVControl)getMainWindow().FindName("myBEVControl");
                    if (bevControl != null)
                    {
                        bevControl.Visibility = Visibility.Visible;
                        bevControl.show();
                    }
                }
                bevHidden = false;
            }
        }

        /// <summary>
        /// The native handle exists only once the window has a source, so hooking and registration
        /// happen here and not in the constructor.
        /// </summary>
        public void Window_Loaded(object sender, RoutedEventArgs e)
        {
            hwndMain = new WindowInteropHelper(this).Handle;
            // From here on every message to this window passes through WndProc first.
            HwndSource.FromHwnd(hwndMain).AddHook(new HwndSourceHook(WndProc));

            DeviceNotification.RegisterNotificationDevice(hwndMain);
            Interop.Nview.RegisterNotificationWindow(hwndMain);
            MoveWindowOnscreen();

            // Both timers are only set up here. WndProc starts timer, and the enable/disable
            // handlers start enableTimer.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += OnTimedEvent;

            enableTimer.Interval = TimeSpan.FromSeconds(1);
            enableTimer.Tick += enableTimer_Tick;
            // With nView on, the disable button shows and the last saved tab is selected. With it
            // off, the buttons keep the state the markup gives them.
            if (ViewModel.GeneralData.NviewEnabled == true)
            {
                setEnableButtonActive(false);
                MainTabControl.SelectedIndex = Properties.Settings.Default.LastActiveTab;
            }
            // Lets OnPropertyChanged end an enable/disable transition as soon as the state
            // changes.
            ViewModel.GeneralData.PropertyChanged += OnPropertyChanged;
            if (Properties.Settings.Default.Maximized)
            {
                Interop.WindowData.maximize(hwndMain);
            }
        }

        /// <summary>
        /// Unregisters from notifications, then saves the selected tab, the BEV zoom and whether
        /// the window was maximized into user settings.
        /// </summary>
        public void Window_Closed(object sender, EventArgs e)
        {
            Interop.Nview.UnregisterNotificationWindow(hwndMain);
            Properties.Settings.Default.LastActiveTab = MainTabControl.SelectedIndex;
            Properties.Settings.Default.BEV_Zoom = BEVModel.Instance.Zoom;
            Properties.Settings.Default.Maximized = IsZoomed(hwndMain);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Single-shot: stopping first means each batch of notifications gives one ViewModel
        /// refresh.
        /// </summary>
        private void OnTimedEvent(object source, EventArgs e)
        {
            timer.Stop();
            ViewModel.onTwinviewAppNotification();
        }

        /// <summary>
        /// Maps the four app-window notification ids to readable names for diagnostics. Any other
        /// id gives "unknown msg".
        /// </summary>
        private string ToString(int msg)
        {
            if (msgStrings == null)
            {
                msgStrings = new Dictionary<uint, string>();
                msgStrings.Add(Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED, "WM_TWINVIEW_NOTIFY_APP_MOVED");
                msgStrings.Add(Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED, "WM_TWINVIEW_NOTIFY_APP_CREATED");
                msgStrings.Add(Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_DESTROYED, "WM_TWINVIEW_NOTIFY_APP_DESTROYED");
                msgStrings.Add(Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_ACTIVATED, "WM_TWINVIEW_NOTIFY_APP_ACTIVATED");

            }
            if (msgStrings.ContainsKey((uint)msg))
            {
                return msgStrings[(uint)msg];
            }
            else
            {
                return "unknown msg";
            }
        }

        /// <summary>
        /// Ignores every message while the window is not Visible. It sets handled only for
        /// WM_STYLECHANGED and always returns zero, so other messages still reach WPF's own
        /// processing.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (Visibility == System.Windows.Visibility.Visible)
            {
                if (msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFICATION)
                {
                    // The ViewModel sees every nView notification; the events below are raised
                    // only for certain kinds.
                    ViewModel.ExternalUpdate((int)wParam, (int)lParam);
                    if ((int)wParam == Interop.Nview.NVIEW_TVMSG_DESKTOP_ADDED ||
                        (int)wParam == Interop.Nview.NVIEW_TVMSG_DESKTOP_REMOVED ||
                        (int)wParam == Interop.Nview.NVIEW_TVMSG_DESKTOP_LIST_CHANGED ||
                        (int)wParam == Interop.Nview.NVIEW_TVMSG_DISPLAY_CHANGED ||
                        (int)wParam == Interop.Nview.NVIEW_TVMSG_WALLPAPER_CHANGED)
                    {
                        if (desktopsChanged != null)
                        {
                            desktopsChanged(this, new EventArgs());
                        }
                    }
                    else if ((int)wParam == Interop.Nview.NVIEW_TVMSG_ACTIVE_DESKTOP_CHANGED)
                    {
                        if (currentDesktopChanged != null)
                        {
                            // lParam goes through int to uint, so a negative value wraps; for
                            // example -1 becomes 4294967295.
                            currentDesktopChanged(this, new DesktopChangedEventArgs() { Desktop = (uint)(int)lParam });
                        }
                    }
                }
                else if (msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CREATED ||
                         msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_MOVED ||
                         msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_ACTIVATED ||
                         msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_CHANGED_DESKTOP ||
                         msg == Interop.Nview.NVIEW_WM_TWINVIEW_NOTIFY_APP_DESTROYED)
                {
                    // Skips notifications about this window and about BEV windows, so the view's
                    // own windows do not start a refresh.
                    if (lParam != hwndMain && !BEVControl.isBevWindow(lParam))
                    {
                        BEVControl bevControl = (BEVControl)getMainWindow().FindName("myBEVControl");
                        if (bevControl != null )
                        {
                            bevControl.onWindowChanged(lParam, msg);
                        }
                        // The ViewModel refresh waits until the timer ticks rather than running
                        // once per message.
                        timer.Start();
                    }
                }
                else if (msg == WmSysCommands.WM_SYSCOMMAND)
                {
                    // Any system command other than SC_MAXIMIZE, such as SC_RESTORE, clears the
                    // flag.
                    bMaximizing = (wParam == (IntPtr)WmSysCommands.SC_MAXIMIZE) ? true : false;
                }
                else if (msg == WmSysCommands.WM_GETMINMAXINFO)
                {
                    // Rewrites the MINMAXINFO the system passed, so a maximized borderless window
                    // fills its monitor's working area and not the full bounds. ptMaxPosition is
                    // relative to the monitor origin. For example, bounds at (1920,0) with the
                    // work area at (1920,40) give (0,40).
                    System.Windows.Forms.Screen curScreen = System.Windows.Forms.Screen.FromHandle(hwndMain);

                    var mmi = (MINMAXINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                    
                    mmi.ptMaxPosition.x = Math.Abs(curScreen.WorkingArea.X - curScreen.Bounds.X);
                    mmi.ptMaxPosition.y = Math.Abs(curScreen.WorkingArea.Y - curScreen.Bounds.Y);
                    mmi.ptMaxSize.x = curScreen.WorkingArea.Width;
                    mmi.ptMaxSize.y = curScreen.WorkingArea.Height;

                    // While maximizing, the track size is capped at the work area. Otherwise the
                    // user may size the window up to the whole virtual screen across monitors.
                    mmi.ptMaxTrackSize.x = bMaximizing ? mmi.ptMaxSize.x : System.Windows.Forms.SystemInformation.VirtualScreen.Width;
                    mmi.ptMaxTrackSize.y = bMaximizing ? mmi.ptMaxSize.y : System.Windows.Forms.SystemInformation.VirtualScreen.Height;

                    // Copies the changed struct back into the system's buffer; without this the
                    // edits would have no effect.
                    System.Runtime.InteropServices.Marshal.StructureToPtr(mmi, lParam, true);
                    // Sets WPF's own size limits to the virtual screen size in its pixels.
                    MaxWidth = System.Windows.Forms.SystemInformation.VirtualScreen.Width;
                    MaxHeight = System.Windows.Forms.SystemInformation.VirtualScreen.Height;
                }
                else if (msg == WmSysCommands.WM_SIZE)
                {
                    // On SIZE_MAXIMIZED, converts the device-pixel work area to WPF units so the
                    // content stays inside it. At 150% scaling, a 2560x1400 work area becomes
                    // about 1706.7x933.3.
                    if ((int)wParam == WmSysCommands.SIZE_MAXIMIZED)
                    {
                        System.Windows.Forms.Screen curScreen = System.Windows.Forms.Screen.FromHandle(hwndMain);
                        Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice;
                        Rect r = new Rect(curScreen.WorkingArea.Left, curScreen.WorkingArea.Top, (curScreen.WorkingArea.Right - curScreen.WorkingArea.Left), (curScreen.WorkingArea.Bottom - curScreen.WorkingArea.Top));
                        Rect newWorkArea = new Rect(m.Transform(r.TopLeft), m.Transform(r.BottomRight));
                        MaxWidth = newWorkArea.Width;
                        MaxHeight = newWorkArea.Height;
                    }
                    else if (wParam == IntPtr.Zero)
                    {
                        getMainWindow().btnMaxRestore.Content = "1";
                    }
                }
                else if (msg == WmSysCommands.WM_STYLECHANGED)
                {
                    // Marked handled so WPF's own processing of the style change is skipped; the
                    // button content is set from the new style instead.
                    WmStyleChanged(hwnd, wParam, lParam);
                    handled = true;
                }
                else if (msg == DeviceNotification.WM_DEVICECHANGE)
                {
                    DeviceNotification.OnDeviceChange(hwnd, wParam, lParam);
                }
                else if (msg == WmSysCommands.WM_NCACTIVATE)
                {
                    // With lParam zero, a nonzero wParam means the frame is active and gets the
                    // focused brush; zero gets the unfocused one. The chain of assignments copies
                    // one brush to the caption and to all eight border parts.
                    if (lParam == System.IntPtr.Zero)
                    {
                        if (wParam != IntPtr.Zero)
                        {
                            bottomRight.Fill = CaptionRect.Fill = (Brush)FindResource("NVWindow");
                            bottomLeft.Fill = bottomRight.Fill;
                            topRight.Fill = bottomLeft.Fill;
                            topLeft.Fill = topRight.Fill;
                            right.Fill = topLeft.Fill;
                            left.Fill = right.Fill;
                            bottom.Fill = left.Fill;
                            top.Fill = bottom.Fill;
                        }
                        else
                        {
                            bottomRight.Fill = CaptionRect.Fill = (Brush)FindResource("NVWindow_not_focused");
                            bottomLeft.Fill = bottomRight.Fill;
                            topRight.Fill = bottomLeft.Fill;
                            topLeft.Fill = topRight.Fill;
                            right.Fill = topLeft.Fill;
                            left.Fill = right.Fill;
                            bottom.Fill = left.Fill;
                            top.Fill = bottom.Fill;
                        }
                    }
                }
            }
            return IntPtr.Zero;
        }

#region MENU_AND_WINDOW_MOVEMENT

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(CURSOR point);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(ref CURSOR pt);

        [DllImport("user32.dll")]
        private static extern IntPtr GetAncestor(IntPtr hwnd, uint flags);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr handle, Int32 flags);

        /// <summary>
        /// Finds the window under the cursor, then calls GetAncestor with GA_ROOT (2) to get its
        /// top-level window. The BOOL result of GetCursorPos is not checked.
        /// </summary>
        public static IntPtr GetCursorHwnd()
        {
            CURSOR c = new CURSOR();
            GetCursorPos(ref c);
            return GetAncestor(WindowFromPoint(c), 2);
        }

        /// <summary>
        /// Turns the native window rectangle from device pixels into WPF units, using the main
        /// window's transform.
        /// </summary>
        public static Rect GetBounds(IntPtr hwnd)
        {
            RECT location;
            GetWindowRect(hwnd, out location);
            Rect posRect = new Rect(location.Left, location.Top, location.Right - location.Left , location.Bottom - location.Top);

            Matrix deviceMatrix = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice;
            return new Rect(deviceMatrix.Transform(posRect.TopLeft), deviceMatrix.Transform(posRect.BottomRight));

        }
        
        /// <summary>
        /// Converts the top-left 100x100-unit square of the window to device pixels. The window
        /// counts as onscreen only if both corners fall in the same screen's working area.
        /// Otherwise the size is clamped and the window centred on SystemParameters.WorkArea.
        /// </summary>
        public void MoveWindowOnscreen()
        {
            bool onscreen = false;

            Matrix deviceMatrix = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
            Point tl = new Point(Left, Top);
            tl = deviceMatrix.Transform(tl);
            Point br = new Point(Left + 100, Top + 100);
            br = deviceMatrix.Transform(br);
            System.Drawing.Point pt = new System.Drawing.Point((int)tl.X, (int)tl.Y);
            System.Drawing.Point pt2 = new System.Drawing.Point((int)br.X, (int)br.Y);

            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            foreach (System.Windows.Forms.Screen screen in screens)
            {
                if (screen.WorkingArea.Contains(pt) == true)
                {
                    if (screen.WorkingArea.Contains(pt2) == true)
                    {
                        onscreen = true;
                        break;
                    }
                }
            }
            // if it is not entirely onscreen, move it there
            if (onscreen != true)
            {
                // center the window
                double maxWidth = SystemParameters.WorkArea.Width;
                double maxHeight = SystemParameters.WorkArea.Height;

                // Clamping first lets the centring below give a non-negative offset. For example,
                // with a 1920x1040 work area an 800-wide window gets Left = 1120/2 = 560, and a
                // 2500-wide one is cut to 1920 with Left 0.
                if (Width > maxWidth)
                {
                    Width = maxWidth;
                }
                if (Height > maxHeight)
                {
                    Height = maxHeight;
                }
                // When the window already fills the work area, it starts at the work area's edge.
                // Otherwise half of the spare space is used, so the window is centred.
                Left = maxWidth - Width;
                if (Left > 0)
                {
                    Left = Left / 2.0;
                }
                Left += SystemParameters.WorkArea.Left;
                Top = maxHeight - Height;
                if (Top > 0)
                {
                    Top = Top / 2.0;
                }
                Top += SystemParameters.WorkArea.Top;
            }
        }

        /// <summary>
        /// Runs a hidden process and joins its standard-output lines with no separator. It gives an
        /// empty string when the process prints nothing, and "unknown" when starting or reading
        /// fails. The end-of-stream callback's null Data adds nothing.
        /// </summary>
        private string CollectProcessOutput(string filename, string args)
        {
            string output = "";

            try
            {
                System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo();
                si.CreateNoWindow = true;
                si.RedirectStandardOutput = true;
                si.RedirectStandardInput = false;
                si.UseShellExecute = false;
                si.FileName = filename;
                si.Arguments = args;

                Process process = new System.Diagnostics.Process() { StartInfo = si };

                // The handler is attached before BeginOutputReadLine, so no line is missed.
                // WaitForExit with no timeout blocks the calling thread until the child process
                // ends. Any failure to start or read the process turns the result into "unknown".
                process.OutputDataReceived += new DataReceivedEventHandler((sender, dataEvent) =>
                {
                    output += dataEvent.Data;
                });

                process.Start();
                process.BeginOutputReadLine();

                process.WaitForExit();
                process.Dispose();
                
            }
            catch (Exception)
            {
                output = "unknown";
            }

            return output;
        }

        /// <summary>
        /// Builds a subject and a body holding the native system info. It runs "cmd /c ver" and
        /// puts its output in place of any "$osTag" text in the body, then opens a mailto URI
        /// through the shell. Exceptions are swallowed, so a failure just opens nothing.
        /// </summary>
        internal void sendFeedback()
        {
            try
            {
                // prepare mail headers for feedback
                string subject = "Desktop Manager Feedback";

                string sysInfo = Interop.Nview.getSystemInfo();

                string body = "Thanks for using Desktop Manager!\n\n" +
                    "Let us know about your experience! If you have feature requests or other suggestions, describe them in the User Feedback section below. If you ran into any issues, please also describe them below, including what happened and what led up to the issue(s).\n\n" +
                    "Cheers!\n" +
                    "Sam and the Example Desktop team\n\n";
                body += "Please confirm your system details below (it helps us track down any issues):\n" +
                    sysInfo + "\n\n" +
                    "User Feedback:\n";

                string osTag = CollectProcessOutput("cmd.exe", "/c ver");
                body = body.Replace("$osTag", osTag);

                // EscapeUriString leaves '&' as it is, so it is encoded by hand to keep it from
                // starting a new mailto field. For example "A & B" becomes "A%20%26%20B".
                body = Uri.EscapeUriString(body).Replace("&","%26");

                System.Diagnostics.Process.Start("mailto:desktop-feedback@mail.example?subject=" + subject + "&body=" + body);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the click handled so it does not bubble to outer handlers.
        /// </summary>
        private void Button_Feedback(object sender, RoutedEventArgs e)
        {
            sendFeedback();
            e.Handled = true;
        }

        /// <summary>
        /// No resize cursor while maximized or during a drag move, since neither allows edge
        /// resizing.
        /// </summary>
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            if (false == IsZoomed(hwndMain) && false == bInDragMove)
            {
                resizer.displayResizeCursor(sender);
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            resizer.resetCursor();
        }

        /// <summary>
        /// Edge resizing is ignored while the window is maximized.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            if (false == IsZoomed(hwndMain))
            {
                resizer.resizeWindow(sender);
            }
        }

        /// <summary>
        /// Only the border Rectangles keep a resize cursor; anything else under the mouse resets
        /// it. The tear-away flag is cleared first, so only one move acts on it. The window is
        /// restored so the cursor sits at the middle of its width and at the same height ratio. For
        /// example, a click 20 down a 1000-high window with a 600-high restore size puts the cursor
        /// 12 below the new top.
        /// </summary>
        private void Mouse_Move(object sender, MouseEventArgs e)
        {
            if (!(e.OriginalSource is Rectangle))
            {
                resizer.resetCursor();
            }
            
            if (true == bTearAway)
            {
                bTearAway = false;
                // DragMove needs the left button held down, so tear-away only happens if it still
                // is.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Rect rectBounds = GetBounds(hwndMain);
                    System.Windows.Point p = e.GetPosition(this);
                    double clickXPercent = p.X / this.ActualWidth;
                    double clickYPercent = p.Y / this.ActualHeight;

                    double newRestoreHeight = RestoreBounds.Height * clickYPercent;

                    nativeCalls.ShowWindow(hwndMain, nativeCalls.WindowShowStyle.Restore);
                    btnMaxRestore.Content = "1";
                    Left = rectBounds.Left + p.X - Width / 2.0;
                    Top = rectBounds.Top + p.Y - newRestoreHeight;
                    
                    bInDragMove = true;
                    this.DragMove();
                    bInDragMove = false;
                }
            }
        }
        
        /// <summary>
        /// Clicks in the top-left icon area count before the caption, so a point inside both is an
        /// icon click. There a double click closes the window and a single click opens the system
        /// menu 5 units below. In the caption, a double click toggles maximize. A single click arms
        /// tear-away when maximized and otherwise starts DragMove.
        /// </summary>
        private void Mouse_Down(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point mousePos = Mouse.GetPosition(this);
                if (mousePos.X < CornerIcon.DesiredSize.Width &&
                     mousePos.Y < CornerIcon.DesiredSize.Height)
                {
                    if (e.ClickCount == 2)
                    {
                        Close();
                    }
                    else
                    {
                        System.Windows.Point clickPoint = e.GetPosition(this);
                        clickPoint.Y += 5;
                        ShowSysMenu(clickPoint);
                    }
                }
                else if (mousePos.X < CaptionRect.RenderSize.Width &&
                        mousePos.Y < CaptionRect.RenderSize.Height)
                {
                    if (e.ClickCount == 2)
                    {
                        bTearAway = false;
                        if (IsZoomed(hwndMain))
                        {
                            nativeCalls.ShowWindow(hwndMain, nativeCalls.WindowShowStyle.Restore);
                            btnMaxRestore.Content = "1";
                        }
                        else
                        {
                            Interop.WindowData.maximize(hwndMain);
                        }
                    }
                    else
                    {
                        if (IsZoomed(hwndMain))
                        {
                            bTearAway = true;
                        }
                        else
                        {
                            bInDragMove = true;
                            this.DragMove();
                            bInDragMove = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A right-button release inside the caption area opens the system menu at the pointer.
        /// </summary>
        private void Mouse_RightButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Point mousePos = Mouse.GetPosition(this);
            if (mousePos.X < CaptionRect.RenderSize.Width &&
                    mousePos.Y < CaptionRect.RenderSize.Height)
            {
                // show system menu
                System.Windows.Point clickPoint = e.GetPosition(this);
                ShowSysMenu(clickPoint);
            }
        }

        /// <summary>
        /// PointToScreen gives device pixels, so the point goes back into WPF units before
        /// SystemCommands.ShowSystemMenu. Menu item states are refreshed before every show.
        /// </summary>
        private void ShowSysMenu(System.Windows.Point pt)
        {
            System.Windows.Point screenPoint = PointToScreen(pt);
            Matrix m = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformFromDevice;
            
            LoadSystemMenuItems();

            SystemCommands.ShowSystemMenu(this, m.Transform(screenPoint));
        }

        /// <summary>
        /// EnableMenuItem flag 1 is MF_GRAYED and 0 is MF_ENABLED. Maximize is greyed while
        /// maximized and Restore while not, and Minimize is always enabled.
        /// </summary>
        private void LoadSystemMenuItems()
        {
            IntPtr sysMenu = nativeCalls.GetSystemMenu(hwndMain, false);
            if (WindowState == WindowState.Maximized)
            {
                nativeCalls.EnableMenuItem(sysMenu, WmSysCommands.SC_MAXIMIZE, 1);
                nativeCalls.EnableMenuItem(sysMenu, WmSysCommands.SC_RESTORE, 0);
            }
            else
            {
                nativeCalls.EnableMenuItem(sysMenu, WmSysCommands.SC_MAXIMIZE, 0);
                nativeCalls.EnableMenuItem(sysMenu, WmSysCommands.SC_RESTORE, 1);
            }
            nativeCalls.EnableMenuItem(sysMenu, WmSysCommands.SC_MINIMIZE, 0);
        }

        #endregion

#region OPTIONS_STUFF

        /// <summary>
        /// Reacts only to NviewEnabled. When nView turns off, any tab past the second falls back to
        /// the first. Either way the progress UI is ended early and the matching button shown. Only
        /// the disabled branch turns hit testing back on, since only Disable_nView turns it off.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs ea)
        {
            if (ea.PropertyName == "NviewEnabled")
            {
                if (ViewModel.GeneralData.NviewEnabled == false)
                {
                    if (MainTabControl.SelectedIndex > 1)
                    {
                        MainTabControl.SelectedIndex = 0;
                    }
                }
                enableTimer.Stop();
                if (ViewModel.GeneralData.NviewEnabled == false)
                {
                    progress_bar.Visibility = Visibility.Hidden;
                    progress_text.Visibility = Visibility.Hidden;
                    setEnableButtonActive(true);
                    Mouse.OverrideCursor = null;
                    getMainWindow().Topmost = false;
                    getMainWindow().IsHitTestVisible = true;
                }
                else
                {
                    progress_bar.Visibility = Visibility.Hidden;
                    progress_text.Visibility = Visibility.Hidden;
                    setEnableButtonActive(false);
                    Mouse.OverrideCursor = null;
                    getMainWindow().Topmost = false;
                }
            }
        }

        /// <summary>
        /// True shows only the enable button and false shows only the disable button, so exactly
        /// one is visible and usable.
        /// </summary>
        private void setEnableButtonActive(bool val)
        {
            if (val == true)
            {
                enable_button.Visibility = Visibility.Visible;
                enable_button.IsEnabled = true;
                disable_button.Visibility = Visibility.Hidden;
                disable_button.IsEnabled = false;
            }
            else
            {
                enable_button.Visibility = Visibility.Hidden;
                enable_button.IsEnabled = false;
                disable_button.Visibility = Visibility.Visible;
                disable_button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Hides both buttons, shows the progress bar with a wait cursor and keeps the window on
        /// top. It starts enableTimer before the request is sent. The transition ends at the
        /// property change or after 100 ticks.
        /// </summary>
        private void Enable_nView(object sender, RoutedEventArgs e)
        {
            enable_button.Visibility = Visibility.Hidden;
            enable_button.IsEnabled = false;
            disable_button.Visibility = Visibility.Hidden;
            disable_button.IsEnabled = false;
            progress_bar.Visibility = Visibility.Visible;
            progress_text.Content = Translated_Resources.Properties.intl.Enabling_nview;
            progress_text.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = Cursors.Wait;
            getMainWindow().Topmost = true;
            progress_bar.Value = 0;
            enableTimer.Start();
            Interop.Nview.SetNviewEnabled(true);
        }

        // disable nView
        private void Disable_nView(object sender, RoutedEventArgs e)
        {
            // Hides the BEV control before nView is disabled. Hit testing on the whole window is
            // turned off until the transition ends.
            BEVControl bevControl = (BEVControl)getMainWindow().FindName("myBEVControl");
            if (bevControl.IsVisible)
            {
                bevControl.Visibility = Visibility.Hidden;
                bevControl.hide();
            }
            getMainWindow().IsHitTestVisible = false;
            enable_button.Visibility = Visibility.Hidden;
            enable_button.IsEnabled = false;
            disable_button.Visibility = Visibility.Hidden;
            disable_button.IsEnabled = false;
            progress_bar.Visibility = Visibility.Visible;
            progress_text.Content = Translated_Resources.Properties.intl.Disabling_nview;
            progress_text.Visibility = Visibility.Visible;
            Mouse.OverrideCursor = Cursors.Wait;
            getMainWindow().Topmost = true;
            progress_bar.Value = 0;
            enableTimer.Start();
            Interop.Nview.SetNviewEnabled(false);
        }

        /// <summary>
        /// At one tick per second the bar reaches 100 after about 100 seconds. That fallback then
        /// restores the UI and picks the button from the current NviewEnabled value.
        /// </summary>
        private void enableTimer_Tick(object sender, EventArgs e)
        {
            progress_bar.Value++;
            if (progress_bar.Value == 100)
            {
                enableTimer.Stop();
                Mouse.OverrideCursor = null;
                progress_bar.Visibility = Visibility.Hidden;
                progress_text.Visibility = Visibility.Hidden;
                getMainWindow().IsHitTestVisible = true;
                setEnableButtonActive(!ViewModel.GeneralData.NviewEnabled);
                getMainWindow().Topmost = false;
            }
        }
#endregion

#region WINDOW_BUTTONS
        private void Button_About(object sender, RoutedEventArgs e)
        {
            // Shown through showDialog, so the BEV control is hidden and the dialog rules there
            // apply.
            AboutDialog dlg = new AboutDialog();
            getMainWindow().showDialog(dlg);
        }

        private void Button_Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Minimize(object sender, RoutedEventArgs e)
        {
            // Minimizes through the native window instead of setting WindowState.
            nativeCalls.ShowWindow(hwndMain, nativeCalls.WindowShowStyle.Minimize);
        }

        private void Button_MaxRestore(object sender, RoutedEventArgs e)
        {
            // The maximized state is read from the native window, and the button content is set at
            // once rather than waiting for another notification.
            if (IsZoomed(hwndMain))
            {
                nativeCalls.ShowWindow(hwndMain, nativeCalls.WindowShowStyle.Restore);
                // should be handled by window state change event...
                (sender as System.Windows.Controls.Button).Content = "1";
            }
            else
            {
                Interop.WindowData.maximize(hwndMain);
                (sender as System.Windows.Controls.Button).Content = "2";
            }
        }
#endregion

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// cbSize starts at the struct's own marshalled size, which GetMonitorInfo requires.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        private struct CURSOR
        {
            /// <summary>
            /// Laid out like a native POINT (two 32-bit ints in order), so it can be passed to
            /// GetCursorPos and WindowFromPoint.
            /// </summary>
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            /// <summary>
            /// The field order must match the native MINMAXINFO, because WndProc reads and writes
            /// it straight through the message pointer.
            /// </summary>
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms632605(v=vs.85).aspx
        [StructLayout(LayoutKind.Sequential)]
        public struct STYLESTRUCT
        {
            /// <summary>
            /// Old and new style bits, in the order WM_STYLECHANGED delivers them.
            /// </summary>
            public int styleOld;
            public int styleNew;
        };

        /// <summary>
        /// Acts only on GWL_STYLE changes and sets the max/restore button from the WS_MAXIMIZE bit
        /// of the new style. For example, styleNew 0x17CF0000 has that bit and gives "2", while
        /// 0x16CF0000 gives "1".
        /// </summary>
        private static void WmStyleChanged(IntPtr hwnd, IntPtr wParam, IntPtr lParam)
        {
            const int GWL_STYLE = -16;   /* sets a new win style */
            const int WS_MAXIMIZE = 0x01000000;  //The window is initially maximized

            if (((int)wParam) == GWL_STYLE)
            {
                STYLESTRUCT ss = (STYLESTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(STYLESTRUCT));

                bool bMaximized = (ss.styleNew & WS_MAXIMIZE) != 0;
                getMainWindow().btnMaxRestore.Content = bMaximized ? "2" : "1";
            }
        }

        /// <summary>
        /// A minimized state leaves the button content unchanged.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                btnMaxRestore.Content = "2";
            }
            else if (WindowState == System.Windows.WindowState.Normal)
            {
                btnMaxRestore.Content = "1";
            }
        }
        
        /// <summary>
        /// Applies the focused brush to the caption and all border parts. Unless minimized, it
        /// refreshes desktop names as if a name-changed notification had arrived with lParam 0,
        /// then raises desktopsNameChanged.
        /// </summary>
        public void Window_Activated()
        {
            bottomRight.Fill = CaptionRect.Fill = (Brush)FindResource("NVWindow");
            bottomLeft.Fill = bottomRight.Fill;
            topRight.Fill = bottomLeft.Fill;
            topLeft.Fill = topRight.Fill;
            right.Fill = topLeft.Fill;
            left.Fill = right.Fill;
            bottom.Fill = left.Fill;
            top.Fill = bottom.Fill;
            if (this.WindowState != System.Windows.WindowState.Minimized)
            {
                ViewModel.ExternalUpdate((int)Interop.Nview.NVIEW_TVMSG_DESKTOP_NAME_CHANGED, 0);
                if (desktopsNameChanged != null)
                {
                    desktopsNameChanged(this, new EventArgs());
                }
            }
        }
        
        /// <summary>
        /// Applies the unfocused brush to the caption and all eight border parts, as WM_NCACTIVATE
        /// does for an inactive frame.
        /// </summary>
        public void Window_Deactivated()
        {
            bottomRight.Fill = CaptionRect.Fill = (Brush)FindResource("NVWindow_not_focused");
            bottomLeft.Fill = bottomRight.Fill;
            topRight.Fill = bottomLeft.Fill;
            topLeft.Fill = topRight.Fill;
            right.Fill = topLeft.Fill;
            left.Fill = right.Fill;
            bottom.Fill = left.Fill;
            top.Fill = bottom.Fill;
        }
    }
}
