using System;
using System.Linq;
using System.Security.Cryptography;
using Valnenix.System;

namespace Valnenix.Files
{
	internal class EncryptedCertificate
	{
        /// <summary>
        /// Signature of the whole certificate. The scheme and key used are stated in the corresponding issuer certificate.
        /// </summary>
        public byte[] signature;

        public Certificate Certificate { get; private set; }

        /// <summary>
        /// The plain remainder of the transported public key - after recovery.
        /// </summary>
        public byte[] publicKeyRemainder;

        /// <summary>
        /// The authority reference identifying the certification authority issuing this certificate.
        /// </summary>
        public byte[] certificationAuthorityReference;

		internal EncryptedCertificate(byte[] data)
		{
			this.signature = ByteArray.Subbyte(data, 0, 128);
			this.publicKeyRemainder = ByteArray.Subbyte(data, 128, 58);
			this.certificationAuthorityReference = ByteArray.Subbyte(data, 186, 8);
		}

        public bool Decrypt(byte[] cr, byte[] h)
        {
            byte[] certificateBody = ByteArray.Concat(cr, publicKeyRemainder);
            byte[] hashValue;
            using (SHA1CryptoServiceProvider hashAlgo = new SHA1CryptoServiceProvider())
                hashValue = hashAlgo.ComputeHash(certificateBody);
            if (!hashValue.SequenceEqual(h)) return false;
            Certificate = new Certificate(certificateBody);
            return true;
        }
	}
}
