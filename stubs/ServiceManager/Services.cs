/*
 * Stand-in for the Windows service control manager, for running the configuration program on
 * Linux/Mono. It keeps the registered services (name, display name, program path, log-on account,
 * start mode) in a tab-separated file, starts a service with mono-service and reads its state from
 * mono-service's lock file, and stops it with SIGTERM. The folder is $SERVICEMANAGER_DIR, else
 * <CommonApplicationData>/ServiceManager. Run "mono ServiceManager.exe register ..." once to
 * register a service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace ServiceManager
{
    /// <summary>One registered service, one line of the services file.</summary>
    internal sealed class ServiceEntry
    {
        public string Name, DisplayName, PathName, StartName, StartMode;
    }

    internal static class Services
    {
        public static string Folder =>
            Environment.GetEnvironmentVariable("SERVICEMANAGER_DIR") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ServiceManager");

        private static string FileName => Path.Combine(Folder, "services");

        public static List<ServiceEntry> Load()
        {
            if (!File.Exists(FileName))
                return new List<ServiceEntry>();
            return File.ReadAllLines(FileName)
                .Where(line => line.Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split('\t'))
                .Select(f => new ServiceEntry { Name = f[0], DisplayName = f[1], PathName = f[2], StartName = f[3], StartMode = f[4] })
                .ToList();
        }

        /// <summary>Service names are case-insensitive, as in Windows; null when not registered.</summary>
        public static ServiceEntry Find(string name) =>
            Load().FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));

        public static ServiceEntry Get(string name) =>
            Find(name) ?? throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", name));

        /// <summary>Adds the entry, or replaces the one of the same name.</summary>
        public static void Save(ServiceEntry entry)
        {
            List<ServiceEntry> all = Load();
            all.RemoveAll(e => string.Equals(e.Name, entry.Name, StringComparison.OrdinalIgnoreCase));
            all.Add(entry);
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(FileName, new[] { "# name\tdisplay name\tprogram\tlog-on account\tstart mode" }
                .Concat(all.Select(e => string.Join("\t", e.Name, e.DisplayName, e.PathName, e.StartName, e.StartMode))));
        }

        /// <summary>mono-service's shell wrapper splits its arguments at spaces.</summary>
        public static string LockFile(ServiceEntry entry) => Path.Combine(Folder, entry.Name.Replace(' ', '_') + ".lock");

        /// <summary>
        /// The process id mono-service wrote into the lock file, or 0 when there is no lock file or
        /// its process has ended (a killed service leaves the file behind).
        /// </summary>
        public static int RunningProcessId(ServiceEntry entry)
        {
            string lockFile = LockFile(entry);
            int pid;
            if (File.Exists(lockFile) && int.TryParse(File.ReadAllText(lockFile).Trim(), out pid) && Directory.Exists("/proc/" + pid))
                return pid;
            return 0;
        }

        public static void Start(ServiceEntry entry)
        {
            if (entry.StartMode == "Disabled")
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'. The service is disabled.", entry.Name));
            if (RunningProcessId(entry) != 0)
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'. An instance of the service is already running.", entry.Name));
            if (!File.Exists(entry.PathName))
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'. The program {1} does not exist.", entry.Name, entry.PathName));

            // mono-service refuses to start while its lock file exists (one left by a killed
            // service), and deletes it when the service ends.
            File.Delete(LockFile(entry));
            // setsid: the service outlives the program that started it and its process group.
            Run("setsid", string.Format("mono-service -l:{0} -d:{1} {2}", LockFile(entry), Path.GetDirectoryName(entry.PathName), Path.GetFileName(entry.PathName)));
            // mono-service goes to the background at once; the lock file tells when it runs.
            DateTime endTime = DateTime.Now.AddSeconds(10);
            while (RunningProcessId(entry) == 0)
            {
                if (DateTime.Now > endTime)
                    throw new InvalidOperationException(string.Format("Service {0} did not start; mono-service reports why in the system log.", entry.Name));
                Thread.Sleep(100);
            }
        }

        public static void Stop(ServiceEntry entry)
        {
            int pid = RunningProcessId(entry);
            if (pid == 0)
                throw new InvalidOperationException(string.Format("Cannot stop {0} service on computer '.'. The service has not been started.", entry.Name));
            Run("kill", "-TERM " + pid);
        }

        private static void Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(string.Format("{0} {1} failed with exit code {2}.", program, arguments, process.ExitCode));
            }
        }
    }

    internal static class Program
    {
        /// <summary>
        /// register &lt;name&gt; &lt;display name&gt; &lt;program&gt; [&lt;log-on account&gt; [Auto|Manual|Disabled]]
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 4 || args.Length > 6 || args[0] != "register")
            {
                Console.Error.WriteLine("Usage: ServiceManager.exe register <name> <display name> <program> [<log-on account> [Auto|Manual|Disabled]]");
                return 2;
            }
            Services.Save(new ServiceEntry
            {
                Name = args[1],
                DisplayName = args[2],
                PathName = Path.GetFullPath(args[3]),
                StartName = args.Length > 4 ? args[4] : "LocalSystem",
                StartMode = args.Length > 5 ? args[5] : "Auto",
            });
            Console.WriteLine("Registered {0} in {1}", args[1], Services.Folder);
            return 0;
        }
    }
}
