/*
 * Splits the block into 24-byte event records and keeps those whose type byte is non-zero. Each
 * record has times at 1 and 5, a nation byte at 9 and a 14-byte registration at 10.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class EventRecordCollection : DataModelCollection<EventRecord> {
    internal EventRecordCollection(byte[] data)
        : base(data) {
        // For every event record (24 bytes), check the first byte. If zero, record is empty.
        for (int i = 0; i < data.Length; i += 24) {
            if (data[i] != 0)
                InnerList.Add(new EventRecord(data.Subbyte(i, 24)));
        }
    }
}
/// <summary>
/// A struct, so each record is copied by value when read from the collection.
/// </summary>
public struct EventRecord {
    public byte eventType;
    public TimeReal eventBeginTime;
    public TimeReal eventEndTime;
    public byte vehicleRegistrationNation;
    public string vehicleRegistrationNumber;
    internal EventRecord(byte[] data)
        : this() {
        eventType = data[0];
        eventBeginTime = data.ToTimeReal(1);
        eventEndTime = data.ToTimeReal(5);
        vehicleRegistrationNation = data[9];
        vehicleRegistrationNumber = data.ToString(10, 14);
    }
}
