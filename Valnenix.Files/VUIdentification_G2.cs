using Valnenix.System;

namespace Valnenix.Files
{
    public class VUIdentification_G2 : DataModel
    {
        /// <summary>
        /// name of the manufacturer 
        /// </summary>
        public string vuManufacturerName;

        /// <summary>
        /// address of the manufacturer
        /// </summary>
        public string vuManufacturerAddress;

        /// <summary>
        /// part number of the vu
        /// </summary>
        public string vuPartNumber;

        /// <summary>
        /// manufacturer defined serial number
        /// </summary>
        public ExtendedSerialNumber vuSerialNumber;

        /// <summary>
        /// software version
        /// </summary>
        public string vuSoftwareVersion;

        /// <summary>
        /// date of software installation
        /// </summary>
        public TimeReal vuSoftInstallationDate;

        /// <summary>
        /// date of manufacturing
        /// </summary>
        public TimeReal vuManufacturingDate;

        /// <summary>
        /// approval number of the equipment
        /// </summary>
        public string vuApprovalNumber;

        /// <summary>
        /// Generation of the VU
        /// </summary>
        public Generation generation;
		
        /// <summary>
        /// Generation-2 specific capabilities of the VU
        /// </summary>
		public VUAbility vuAbility;

        internal VUIdentification_G2(byte[] data) : base(data)
        {
            vuManufacturerName = ByteArray.ToString(data, 0, 36);
            vuManufacturerAddress = ByteArray.ToString(data, 36, 36);
            vuPartNumber = ByteArray.ToIA5String(data, 72, 16);
            vuSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 88, 8));
            vuSoftwareVersion = ByteArray.ToIA5String(data, 96, 4);
            vuSoftInstallationDate = ByteArray.ToTimeReal(data, 100);
            vuManufacturingDate = ByteArray.ToTimeReal(data, 104);
            vuApprovalNumber = ByteArray.ToIA5String(data, 108, 16);
			generation = (Generation) data[124];
			vuAbility = (VUAbility) data[125];
        }
    }
}
