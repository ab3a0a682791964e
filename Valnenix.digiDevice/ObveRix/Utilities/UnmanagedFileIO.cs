/*
 * Wraps kernel32 file functions through P/Invoke so callers can open a file or device as a
 * SafeFileHandle using raw Win32 access, share and creation values, then cancel its pending I/O.
 * The two managed CreateFile overloads pass null security attributes and no template to the native
 * import. The handle they return is the one CancelIo, CancelIoEx and CloseHandle take.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ObveRix.Utilities
{
    sealed class UnmanagedFileIO
    {
        /// <summary>
        /// These bits are passed unchanged as the desired-access argument, so members can be
        /// combined with |.
        /// </summary>
        [Flags]
        public enum FileAccess : uint
        {
            None = 0,
            GenericRead = 0x80000000,
            GenericWrite = 0x40000000,
            GenericExecute = 0x20000000,
            GenericAll = 0x10000000,
        }

        [Flags]
        public enum FileShare : uint
        {
            None = 0,
            Read = 0x00000001,
            Write = 0x00000002,
            Delete = 0x00000004,
        }

        /// <summary>
        /// Not a flags enum: exactly one value is passed as the creation disposition.
        /// </summary>
        public enum FileMode: uint
        {
            CreateNew = 1,
            CreateAlways = 2,
            OpenExisting = 3,
            OpenAlways = 4,
            TruncateExisting = 5,
        }

        [Flags]
        public enum FileFlags : uint
        {
            Overlapped = 0x40000000,
        }

        /// <summary>
        /// Because SetLastError is set, Marshal.GetLastWin32Error reports the cause after a failed
        /// open, which shows up as a handle whose IsInvalid is true.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern SafeFileHandle CreateFile(
            string fileName,
            [ MarshalAs(UnmanagedType.U4) ] FileAccess fileAccess,
            [ MarshalAs(UnmanagedType.U4) ] FileShare fileShare,
            IntPtr securityAttributes,
            [ MarshalAs(UnmanagedType.U4)] FileMode creationDisposition,
            [ MarshalAs(UnmanagedType.U4)] FileFlags flags,
            IntPtr template);

        public static SafeFileHandle CreateFile(string filename, FileAccess fileAccess, FileShare fileShare, FileMode creationDisposition)
        {
            // Zero flags leaves Overlapped unset, so I/O on the returned handle is synchronous.
            return CreateFile(filename, fileAccess, fileShare, IntPtr.Zero, creationDisposition, (FileFlags)0, IntPtr.Zero);
        }

        public static SafeFileHandle CreateFile(string filename, FileAccess fileAccess, FileShare fileShare, FileMode creationDisposition, FileFlags flags)
        {
            return CreateFile(filename, fileAccess, fileShare, IntPtr.Zero, creationDisposition, flags, IntPtr.Zero);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CloseHandle(SafeFileHandle hObject);

        [DllImport("kernel32.dll", SetLastError=true)]
        public static extern bool CancelIo(SafeFileHandle hFile);

        /// <summary>
        /// Passing IntPtr.Zero as lpOverlapped cancels every pending request on the handle from any
        /// thread. CancelIo only cancels requests issued by the calling thread.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool CancelIoEx(SafeFileHandle hFile, IntPtr lpOverlapped);
    }
}
