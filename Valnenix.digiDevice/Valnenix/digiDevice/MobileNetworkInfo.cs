using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the parameters of the primary mobile network and the SIM and IMEI number in use.
    /// </summary>
    [Serializable]
    public class MobileNetworkInfo
    {
        /// <summary>
        /// Creates an empty instance of type MobileNetworkInfo.
        /// </summary>
        public MobileNetworkInfo()
        {
        }

        /// <summary>
        /// Creates an instance of type MobileNetworkInfo with the provided information.
        /// </summary>
        /// <param name="networkInfo">Holds details the current primary GSM mobile network (ID & Name).</param>
        /// <param name="simNumber">Holds the 18-digit number of the SIM card inserted in the DigiUnit.</param>
        /// <param name="imeiNumber">Holds the 15-digit number of the GSM unit in the DigiUnit.</param>
        /// <example>
        /// <code>
        /// Get the mobile network registarion information:
        /// MobileNetworkInfo networkReg = device.Data.MobileNetworkInfo;
        /// </code>
        /// </example>
        internal MobileNetworkInfo(byte[] networkInfo, byte[] simNumber, byte[] imeiNumber)
        {
            this.ID = ByteArray.ToIA5String(networkInfo, 0, 6);
            this.Name = ByteArray.ToIA5String(networkInfo, 6, 16);
            this.SIMNumber = ByteArray.ToIA5String(simNumber);
            this.IMEINumber = ByteArray.ToIA5String(imeiNumber);
        }

        /// <summary>
        /// Gets the details of the current primary GSM mobile network ID.
        /// </summary>
        public string ID { get; private set; }
        /// <summary>
        /// Gets the details of the current primary GSM mobile network name.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the 18-digit number of the SIM card inserted in the DigiConnect.
        /// </summary>
        public string SIMNumber { get; private set; }
        /// <summary>
        /// Gets the 15-digit number of the GSM unit in the DigiConnect.
        /// </summary>
        public string IMEINumber { get; private set; }
    }  
}
