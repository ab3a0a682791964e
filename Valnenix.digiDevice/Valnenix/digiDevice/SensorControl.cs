using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Use Sensor Control to switch on or off certain reception or transmission lines in the Device Unit, or to use additional peripheral devices (such as a magnetic card terminal).
    /// The Device Unit sends these status concerns in firmware 1.1 or newer via Data Bundles. By activating the Data Bundle (See FMS Data Bundle from Sensor) in the Data Bundle Control, the information is sent to the digines portal with each closing Data Bundle.
    /// </summary>
    public class SensorControl
    {
        private byte[] data;
        internal SensorControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Switch 0 line for the device unit.
        /// </summary>
        public Bit Switch0
        {
            get { return (data[32] & 128) == 128; }
            set { data[32] = value ? (byte)(data[32] | 128) : (byte)(data[32] & 127); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Switch 1 line for the device unit.
        /// </summary>
        public Bit Switch1
        {
            get { return (data[32] & 64) == 64; }
            set { data[32] = value ? (byte)(data[32] | 64) : (byte)(data[32] & 191); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Switch 2 line for the device unit.
        /// </summary>
        public Bit Switch2
        {
            get { return (data[32] & 32) == 32; }
            set { data[32] = value ? (byte)(data[32] | 32) : (byte)(data[32] & 223); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Switch 3 line for the device unit.
        /// </summary>
        public Bit Switch3
        {
            get { return (data[32] & 16) == 16; }
            set { data[32] = value ? (byte)(data[32] | 16) : (byte)(data[32] & 239); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Analogue 0 line for the device unit.
        /// </summary>
        public Bit Analogue0
        {
            get { return (data[32] & 8) == 8; }
            set { data[32] = value ? (byte)(data[32] | 8) : (byte)(data[32] & 247); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Analogue 1 line for the device unit.
        /// </summary>
        public Bit Analogue1
        {
            get { return (data[32] & 4) == 4; }
            set { data[32] = value ? (byte)(data[32] | 4) : (byte)(data[32] & 251); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the Accelerometer for the device unit.
        /// </summary>
        public Bit Accelerometer
        {
            get { return (data[32] & 2) == 2; }
            set { data[32] = value ? (byte)(data[32] | 2) : (byte)(data[32] & 253); }
        }

        /// <summary>
        /// Converts the state of the peripheral data items to a bit array that are to be transferred in the FMS data bundle if they are to be evaluated.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
