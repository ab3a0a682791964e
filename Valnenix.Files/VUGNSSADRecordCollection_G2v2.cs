/*
 * Parses VUGNSSADRecord_G2v2 entries, one per fileLength-byte slice of fileContent.contents, added
 * through Collection.Add. The layout is the G2 one plus an authentication status byte at 53, which
 * pushes the odometer to 54.
 */
using Valnenix.System;
using System.Collections.ObjectModel;

namespace Valnenix.Files
{
    public class VUGNSSADRecordCollection_G2v2 : Collection<VUGNSSADRecord_G2v2>
    {
        internal VUGNSSADRecordCollection_G2v2(FileContent fileContent)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new VUGNSSADRecord_G2v2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUGNSSADRecord_G2v2
    {
        public TimeReal timeStamp;

        public FullCardNumberAndGeneration driverSlotCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotCardNumberAndGeneration;

        public TimeReal gnssPlaceAuthRecordTimestamp;

        public decimal gnssPlaceAuthRecordAccuracy;

        public GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;

        public PositionAuthenticationStatus gnssPlaceAuthRecordAuthenticationStatus;

        public uint vehicleOdometerValue;

        internal VUGNSSADRecord_G2v2(byte[] data)
        {
            timeStamp = ByteArray.ToTimeReal(data, 0);
            driverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 4, 19));
            codriverSlotCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 23, 19));
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 42);
            // Dividing by 10.0m keeps the result decimal, so a raw 15 gives 1.5.
            gnssPlaceAuthRecordAccuracy = ByteArray.ToUInt8(data, 46) / 10.0m;
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 47);
            // The cast keeps any byte value, even one the enum does not name, so readers should
            // not assume a defined member.
            gnssPlaceAuthRecordAuthenticationStatus = (PositionAuthenticationStatus) ByteArray.ToUInt8(data, 53);
            // The odometer now starts one byte later than in the G2 record, because of the status
            // byte just before it.
            vehicleOdometerValue = ByteArray.ToUInt24(data, 54); 
        }
        
    }
}
