/*
 * Decodes the 143-byte identification payload of a driver card into the issuer, card numbering,
 * validity times and holder details, all at fixed offsets.
 */
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Content of EF_Identification of a Driver Card.
    /// </summary>
    struct DriverCardIdentification
    {
        public byte cardIssuingMemberState;
        public string driverIdentification;
        public string cardReplacementIndex;
        public string cardRenewalIndex;
        public string cardIssuingAuthorityName;
        public TimeReal cardIssueDate;
        public TimeReal cardValidityBegin;
        public TimeReal cardExpiryDate;
        public string cardHolderSurname;
        public string cardHolderFirstNames;
        public DateF cardHolderBirthDate;
        public string cardHolderPreferredLanguage;

        /// <summary>
        /// Each field starts where the previous one ends. The 14-character id at 1 is followed by
        /// one-character indexes at 15 and 16, a 36-byte authority name at 17, and 4-byte times at
        /// 53, 57 and 61. The two 36-byte names sit at 65 and 101, a 4-byte date at 137, and two
        /// language characters at 141, ending at byte 143.
        /// </summary>
        internal DriverCardIdentification(byte[] data)
        {
            // Kept as the raw byte, not decoded.
            cardIssuingMemberState = data[0];
            driverIdentification = ByteArray.ToIA5String(data, 1, 14);
            cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
            cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
            cardHolderSurname = ByteArray.ToString(data, 65, 36);
            cardHolderFirstNames = ByteArray.ToString(data, 101, 36);
            cardHolderBirthDate = ByteArray.ToDateF(data, 137);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 141, 2);
        }
    }
}
