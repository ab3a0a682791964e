/*
 * Reads identity data from USB human-interface devices through hid.dll. GetDevices passes the HID
 * interface class GUID from Guid to DeviceInterfaceSearcher, builds a HidAttributes for each
 * returned path, and keeps the paths whose vendor number, and optionally product number, match.
 * The three string readers work independently: each opens the path itself, copies one descriptor
 * string into a fixed unmanaged buffer, frees the buffer and closes the handle. No state is kept
 * between calls, so any path returned by GetDevices can be passed straight to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace ObveRix.Utilities
{
    internal sealed class Hid
    {
        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_FlushQueue(SafeFileHandle HidDeviceObject);
        [DllImport("hid.dll", SetLastError = true)]
        private static extern void HidD_GetHidGuid(ref Guid hidGuid);
        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetProductString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);
        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetManufacturerString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);
        [DllImport("hid.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool HidD_GetSerialNumberString(SafeFileHandle HidDeviceObject, IntPtr Buffer, uint BufferLength);

        /// <summary>
        /// Asks hid.dll on every read, so the value is not cached; GetDevices uses it so that the
        /// searcher lists HID interfaces.
        /// </summary>
        public static Guid Guid
        {
            get
            {
                Guid guid = Guid.Empty;
                HidD_GetHidGuid(ref guid);
                return guid;
            }
        }

        /// <summary>
        /// Only forwards the call; the result is false on failure, and because SetLastError is set,
        /// Marshal.GetLastWin32Error holds the reason.
        /// </summary>
        public static bool FlushQueue(SafeFileHandle handle)
        {
            return HidD_FlushQueue(handle);
        }

        public static string ProductString(string devicePath)
        {
            string productString = string.Empty;

            // Zero access is enough for the HidD queries, and sharing read and write lets the path
            // be opened while other handles to the device exist.
            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, 
                UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);

            if (!handle.IsInvalid)
            {
                // 126 bytes hold 63 UTF-16 characters, the terminator included; the same byte
                // count is passed to the call as the buffer length.
                IntPtr buffer = Marshal.AllocHGlobal(126);

                // On failure the result stays empty, so a failed query and a device with no
                // product string look alike to the caller.
                if (HidD_GetProductString(handle, buffer, 126)) productString = Marshal.PtrToStringAuto(buffer);
                Marshal.FreeHGlobal(buffer);
            }
            // Runs for an invalid handle too, so every CreateFile result is released.
            handle.Close();

            return productString;
        }

        public static string ManufacturerString(string devicePath)
        {
            string manufacturerString = string.Empty;

            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None,
                UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);

            if (!handle.IsInvalid)
            {
                IntPtr buffer = Marshal.AllocHGlobal(126);

                // Follows the ProductString pattern: the result is empty when the path cannot be
                // opened or the call fails.
                if (HidD_GetManufacturerString(handle, buffer, 126)) 
                    manufacturerString = Marshal.PtrToStringAuto(buffer);
                Marshal.FreeHGlobal(buffer);
            }
            handle.Close();

            return manufacturerString;
        }

        public static string SerialNumberString(string devicePath)
        {
            string serialNumberString = string.Empty;

            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None,
                UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);

            if (!handle.IsInvalid)
            {
                IntPtr buffer = Marshal.AllocHGlobal(126);

                // A device without a serial number string also yields an empty result here.
                if (HidD_GetSerialNumberString(handle, buffer, 126)) 
                    serialNumberString = Marshal.PtrToStringAuto(buffer);
                Marshal.FreeHGlobal(buffer);
            }
            handle.Close();

            return serialNumberString;
        }

        /// <summary>
        /// Example: GetDevices(0x1234, 1, 2) keeps a path whose attributes read vendor 0x1234 and
        /// product 2, and drops one with product 3. A path that cannot be opened reports vendor and
        /// product 0, so it matches only when those numbers are asked for. Any exception from the
        /// search gives an empty array, the same as finding no match.
        /// </summary>
        public static string[] GetDevices(int vendorID, params UInt16[] productIDs)
        {
            try
            {
                DeviceInterfaceSearcher searcher = new DeviceInterfaceSearcher(Guid);
                DeviceInterfaceCollection devices = searcher.Get();

                List<string> devicesList = new List<string>();
                foreach (DeviceInterfacePath device in devices)
                {
                    HidAttributes hidAttributes = new HidAttributes(device.DevicePath);
                    if ((hidAttributes.VendorID == vendorID) && (Array.IndexOf(productIDs, hidAttributes.ProductID) >= 0))
                    {
                        devicesList.Add(device.DevicePath);
                    }
                }
                return devicesList.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }
        /// <summary>
        /// A call such as GetDevices(0x1234) with no product numbers lands here, because C# prefers
        /// the non-params overload; every HID path of that vendor is kept.
        /// </summary>
        public static string[] GetDevices(int vendorID)
        {
            try
            {
                DeviceInterfaceSearcher searcher = new DeviceInterfaceSearcher(Guid);
                DeviceInterfaceCollection devices = searcher.Get();

                List<string> devicesList = new List<string>();
                foreach (DeviceInterfacePath device in devices)
                {
                    HidAttributes hidAttributes = new HidAttributes(device.DevicePath);
                    if (hidAttributes.VendorID == vendorID)
                    {
                        devicesList.Add(device.DevicePath);
                    }
                }
                return devicesList.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }
    }
}
