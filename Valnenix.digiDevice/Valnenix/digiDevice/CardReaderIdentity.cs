/*
 * Describes a card reader's identity: serial number, build date, device type and module ID,
 * decoded from a byte block supplied by a refresh delegate. Reads are lazy: BuildDate, DeviceType
 * and ModuleID call Refresh on first access, and Refresh fills every field in one pass. The reply
 * layout is a 26-byte IA5 serial at offset 0, a TimeReal at offset 26 and an optional module ID at
 * offset 30. ToBytes writes the serial and build date back in that layout.
 */
using System;

namespace Valnenix.digiDevice
{
    public class CardReaderIdentity
    {
        #region Members

        private CardReaderIdentityRefresh refresh = null;
        private DeviceTypes deviceType = DeviceTypes.Unsupported;
        private byte moduleID;

        private Valnenix.System.TimeReal buildDate = Valnenix.System.TimeReal.MinValue;

        /// <summary>
        /// Starts true so the first read of a lazy property loads the identity; the parameterless
        /// constructor clears it.
        /// </summary>
        private bool refreshRequired = true;

        #endregion

        #region CTOR

        internal CardReaderIdentity(string hidSerialNumber, CardReaderIdentityRefresh refresh)
        {
            this.refresh = refresh;

            bool needRefresh = true;

            // A serial of exactly eight digits is taken as is, and loading waits for the first
            // lazy read, which then overwrites SerialNumber with the decoded one; any other serial
            // forces an immediate Refresh.
            if (hidSerialNumber.Length == 8)
            {
                bool allDigits = true;
                foreach (char c in hidSerialNumber)
                {
                    if (!Char.IsDigit(c))
                    {
                        allDigits = false;
                        break;
                    }
                }
                if (allDigits)
                {
                    SerialNumber = hidSerialNumber;
                    needRefresh = false;
                }
            }

            if (needRefresh)
            {
                Refresh();
            }
        }

        /// <summary>
        /// Builds an identity that never calls a delegate: DeviceType stays Unsupported, ModuleID 0
        /// and BuildDate TimeReal.MinValue.
        /// </summary>
        internal CardReaderIdentity()
        {
            this.refreshRequired = false;
            this.DeviceType = DeviceTypes.Unsupported;
        }

        #endregion

        #region Properties

        public string SerialNumber { get; set; }

        public Valnenix.System.TimeReal BuildDate
        {
            get
            {
                if (refreshRequired)
                    Refresh();

                return buildDate;
            }
            set
            {
                buildDate = value;
            }
        }
        
        public DeviceTypes DeviceType
        {
            get
            {
                if (refreshRequired)
                    Refresh();

                return deviceType;
            }
            set
            {
                // Values with no DeviceTypes member, such as a number parsed from a serial that
                // matches none, become Unsupported.
                if (Enum.IsDefined(typeof(DeviceTypes), value))
                    deviceType = value;
                else
                    deviceType = DeviceTypes.Unsupported;
            }
        }

        public byte ModuleID
        {
            get
            {
                if (refreshRequired)
                    Refresh();

                return moduleID;
            }
        }

        public ConnectivityTypes Connectivity
        {
            get
            {
                // Reading ModuleID may trigger the lazy load; only module 0x05 maps to WiFi.
                byte moduleID = this.ModuleID;
                switch (moduleID)
                {                    
                    case 0x05:
                        return ConnectivityTypes.WiFi;
                    default:
                        return ConnectivityTypes.Unsupported;
                }
            }
        }

        #endregion

        #region Methods

        public byte[] ToBytes()
        {
            // Serial goes at offset 0 and build date at offset 26; the module ID is not written.
            Valnenix.System.ByteArray bb = new Valnenix.System.ByteArray(30);
            bb.SetRange(0, Valnenix.System.ByteArray.FromIA5String(this.SerialNumber));
            bb.SetRange(26, Valnenix.System.ByteArray.FromTimeReal(this.BuildDate));
            return bb.ToBytes();
        }

        private void Refresh()
        {
            // Cleared before the delegate runs, so the load happens once even if the delegate
            // throws; later reads then return the defaults.
            this.refreshRequired = false;
            var bytes = refresh();

            SerialNumber = Valnenix.System.ByteArray.ToIA5String(bytes, 0, 26);
            BuildDate = Valnenix.System.ByteArray.ToTimeReal(bytes, 26);

            // build deviceType from serial number
            DeviceType = DeviceTypes.Unsupported;
            if (!String.IsNullOrEmpty(SerialNumber))
            {
                int iDevice;
                // The leading digits give the type: a 7-character serial like "1234567" yields 1,
                // an 8-character one like "12345678" yields 12, and other lengths stay
                // Unsupported.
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

            // Shorter replies carry no module byte, so ModuleID becomes 0, which Connectivity
            // reports as Unsupported.
            if (bytes.Length > 30)
                moduleID = bytes[30];
            else
                moduleID = 0;
        }

        #endregion
    }
}
