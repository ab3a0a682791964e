/*
 * Reads an RSA public key as a 128-byte unsigned modulus followed by the exponent bytes; Perform
 * returns data raised to the exponent modulo the modulus, or an empty array on any exception.
 */
using System.Linq;
using Org.BouncyCastle.Math;

namespace Valnenix.Files
{
    internal class RSAPublicKey
    {
        BigInteger exponent;
        BigInteger modulus;

        internal RSAPublicKey(byte[] data)
        {
            modulus = new BigInteger(1, data.Take(128).ToArray());
            exponent = new BigInteger(1, data.Skip(128).ToArray());
        }

        public byte[] Perform(byte[] data)
        {
            try
            {
                return new BigInteger(1, data).ModPow(exponent, modulus).ToByteArrayUnsigned();
            }
            catch { return new byte[0]; }
        }
    }
}
