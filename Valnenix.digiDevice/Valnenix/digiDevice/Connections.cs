/*
 * Turns Windows device arrival and removal notifications for two device interface classes into
 * static events. The static constructor registers both classes against the hidden message window,
 * asks MessageEvents for WM_DEVICECHANGE and subscribes to it. After that, each arrival or
 * remove-complete broadcast raises DeviceChange first and then ConnectionAdded or
 * ConnectionRemoved, on the message window's thread. Other WM_DEVICECHANGE codes are ignored. The
 * first use of any static member runs this registration, once per application domain.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ObveRix.Utilities;

namespace Valnenix.digiDevice
{
    // Internal delegates used to cross assembly borders
    internal delegate byte[] CardReaderIdentityRefresh();
    /// <summary>
    /// Device.Identity passes a lambda of this shape: it runs a config read on the connection and
    /// returns the reply bytes.
    /// </summary>
    internal delegate byte[] DeviceIdentityRefresh();

    internal static class Connections
    {
        #region CONSTANTS

        /// <summary>
        /// Windows message number and the two wParam event codes that MessageEvents_MessageReceived
        /// acts on.
        /// </summary>
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private const int DBT_DEVTYP_OEM = 0;
        private const int DBT_DEVTYP_DEVNODE = 1;
        private const int DBT_DEVTYP_VOLUME = 2;
        private const int DBT_DEVTYP_PORT = 3;
        private const int DBT_DEVTYP_NET = 4;
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        private const int DBT_DEVTYP_HANDLE = 6;

        private const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        #endregion

        #region Members
        
        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(
            IntPtr hRecipient,
            IntPtr NotificationFilter,
            uint Flags
            );

        /// <summary>
        /// Managed mirror of the filter passed to RegisterDeviceNotification. RegisterDevice sets
        /// dbcc_size from Marshal.SizeOf, so the size includes the 255-character name buffer.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_DEVICEINTERFACE
        {
            public int dbcc_size;
            public int dbcc_devicetype;
            public int dbcc_reserved;
            public Guid dbcc_classguid;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
            public string dbcc_name;
        }

        /// <summary>
        /// Header that starts every device broadcast structure. Only its device type field is read,
        /// so LParam can be marshalled into it whatever kind of broadcast it points to.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential)]
        private struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public uint dbch_devicetype;
            public uint dbch_reserved;
        }

        /// <summary>
        /// Handles returned by the two registrations; IntPtr.Zero means that registration failed.
        /// </summary>
        private static IntPtr handleHIDDeviceNotification = IntPtr.Zero;
        private static IntPtr handleSCDeviceNotification = IntPtr.Zero;

        public static event EventHandler ConnectionAdded;
        public static event EventHandler ConnectionRemoved;

        public static event DeviceChangeEventHandler DeviceChange;

        #endregion

        #region CTOR and event management

        /// <summary>
        /// RegisterDevice reads MessageEvents.WindowHandle, so the first registration also creates
        /// the hidden window and its thread. Only after both registrations does the constructor
        /// start watching WM_DEVICECHANGE.
        /// </summary>
        static Connections()
        {
            // register human interface device notifications
            Guid hidGuid = new Guid(0x4d1e55b2, 0xf16f, 0x11cf, 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30);  // from hidclass.h
            handleHIDDeviceNotification = RegisterDevice(hidGuid);

            // register smart card notifications
            Guid scGuid = new Guid("50DD5230-BA8A-11D1-BF5D-0000F805F530");
            handleSCDeviceNotification = RegisterDevice(scGuid);

            // watch for changes in device connection status
            MessageEvents.WatchMessage(WM_DEVICECHANGE);
            // From here on, the handlers of all three events run on the message window's thread,
            // not on the thread that first touched Connections.
            MessageEvents.MessageReceived += new EventHandler<MessageReceivedEventArgs>(MessageEvents_MessageReceived);
        }

        private static void OnConnectionAdded()
        {
            if (ConnectionAdded != null)
                ConnectionAdded(null, new EventArgs());
        }

        private static void OnConnectionRemoved()
        {
            if (ConnectionRemoved != null)
                ConnectionRemoved(null, new EventArgs());
        }

        private static void OnDeviceChange(DeviceChangeEventArgs e)
        {
            if (DeviceChange != null)
                DeviceChange(null, e);
        }

        /// <summary>
        /// Both branches marshal only the header from LParam, and do so while WndProc is still
        /// running. They pass on the raw wParam and the header's device type. For example, a device
        /// arriving under a registered interface class gives wParam DBT_DEVICEARRIVAL and type
        /// DBT_DEVTYP_DEVICEINTERFACE (5): DeviceChange fires with those values, then
        /// ConnectionAdded.
        /// </summary>
        private static void MessageEvents_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            if (e.Message.Msg == WM_DEVICECHANGE)
            {
                if (e.Message.WParam.ToInt32() == DBT_DEVICEARRIVAL)
                {
                    DEV_BROADCAST_HDR dbh = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(e.Message.LParam, typeof(DEV_BROADCAST_HDR));
                    OnDeviceChange(new DeviceChangeEventArgs(e.Message.WParam.ToInt32(), dbh.dbch_devicetype));
                    OnConnectionAdded();
                }
                else if (e.Message.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                {
                    DEV_BROADCAST_HDR dbh = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(e.Message.LParam, typeof(DEV_BROADCAST_HDR));
                    OnDeviceChange(new DeviceChangeEventArgs(e.Message.WParam.ToInt32(), dbh.dbch_devicetype));
                    OnConnectionRemoved();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills a device interface filter for the class GUID and copies it into unmanaged memory.
        /// It then registers that filter for the hidden window's handle and frees the buffer once
        /// the call has returned. Returns the notification handle, which is IntPtr.Zero when
        /// registration fails.
        /// </summary>
        private static IntPtr RegisterDevice(Guid guid)
        {
            DEV_BROADCAST_DEVICEINTERFACE dbdi = new DEV_BROADCAST_DEVICEINTERFACE();
            int size = Marshal.SizeOf(dbdi);
            dbdi.dbcc_size = size;
            dbdi.dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE;
            dbdi.dbcc_classguid = guid;
            IntPtr devBroadcastDeviceInterfaceBuffer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(dbdi, devBroadcastDeviceInterfaceBuffer, true);
            IntPtr handle = RegisterDeviceNotification(MessageEvents.WindowHandle, devBroadcastDeviceInterfaceBuffer, DEVICE_NOTIFY_WINDOW_HANDLE);
            Marshal.FreeHGlobal(devBroadcastDeviceInterfaceBuffer);
            return handle;
        }

        #endregion
    }
}
