/*
 * Holds one second-generation place record read at fixed offsets from a byte slice. Its
 * byte-reading constructor is internal.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public struct VUPlaceDailyWorkPeriodRecord_G2
    {
        public FullCardNumberAndGeneration fullCardNumberAndGeneration;

        public TimeReal entryTime;

        public byte entryTypeDailyWorkPeriod;

        public byte dailyWorkPeriodCountry;

        public byte dailyWorkPeriodRegion;

        public uint vehicleOdometerValue;

        public TimeReal gnssPlaceRecordTimestamp;

        public decimal gnssPlaceRecordAccuracy;

        public GeoCoordinates gnssPlaceRecordGeoCoordinates;

        /// <summary>
        /// Uses the same offsets as the G2v2 record up to 39 and stops after the coordinates, with
        /// no authentication status byte.
        /// </summary>
        internal VUPlaceDailyWorkPeriodRecord_G2(byte[] data)
        {
            fullCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 0, 19));
            entryTime = ByteArray.ToTimeReal(data, 19);
            entryTypeDailyWorkPeriod = data[23];
            dailyWorkPeriodCountry = data[24];
            dailyWorkPeriodRegion = data[25];
            vehicleOdometerValue = ByteArray.ToUInt24(data, 26);
            gnssPlaceRecordTimestamp = ByteArray.ToTimeReal(data, 29);
            // Decimal division by ten turns a raw 12 into 1.2.
            gnssPlaceRecordAccuracy = ByteArray.ToUInt8(data, 33) / 10.0m;
            gnssPlaceRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 34);
        }
    }
}
