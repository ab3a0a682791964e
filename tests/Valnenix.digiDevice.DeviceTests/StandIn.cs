using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Valnenix.digiDevice;

namespace Valnenix.digiDevice.DeviceTests
{
    /// <summary>
    /// Runs the download device stand-in (stubs/DeviceStandIn) for one test and points
    /// DeviceManager.Settings.UseSerialPort at it. The test process needs stubs/serial-modem
    /// preloaded (LD_PRELOAD), as stubs/run-tests sets it.
    /// </summary>
    internal sealed class StandIn : IDisposable
    {
        /// <summary>
        /// Walks up from the test binaries' folder to the first folder that holds a "stubs"
        /// directory.
        /// </summary>
        public static readonly string Root = Up(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Files = Path.Combine(Root, "stubs", "DeviceStandIn", "files");

        private readonly Process process;
        private readonly List<string> output = new List<string>();
        public readonly string Port;

        public StandIn(string fileSystem, string serial = "20000042")
        {
            // Takes the first DeviceStandIn.exe found at any depth under bin, so the build
            // configuration folder does not matter. First throws if none is found.
            string exe = Directory.GetFiles(Path.Combine(Root, "stubs", "DeviceStandIn", "bin"), "DeviceStandIn.exe", SearchOption.AllDirectories).First();
            process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" --fs {1} --serial {2} --files \"{3}\"", exe, fileSystem, serial, Files))
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // The first output line is the port name. It is read here, before the reader thread
            // starts, so it never ends up in output.
            Port = process.StandardOutput.ReadLine();
            // Background thread, so it cannot keep the test process alive. It stops when standard
            // output reaches end of stream. Lines are added under the same lock that Printed uses.
            new Thread(() => { string line; while ((line = process.StandardOutput.ReadLine()) != null) lock (output) output.Add(line); }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// TrimEnd('/') makes GetDirectoryName go up one level: "/a/b/bin/" becomes "/a/b/bin" and
        /// then "/a/b".
        /// </summary>
        private static string Up(string folder)
        {
            while (!Directory.Exists(Path.Combine(folder, "stubs"))) folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            return folder;
        }

        /// <summary>A fresh DeviceManager.Devices with this stand-in's port; its device once connected.</summary>
        public Device Connect()
        {
            // Closing first means the device list is scanned afresh on the new port.
            DeviceManager.Close();
            DeviceManager.Settings.UseSerialPort = Port;
            return Next(null);
        }

        /// <summary>The device on this port once it is another object than <paramref name="old"/> (after a reboot).</summary>
        public Device Next(Device old)
        {
            // Polls up to 150 times at 100 ms, about 15 seconds. The sleep runs only after a
            // failed check.
            for (int i = 0; i < 150; i++, Thread.Sleep(100))
            {
                Device d = DeviceManager.Devices[Port];
                // With old null, any device counts. After a reboot, the same object still being
                // listed means the reconnect has not happened yet.
                if (d != null && d != old) return d;
            }
            throw new TimeoutException("no device on " + Port + " (LD_PRELOAD: " + Environment.GetEnvironmentVariable("LD_PRELOAD") + ")");
        }

        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        public bool Printed(string text)
        {
            // Searches all lines collected so far, including ones printed before this call, for up
            // to about 3 seconds.
            for (int i = 0; i < 30; i++, Thread.Sleep(100))
                lock (output)
                    if (output.Any(l => l.Contains(text))) return true;
            return false;
        }

        public void Stop()
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
            DeviceManager.Close();
        }
    }
}
