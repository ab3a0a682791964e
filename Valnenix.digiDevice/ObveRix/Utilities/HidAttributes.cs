/*
 * Reads a HID device's vendor, product and version numbers once, in the constructor, through
 * HidD_GetAttributes, and keeps them with the path. When the path cannot be opened, the numbers
 * stay 0. The call's result is not checked, so a failed query also leaves the zeros of the freshly
 * created struct.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace ObveRix.Utilities 
{
    internal sealed class HidAttributes
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct HIDD_ATTRIBUTES
        {
            public int Size;
            public UInt16 VendorID;
            public UInt16 ProductID;
            public UInt16 VersionNumber;
        };

        [DllImport("hid.dll", SetLastError = true)]
        private static extern bool HidD_GetAttributes(SafeFileHandle HidDeviceObject, ref HIDD_ATTRIBUTES Attributes);

        public string DevicePath { get; private set; }
        public ushort VendorID { get; private set; }
        public ushort ProductID { get; private set; }
        public ushort VersionNumber { get; private set; }

        public HidAttributes(string devicePath)
        {
            DevicePath = devicePath;
            SafeFileHandle handle = UnmanagedFileIO.CreateFile(devicePath, UnmanagedFileIO.FileAccess.None, 
                UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write, UnmanagedFileIO.FileMode.OpenExisting);
            if (!handle.IsInvalid)
            {
                HIDD_ATTRIBUTES attributes = new HIDD_ATTRIBUTES();
                // The call needs Size set to the structure size, 12 bytes here: a 4-byte int and
                // three 2-byte numbers, padded to a multiple of 4.
                attributes.Size = Marshal.SizeOf(attributes);

                HidD_GetAttributes(handle, ref attributes);

                VendorID = attributes.VendorID;
                ProductID = attributes.ProductID;
                VersionNumber = attributes.VersionNumber;
            }
            handle.Close();
        }
    }
}
