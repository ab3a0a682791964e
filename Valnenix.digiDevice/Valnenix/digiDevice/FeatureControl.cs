using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Enables or disables extended features in device unit
    /// </summary>
    public class FeatureControl
    {
        private byte[] data;
        internal FeatureControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the cancellation of card insertion. Insertion of a tachograph card can be cancelled with the power button only.
        /// </summary>
        public Bit CANC
        {
            get { return (data[0] & 128) == 128; }
            set { data[0] = value ? (byte)(data[0] | 128) : (byte)(data[0] & 127); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the speed signal of the FMS interface. Speed and distance signal via FMS is always on.
        /// </summary>
        public Bit FMS
        {
            get { return (data[0] & 64) == 64; }
            set { data[0] = value ? (byte)(data[0] | 64) : (byte)(data[0] & 191); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the complete K-line interface.
        /// </summary>
        public Bit Kline
        {
            get { return (data[0] & 32) == 32; }
            set { data[0] = value ? (byte)(data[0] | 32) : (byte)(data[0] & 223); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to use only the D1 port of the FMS interface as from D8 or with a resistance of 1kohm to 12V. When you activate this parameter, you must release the D8 port. This function ensures the full compatibility with all manner of systems. The default setting shall be D8.
        /// </summary>
        public Bit D8
        {
            get { return (data[0] & 16) == 16; }
            set { data[0] = value ? (byte)(data[0] | 16) : (byte)(data[0] & 239); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the activation of the NMEA0183 interface.
        /// </summary>
        public Bit GPS
        {
            get { return (data[0] & 8) == 8; }
            set { data[0] = value ? (byte)(data[0] | 8) : (byte)(data[0] & 247); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the support for inputs from a vehicle sensor.
        /// </summary>
        public Bit Sensor
        {
            get { return (data[0] & 4) == 4; }
            set { data[0] = value ? (byte)(data[0] | 4) : (byte)(data[0] & 251); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable Bluetooth. The extended features of the device unit can be configured via Bluetooth M2M with this option. However, in order to activate the device unit via Bluetooth M2M, this control code must be sent via the desired connection method.
        /// </summary>
        public Bit Bluetooth
        {
            get { return (data[0] & 2) == 2; }
            set { data[0] = value ? (byte)(data[0] | 2) : (byte)(data[0] & 253); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the button function. This is required to recognise device units on the I2C line.
        /// Activate the AM control code to display AM cards as available cards.
        /// </summary>
        public Bit Button
        {
            get { return (data[0] & 1) == 1; }
            set { data[0] = value ? (byte)(data[0] | 1) : (byte)(data[0] & 254); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the tachograph card reception.
        /// </summary>
        public Bit Tachograph
        {
            get { return (data[1] & 128) == 128; }
            set { data[1] = value ? (byte)(data[1] | 128) : (byte)(data[1] & 127); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable an authentication of the tachograph card.
        /// </summary>
        public Bit Authentication
        {
            get { return (data[1] & 64) == 64; }
            set { data[1] = value ? (byte)(data[1] | 64) : (byte)(data[1] & 191); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the external downloading of data.
        /// </summary>
        public Bit Download
        {
            get { return (data[1] & 32) == 32; }
            set { data[1] = value ? (byte)(data[1] | 32) : (byte)(data[1] & 223); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the external uploading of data.
        /// </summary>
        public Bit Upload
        {
            get { return (data[1] & 16) == 16; }
            set { data[1] = value ? (byte)(data[1] | 16) : (byte)(data[1] & 239); }
        }

        /// <summary>
        /// Converts the state of the extended features of the device unit to a bit array.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
