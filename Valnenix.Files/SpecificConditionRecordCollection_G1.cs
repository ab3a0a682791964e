/*
 * Splits the block into 5-byte records from offset 0, with no pointer header, and keeps those
 * whose condition type is non-zero.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class SpecificConditionRecordCollection_G1 : DataModelCollection<SpecificConditionRecord> {
    internal SpecificConditionRecordCollection_G1(byte[] data)
        : base(data) {
        for (int i = 0; i < data.Length; i += 5) {
            SpecificConditionRecord rec = new SpecificConditionRecord(data.Subbyte(i, 5));
            if (rec.specificConditionType != 0)
                InnerList.Add(rec);
        }
    }
}
