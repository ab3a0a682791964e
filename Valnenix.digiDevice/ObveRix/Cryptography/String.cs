/*
 * Hides a string of up to 60 characters from the key alphabet inside 65 random key characters, and
 * recovers it. Encrypt prepends a two-character ASCII checksum and picks a random offset, whose
 * key character is stored at index 64. It records the length at a slot chosen from that offset and
 * places each character, shifted, at slots picked through pos. Decrypt reads the same slots back
 * and returns null when the checksum fails.
 */
using System;
using System.Text;

namespace ObveRix.Cryptography
{
    internal sealed class String
    {
        private const string key = "QUs3PWdnzOElIgRctYrT1Ae0qLKf9h8 J2wSoD7y4jFpG5m6_HZikXCbxVuMvNBa";
        private const string pos = "LiPrMmKuO0c9wI_JljNhB HdUn87pYGoVgkCvyFzTea6bq5RtDXZSxfE4s3WAQ21";

        public static string Decrypt(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            // code needs at least 65 characters; index 64 holds the offset, and the indicator slot
            // gives the length.
            int start = key.IndexOf(code[64]);
            int length = key.IndexOf(code[pos.IndexOf(key[start])]) + 1;
            string value = "";

            for (int i = 0; i < length; i++)
            {
                // Undoes the shift of offset + i + offset + 3 applied in Encrypt; the three added
                // 64s keep the sum non-negative.
                value += key[(key.IndexOf(code[pos.IndexOf(key[(start + i + 1) % 64])]) + 64 - start + 64 + 64 - i - start - 3) % 64];
            }

            int chksum = 0;

            for (int i = 2; i < length; i++)
            {
                chksum += Encoding.ASCII.GetBytes(value.Substring(i, 1))[0];
            }
            // The two checksum characters encode only the low 12 bits: value[0] holds the low six,
            // value[1] the next six plus one.
            chksum &= 4095;

            if (chksum == ((key.IndexOf(value[1]) + 1) * 64 + key.IndexOf(value[0])))
            {
                return value.Substring(2);
            }

            return null;
        }

        public static string Encrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = "NULL";
            }

            if (value.Length > 60)
            {
                value = value.Substring(0, 60);
            }

            if (ContainsInvalidChar(value))
            {
                throw new InvalidCharacterException();
            }

            int chksum = 0;

            for (int i = 0; i < value.Length; i++)
            {
                chksum += Encoding.ASCII.GetBytes(value.Substring(i, 1))[0];
            }

            // The checksum covers only the original text, matching Decrypt, which sums from index
            // 2.
            value = key[chksum & 63].ToString() + key[((chksum & 4032) / 64) - 1] + value;

            // generate base string

            Random rnd = new Random();
            char remark = ' ';
            int offset = 0;

            // Rerolls until the chosen key character is not a space.
            while (remark == ' ')
            {
                offset = rnd.Next(0, 64);
                remark = key[offset];
            }

            char indicator = key[value.Length - 1];

            char[] result = new char[65];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = key[rnd.Next(0, 64)];
            }

            result[64] = remark;
            // Content slots come from (offset + i + 1) % 64 for i up to 61, so they never reuse
            // the indicator's offset.
            result[pos.IndexOf(key[key.IndexOf(remark) % 64])] = indicator;

            // add content

            for (int i = 0; i < value.Length; i++)
            {
                result[pos.IndexOf(key[(key.IndexOf(remark) + i + 1) % 64])] = key[(key.IndexOf(value[i]) + key.IndexOf(remark) + i + offset + 3) % 64];
            }

            return new string(result);
        }

        private static bool ContainsInvalidChar(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (key.IndexOf(value[i]) == -1)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
