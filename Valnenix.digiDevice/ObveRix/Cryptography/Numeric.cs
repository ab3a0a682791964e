/*
 * Turns a non-negative int into an 8-character code and back. Encrypt writes the value as six
 * base-36 digits, shuffles them with seed-driven swaps of neighbours and shifts each one along
 * shortKey. It then wraps them with a checksum character and two characters that carry the seed.
 * Decrypt reads the seed from the two ends, reverses the shifts and the swaps, and checks the
 * checksum before rebuilding the number.
 */
using System;

namespace ObveRix.Cryptography
{
    internal class InvalidCharacterException : ArgumentException
    {

    }

    internal sealed class Numeric
    {
        private const string shortKey = "QU3PWOEIRYT1A0LK98J2SD74FG56HZXCVMNB";
        private const string shortSet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static int Decrypt(string value)
        {
            char key1 = value.ToCharArray()[0];
            char key2 = value.ToCharArray()[value.Length - 1];

            // Reverses the split done in Encrypt: the first character gives seed / 36, the last
            // gives seed % 36.
            int seed = shortKey.IndexOf(key1) * 36 + shortKey.IndexOf(key2);
            char checksum = StringDecrypt(value.ToCharArray()[value.Length - 2], seed);

            // The six digit characters between the seed character and the checksum character.
            char[] code = value.Substring(1, value.Length - 3).ToCharArray();
            code = StringDecrypt(code, seed);
            code = UnJumble(code, seed);

            if (checksum == GetChecksum(code))
            {
                return ValueUnzip(code);
            }

            // A checksum mismatch also yields 0, so it cannot be told apart from an encoded 0.
            return 0;
        }

        public static string Encrypt(int value)
        {
            Random rnd = new Random();
            // Seed is in 1..1295, so both seed characters index inside the 36-character shortKey.
            int seed = rnd.Next(1, 36 * 36);

            return Encrypt(value, seed);
        }

        public static string Encrypt(int value, int seed)
        {
            // The sign is dropped: Decrypt returns the absolute value, and Math.Abs throws
            // OverflowException for int.MinValue.
            char[] code = ValueZip(Math.Abs(value));

            char key1 = shortKey[(int) Math.Truncate(seed / 36.0)];
            char key2 = shortKey[(int)Math.Truncate(seed % 36.0)];

            // The checksum is taken over the unshuffled digits, which is why Decrypt compares it
            // only after UnJumble.
            return key1 + StringEncrypt(Jumble(code, seed), seed) + StringEncrypt(GetChecksum(code), seed) + key2;
        }

        private static char GetChecksum(char[] code)
        {
            int checksum = 0;

            for (int i = 0; i < code.Length; i++)
            {
                checksum += shortSet.IndexOf(code[i]);
            }

            return shortKey[checksum % 36];
        }

        private static char[] Jumble(char[] code, int seed)
        {
            if (seed == 1)
            {
                return code;
            }

            char[] result = (char[])code.Clone();

            // Performs seed - 1 swaps of neighbours at position i % (Length - 1); for six digits
            // and seed 3 it swaps at 0 and then at 1, so ABCDEF becomes BACDEF and then BCADEF.
            for (int i = 0; true; i++)
            {
                int pos = i % (result.Length - 1);

                if (i == (seed - 1))
                {
                    return result;
                }

                char n = result[pos];

                result[pos] = result[pos + 1];
                result[pos + 1] = n;
            }
        }

        private static char[] UnJumble(char[] code, int seed)
        {
            if (seed == 1)
            {
                return code;
            }

            char[] result = (char[])code.Clone();

            // Replays the same swaps from the last one back to the first; each swap is its own
            // inverse, so this restores the order Jumble started from.
            for (int i = (seed - 2); true; i--)
            {
                int pos = i % (result.Length - 1);

                if (i == -1)
                {
                    return result;
                }

                char n = result[pos];

                result[pos] = result[pos + 1];
                result[pos + 1] = n;
            }
        }

        private static char StringDecrypt(char code, int seed)
        {
            return StringDecrypt(new char[] { code }, seed)[0];
        }

        private static char[] StringDecrypt(char[] code, int seed)
        {
            char[] result = new char[code.Length];

            for (int i = 0; i < code.Length; i++)
            {
                // Subtracts the i + seed + 1 shift applied by StringEncrypt; adding 36 * 36 + 36
                // keeps the value non-negative for seeds below 1296 before the mod.
                result[i] = shortKey[(shortKey.IndexOf(code[i]) - i - seed + (36 * 36) + 36 - 1) % 36];
            }

            return result;
        }

        private static string StringEncrypt(char code, int seed)
        {
            return StringEncrypt(new char[] { code }, seed);
        }

        private static string StringEncrypt(char[] code, int seed)
        {
            char[] result = new char[code.Length];

            for (int i = 0; i < code.Length; i++)
            {
                // Shifts each character forward along shortKey by its position plus seed plus one,
                // wrapping at 36.
                result[i] = shortKey[(shortKey.IndexOf(code[i]) + i + seed + 1) % 36];
            }

            return new string(result);
        }

        private static int ValueUnzip(char[] code)
        {
            int result = shortSet.IndexOf(code[0]) * (int)Math.Pow(36, 5);

            result += shortSet.IndexOf(code[1]) * (int)Math.Pow(36, 4);
            result += shortSet.IndexOf(code[2]) * (int)Math.Pow(36, 3);
            result += shortSet.IndexOf(code[3]) * (int)Math.Pow(36, 2);
            result += shortSet.IndexOf(code[4]) * (int)Math.Pow(36, 1);
            result += shortSet.IndexOf(code[5]);

            return result;
        }

        private static char[] ValueZip(int value)
        {
            // Writes value as six base-36 digits, most significant first; 1000 gives 0000RS
            // because 1000 = 27 * 36 + 28. Six digits cover every non-negative int.
            char[] result = new string('0', 6).ToCharArray();

            int x = (int)Math.Truncate(value / Math.Pow(36, 5));
            result[0] = shortSet[x];
            value -= x * (int)Math.Pow(36, 5);

            x = (int)Math.Truncate(value / Math.Pow(36, 4));
            result[1] = shortSet[x];
            value -= x * (int)Math.Pow(36, 4);

            x = (int)Math.Truncate(value / Math.Pow(36, 3));
            result[2] = shortSet[x];
            value -= x * (int)Math.Pow(36, 3);

            x = (int)Math.Truncate(value / Math.Pow(36, 2));
            result[3] = shortSet[x];
            value -= x * (int)Math.Pow(36, 2);

            x = (int)Math.Truncate(value / Math.Pow(36, 1));
            result[4] = shortSet[x];
            value -= x * (int)Math.Pow(36, 1);

            x = (int)Math.Truncate(value / Math.Pow(36, 0));
            result[5] = shortSet[x];

            return result;
        }
    }
}
