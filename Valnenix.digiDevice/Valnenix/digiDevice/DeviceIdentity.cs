/*
 * Describes a connected device's identity, decoded from a byte block returned by a refresh
 * delegate. The constructor calls the delegate at once and takes the serial number (26 IA5 bytes
 * at offset 0), the build date (TimeReal at offset 26) and the device type derived from the
 * serial. ModuleID and DaughterID are read lazily: the first read of either calls Refresh, which
 * waits, queries again and fills both. Connectivity maps the module ID to a connection kind.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    public class DeviceIdentity
    {
        #region Members

        private DeviceIdentityRefresh refresh = null;
        private DeviceTypes deviceType = DeviceTypes.Unsupported;
        /// <summary>
        /// Null until the first Refresh; Refresh always sets both IDs, so reading one then the
        /// other calls the delegate only once.
        /// </summary>
        private Byte? moduleID = null;
        private Byte? daughterID = null;

        #endregion

        #region CTOR

        internal DeviceIdentity(DeviceIdentityRefresh refresh)
        {
            this.refresh = refresh;

            byte[] IdentityBytes = refresh();

            SerialNumber = ByteArray.ToIA5String(IdentityBytes, 0, 26);

            // build deviceType from serial number
            DeviceType = DeviceTypes.Unsupported;
            if (!String.IsNullOrEmpty(SerialNumber))
            {
                int iDevice = 0;
                // Same rule as CardReaderIdentity: a 7-character serial like "1234567" gives type
                // 1, an 8-character one like "12345678" gives 12, and an undefined number becomes
                // Unsupported through the setter.
                if (SerialNumber.Length == 7)
                {
                    if (Int32.TryParse(SerialNumber.Substring(0, 1), out iDevice))
                        DeviceType = (DeviceTypes)iDevice;
                }
                else if (SerialNumber.Length == 8)
                {
                    if (Int32.TryParse(SerialNumber.Substring(0, 2), out iDevice))
                        DeviceType = (DeviceTypes)iDevice;
                }
            }
            
            BuildDate = ByteArray.ToTimeReal(IdentityBytes, 26);
        }

        #endregion

        #region Properties

        public string SerialNumber { get; set; }
        public TimeReal BuildDate { get; set; }
        
        public DeviceTypes DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                if (Enum.IsDefined(typeof(DeviceTypes), value))
                    deviceType = value;
                else
                    deviceType = DeviceTypes.Unsupported;
            }
        }

        public ConnectivityTypes Connectivity
        {
            get
            {
                byte moduleID = this.ModuleID;
                
                // A module ID of 0, set when the reply is too short, falls to Unsupported.
                switch (moduleID)
                {
                    case 0x01:
                    case 0x02:
                    case 0x04:
                        return ConnectivityTypes.Modem;

                    case 0x03:
                        return ConnectivityTypes.Network;

                    case 0x05:
                    case 0x06:
                        return ConnectivityTypes.WiFi;

                    default:
                        return ConnectivityTypes.Unsupported;
                }
            }
        }

        public byte ModuleID
        {
            get
            {
                if (!this.moduleID.HasValue)
                    Refresh();

                return this.moduleID.Value;
            }
        }

        public byte DaughterID
        {
            get
            {
                if (!this.daughterID.HasValue)
                    Refresh();

                return this.daughterID.Value;
            }
        }

        #endregion

        #region Methods

        private void Refresh()
        {
            // Waits half a second before querying again; the first read of ModuleID or DaughterID
            // pays this delay.
            global::System.Threading.Thread.Sleep(500);

            byte[] IdentityBytes = refresh();

            // Byte 30 is the module ID and byte 31 the DaughterID; each becomes 0 when the reply
            // stops short of it.
            if (IdentityBytes.Length>30)
                this.moduleID = IdentityBytes[30];
            else
                this.moduleID = 0;

            if (IdentityBytes.Length > 31)
                this.daughterID = IdentityBytes[31];
            else
                this.daughterID = 0;
        }

        public byte[] ToBytes()
        {
            // Writes serial and build date in the same 30-byte layout they were read from;
            // ModuleID and DaughterID are left out.
            ByteArray bb = new ByteArray(30);
            bb.SetRange(0, ByteArray.FromIA5String(SerialNumber));
            bb.SetRange(26, ByteArray.FromTimeReal(BuildDate));
            return bb.ToBytes();
        }

        #endregion
    }
}
