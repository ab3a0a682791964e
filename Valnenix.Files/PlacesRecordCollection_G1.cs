using Valnenix.System;
namespace Valnenix.Files;
public class PlacesRecordCollection_G1 : DataModelCollection<PlacesRecord_G1> {
    public int placePointerNewestRecord;
    // 1 Byte - Place Pointer Newest Record
    // n bytes - Place Records
    internal PlacesRecordCollection_G1(byte[] data)
        : base(data) {
        placePointerNewestRecord = data.ToUInt8( 0);
        for (int i = 1; i < data.Length; i += 10) {
            PlacesRecord_G1 rec = new PlacesRecord_G1(data.Subbyte(i, 10));
            if (rec.entryTime != TimeReal.MinValue)
                InnerList.Add(rec);
        }
    }
    public PlacesRecord_G1 Newest {
        get {
            return new PlacesRecord_G1(RecordInSlot(1, 10, placePointerNewestRecord));
        }
    }
}
public struct PlacesRecord_G1 {
    // 4 Bytes - Entry Time
    // 1 Byte - Entry Type Daily Work Period
    // 1 Byte - Daily Work Period Country
    // 1 Byte - Daily Work Period Region
    // 3 Bytes - Vehicle Odometer Value
    public TimeReal entryTime;
    public byte entryTypeDailyWorkPeriod;
    public byte dailyWorkPeriodCountry;
    public byte dailyWorkPeriodRegion;
    public uint vehicleOdometerValue; //km
    internal PlacesRecord_G1(byte[] data){
        entryTime = data.ToTimeReal(0);
        entryTypeDailyWorkPeriod = data[4];
        dailyWorkPeriodCountry = data[5];
        dailyWorkPeriodRegion = data[6];
        vehicleOdometerValue = data.ToUInt24(7);
    }
}
