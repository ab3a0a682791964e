using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Provides the operations to find and manage connections with the device units.
    /// </summary>
    public static class DeviceManager
    {
        /// <summary>
        /// Occurs after a device unit is connected to the communication channel.
        /// </summary>
        public static event EventHandler ConnectionAdded;

        /// <summary>
        /// Occurs after a device unit is disconnected from the communication channel.
        /// </summary>
        public static event EventHandler ConnectionRemoved;

        /// <summary>
        /// Occurs when the state of the device unit changes.
        /// </summary>
        public static event DeviceChangeEventHandler DeviceChange;

        /// <summary>
        /// Initializes the DeviceManager class.
        /// </summary>
        static DeviceManager()
        {
            Connections.ConnectionAdded += new EventHandler(Connections_ConnectionAdded);
            Connections.ConnectionRemoved += new EventHandler(Connections_ConnectionRemoved);
            Connections.DeviceChange += new DeviceChangeEventHandler(Connections_DeviceChange);
        }

        static Devices devices = null;

        /// <summary>
        /// Gets the devices.
        /// </summary>
        public static Devices Devices
        {
            get
            {
                if (devices == null)
                {
                    devices = new Devices();
                }
                return devices;
            }
        }

        static CardReaders cardReaders = null;

        /// <summary>
        /// Gets the card readers.
        /// </summary>
        public static CardReaders CardReaders
        {
            get
            {
                if (cardReaders == null)
                {
                    cardReaders = new CardReaders();
                }
                return cardReaders;
            }
        }

        static Settings settings = null;

        /// <summary>
        /// Gets the settings.
        /// </summary>
        public static Settings Settings
        {
            get
            {
                if (settings == null)
                {
                    settings = new Settings();
                }
                return settings;
            }
        }

        /// <summary>
        /// Disconnects from the communication channel.
        /// </summary>
        public static void Close()
        {
            if (devices != null)
            {
                devices.Close();
                devices = null;
            }
            if(cardReaders != null)
            {
                cardReaders.Close();
                cardReaders = null;
            }
        }

        private static void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            if (ConnectionAdded != null)
            {
                ConnectionAdded(null, e);
            }
        }

        private static void Connections_ConnectionRemoved(object sender, EventArgs e)
        {
            if (ConnectionRemoved != null)
            {
                ConnectionRemoved(null, e);
            }
        }

        private static void Connections_DeviceChange(object sender, DeviceChangeEventArgs e)
        {
            if (DeviceChange != null)
            {
                DeviceChange(null, e);
            }
        }
    }
}
