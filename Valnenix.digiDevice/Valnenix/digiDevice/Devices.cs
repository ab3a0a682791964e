/*
 * Finds device connections, runs one background worker per connection path and publishes the
 * devices that answer on them. A one-shot timer a second after construction, and every
 * Connections.ConnectionAdded event, run DetectConnections. That method starts a worker through
 * AddConnection for each serial, Bluetooth or HID path not yet in connections. Each worker
 * connects, keeps the link alive with Acknowledge commands and adds a Device to devices once the
 * connection answers, removing it when a command fails. Callers read devices through the path
 * indexer or the snapshot enumerator, and Close stops the workers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Specialized;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using ObveRix.Utilities;

namespace Valnenix.digiDevice
{
    public class Devices : IEnumerable
    {
        #region Public

        /// <summary>
        /// Walks a copy of the keys taken under the dictionary lock, so devices added later are not
        /// visited; a device removed since the copy comes back as null, because the
        /// HybridDictionary indexer returns null for a missing key.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private Device current;
            private HybridDictionary collection;
            string[] keys;
            private Int32 index = -1;

            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;
                lock (collection)
                {
                    keys = new string[collection.Keys.Count];
                    collection.Keys.CopyTo(keys, 0);
                }
            }

            object IEnumerator.Current
            {
                get { return this.Current; }
            }

            public Device Current
            {
                get
                {
                    if (index == -1 || index > keys.Length)
                        throw new IndexOutOfRangeException("Enumerator not started.");
                    else
                        return current;
                }
            }

            public bool MoveNext()
            {
                if (index < keys.Length - 1)
                {
                    index++;
                    lock (collection)
                        current = (Device)collection[keys[index]];
                    return true;
                }

                index = keys.Length;
                return false;
            }

            public void Reset()
            {
                index = -1;
                current = null;
            }
        }


        internal Devices()
        {
            Connections.ConnectionAdded += new EventHandler(Connections_ConnectionAdded);
            global::System.Threading.Timer t = null;
            // The timer fires once after 1000 ms (period Infinite) and its callback disposes its
            // own timer; t is declared first so the delegate can capture it.
            t = new global::System.Threading.Timer(delegate(object state) { t.Dispose(); DetectConnections(); }, null, 1000, Timeout.Infinite);
        }

        ~Devices()
        {
            Close();
        }

        internal void Close()
        {
            // closing is set before cancelling so each worker's connect and poll loops exit and
            // reach the CancellationPending check at the top of its outer loop.
            closing = true;
            // Removing through a new delegate instance works because delegates with the same
            // target and method compare equal.
            Connections.ConnectionAdded -= new EventHandler(Connections_ConnectionAdded);
            try
            {
                foreach (BackgroundWorker bw in connections.Values)
                {
                    bw.CancelAsync();
                    // The calling thread keeps pumping its messages while it waits for each worker
                    // to finish; any exception while stopping is swallowed.
                    while (bw.IsBusy)
                    {
                        Application.DoEvents();
                        Thread.Sleep(1);
                    }
                }
            }
            catch { }
        }

        public Int32 Count
        {
            get { return devices.Count; }
        }

        public Devices.Enumerator GetEnumerator()
        {
            return new Devices.Enumerator(devices);
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Devices.Enumerator(devices);
        }

        public Device this[string connectionPath]
        {
            get
            {
                lock (devices)
                {
                    if (devices.Contains(connectionPath))
                        return (Device)devices[connectionPath];
                }
                return null;
            }
        }
        #endregion Public

        #region Private

        private static bool inDetectConnections;
        private static readonly object detecting = new object();
        private HybridDictionary connections = new HybridDictionary();
        private HybridDictionary devices = new HybridDictionary();
        private HybridDictionary batteryLowInfos = new HybridDictionary();
        private bool closing;

        /// <summary>
        /// Counts battery-low notices per serial number in a 10-second window: a notice more than
        /// 10 s after FirstEvent restarts the window with count 0, and each notice inside it adds
        /// one. In one window the seventh notice brings the count to 6, the first value over 5, and
        /// only then is BatteryLow raised; IsBatteryLow stops it being raised again.
        /// </summary>
        private void device_BatteryLow(object sender, EventArgs e)
        {
            Device d = (Device)sender;
            if (!batteryLowInfos.Contains(d.Identity.SerialNumber))
                batteryLowInfos.Add(d.Identity.SerialNumber, new BatteryLowInfo());

            BatteryLowInfo batteryLowInfo = (BatteryLowInfo)batteryLowInfos[d.Identity.SerialNumber];
            if (batteryLowInfo.FirstEvent < DateTime.Now.AddSeconds(-10))
            {
                batteryLowInfo.IncidentCount = 0;
                batteryLowInfo.FirstEvent = DateTime.Now;
            }
            else batteryLowInfo.IncidentCount++;

            if (batteryLowInfo.IncidentCount > 5 && !d.IsBatteryLow)
            {
                d.IsBatteryLow = true;
                if (devices.Contains(d.ConnectionPath))
                    OnBatteryLow(new BatteryLowEventArgs(((Device)devices[d.ConnectionPath])));
            }
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker thread takes the configured UI culture, so resource text such as the
            // general error message is formatted in that language.
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;
            BackgroundWorker worker = (BackgroundWorker)sender;
            ConnectionBase conn = (ConnectionBase)e.Argument;
            
            while(true)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                // A failed Connect throws and is retried once a second until it succeeds or
                // closing is set.
                while (!closing)
                {
                    try
                    {
                        conn.Connect();
                        break;
                    }
                    catch
                    {
                        Thread.Sleep(1000);
                        if (closing) break;
                    }
                }

                Device device = null;

                while (!closing)
                {
                    try
                    {
                        // Any command sent on this connection in the last second, whoever sent it,
                        // skips the keep-alive. Right after Connect, LastCommandTime is MinValue
                        // because Connect calls Disconnect, so an Acknowledge must succeed before
                        // a Device is built.
                        if (conn.LastCommandTime.AddSeconds(1) < DateTime.Now)
                        {
                            conn.ExecuteCommand(Protocol.Acknowledge());
                        }

                        if (!devices.Contains(conn.ConnectionPath))
                        {
                            device = new Device(conn);

                            AddDevice(device);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (device != null)
                        {
                            RemoveDevice(device);
                            device = null;
                        }

                        // A reply timeout only drops the device and keeps polling the open
                        // connection; any other failure leaves the loop, the connection is closed
                        // and the outer loop reconnects.
                        if (!(ex is AcknowledgeTimeoutException)) break;
                    }

                    Thread.Sleep(100);
                }
                conn.Disconnect();
            }
        }

        /// <summary>
        /// DeviceConnected is raised outside the lock, on the worker thread that found the device,
        /// before the battery-low handler is attached.
        /// </summary>
        private void AddDevice(Device device)
        {
            lock (devices)
                devices.Add(device.ConnectionPath, device);
            OnDeviceConnected(new DeviceConnectionEventArgs(device));
            DeviceIdentity identity = device.Identity; // read here: device_BatteryLow runs while a reply is taken
            device.BatteryLow += new EventHandler(device_BatteryLow);
        }

        /// <summary>
        /// The device leaves the dictionary and DeviceDisconnected is raised before it is closed,
        /// so handlers still receive an unclosed Device.
        /// </summary>
        private void RemoveDevice(Device device)
        {
            lock (devices)
                devices.Remove(device.ConnectionPath);
            OnDeviceDisconnected(new DeviceConnectionEventArgs(device));
            device.Close();
        }

        private void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;
            DetectConnections();
        }

        /// <summary>
        /// The worker is keyed by path in connections, which DetectConnections checks, so each path
        /// gets one worker; that worker owns the connection and reconnects it as needed.
        /// </summary>
        private void AddConnection(ConnectionType connectionType, string connectionPath)
        {
            ConnectionBase conn = null;
            if (connectionType == ConnectionType.USBHid)
                conn = new HIDConnection(connectionPath);
            else if (connectionType == ConnectionType.USBSerialPort)
                conn = new SerialPortConnection(connectionPath);
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            bw.RunWorkerAsync(conn);
            connections.Add(connectionPath, bw);
        }

        private void DetectConnections()
        {
            // The startup timer and the connection events may both get here: one detection at a time.
            lock (detecting)
            {
                // A call arriving while a detection runs returns without detecting; the flag, not
                // the lock, spans the search itself.
                if (inDetectConnections) return;
                inDetectConnections = true;
            }

            try
            {
                // Force add user-specified serial port.
                string port = DeviceManager.Settings.UseSerialPort;
                // The configured port is added first, so if the USB search below lists it too, the
                // connections check skips it.
                if (!string.IsNullOrEmpty(port))
                {
                    if (!connections.Contains(port))
                        AddConnection(ConnectionType.USBSerialPort, port);
                }

                // Search USB serial ports
                string[] serialPorts = SerialPortList("^USB Serial Port", "DIGIUSB");

                foreach (string serialPort in serialPorts)
                    if (!connections.Contains(serialPort))
                        AddConnection(ConnectionType.USBSerialPort, serialPort);

                // Search Bluetooth serial ports
                string[] bluetoothPorts = BluetoothPortList("Serial over Bluetooth", "BTHENUM", "(^DFP_[0-9]*)|(^DIGIDLEX_[0-9]*)");

                // Only ports whose description starts with DFP_ or DIGIDLEX_ are kept, and they
                // are driven as serial connections.
                foreach (string bluetoothPort in bluetoothPorts)
                    if (!connections.Contains(bluetoothPort))
                        AddConnection(ConnectionType.USBSerialPort, bluetoothPort);

                // Search HID USB ports
                string[] hidDevicePaths = Hid.GetDevices(0x266B, new ushort[] { 0x0D00, 0x0D01, 0x0D02, 0x0D03, 0x0D04 });
                foreach (string path in hidDevicePaths)
                    if (!connections.Contains(path))
                        AddConnection(ConnectionType.USBHid, path);
            }
            finally
            {
                // Cleared in finally so a failed search does not block later detections.
                inDetectConnections = false;
            }
        }

        /// <summary>
        /// Any failure during the search yields an empty list, so Bluetooth adds nothing this
        /// round.
        /// </summary>
        private string[] BluetoothPortList(string description, string deviceId, string name)
        {
            try
            {
                DeviceInterfaceSearcher dis = new DeviceInterfaceSearcher(description, deviceId);
                DeviceInterfaceCollection portCollection = dis.Get();

                List<string> list = new List<string>();
                foreach (DeviceInterfacePath device in portCollection)
                {
                    if (Regex.IsMatch(device.DeviceDescription, name)) // Attempt to filter out phone's Bluetooth ports.
                    {
                        list.Add(device.PortName);
                    }
                }

                return list.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }

        /// <summary>
        /// Any failure during the search yields an empty list, so USB serial adds nothing this
        /// round.
        /// </summary>
        private string[] SerialPortList(string description, string deviceId)
        {
            try
            {
                DeviceInterfaceSearcher dis = new DeviceInterfaceSearcher(description, deviceId);
                DeviceInterfaceCollection portCollection = dis.Get();

                List<string> list = new List<string>();
                foreach (DeviceInterfacePath device in portCollection)
                {
                    list.Add(device.PortName);
                }

                return list.ToArray();
            }
            catch
            {
                return new string[0];
            }
        }
        #endregion Private

        #region Events

        public event BatteryLowEventHandler BatteryLow;
        /// <summary>
        /// DeviceConnected and DeviceDisconnected are raised from AddDevice and RemoveDevice on the
        /// workers running backgroundWorker_DoWork, not on the thread that created Devices.
        /// </summary>
        public event DeviceConnectionEventHandler DeviceConnected;
        public event DeviceConnectionEventHandler DeviceDisconnected;

        protected virtual void OnBatteryLow(BatteryLowEventArgs e)
        {
            if (BatteryLow != null)
                BatteryLow(this, e);
        }

        protected virtual void OnDeviceConnected(DeviceConnectionEventArgs e)
        {
            if (DeviceConnected != null)
                DeviceConnected(this, e);
        }

        protected virtual void OnDeviceDisconnected(DeviceConnectionEventArgs e)
        {
            if (DeviceDisconnected != null)
                DeviceDisconnected(this, e);
        }

        #endregion Events
    }
}// namespace
