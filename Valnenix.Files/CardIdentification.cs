/*
 * Decodes the card identification block: one member-state byte at 0, a 16-byte card number at 1, a
 * 36-character authority name at 17, and three four-byte time values at 53, 57 and 61, so the
 * block spans 65 bytes.
 */
#pragma warning disable 1591


using Valnenix.System;

namespace Valnenix.Files {
    public struct CardIdentification {
        public byte cardIssuingMemberState;
        public CardNumber cardNumber;
        public string cardIssuingAuthorityName;
        public TimeReal cardIssueDate;
        public TimeReal cardValidityBegin;
        public TimeReal cardExpiryDate;

        internal CardIdentification(byte[] data) {
            cardIssuingMemberState = data[0];
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 1, 16));
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
        }
    }
}
