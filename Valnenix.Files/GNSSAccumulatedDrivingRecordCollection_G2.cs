/*
 * Reads a 2-byte newest-record pointer, then splits the rest into 18-byte GNSS accumulated driving
 * records. It keeps only records whose timestamp differs from TimeReal.MinValue. Newest ignores
 * the filtered list and decodes whatever RecordInSlot returns for header size 2, record size 18
 * and the pointer.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class GNSSAccumulatedDrivingRecordCollection_G2 : DataModelCollection<GNSSAccumulatedDrivingRecord> {
    public int gnssADPointerNewestRecord;
    internal GNSSAccumulatedDrivingRecordCollection_G2(byte[] data)
        : base(data) {
        gnssADPointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 18) {
            GNSSAccumulatedDrivingRecord rec = new GNSSAccumulatedDrivingRecord(data.Subbyte(i, 18));
            if (rec.timeStamp != TimeReal.MinValue)
                InnerList.Add(rec);
        }
    }
    public GNSSAccumulatedDrivingRecord Newest {
        get {
            return new GNSSAccumulatedDrivingRecord(RecordInSlot(2, 18, gnssADPointerNewestRecord));
        }
    }
}
public struct GNSSAccumulatedDrivingRecord {
    public TimeReal timeStamp;
    public TimeReal gnssPlaceRecordTimestamp;
    public decimal gnssPlaceRecordAccuracy;
    public GeoCoordinates gnssPlaceRecordGeoCoordinates;
    public uint vehicleOdometerValue; //km
    //    4 Bytes - Timestamp
    //    4 Bytes - GNSS Place Record Timestamp
    //    1 Byte - GNSS Place Record Accuracy
    //    6 Bytes - GNSS Place Record Geo Coordinates
    //    3 Bytes - Vehicle Odometer Value
    internal GNSSAccumulatedDrivingRecord(byte[] data) {
        timeStamp = data.ToTimeReal(0);
        gnssPlaceRecordTimestamp = data.ToTimeReal(4);
        // The accuracy byte counts tenths, so 25 gives 2.5.
        gnssPlaceRecordAccuracy = ((decimal)data.ToUInt8(8)) / 10;
        gnssPlaceRecordGeoCoordinates = data.ToGeoCoordinates(9);
        // The odometer is a 3-byte value at 15, so its largest value is 16777215.
        vehicleOdometerValue = data.ToUInt24(15);
    }
}
