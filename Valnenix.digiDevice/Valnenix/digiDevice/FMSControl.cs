using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The FMS Control is to be used for future applications. The data cannot be used in the portal yet.
    /// </summary>
    public class FMSControl
    {
        private byte[] data;
        internal FMSControl(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the sending of the FMS parameter "distance driven" periodically. EnableSpeedSignal must be activated. The firmware currently (v2.1.0) does not support this outbound interface, but you may do so.
        /// </summary>
        public Bit InJourney
        {
            get { return (data[64] & 128) == 128; }
            set { data[64] = value ? (byte)(data[64] | 128) : (byte)(data[64] & 127); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether to enable or disable the data change to be sent to diginess portal.
        /// </summary>
        public Bit OnChange
        {
            get { return (data[64] & 64) == 64; }
            set { data[64] = value ? (byte)(data[64] | 64) : (byte)(data[64] & 191); }
        }

        /// <summary>
        /// Converts the state of the FMS package control values to a bit array.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
