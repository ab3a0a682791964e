using System;
using Valnenix.System;

namespace Valnenix.Files
{
    internal class Certificate_G2
    {
        byte[] data;

        /// <summary>
        /// An identifier of the certificate profile, e.g. type of certificate.
        /// </summary>
        public UInt32 certificateProfileIdentifier;                                 // '00 01': Profile 1

        /// <summary>
        /// A unique statement that identifies the certification authority (CA) and, at the same time, the public-key algorithm of the CA-certified public key (CertificateAuthorityKey)
        /// </summary>
        public byte[] certificateAuthorityReference;                                // '42' CAR | len: 8

        /// <summary>
        /// A list of specific identification information, for example identifying the kind of card or the DTCO unit. Every holder may have different permissions regarding card or 
        /// unit capablities like up-/downloading, SE access, or camera functions. Semantics of the single bytes is not specified here.
        /// </summary>
        public byte[] certificateHolderAuthorisation;                               // '5F4C' CHA | len: 7

        /// <summary>
        /// The domain parameters used.
        /// </summary>
        public string domainParameters;                                             // '06': Object Identifier

        /// <summary>
        /// The public key value of the certificate.
        /// </summary>
        public byte[] publicPoint;                                                  // '86' -> ECC PK | len: 65

        /// <summary>
        /// A unique statement that identifies the public-key certificate holder and, moreover is associated with the public key that is contained in the public-key certificate.
        /// </summary>
        public byte[] certificateHolderReference;                                   // '5F20' CHR | len: 8

        /// <summary>
        /// The effective date of the certificate.
        /// </summary>
        public TimeReal certificateEffectiveDate;                                   // '5F25' start of validity of certificate | len: 4

        /// <summary>
        /// The expiration date of the certificate.
        /// </summary>
        public TimeReal certificateExpirationDate;                                  // '5F24' end of validity of certificate | len: 4

        /// <summary>
        /// Includes at least profile identifier, CAR, CHA, object identifier, PK, CHR, ED, and ExD
        /// </summary>
        public byte[] certificateBody;                                              // '7F4E'

        /// <summary>
        /// Signature of the whole certificate.The scheme and key used are stated in the corresponding issuer certificate.
        /// </summary>
        public byte[] certificateSignature;                                         // '5F37' | len: 64

        internal Certificate_G2(byte[] data)
        {
            this.data = data;

            for (int pos = 0; pos < data.Length; )
            {
                int start = pos;
                uint tag = data[pos];                                                                                           // two byte tag?
                if ((tag & 0x001F) == 0x001F)
                {
                    pos++;
                    if (pos >= data.Length) break;
                    tag = tag * 0x100 + data[pos];
                }
                pos++;
                if (pos >= data.Length) break;

                int length;
                if ((data[pos] & 0x80) == 0x80)
                {
                    int lengthBytes = data[pos] & 0x7F;
                    if (lengthBytes > 4 || lengthBytes > data.Length - pos - 1) break;
                    uint encodedLength = ByteArray.ToUInt32(data, pos + 1, lengthBytes);
                    if (encodedLength > (uint)data.Length) break;
                    length = (int)encodedLength;
                    pos += lengthBytes;
                }
                else length = data[pos];
                pos++;

                if (length > data.Length - pos) break;

                switch (tag)
                {
                    //Certificate
                    case 0x7F21: length = 0; break;
                    case 0x7F4E: certificateBody = ByteArray.Subbyte(data, start, pos + length - start); length = 0; break;

                    //Various
                    case 0x5F29: certificateProfileIdentifier = ByteArray.ToUInt32(data, pos, length); break;
                    case 0x42: certificateAuthorityReference = ByteArray.Subbyte(data, pos, length); break;
                    case 0x5F4C: certificateHolderAuthorisation = ByteArray.Subbyte(data, pos, length); break;

                    //Public key
                    case 0x7F49: length = 0; break;
                    case 0x06: domainParameters = ByteArray.ToObjectIdentifier(data, pos, length); break;
                    case 0x86: publicPoint = ByteArray.Subbyte(data, pos, length); break;

                    //Certificate holder authorization
                    case 0x5F20: certificateHolderReference = ByteArray.Subbyte(data, pos, length); break;
                    case 0x5F25: if (data.Length - pos >= 4) certificateEffectiveDate = ByteArray.ToTimeReal(data, pos); break;
                    case 0x5F24: if (data.Length - pos >= 4) certificateExpirationDate = ByteArray.ToTimeReal(data, pos); break;

                    //Certificate Signature
                    case 0x5F37: certificateSignature = ByteArray.Subbyte(data, pos, length); break;
                }

                pos += length;
            }

        }

        public byte[] ToBytes()
        {
            return data;
        }

    }
}
