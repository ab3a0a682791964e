using Valnenix.System;
namespace Valnenix.Files;
public class VehiclesUsedRecordCollection_G2 : DataModelCollection<VehiclesUsedRecord_G2> {
    public int vehiclePointerNewestRecord;
    internal VehiclesUsedRecordCollection_G2(byte[] data)
        : base(data) {
        vehiclePointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 48) {
            VehiclesUsedRecord_G2 rec = new VehiclesUsedRecord_G2(data.Subbyte(i, 48));
            if (rec.vehicleFirstUse != TimeReal.MinValue || rec.vuDataBlockCounter != "0000")
                InnerList.Add(rec);
        }
    }
    public VehiclesUsedRecord_G2 Newest {
        get {
            return new VehiclesUsedRecord_G2(RecordInSlot(2, 48, vehiclePointerNewestRecord));
        }
    }
}
public struct VehiclesUsedRecord_G2 {
    // 3 Bytes - Vehicle Odometer Value Begin
    // 3 Bytes - Vehicle Odometer Value End
    // 4 Bytes - Vehicle First Use
    // 4 Bytes - Vehicle Last Use
    // 1 Byte - Vehicle Registration Nation
    // 14 Bytes - Vehicle Registration Number
    // 2 Bytes - VU Data Block Counter
    // 17 Bytes - Vehicle Identification Number
    public uint vehicleOdometerBegin;
    public uint vehicleOdometerEnd;
    public TimeReal vehicleFirstUse;
    public TimeReal vehicleLastUse;
    public byte vehicleRegistrationNation;
    public string vehicleRegistrationNumber;
    public string vuDataBlockCounter;
    public string vehicleIdentificationNumber;
    internal VehiclesUsedRecord_G2(byte[] data) {
        vehicleOdometerBegin = data.ToUInt24(0);
        vehicleOdometerEnd = data.ToUInt24(3);
        vehicleFirstUse = data.ToTimeReal(6);
        vehicleLastUse = data.ToTimeReal(10);
        vehicleRegistrationNation = data[14];
        vehicleRegistrationNumber = data.ToString(15, 14);
        vuDataBlockCounter = data.ToBCDString(29, 2);
        vehicleIdentificationNumber = data.ToIA5String(31, 17);
    }
}
