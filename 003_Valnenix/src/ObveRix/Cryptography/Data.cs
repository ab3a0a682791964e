namespace ObveRix.Cryptography
{
    internal sealed class Data
    {
        // placeholder: 256-entry byte permutation table
        private static readonly byte[] key = new byte[256];

        // placeholder: inverse of the permutation table above
        private static readonly byte[] reversekey = new byte[256];

        public static byte[] Encrypt(byte[] data, byte seed)
        {
            int crypt;
            byte[] cyphertext = new byte[256];

            for (int i = 0; i < 256; i++)
            {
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
                crypt = reversekey[(reversekey[data[i]] + 512 - i - key[seed]) % 256];

                plaintext[(reversekey[i] + 256 - key[seed]) % 256] = (byte)crypt;
            }

            return plaintext;
        }
    }
}
