/*
 * Stand-in for a download device on a USB serial line, for trying and testing Valnenix.digiDevice
 * (DeviceManager.Devices) without the hardware. It opens a pseudo-terminal, prints the path of its
 * serial end on the first line of its output and answers the library's packets there as one
 * device (DownloadDevice.cs). The library's process needs stubs/serial-modem (LD_PRELOAD) to open
 * the pseudo-terminal as a serial port.
 *
 *   mono DeviceStandIn.exe [--fs sd|original] [--link PATH] [--files DIR] [--serial NUMBER]
 *
 * --fs      the file system the device presents (default sd; original refuses command 92)
 * --link    also makes PATH a symbolic link to the serial end (a fixed name for UseSerialPort)
 * --files   the folder whose files the device holds as its downloads (default: files/ beside it:
 *           a driver card and a vehicle unit, the driver_g1 and vu_g1 samples of the Valnenix.Files tests)
 * --serial  the device's serial number (default 20000042, a digifobpro2)
 * Lines on standard input: "battery-low" (every reply is then AB), "battery-ok", "quit"; the
 * stand-in also ends when its standard input closes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceStandIn
{
    internal static class Program
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, TCSANOW = 0;

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string path);
        [DllImport("libc", SetLastError = true)] private static extern int unlink(string path);

        private static int Main(string[] args)
        {
            string fs = "sd", link = null, serial = "20000042";
            string files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--fs": fs = args[i + 1]; break;
                    case "--link": link = args[i + 1]; break;
                    case "--files": files = args[i + 1]; break;
                    case "--serial": serial = args[i + 1]; break;
                    default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
                }
            }

            DownloadDevice device = new DownloadDevice(serial, fs == "original", files);

            int master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                Console.Error.WriteLine("no pseudo-terminal: errno " + Marshal.GetLastWin32Error());
                return 1;
            }
            string slavePath = Marshal.PtrToStringAnsi(ptsname(master));
            // The stand-in keeps the serial end open itself, so that the line stays up while the
            // library closes and reopens the port; raw mode passes every byte through unchanged.
            int slave = open(slavePath, O_RDWR | O_NOCTTY);
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, TCSANOW, termios);

            if (link != null)
            {
                unlink(link);
                if (symlink(slavePath, link) != 0)
                    Console.Error.WriteLine("cannot link " + link + ": errno " + Marshal.GetLastWin32Error());
                AppDomain.CurrentDomain.ProcessExit += delegate { unlink(link); };
            }

            Console.WriteLine(slavePath);
            device.Log = delegate (string line) { lock (Console.Out) Console.WriteLine(line); };

            Thread input = new Thread(delegate ()
            {
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    if (line.Trim() == "battery-low") device.BatteryLow = true;
                    if (line.Trim() == "battery-ok") device.BatteryLow = false;
                }
                if (link != null) unlink(link);
                Environment.Exit(0);
            });
            input.IsBackground = true;
            input.Start();

            byte[] chunk = new byte[4096];
            byte[] pending = new byte[0];
            while (true)
            {
                int n = (int)read(master, chunk, (IntPtr)chunk.Length);
                if (n <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                int old = pending.Length;
                Array.Resize(ref pending, old + n);
                Array.Copy(chunk, 0, pending, old, n);

                byte[] reply;
                while ((reply = device.TakePacket(ref pending)) != null)
                    write(master, reply, (IntPtr)reply.Length);
            }
        }
    }
}
