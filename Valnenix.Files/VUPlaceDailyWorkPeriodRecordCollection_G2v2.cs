/*
 * Parses VUPlaceDailyWorkPeriodRecord_G2v2 entries, one per fileLength-byte slice of
 * fileContent.contents, added via Collection.Add. Each record opens with a 19-byte card field,
 * followed by an entry time, three single bytes, an odometer value and a position block. Unlike
 * the G2 struct, it ends with an authentication status byte at 40.
 */
using Valnenix.System;
using System.Collections.ObjectModel;

namespace Valnenix.Files
{
    public class VUPlaceDailyWorkPeriodRecordCollection_G2v2 : Collection<VUPlaceDailyWorkPeriodRecord_G2v2>
    {
        internal VUPlaceDailyWorkPeriodRecordCollection_G2v2(FileContent fileContent)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new VUPlaceDailyWorkPeriodRecord_G2v2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUPlaceDailyWorkPeriodRecord_G2v2
    {
        public FullCardNumberAndGeneration fullCardNumberAndGeneration;

        public TimeReal entryTime;

        public byte entryTypeDailyWorkPeriod;

        public byte dailyWorkPeriodCountry;

        public byte dailyWorkPeriodRegion;

        public uint vehicleOdometerValue;

        public TimeReal gnssPlaceAuthRecordTimestamp;

        public decimal gnssPlaceAuthRecordAccuracy;

        public GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;

        public PositionAuthenticationStatus gnssPlaceAuthRecordAuthenticationStatus;

        internal VUPlaceDailyWorkPeriodRecord_G2v2(byte[] data)
        {
            fullCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 0, 19));
            // The entry time follows the card field at 19, and the three single bytes sit at 23,
            // 24 and 25.
            entryTime = ByteArray.ToTimeReal(data, 19);
            entryTypeDailyWorkPeriod = data[23];
            dailyWorkPeriodCountry = data[24];
            dailyWorkPeriodRegion = data[25];
            // The odometer is read by ToUInt24 from offset 26, and the position timestamp follows
            // at 29.
            vehicleOdometerValue = ByteArray.ToUInt24(data, 26);
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 29);
            // The byte at 33 is divided by ten as a decimal, so a raw 50 gives 5.0.
            gnssPlaceAuthRecordAccuracy = ByteArray.ToUInt8(data, 33) / 10.0m;
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 34);
            // The 6-byte coordinates at 34 to 39 put the status at 40, and the cast keeps values
            // the enum does not name.
            gnssPlaceAuthRecordAuthenticationStatus = (PositionAuthenticationStatus) ByteArray.ToUInt8(data, 40);
        }

    }
}
