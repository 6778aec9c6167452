using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace nUtils
{
    /// <summary>
    /// Borderless overlay window without a taskbar entry. Its handle is created in the
    /// constructor, so hwnd can be used before the window is shown.
    /// </summary>
    public class LayeredWindow : Window
    {
        public LayeredWindow(bool transparent)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            if (transparent)
            {
                // Must be set before the handle exists.
                AllowsTransparency = true;
                Background = Brushes.Transparent;
            }
            hwnd = new WindowInteropHelper(this).EnsureHandle();
        }

        public IntPtr hwnd { get; private set; }
    }
}
