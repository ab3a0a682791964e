using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The time in seconds of hours for which at inactivity in the mobile device no data cycle is to be executed. With a defined value, an unnecessary data exchange is obviated, and it is ensured that an active user’s Internet connection does not break down as a result of uploading block-list information.
    /// </summary>
    public class IdleTimes
    {
        private byte[] data;
        internal IdleTimes(ref byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Gets or sets the value in minutes, which indicates at inactivity to execute a short data cycle by task update. Values > 2 are rounded down to 2.
        /// </summary>
        public uint Short
        {
            get { var val = (uint)(data[72] >> 4); return val == 15 ? 2u : val; }
            set { data[72] = (byte)((data[72] & 15) + ((value & 15) << 4)); }        
        }

        /// <summary>
        /// Gets or sets the value in minutes, which indicates at inactivity to execute a long data cycle including downloading all data and SIM reauthentication. Values > 5 are rounded down to 5.
        /// </summary>
        public uint Long
        {
            get { var val = data[72] & 15u; return val == 15 ? 5u : val; }
            set { data[72] = (byte)((data[72] & 240) + (value & 15)); }
        }

        /// <summary>
        /// Converts the state of the idle times to a bit array.
        /// </summary>
        public byte[] ToBytes()
        {
            return data;
        }
    }
}
