using Valnenix.System;

namespace Valnenix.Files
{
	internal class Certificate
	{
        /// <summary>
        /// The authority reference identifying the certification authority issuing this certificate.
        /// </summary>
        public byte[] certificationAuthorityReference;

        /// <summary>
        /// The public key value of this certificate.
        /// </summary>
        public RSAPublicKey RSAPublicKey { get; private set; }

        /// <summary>
        /// The expiration date of this certificate.
        /// </summary>
        public TimeReal endOfValidity;

        /// <summary>
        /// The unique reference identifying the public key owner within one issuing certification authority.
        /// </summary>
        public byte[] holderReference;

        internal Certificate(byte[] data)
        {
            if (data.Length == 144)
            {
                this.holderReference = ByteArray.Subbyte(data, 0, 8);
				this.RSAPublicKey = new RSAPublicKey(ByteArray.Subbyte(data, 8, 136));
			}
            else
			{
				this.certificationAuthorityReference = ByteArray.Subbyte(data, 1, 8);
				this.endOfValidity = ByteArray.ToTimeReal(data, 16);
				this.holderReference = ByteArray.Subbyte(data, 20, 8);
				this.RSAPublicKey = new RSAPublicKey(ByteArray.Subbyte(data, 28, 136));                     // 128 (modulus) + 8 (exponent)
			}
        }
    }
}
