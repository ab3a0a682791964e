/*
 * Decodes five consecutive 11-byte SealRecords at offsets 0, 11, 22, 33 and 44, so the input needs
 * at least 55 bytes; unlike the card form, no count byte leads them.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public class SealDataVu
    {
        public SealRecord[] sealRecords;

        internal SealDataVu(byte[] data)
        {
            this.sealRecords = new SealRecord[5];

            for (var i = 0; i < this.sealRecords.Length; i++)
            {
                this.sealRecords[i] = new SealRecord(ByteArray.Subbyte(data, i * 11, 11));
            }
        }
    }
}
