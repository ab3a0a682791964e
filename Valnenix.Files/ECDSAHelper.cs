/*
 * Maps a domain-parameter OID string to a signature algorithm name and an expected signature
 * length. Both methods accept the same six OIDs and throw ArgumentException for any other string,
 * including null, since null matches no case label.
 */
using System;

namespace Valnenix.Files
{
    internal sealed class ECDSAHelper
    {
        public static string GetSignatureHashAlgorithm(string domainParameters)
        {
            switch (domainParameters)
            {
                case "1.3.36.3.3.2.8.1.1.7":
                    return "SHA-256withECDSA";
                case "1.3.36.3.3.2.8.1.1.11":
                    return "SHA-384withECDSA";
                case "1.3.36.3.3.2.8.1.1.13":
                    return "SHA-512withECDSA";
                case "1.2.840.10045.3.1.7":
                    return "SHA-256withECDSA";
                case "1.3.132.0.34":
                    return "SHA-384withECDSA";
                case "1.3.132.0.35":
                    return "SHA-512withECDSA";
            }
            throw new ArgumentException(string.Format("Invalid value of {0}.", domainParameters, "domainParameters"));
        }

        /// <summary>
        /// The length cannot be derived from the algorithm name alone. Two OIDs that both map to
        /// SHA-512withECDSA return 128 and 132.
        /// </summary>
        public static int GetSignatureLength(string domainParameters)
        {
            switch (domainParameters)
            {
                case "1.3.36.3.3.2.8.1.1.7":
                    return 64;
                case "1.3.36.3.3.2.8.1.1.11":
                    return 96;
                case "1.3.36.3.3.2.8.1.1.13":
                    return 128;
                case "1.2.840.10045.3.1.7":
                    return 64;
                case "1.3.132.0.34":
                    return 96;
                case "1.3.132.0.35":
                    return 132;
            }
            throw new ArgumentException(string.Format("Invalid value of {0}.", domainParameters, "domainParameters"));
        }
    }
}
