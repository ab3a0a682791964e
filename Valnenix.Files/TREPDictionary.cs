/*
 * Keeps the section tags of a vehicle unit download keyed by tag number and packs them into the
 * fixed byte layouts of a download device header; adding any tag from 0x11 to 0x19 marks the set
 * as special.
 */
using System.Collections.Generic;

using Valnenix.System;

namespace Valnenix.Files
{
    public class TREPDictionary : Dictionary<int, TREP>
    {
        internal void Add(TREP trep)
        {
            // base.Add throws on a duplicate key, so the reader checks Contains before adding.
            base.Add(trep.Index, trep);
            if (trep.Index >= 0x11 && trep.Index <= 0x19) this.IsSpecial = true;
        }

        public TREP this[int index]
        {
            get { return base[index]; }
            set { base[index] = value; }
        }

        public bool Contains(int index)
        {
            return this.ContainsKey(index);
        }

        /// <summary>
        /// Builds 6 bytes: up to four tag numbers at 0–3 in enumeration order, skipping
        /// 0x01/0x21/0x31, plus the occurrence count of 0x02/0x22/0x32 at 4–5. For tags 01, 02, 03,
        /// 04 with 02 seen three times, bytes 0–1 are 03 04 and bytes 4–5 encode 3; once four tags
        /// are written the loop stops, so a later 0x02-family tag is not counted.
        /// </summary>
        public byte[] GetTREPsIncluded()
        {
            ByteArray result = new ByteArray(6);
            var idx = 0;
            foreach (var item in this)
            {
                switch (item.Key)
                {
                    case 0x01: 
                    case 0x21:
                    case 0x31:
                        break;
                    case 0x02:
                    case 0x22:
                    case 0x32:
                        result.SetRange(4, ByteArray.FromUInt16(item.Value.Occurrences));
                        break;
                    default:
                        result[idx] = (byte)item.Key;
                        idx++;
                        break;
                }
                if (idx == 4) break;
            }

            return result.ToBytes();
        }

        /// <summary>
        /// Builds 24 bytes as six 4-byte slots, each a tag number followed by its first offset in
        /// 24 bits; tag 0x01 is skipped and any tag after the sixth is ignored.
        /// </summary>
        public byte[] GetTREPSOffsets()
        {
            ByteArray result = new ByteArray(24);
            var idx = 0;
            foreach (var item in this)
            {
                if (item.Key != 0x01)
                {
                    result[idx] = (byte)item.Key;
                    result.SetRange(idx + 1, ByteArray.FromUInt24(item.Value.Offset));
                    idx += 4;
                }
                if (idx == result.Length) break;
            }
            return result.ToBytes();
        }

        public bool IsSpecial { get; set; }
    }
}
