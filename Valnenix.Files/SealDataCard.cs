/*
 * Decodes a card's seal block: byte 0 is the stored record count, then five 11-byte SealRecords at
 * offsets 1, 12, 23, 34 and 45, so the input needs at least 56 bytes.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public class SealDataCard
    {
        public byte noOfSealRecords;
        public SealRecord[] sealRecords;

        internal SealDataCard(byte[] data)
        {
            this.noOfSealRecords = ByteArray.ToUInt8(data, 0);
            // The loop reads all five slots whatever the count byte says.
            this.sealRecords = new SealRecord[5];

            for (var i = 0; i < this.sealRecords.Length; i++)
            {
                this.sealRecords[i] = new SealRecord(ByteArray.Subbyte(data, i * 11 + 1, 11));
            }
        }
    }
}
