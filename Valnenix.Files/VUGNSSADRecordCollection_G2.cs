/*
 * Parses VUGNSSADRecord_G2 entries, one per fileLength-byte slice of fileContent.contents, added
 * through Collection.Add. Each struct reads, at fixed offsets, a timestamp, two 19-byte card
 * fields, a position timestamp, an accuracy, coordinates and an odometer value.
 */
using Valnenix.System;
using System.Collections.ObjectModel;

namespace Valnenix.Files
{
    public class VUGNSSADRecordCollection_G2 : Collection<VUGNSSADRecord_G2>
    {
        internal VUGNSSADRecordCollection_G2(FileContent fileContent)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new VUGNSSADRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUGNSSADRecord_G2
    {
        public TimeReal timeStamp;

        public FullCardNumberAndGeneration driverSlotCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotCardNumberAndGeneration;

        public TimeReal gnssPlaceRecordTimestamp;

        public decimal gnssPlaceRecordAccuracy;

        public GeoCoordinates gnssPlaceRecordGeoCoordinates;

        public uint vehicleOdometerValue;

        internal VUGNSSADRecord_G2(byte[] data)
        {
            timeStamp = ByteArray.ToTimeReal(data, 0);
            // The 4-byte timestamp at 0 pushes the card fields to 4 and 23, so the position
            // timestamp starts at 42.
            driverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 4, 19));
            codriverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 23, 19));
            gnssPlaceRecordTimestamp = ByteArray.ToTimeReal(data, 42);
            // The accuracy byte is divided by ten as a decimal, so a raw 7 becomes 0.7.
            gnssPlaceRecordAccuracy = ByteArray.ToUInt8(data, 46) / 10.0m;
            gnssPlaceRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 47);
            // The coordinates take offsets 47 to 52, which leaves the odometer at 53. The G2v2
            // layout moves it to 54 by adding a status byte.
            vehicleOdometerValue = ByteArray.ToUInt24(data, 53);
        }
        
    }
}
