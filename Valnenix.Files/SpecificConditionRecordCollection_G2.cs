/*
 * Uses the same 5-byte records as the _G1 collection, but after a 2-byte newest pointer at offset
 * 0. Newest decodes the RecordInSlot result for header 2, record size 5 and that pointer without
 * checking the condition type.
 */
using Valnenix.System;

namespace Valnenix.Files;
public class SpecificConditionRecordCollection_G2 : DataModelCollection<SpecificConditionRecord> {
    public int conditionPointerNewestRecord;
    internal SpecificConditionRecordCollection_G2(byte[] data)
        : base(data) {
        conditionPointerNewestRecord = data.ToUInt16(0);
        for (int i = 2; i < data.Length; i += 5) {
            SpecificConditionRecord rec = new SpecificConditionRecord(data.Subbyte(i, 5));
            if (rec.specificConditionType != 0)
                InnerList.Add(rec);
        }
    }
    public SpecificConditionRecord Newest {
        get {
            return new SpecificConditionRecord(RecordInSlot(2, 5, conditionPointerNewestRecord));
        }
    }
}
