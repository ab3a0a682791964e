/*
 * Decodes an 8-byte serial block: a 32-bit number from bytes 0–3, a BCD string from bytes 4–5, the
 * equipment type from byte 6 and the manufacturer code from byte 7.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public struct ExtendedSerialNumber
    {
        public uint serialNumber;
        public string monthYear;
        public EquipmentType type;
        public byte manufacturerCode;

        internal ExtendedSerialNumber(byte[] data)
        {
            this.serialNumber = ByteArray.ToUInt32(data, 0);
            this.monthYear = ByteArray.ToBCDString(data, 4, 2);
            this.type = (EquipmentType)ByteArray.ToUInt8(data, 6);
            this.manufacturerCode = data[7];
        }
    }
}
