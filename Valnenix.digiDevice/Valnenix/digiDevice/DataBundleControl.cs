using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The mobile device sends two different data bundles to the device unit. Use the bundle control code to set which system codes are supported and which system codes are to be furnished with a drivers ID and which with a device ID.
    /// </summary>
    public class DataBundleControl
    {
        private byte[] data;
        internal DataBundleControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the GPS data request from a mobile device.
        /// </summary>
        public Bit GPS
        {
            get { return (data[16] & 128) == 128; }
            set { data[16] = value ? (byte)(data[16] | 128) : (byte)(data[16] & 127); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the tachograph mode request from a mobile device.
        /// </summary>
        public Bit TachographMode
        {
            get { return (data[16] & 64) == 64; }
            set { data[16] = value ? (byte)(data[16] | 64) : (byte)(data[16] & 191); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the driver's decision from a mobile device.
        /// </summary>
        public Bit DriverDecisionData
        {
            get { return (data[16] & 32) == 32; }
            set { data[16] = value ? (byte)(data[16] | 32) : (byte)(data[16] & 223); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the FMS message to be sent to the digines platform, once the trip is completed.
        /// </summary>
        public Bit FMS
        {
            get { return (data[16] & 16) == 16; }
            set { data[16] = value ? (byte)(data[16] | 16) : (byte)(data[16] & 239); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Sensor data packet to be sent to the digines platform, once the trip is completed.
        /// </summary>
        public Bit Sensor
        {
            get { return (data[16] & 8) == 8; }
            set { data[16] = value ? (byte)(data[16] | 8) : (byte)(data[16] & 247); }
        }

        /// <summary>
        /// Converts the state of the supported system codes and to be furnished driver/device ID to a bit array.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
