/*
 * Reads a 2-byte newest pointer, then 10-byte records holding a time, a manufacturer byte, a
 * device byte and a 4-character software version. It keeps records whose timestamp is not
 * TimeReal.MinValue.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class VehicleUnitsUsedRecordCollection_G2 : DataModelCollection<VehicleUnitsUsedRecord> {
    public int vehicleUnitPointerNewestRecord;
    internal VehicleUnitsUsedRecordCollection_G2(byte[] data)
        : base(data) {
            vehicleUnitPointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 10) {
            VehicleUnitsUsedRecord rec = new VehicleUnitsUsedRecord(data.Subbyte(i, 10));
            if (rec.timeStamp != TimeReal.MinValue)
                InnerList.Add(rec);
        }
    }
    /// <summary>
    /// Built from RecordInSlot with header 2, record size 10 and the pointer, not from the filtered
    /// list, whose order follows slot position.
    /// </summary>
    public VehicleUnitsUsedRecord Newest {
        get {
            return new VehicleUnitsUsedRecord(RecordInSlot(2, 10, vehicleUnitPointerNewestRecord));
        }
    }
}
public struct VehicleUnitsUsedRecord {
    public TimeReal timeStamp;
    public byte manufacturerCode;
    public byte deviceID;
    public string vuSoftwareVersion;
    internal VehicleUnitsUsedRecord(byte[] data) {
        timeStamp = data.ToTimeReal(0);
        manufacturerCode = data[4];
        deviceID = data[5];
        vuSoftwareVersion = data.ToIA5String(6, 4);
    }
}
