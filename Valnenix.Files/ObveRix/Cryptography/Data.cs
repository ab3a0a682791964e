/*
 * Maps a 256-byte block through the 256-entry tables key and reversekey, with seed choosing an
 * offset through key[seed]. Both methods read data[0] to data[255], so shorter input throws, and
 * each returns a new 256-byte array.
 */
namespace ObveRix.Cryptography {
    internal sealed class Data {
        private static readonly byte[] key = new byte[256];
        private static readonly byte[] reversekey = new byte[256];

        public static byte[] Encrypt(byte[] data, byte seed) {
            int i, t;

            byte[] vsout = new byte[256];

            for (i = 0; i < 256; i++) {
                t = key[(i + key[seed]) % 256];
                vsout[t] = key[(key[data[i]] + t + key[seed]) % 256];
            }

            return vsout;
        }

        public static byte[] Decrypt(byte[] data, byte seed) {
            int i, t;

            byte[] vsout = new byte[256];

            for (i = 0; i < 256; i++) {
                // At most i + key[seed] = 255 + 255 = 510 is subtracted, so adding 2 * 256 keeps
                // the % operand non-negative.
                t = reversekey[(reversekey[data[i]] + 2 * 256 - i - key[seed]) % 256];
                vsout[(reversekey[i] + 256 - key[seed]) % 256] = (byte)t;
            }

            return vsout;
        }
    }
}
