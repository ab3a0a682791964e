/*
 * Stand-in for System.Management (WMI) outside Windows: the Win32_Service class only, with only the
 * members the configuration program calls, read from and written to the stand-in service manager
 * (Services.cs).
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using ServiceManager;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            // An unknown property gives null in this stub, where System.Management throws a
            // ManagementException (Not found).
            get { object value; return properties.TryGetValue(propertyName, out value) ? value : null; }
            set { properties[propertyName] = value; }
        }
    }

    /// <summary>A Win32_Service instance; its properties are read when it is created.</summary>
    public class ManagementObject : ManagementBaseObject
    {
        private static readonly Dictionary<ServiceControllerStatus, string> states = new Dictionary<ServiceControllerStatus, string>
        {
            { ServiceControllerStatus.Stopped, "Stopped" },
            { ServiceControllerStatus.StartPending, "Start Pending" },
            { ServiceControllerStatus.StopPending, "Stop Pending" },
            { ServiceControllerStatus.Running, "Running" },
        };

        /// <summary>A path of the form Win32_Service.Name='name'.</summary>
        public ManagementObject(string path)
        {
            Match match = Regex.Match(path, @"^Win32_Service\.Name='((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Invalid object path " + path);
            Read(Services.Find(Unescape(match.Groups[1].Value)) ?? throw new InvalidOperationException("Not found: " + path));
        }

        internal ManagementObject(ServiceEntry entry)
        {
            Read(entry);
        }

        internal static string Unescape(string value) => Regex.Replace(value, @"\\(.)", "$1");

        private void Read(ServiceEntry entry)
        {
            ServiceControllerStatus status = new ServiceController(entry.Name).Status;
            this["Name"] = entry.Name;
            this["DisplayName"] = entry.DisplayName;
            this["PathName"] = entry.PathName;
            this["StartName"] = entry.StartName;
            this["StartMode"] = entry.StartMode;
            this["State"] = states[status];
            this["Started"] = status != ServiceControllerStatus.Stopped;
        }

        /// <summary>
        /// This stub ignores methodName and returns an empty object that takes any property name.
        /// In System.Management the object holds the method's declared in-parameters, and setting
        /// an unknown one throws.
        /// </summary>
        public ManagementBaseObject GetMethodParameters(string methodName) => new ManagementBaseObject();

        /// <summary>
        /// Change (StartName, StartPassword, StartMode, DisplayName, PathName; a missing parameter
        /// leaves its value) and ChangeStartMode (StartMode). ReturnValue is 0 on success and 21
        /// for an invalid start mode, as in WMI. The password is not kept: the stand-in starts
        /// every service as the user running it.
        /// </summary>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, object options)
        {
            if (methodName != "Change" && methodName != "ChangeStartMode")
                throw new NotSupportedException("Win32_Service." + methodName);
            ServiceEntry entry = Services.Get((string)this["Name"]);
            uint returnValue = 0;
            string startMode = (string)inParameters["StartMode"];
            if (startMode != null)
            {
                string[] modes = { "Automatic", "Manual", "Disabled" };
                if (modes.Contains(startMode))
                    entry.StartMode = startMode == "Automatic" ? "Auto" : startMode;
                else
                    returnValue = 21;
            }
            if (methodName == "Change")
            {
                entry.StartName = (string)inParameters["StartName"] ?? entry.StartName;
                entry.DisplayName = (string)inParameters["DisplayName"] ?? entry.DisplayName;
                entry.PathName = (string)inParameters["PathName"] ?? entry.PathName;
            }
            if (returnValue == 0)
                Services.Save(entry);
            ManagementBaseObject outParameters = new ManagementBaseObject();
            outParameters["ReturnValue"] = returnValue;
            return outParameters;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerator GetEnumerator() => objects.GetEnumerator();
    }

    /// <summary>Answers SELECT * FROM Win32_Service, optionally WHERE Name = '...'.</summary>
    public class ManagementObjectSearcher
    {
        private readonly string name;
        private readonly bool all;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            // This stub accepts only these two query forms and throws ArgumentException for any
            // other when the searcher is built. System.Management instead takes any WQL and throws
            // a ManagementException for an invalid query when Get runs.
            Match match = Regex.Match(queryString, @"^SELECT \* FROM Win32_Service(?: WHERE Name\s*=\s*'((?:[^'\\]|\\.)*)')?$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new ArgumentException("Invalid query " + queryString);
            all = !match.Groups[1].Success;
            name = ManagementObject.Unescape(match.Groups[1].Value);
        }

        public ManagementObjectCollection Get() =>
            new ManagementObjectCollection(Services.Load()
                .Where(e => all || string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase))
                .Select(e => new ManagementObject(e)));
    }
}
