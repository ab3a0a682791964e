/*
 * Decodes the 211-byte identification payload of a workshop card into the issuer, card numbering,
 * validity times, workshop name and address, and holder names, all at fixed offsets.
 */
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Content of EF_Identification of a Workshop Card.
    /// </summary>
    struct WorkshopCardIdentification
    {
        public byte cardIssuingMemberState;
        public string ownerIdentification;
        public string cardConsecutiveIndex;
        public string cardReplacementIndex;
        public string cardRenewalIndex;
        public string cardIssuingAuthorityName;
        public TimeReal cardIssueDate;
        public TimeReal cardValidityBegin;
        public TimeReal cardExpiryDate;
        public string workshopName;
        public string workshopAddress;
        public string cardHolderSurname;
        public string cardHolderFirstNames;
        public string cardHolderPreferredLanguage;

        /// <summary>
        /// The 13-character owner id at 1 is followed by three one-character indexes at 14, 15 and
        /// 16, and a 36-byte authority name at 17. Three 4-byte times sit at 53, 57 and 61,
        /// followed by four 36-byte texts at 65, 101, 137 and 173. Two language characters at 209
        /// end the payload at byte 211, and there is no birth date.
        /// </summary>
        internal WorkshopCardIdentification(byte[] data)
        {
            // Kept as the raw byte, not decoded.
            cardIssuingMemberState = data[0];
            ownerIdentification = ByteArray.ToIA5String(data, 1, 13);
            cardConsecutiveIndex = ByteArray.ToIA5String(data, 14, 1);
            cardReplacementIndex = ByteArray.ToIA5String(data, 15, 1);
            cardRenewalIndex = ByteArray.ToIA5String(data, 16, 1);
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
            workshopName = ByteArray.ToString(data, 65, 36);
            workshopAddress = ByteArray.ToString(data, 101, 36);
            cardHolderSurname = ByteArray.ToString(data, 137, 36);
            cardHolderFirstNames = ByteArray.ToString(data, 173, 36);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 209, 2);
        }
    }
}
