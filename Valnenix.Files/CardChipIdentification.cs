/*
 * Reads two 4-byte fields at offsets 0 and 4 from the chip block, each kept as hex text.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class CardChipIdentification : DataModel {
    public string icSerialNumber;
    public string icManufacturingReferences;
    internal CardChipIdentification(byte[] data)
        : base(data) {
        icSerialNumber = data.ToHexString(0, 4);
        icManufacturingReferences = data.ToHexString(4, 4);
    }
}
