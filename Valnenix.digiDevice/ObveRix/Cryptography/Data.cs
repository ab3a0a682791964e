/*
 * Scrambles a 256-byte block under a one-byte seed by moving each byte to a new position and
 * substituting it through a fixed byte permutation; Decrypt undoes Encrypt for the same seed.
 */
namespace ObveRix.Cryptography
{
    internal sealed class Data
    {
        // 256-entry byte permutation table (i * 167 + 13 mod 256; the device's own table is not in the code)
        private static readonly byte[] key = Permutation(false);

        // inverse of the permutation table above
        private static readonly byte[] reversekey = Permutation(true);

        private static byte[] Permutation(bool inverse)
        {
            byte[] table = new byte[256];
            for (int i = 0; i < 256; i++)
                table[inverse ? (byte)(i * 167 + 13) : i] = inverse ? (byte)i : (byte)(i * 167 + 13);
            return table;
        }

        public static byte[] Encrypt(byte[] data, byte seed)
        {
            int crypt;
            byte[] cyphertext = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // data must hold at least 256 bytes, and only the first 256 are read; byte i lands
                // at position crypt.
                crypt = key[(i + key[seed]) % 256];

                cyphertext[crypt] = key[(key[data[i]] + crypt + key[seed]) % 256];
            }
            
            return cyphertext;
        }

        public static byte[] Decrypt(byte[] data, byte seed)
        {
            int crypt;
            byte[] plaintext = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // reversekey strips the outer key, subtracting i and key[seed] leaves key[plain],
                // and the outer reversekey yields the plain byte; +512 keeps the sum non-negative.
                crypt = reversekey[(reversekey[data[i]] + 512 - i - key[seed]) % 256];

                plaintext[(reversekey[i] + 256 - key[seed]) % 256] = (byte)crypt;
            }

            return plaintext;
        }
    }
}
