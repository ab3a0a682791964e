/*
 * Reads a 2-byte newest pointer, then 5-byte records holding an entry time and a status byte.
 * Records whose entry time equals TimeReal.MinValue are skipped. Newest decodes the RecordInSlot
 * result for header size 2, record size 5 and the pointer, independent of that filtering.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class PlacesAuthenticationRecordCollection : DataModelCollection<PlaceAuthStatusRecord> {
    public int placeAuthPointerNewestRecord;
    // 2 Byte - Place Pointer Newest Record
    // n bytes - Place Records
    internal PlacesAuthenticationRecordCollection(byte[] data)
        : base(data) {
        placeAuthPointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 5) {
            PlaceAuthStatusRecord rec = new PlaceAuthStatusRecord(data.Subbyte(i, 5));
            if (rec.entryTime != TimeReal.MinValue)
                InnerList.Add(rec);
        }
    }
    public PlaceAuthStatusRecord Newest {
        get {
            return new PlaceAuthStatusRecord(RecordInSlot(2, 5, placeAuthPointerNewestRecord));
        }
    }
}
public struct PlaceAuthStatusRecord {
    // 4 Bytes - Entry Time of authentication
    // 1 Byte - Position authentication status
    public TimeReal entryTime;
    public PositionAuthenticationStatus authenticationStatus;
    internal PlaceAuthStatusRecord(byte[] data) {
        entryTime = data.ToTimeReal(0);
        // The cast accepts any byte value, including values with no named member.
        authenticationStatus = (PositionAuthenticationStatus)data.ToUInt8(4);
    }
}
