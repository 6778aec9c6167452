/*
 * Declares the user32 functions and constants the program calls for native windows: posting
 * messages, showing, restoring and focusing windows, querying their state, editing the system menu
 * and window long values, and reading the cursor position.
 */
using System;
using System.Runtime.InteropServices;

namespace nUtils
{
    /// <summary>
    /// user32 imports. The Is* functions return the raw BOOL, so callers compare with 0.
    /// </summary>
    public static class nativeCalls
    {
        /// <summary>
        /// Same value as WindowShowStyle.Restore, so both ShowWindow overloads restore a window the
        /// same way.
        /// </summary>
        public const int SW_RESTORE = 9;
        /// <summary>
        /// Same code as WmSysCommands.WM_SYSCOMMAND, but typed uint to match the msg parameter of
        /// PostMessage.
        /// </summary>
        public const uint WM_SYSCOMMAND = 0x0112;
        public const uint WM_CLOSE = 0x0010;
        /// <summary>
        /// Sent as the wParam of WM_SYSCOMMAND; it is also the system-menu item ID for Close.
        /// </summary>
        public const int SC_CLOSE = 0xF060;

        public enum WindowShowStyle
        {
            ShowNormalNoActivate = 4,
            Minimize = 6,
            Restore = 9
        }

        /// <summary>
        /// Sequential layout keeps X then Y as two 32-bit ints, matching the native POINT that
        /// GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        public static extern int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern int IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// The enum's underlying type is int, so this overload passes the same value as the int
        /// overload.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);
    }
}
