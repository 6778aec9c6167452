/*
 * Registers a window for WM_DEVICECHANGE notifications about one device interface class, given by
 * GUID. OnDeviceChange decodes the message's lParam. When removal of a device interface completes
 * and the interface name contains the vendor marker string, it posts WM_CLOSE to the window. The
 * window's message handling must pass WM_DEVICECHANGE parameters to OnDeviceChange for this to
 * take effect.
 */
namespace cyvoRio
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;

    class DeviceNotification
    {
        /// <summary>
        /// Win32 call that takes a DEV_BROADCAST_DEVICEINTERFACE filter; its returned handle is not
        /// kept here.
        /// </summary>
        [DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]      
        internal static extern IntPtr RegisterDeviceNotification(IntPtr hRecipient, IntPtr NotificationFilter, Int32 Flags); 

        private const Int32 DEVICE_NOTIFY_WINDOW_HANDLE = 0;
        private const Int32 DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 4;
        private const Int32 DBT_DEVTYP_DEVICEINTERFACE = 5;
        
        public const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;    
        public const Int32 WM_DEVICECHANGE = 0x0219;
        public const Int32 WM_NCACTIVATE = 134;

        /// <summary>
        /// Managed layout of the Win32 device-interface broadcast record: three ints, a 16-byte
        /// class GUID, then a fixed 255-character name buffer that lets PtrToStructure read the
        /// device path.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class DEV_BROADCAST_DEVICEINTERFACE
        {
            internal int dbcc_size;
            internal int dbcc_devicetype;
            internal int dbcc_reserved;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 16, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U1)]
            internal byte[] dbcc_classguid;
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 255)]
            internal char[] dbcc_name;
        }

        /// <summary>
        /// Header shared by every DEV_BROADCAST record; it is read first to learn the record type
        /// before the larger layout is used.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DEV_BROADCAST_HDR
        {
            internal int dbch_size;
            internal int dbch_devicetype;
            internal int dbch_reserved;
        }

        /// <summary>
        /// Fills the filter, copies it into unmanaged memory, registers, then frees that memory
        /// after the call returns.
        /// </summary>
        public static void RegisterNotificationDevice(IntPtr hWnd)
        {
            const int registerType = DEVICE_NOTIFY_WINDOW_HANDLE;

            DEV_BROADCAST_DEVICEINTERFACE dbcDevIfc = new DEV_BROADCAST_DEVICEINTERFACE();
            IntPtr pDbcDevIfc;
            // dbcc_size holds the marshalled size of the whole record, name buffer included.
            int iSize = Marshal.SizeOf(dbcDevIfc);

            dbcDevIfc.dbcc_size = iSize;
            dbcDevIfc.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbcDevIfc.dbcc_reserved = 0;
            dbcDevIfc.dbcc_classguid = new Guid("5b45201d-f2f2-4f3b-85bb-30ff1f953599").ToByteArray();
            pDbcDevIfc = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(dbcDevIfc, pDbcDevIfc, true);

            RegisterDeviceNotification(hWnd, pDbcDevIfc, registerType);
            Marshal.FreeHGlobal(pDbcDevIfc);
        }

        public static void OnDeviceChange(IntPtr hWnd, IntPtr wParam, IntPtr lParam)
        {
            // Only DBT_DEVICEREMOVECOMPLETE is handled; arrivals and other events are ignored.
            if (DBT_DEVICEREMOVECOMPLETE == wParam.ToInt32())
            {
                DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
                // The header check ensures lParam points at a device-interface record before it is
                // read with the larger layout.
                if (DBT_DEVTYP_DEVICEINTERFACE == hdr.dbch_devicetype)
                {
                    DEV_BROADCAST_DEVICEINTERFACE oDevInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                    // Unused buffer slots become trailing null characters in the string; Contains
                    // still finds the substring.
                    string sDevice = new string(oDevInterface.dbcc_name);
                    if (sDevice.Contains("VEN_10DE"))
                    {
                        // PostMessage queues the close instead of closing the window inside the
                        // device-change handling.
                        nUtils.nativeCalls.PostMessage(hWnd, nUtils.nativeCalls.WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    }
                }
            }
        }        
    }
}
