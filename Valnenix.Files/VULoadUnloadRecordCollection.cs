/*
 * Parses VULoadUnloadRecord entries from fileContent.contents, one per fileLength-byte slice,
 * added via Collection.Add. Each record opens with a 4-byte timestamp and an operation-type byte,
 * so every later field sits one byte after its place in the G2v2 GNSSAD record.
 */
using Valnenix.System;
using System.Collections.ObjectModel;

namespace Valnenix.Files
{
    public class VULoadUnloadRecordCollection : Collection<VULoadUnloadRecord>
    {
        internal VULoadUnloadRecordCollection(FileContent fileContent)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new VULoadUnloadRecord(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
    }

    public struct VULoadUnloadRecord
    {
        public TimeReal timeStamp;

        public OperationType operationType;

        public FullCardNumberAndGeneration driverSlotCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotCardNumberAndGeneration;

        public TimeReal gnssPlaceAuthRecordTimestamp;

        public decimal gnssPlaceAuthRecordAccuracy;

        public GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;

        public PositionAuthenticationStatus authenticationStatus;

        public uint vehicleOdometerValue;

        internal VULoadUnloadRecord(byte[] data)
        {
            timeStamp = ByteArray.ToTimeReal(data, 0);
            // Byte 4 is cast straight to OperationType, so values the enum does not name pass
            // through unchanged.
            operationType = (OperationType) ByteArray.ToUInt8(data, 4);
            // The two 19-byte card fields start at 5 and 24, so the position timestamp begins at
            // 43.
            driverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 5, 19));
            codriverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 24, 19));
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 43);
            // The raw accuracy byte is divided by ten as a decimal, so 32 becomes 3.2.
            gnssPlaceAuthRecordAccuracy = ByteArray.ToUInt8(data, 47) / 10m;
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 48);
            // The status byte at 54 comes after the 6-byte coordinates at 48, which leaves the
            // odometer at 55.
            authenticationStatus = (PositionAuthenticationStatus) ByteArray.ToUInt8(data, 54);
            vehicleOdometerValue = ByteArray.ToUInt24(data, 55);
        }
    }
}
