namespace Valnenix.Files
{
    using Valnenix.System;

    /// <summary>
    /// Information sur la carte d'entreprise.
    /// </summary>
    public class CompanyCardIdentification : DataModel
    {
        /// <summary>Nation émettrice de la carte.</summary>
        public byte cardIssuingMemberState;
        /// <summary>Numéro d'identification de la carte.</summary>
        public CardNumber cardNumber;
        /// <summary>Nom de l'autorité émettrice de la carte.</summary>
        public string cardIssuingAuthorityName;
        /// <summary>Date d'émission.</summary>
        public System.TimeReal cardIssueDate;
        /// <summary>Date du début de validité.</summary>
        public System.TimeReal cardValidityBegin;
        /// <summary>Date de fin de validité.</summary>
        public System.TimeReal cardExpiryDate;
        /// <summary>Nom de l'entreprise.</summary>
        public string companyName;
        /// <summary>Adresse de l'entreprise.</summary>
        public string companyAddress;
        /// <summary>Langue préférée du titulaire de la carte.</summary>
        public string cardHolderPreferredLanguage;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal CompanyCardIdentification(byte[] data)
            : base(data)
        {
            cardIssuingMemberState = data[0];
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 1, 16));
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
            companyName = ByteArray.ToString(data, 65, 36);
            companyAddress = ByteArray.ToString(data, 101, 36);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 137, 2);
        }
    }
}
