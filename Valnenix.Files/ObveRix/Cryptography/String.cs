/*
 * Encodes a string of at most 60 key-alphabet characters into a 65-character code and back.
 * Encrypt prepends two checksum characters, puts the length and shifted characters into slots
 * chosen through pos from a random seed stored in the last character, and fills every other slot
 * with random key characters. Decrypt reads the same slots and returns null when the checksum does
 * not match.
 */
using System;
using System.Text;

namespace ObveRix.Cryptography {
    internal sealed class String {
        private const string key = @"QUs3PWdnzOElIgRctYrT1Ae0qLKf9h8 J2wSoD7y4jFpG5m6_HZikXCbxVuMvNBa";
        private const string pos = @"LiPrMmKuO0c9wI_JljNhB HdUn87pYGoVgkCvyFzTea6bq5RtDXZSxfE4s3WAQ21";

        public static string Decrypt(string code) {
            if (string.IsNullOrEmpty(code)) { return null; }
            Int32 seed = key.IndexOf(code[64]);
            // The length character holds length - 1 as a key index, counting the two checksum
            // characters.
            Int32 len = key.IndexOf(code[pos.IndexOf(key[seed])]) + 1;
            string data = "";
            Int32 i;
            for (i = 0; i < len; i++) {
                // Undoes the encrypt shift of 2 * seed + i + 3; adding 3 * 64 keeps the operand
                // non-negative, since that shift is at most 2 * 63 + 61 + 3 = 190.
                data += key[(key.IndexOf(code[pos.IndexOf(key[(seed + i + 1) % 64])]) + 64 - seed + 64 + 64 - i - seed - 3) % 64];
            }
            Int32 crc = 0;
            for (i = 2; i < len; i++) {
                crc += Encoding.ASCII.GetBytes(data.Substring(i, 1))[0];
            }
            crc &= 4095;
            // Rebuilds the low 12 bits of the ASCII sum from the two prefix characters.
            if (crc == (key.IndexOf(data[1]) + 1) * 64 + key.IndexOf(data[0])) {
                return data.Substring(2);
            } return null;
        }

        public static string Encrypt(string value) {
            if (string.IsNullOrEmpty(value)) {
                value = "NULL";
            }
            if (value.Length > 60) {
                value = value.Substring(0, 60);
            }
            if (ContainsInvalidChar(value)) {
                throw new InvalidCharacterException();
            }

            Int32 crc = 0;
            Int32 i;
            for (i = 0; i < value.Length; i++) {
                crc += Encoding.ASCII.GetBytes(value.Substring(i, 1))[0];
            }
            // An ASCII sum of 200 gives key[200 & 63] = key[8], then key[192 / 64 - 1] = key[2];
            // Decrypt checks (2 + 1) * 64 + 8 = 200.
            value = key[crc & 63].ToString() + key[(crc & 4032) / 64 - 1] + value;
            Random rnd = new Random();
            Char seed = '\x0020';
            Int32 sed = 0;
            // The key's space character is never chosen as the seed.
            while (seed == '\x0020') {
                sed = rnd.Next(0, 64);
                seed = key[sed];
            }
            Char len = key[value.Length - 1];
            Char[] code = new Char[65];
            // Every slot first gets a random key character, so any slot not overwritten below
            // holds noise.
            for (i = 0; i < code.Length; i++) {
                code[i] = key[rnd.Next(0, 64)];
            }
            code[64] = seed;
            code[pos.IndexOf(key[key.IndexOf(seed) % 64])] = len;
            for (i = 0; i < value.Length; i++) {
                code[pos.IndexOf(key[(key.IndexOf(seed) + i + 1) % 64])] = key[(key.IndexOf(value[i]) + key.IndexOf(seed) + i + sed + 3) % 64];
            }
            return new string(code);
        }

        private static Boolean ContainsInvalidChar(string value) {
            for (Int32 i = 0; i < value.Length; i++) {
                if (key.IndexOf(value[i]) == -1) {
                    return true;
                }
            }
            return false;
        }
    }
}
