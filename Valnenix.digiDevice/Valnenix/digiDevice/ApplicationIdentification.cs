using Valnenix.System;
using Valnenix.Files;

#region Using directives

#endregion

namespace Valnenix.digiDevice
{
	// Application Identification and Information (Elementary File & Contents)
	// (Empty at Personalisation)
	// (annex IC, appendix 2, datadictionary 3.34: FID 0x0501: mandatory, equipment: card; rights: G-R(1), W*(1), U*(2))
	// datadictionary 4.9
	internal struct ApplicationIdentification
	{
		public EquipmentType	typeOfTachographCardID;
		public string			cardStructureVersion;
		public int				noOfEventsPerType;
		public int				noOfFaultsPerType;
		public int				activityStructureLength;
		public int				noOfCardVehicleRecords;
		public int				noOfCardPlaceRecords;

		internal ApplicationIdentification(byte[] data)
		{
			typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
			cardStructureVersion = ByteArray.ToOctetString(data, 1, 2);
			noOfEventsPerType = ByteArray.ToUInt8(data, 3);
			noOfFaultsPerType = ByteArray.ToUInt8(data, 4);
			activityStructureLength = ByteArray.ToUInt16(data, 5);
			noOfCardVehicleRecords = ByteArray.ToUInt16(data, 7);
			noOfCardPlaceRecords = ByteArray.ToUInt8(data, 9);
		}	
	}
}
