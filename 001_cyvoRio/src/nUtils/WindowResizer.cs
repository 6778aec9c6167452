using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace nUtils
{
    /// <summary>
    /// Resizes a window without a system frame from its edge rectangles. The rectangles are
    /// told apart by name (left, right, top, bottom, topLeft, topRight, bottomLeft, bottomRight),
    /// and the resize itself is the system's own sizing loop.
    /// </summary>
    public class WindowResizer
    {
        // SC_SIZE plus a WMSZ_* edge code starts sizing from that edge.
        private const int SC_SIZE = 0xF000;
        private const int WMSZ_LEFT = 1;
        private const int WMSZ_RIGHT = 2;
        private const int WMSZ_TOP = 3;
        private const int WMSZ_TOPLEFT = 4;
        private const int WMSZ_TOPRIGHT = 5;
        private const int WMSZ_BOTTOM = 6;
        private const int WMSZ_BOTTOMLEFT = 7;
        private const int WMSZ_BOTTOMRIGHT = 8;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        private Window target;

        public WindowResizer(Window target)
        {
            this.target = target;
        }

        public void displayResizeCursor(object sender)
        {
            // Cursors are not mirrored, so in right-to-left layout the diagonal corners swap.
            bool rtl = (target.FlowDirection == FlowDirection.RightToLeft);
            switch (getEdge(sender))
            {
                case WMSZ_LEFT:
                case WMSZ_RIGHT:
                    target.Cursor = Cursors.SizeWE;
                    break;
                case WMSZ_TOP:
                case WMSZ_BOTTOM:
                    target.Cursor = Cursors.SizeNS;
                    break;
                case WMSZ_TOPLEFT:
                case WMSZ_BOTTOMRIGHT:
                    target.Cursor = rtl ? Cursors.SizeNESW : Cursors.SizeNWSE;
                    break;
                case WMSZ_TOPRIGHT:
                case WMSZ_BOTTOMLEFT:
                    target.Cursor = rtl ? Cursors.SizeNWSE : Cursors.SizeNESW;
                    break;
            }
        }

        public void resetCursor()
        {
            target.Cursor = Cursors.Arrow;
        }

        public void resizeWindow(object sender)
        {
            int edge = getEdge(sender);
            if (edge != 0)
            {
                // Returns when the mouse button is released.
                SendMessage(new WindowInteropHelper(target).Handle, WmSysCommands.WM_SYSCOMMAND, (IntPtr)(SC_SIZE + edge), IntPtr.Zero);
            }
        }

        private static int getEdge(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
            {
                return 0;
            }
            switch (element.Name)
            {
                case "left":
                    return WMSZ_LEFT;
                case "right":
                    return WMSZ_RIGHT;
                case "top":
                    return WMSZ_TOP;
                case "bottom":
                    return WMSZ_BOTTOM;
                case "topLeft":
                    return WMSZ_TOPLEFT;
                case "topRight":
                    return WMSZ_TOPRIGHT;
                case "bottomLeft":
                    return WMSZ_BOTTOMLEFT;
                case "bottomRight":
                    return WMSZ_BOTTOMRIGHT;
                default:
                    return 0;
            }
        }
    }
}
