/*
 * Encodes a non-negative Int32 as a 9-character code and back, using two 36-character alphabets:
 * shortSet for base-36 digits and shortKey as the substitution order. A code holds the lead
 * character, six shifted and swapped digits, a shifted parity character, and the end character.
 * Lead and end store the seed as lead * 36 + end, from 0 to 1295. Decrypt undoes Encrypt's steps
 * in reverse order and returns 0 when the parity check fails, so a real 0 and a rejected code look
 * the same.
 */
using System;

namespace ObveRix.Cryptography {
    internal sealed class Numeric {
        private const string shortKey = "QU3PWOEIRYT1A0LK98J2SD74FG56HZXCVMNB";
        private const string shortSet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static Int32 Decrypt(string value) {
            Char keyLead = value.ToCharArray()[0];
            Char keyEnd = value.ToCharArray()[value.Length - 1];
            Int32 seed = shortKey.IndexOf(keyLead) * 36 + shortKey.IndexOf(keyEnd);

            // The parity character is shifted as a one-character string at position 0, matching
            // StringEncrypt(Char) in Encrypt, not as a seventh digit.
            Char parity = StringDecrypt(value.ToCharArray()[value.Length - 2], seed);
            // Strips lead, parity and end, leaving the six digits. The shift must be undone before
            // UnJumble because Encrypt jumbled before shifting.
            Char[] code = value.Substring(1, value.Length - 3).ToCharArray();
            code = UnJumble(StringDecrypt(code, seed), seed);

            if (parity == GetChecksum(code)) {
                return ValueUnzip(code);
            }
            return 0;
        }

        public static string Encrypt(Int32 value) {
            Random random = new Random();
            // Random.Next excludes its upper bound, so seeds run from 1 to 1295.
            Int32 seed = random.Next(1, 1296);

            return Encrypt(value, seed);
        }

        public static string Encrypt(Int32 value, Int32 seed) {
            // Math.Abs drops the sign, so -5 and 5 encode alike, and it throws OverflowException
            // for Int32.MinValue.
            Char[] code = ValueZip(Math.Abs(value));
            Char keyLead = shortKey[(Int32)Math.Truncate(seed / 36.0d)];
            Char keyEnd = shortKey[(Int32)Math.Truncate(seed % 36.0d)];

            return keyLead + StringEncrypt(Jumble(code, seed), seed) + StringEncrypt(GetChecksum(code), seed) + keyEnd;
        }

        private static Char GetChecksum(Char[] code) {
            Int32 checksum = 0;
            for (Int32 i = 0; i < code.Length; i++) {
                checksum += shortSet.IndexOf(code[i]);
            }
            // Sums the digit values mod 36 and maps the result through shortKey; for 000101 the
            // sum is 2, giving shortKey[2].
            return shortKey[checksum % 36];
        }

        private static Char[] Jumble(Char[] code, Int32 seed) {
            // Performs seed - 1 adjacent swaps, the i-th at position i % (Length - 1); with seed 3
            // and six characters, ABCDEF becomes BACDEF, then BCADEF.
            if (seed == 1) { return code; }
            Char[] ncode = (Char[])code.Clone();
            for (Int32 i = 0; ; i++) {
                Int32 index = i % (ncode.Length - 1);
                if (i == (seed - 1)) {
                    return ncode;
                }
                Char hold = ncode[index];
                ncode[index] = ncode[index + 1];
                ncode[index + 1] = hold;
            }
        }

        private static Char[] UnJumble(Char[] code, Int32 seed) {
            if (seed == 1) { return code; }
            Char[] ncode = (Char[])code.Clone();
            // An adjacent swap undoes itself, so replaying Jumble's swaps from i = seed - 2 down
            // to 0 restores the order: BCADEF becomes BACDEF, then ABCDEF.
            for (Int32 i = seed - 2; ; i--) {
                Int32 index = i % (ncode.Length - 1);
                if (i == -1) {
                    return ncode;
                }
                Char hold = ncode[index];
                ncode[index] = ncode[index + 1];
                ncode[index + 1] = hold;
            }
        }

        private static Char StringDecrypt(Char code, Int32 seed) {
            Char[] ncode = new Char[1];
            ncode[0] = code;

            return StringDecrypt(ncode, seed)[0];
        }

        private static Char[] StringDecrypt(Char[] code, Int32 seed) {
            Char[] ncode = new Char[code.Length];

            for (Int32 i = 0; i < code.Length; i++) {
                // Shifts back by i + seed + 1 in shortKey order. Adding 36 * 36 + 36 keeps the
                // operand non-negative, since i + seed + 1 is at most 5 + 1295 + 1 = 1301, below
                // 1332.
                ncode[i] = shortKey[(shortKey.IndexOf(code[i]) - i - seed + 36 * 36 + 36 - 1) % 36];
            }

            return ncode;
        }

        private static string StringEncrypt(Char code, Int32 seed) {
            Char[] ncode = new Char[1];
            ncode[0] = code;

            return StringEncrypt(ncode, seed);
        }

        private static string StringEncrypt(Char[] code, Int32 seed) {
            Char[] ncode = new Char[code.Length];

            for (Int32 i = 0; i < code.Length; i++) {
                // Each character moves forward i + seed + 1 places in shortKey, so equal digits at
                // different positions encode differently.
                ncode[i] = shortKey[(shortKey.IndexOf(code[i]) + i + seed + 1) % 36];
            }

            return new string(ncode);
        }

        private static Int32 ValueUnzip(Char[] code) {
            Int32 value = shortSet.IndexOf(code[0]) * (Int32)Math.Pow(36, 5);
            value += shortSet.IndexOf(code[1]) * (Int32)Math.Pow(36, 4);
            value += shortSet.IndexOf(code[2]) * (Int32)Math.Pow(36, 3);
            value += shortSet.IndexOf(code[3]) * (Int32)Math.Pow(36, 2);
            value += shortSet.IndexOf(code[4]) * (Int32)Math.Pow(36, 1);
            value += shortSet.IndexOf(code[5]);

            return value;
        }

        private static Char[] ValueZip(Int32 value) {
            // Writes the value as six base-36 digits from shortSet, most significant first; 1297 =
            // 1 * 36^2 + 1 gives 000101.
            Char[] code = "000000".ToCharArray();
            Int32 hold = (Int32)Math.Truncate(value / Math.Pow(36, 5));
            code[0] = shortSet[hold];
            value -= hold * (Int32)Math.Pow(36, 5);

            hold = (Int32)Math.Truncate(value / Math.Pow(36, 4));
            code[1] = shortSet[hold];
            value -= hold * (Int32)Math.Pow(36, 4);

            hold = (Int32)Math.Truncate(value / Math.Pow(36, 3));
            code[2] = shortSet[hold];
            value -= hold * (Int32)Math.Pow(36, 3);
            
            hold = (Int32)Math.Truncate(value / Math.Pow(36, 2));
            code[3] = shortSet[hold];
            value -= hold * (Int32)Math.Pow(36, 2);
            
            hold = (Int32)Math.Truncate(value / Math.Pow(36, 1));
            code[4] = shortSet[hold];
            value -= hold * (Int32)Math.Pow(36, 1);
            
            hold = (Int32)Math.Truncate(value / Math.Pow(36, 0));
            code[5] = shortSet[hold];

            return code;
        }
    }
}
