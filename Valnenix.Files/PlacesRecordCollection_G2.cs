using Valnenix.System;
namespace Valnenix.Files;
public class PlacesRecordCollection_G2 : DataModelCollection<PlacesRecord_G2> {
    public int placePointerNewestRecord;
    // 2 Byte - Place Pointer Newest Record
    // n bytes - Place Records
    internal PlacesRecordCollection_G2(byte[] data)
        : base(data) {
        placePointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 21) {
            PlacesRecord_G2 rec = new PlacesRecord_G2(data.Subbyte(i, 21));
            if (rec.entryTime != TimeReal.MinValue)
                InnerList.Add(rec);
        }
    }
    public PlacesRecord_G2 Newest {
        get {
            return new PlacesRecord_G2(RecordInSlot(2, 21, placePointerNewestRecord));
        }
    }
}
public struct PlacesRecord_G2 {
    // 4 Bytes - Entry Time
    // 1 Byte - Entry Type Daily Work Period
    // 1 Byte - Daily Work Period Country
    // 1 Byte - Daily Work Period Region
    // 3 Bytes - Vehicle Odometer Value
    // 4 Bytes - GNSS Place Record Timestamp
    // 1 Byte - GNSS Place Record Accuracy
    // 6 Bytes - GNSS Place Record Geo Coordinates
    public TimeReal entryTime;
    public byte entryTypeDailyWorkPeriod;
    public byte dailyWorkPeriodCountry;
    public byte dailyWorkPeriodRegion;
    public uint vehicleOdometerValue; //km
    public TimeReal gnssPlaceRecordTimestamp;
    public decimal gnssPlaceRecordAccuracy;
    public GeoCoordinates gnssPlaceRecordGeoCoordinates;
    internal PlacesRecord_G2(byte[] data) {
        entryTime = data.ToTimeReal(0);
        entryTypeDailyWorkPeriod = data[4];
        dailyWorkPeriodCountry = data[5];
        dailyWorkPeriodRegion = data[6];
        vehicleOdometerValue = data.ToUInt24(7);
        gnssPlaceRecordTimestamp = data.ToTimeReal(10);
        gnssPlaceRecordAccuracy = ((decimal)data.ToUInt8(14)) / 10;
        gnssPlaceRecordGeoCoordinates = data.ToGeoCoordinates(15);
	}
}
