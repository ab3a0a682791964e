/*
 * Decodes the 78-byte card holder block: two 36-character name fields at 0 and 36, a four-byte
 * birth date at 72, and a two-character preferred language at 76.
 */
#pragma warning disable 1591


using Valnenix.System;

namespace Valnenix.Files {
    public struct DriverCardHolderIdentification {
        public string cardHolderSurname;
        public string cardHolderFirstNames;
        public DateF cardHolderBirthDate;
        public string cardHolderPreferredLanguage;

        internal DriverCardHolderIdentification(byte[] data) {
            cardHolderSurname = ByteArray.ToString(data, 0, 36);
            cardHolderFirstNames = ByteArray.ToString(data, 36, 36);
            cardHolderBirthDate = ByteArray.ToDateF(data, 72);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 76, 2);
        }
    }
}
