/*
 * Decodes one 11-byte seal record: the equipment type from byte 0, a 2-character IA5 manufacturer
 * code from bytes 1–2 and an 8-character IA5 seal identifier from bytes 3–10.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public struct SealRecord
    {
        public EquipmentType equipmentType;
        public string manufacturerCode;
        public string sealIdentifier;

        internal SealRecord(byte[] data)
        {
            this.equipmentType = (EquipmentType)ByteArray.ToUInt8(data, 0);
            this.manufacturerCode = ByteArray.ToIA5String(data, 1, 2);
            this.sealIdentifier = ByteArray.ToIA5String(data, 3, 8);
        }
    }
}
