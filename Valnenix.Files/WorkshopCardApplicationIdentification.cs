/*
 * Decodes the workshop card application identification block. Its first ten bytes match the driver
 * version field for field, and one extra byte at offset 10 holds the calibration record count,
 * making 11 bytes.
 */
#pragma warning disable 1591


using Valnenix.System;

namespace Valnenix.Files {
    public struct WorkshopCardApplicationIdentification {
        public EquipmentType typeOfTachographCardID;
        public string cardStructureVersion;
        public int noOfEventsPerType;
        public int noOfFaultsPerType;
        public int activityStructureLength;
        public int noOfCardVehicleRecords;
        public int noOfCardPlaceRecords;
        public int noOfCalibrationRecords;

        internal WorkshopCardApplicationIdentification(byte[] data) {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            noOfEventsPerType = ByteArray.ToUInt8(data, 3);
            noOfFaultsPerType = ByteArray.ToUInt8(data, 4);
            activityStructureLength = ByteArray.ToUInt16(data, 5);
            noOfCardVehicleRecords = ByteArray.ToUInt16(data, 7);
            noOfCardPlaceRecords = ByteArray.ToUInt8(data, 9);
            // Read as a single byte, so at most 255 calibration records can be announced.
            noOfCalibrationRecords = ByteArray.ToUInt8(data, 10);
        }
    }
}
