namespace nUtils
{
    /// <summary>
    /// Window messages and WM_SYSCOMMAND / WM_SIZE codes handled by the main window.
    /// </summary>
    public static class WmSysCommands
    {
        public const int WM_SIZE = 0x0005;
        public const int WM_GETMINMAXINFO = 0x0024;
        public const int WM_STYLECHANGED = 0x007D;
        public const int WM_NCACTIVATE = 0x0086;
        public const int WM_SYSCOMMAND = 0x0112;

        public const int SC_MINIMIZE = 0xF020;
        public const int SC_MAXIMIZE = 0xF030;
        public const int SC_RESTORE = 0xF120;

        public const int SIZE_MAXIMIZED = 2;
    }
}
