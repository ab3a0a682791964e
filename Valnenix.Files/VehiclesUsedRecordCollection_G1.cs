using Valnenix.System;
namespace Valnenix.Files;
public class VehiclesUsedRecordCollection_G1 : DataModelCollection<VehiclesUsedRecord_G1> {
    public int vehiclePointerNewestRecord;
    // 2 Bytes - Vehicle Pointer Newest Record
    // n bytes - Card Vehicle Used Records
    internal VehiclesUsedRecordCollection_G1(byte[] data)
        : base(data) {
        vehiclePointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 31) {
            VehiclesUsedRecord_G1 rec = new VehiclesUsedRecord_G1(data.Subbyte(i, 31));
            if (rec.vehicleFirstUse != TimeReal.MinValue || rec.vuDataBlockCounter != "0000")
                InnerList.Add(rec);
        }
    }
    public VehiclesUsedRecord_G1 Newest {
        get {
            return new VehiclesUsedRecord_G1(RecordInSlot(2, 31, vehiclePointerNewestRecord));
        }
    }
}
public struct VehiclesUsedRecord_G1 {
    // 3 Bytes - Vehicle Odometer Value Begin
    // 3 Bytes - Vehicle Odometer Value End
    // 4 Bytes - Vehicle First Use
    // 4 Bytes - Vehicle Last Use
    // 1 Byte - Vehicle Registration Nation
    // 14 Bytes - Vehicle Registration Number
    // 2 Bytes - VU Data Block Counter
    public uint vehicleOdometerBegin; // km
    public uint vehicleOdometerEnd; // km
    public TimeReal vehicleFirstUse;
    public TimeReal vehicleLastUse;
    public byte vehicleRegistrationNation;
    public string vehicleRegistrationNumber;
    public string vuDataBlockCounter;
    internal VehiclesUsedRecord_G1(byte[] data) {
        vehicleOdometerBegin = data.ToUInt24(0);
        vehicleOdometerEnd = data.ToUInt24(3);
        vehicleFirstUse = data.ToTimeReal(6);
        vehicleLastUse = data.ToTimeReal(10);
        vehicleRegistrationNation = data[14];
        vehicleRegistrationNumber = data.ToString(15, 14);
        vuDataBlockCounter = data.ToBCDString(29, 2);
    }
}
