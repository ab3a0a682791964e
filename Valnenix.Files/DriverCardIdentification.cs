/*
 * Decodes the card identification block at fixed offsets: an issuing state byte, a 16-byte card
 * number at 1 and a 36-byte authority name at 17. Three times follow at 53, 57 and 61, then a
 * 36-byte surname and first names, a birth date at 137 and a 2-character language at 141. The
 * block needs at least 143 bytes.
 */
using Valnenix.System;

namespace Valnenix.Files;

public class DriverCardIdentification : DataModel {
    public byte cardIssuingMemberState;
    public CardNumber cardNumber;
    public string cardIssuingAuthorityName;
    public TimeReal cardIssueDate;
    public TimeReal cardValidityBegin;
    public TimeReal cardExpiryDate;
    public string cardHolderSurname;
    public string cardHolderFirstNames;
    public DateF cardHolderBirthDate;
    public string cardHolderPreferredLanguage;
    internal DriverCardIdentification(byte[] data)
        : base(data) {
        cardIssuingMemberState = data[0];
        cardNumber = new CardNumber(data.Subbyte(1, 16));
        cardIssuingAuthorityName = data.ToString(17, 36);
        cardIssueDate = data.ToTimeReal(53);
        cardValidityBegin = data.ToTimeReal(57);
        cardExpiryDate = data.ToTimeReal(61);
        cardHolderSurname = data.ToString(65, 36);
        cardHolderFirstNames = data.ToString(101, 36);
        cardHolderBirthDate = data.ToDateF(137);
        cardHolderPreferredLanguage = data.ToIA5String(141, 2);
    }
}
