/*
 * Splits a block of border-crossing records into structs. The constructor cuts
 * fileContent.contents into noOfRecords slices of fileLength bytes each and adds each one through
 * Collection.Add. Each record constructor then reads its fields at fixed offsets.
 */
using System.Collections.ObjectModel;
using Valnenix.System;

namespace Valnenix.Files
{
    public class VUBorderCrossingRecordCollection : Collection<VUBorderCrossingRecord>
    {
        internal VUBorderCrossingRecordCollection(FileContent fileContent)
        {
            // Record i starts at i * fileLength, so with a fileLength of 55, record 2 covers bytes
            // 110 to 164. A noOfRecords of 0 leaves the collection empty.
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new VUBorderCrossingRecord(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUBorderCrossingRecord
    {
        public FullCardNumberAndGeneration driverSlotCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotCardNumberAndGeneration;

        public byte countryLeft;

        public byte countryEntered;

        public TimeReal gnssPlaceAuthRecordTimestamp;

        public decimal gnssPlaceAuthRecordAccuracy;

        public GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;

        public PositionAuthenticationStatus authenticationStatus;

        public uint vehicleOdometerValue;

        internal VUBorderCrossingRecord(byte[] data)
        {
            // The two card fields are 19 bytes each, at 0 and 19. That places the country bytes at
            // 38 and 39 and the 4-byte timestamp at 40.
            driverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 0, 19));
            codriverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 19, 19));
            countryLeft = ByteArray.ToUInt8(data, 38);
            countryEntered = ByteArray.ToUInt8(data, 39);
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 40);
            // The raw byte is divided by the decimal 10m, so the division is exact and a stored 25
            // becomes 2.5.
            gnssPlaceAuthRecordAccuracy = ByteArray.ToUInt8(data, 44) / 10m;
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 45);
            // A plain enum cast keeps any byte value, including ones the enum does not name.
            authenticationStatus = (PositionAuthenticationStatus) ByteArray.ToUInt8(data, 51);
            vehicleOdometerValue = ByteArray.ToUInt24(data, 52);
        }

    }
}
