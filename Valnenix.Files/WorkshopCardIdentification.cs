namespace Valnenix.Files
{
    using Valnenix.System;

    /// <summary>
    /// Information sur la carte d'atelier.
    /// </summary>
    public class WorkshopCardIdentification : DataModel
    {
        /// <summary>Nation de l'émetteur de la carte.</summary>
        public byte cardIssuingMemberState;
        /// <summary>Numéro de la carte.</summary>
        public CardNumber cardNumber;
        /// <summary>Autorité émettrice.</summary>
        public string cardIssuingAuthorityName;
        /// <summary>Date d'émission de la carte.</summary>
        public System.TimeReal cardIssueDate;
        /// <summary>Date du début de validité de la carte.</summary>
        public System.TimeReal cardValidityBegin;
        /// <summary>Date de fin de validité de la carte.</summary>
        public System.TimeReal cardExpiryDate;
        /// <summary>Nom de l'atelier.</summary>
        public string workshopName;
        /// <summary>Adresse de l'atelier.</summary>
        public string workshopAddress;
        /// <summary>Nom du titulaire de la carte.</summary>
        public string cardHolderSurname;
        /// <summary>Prénom du titulaire de la carte.</summary>
        public string cardHolderFirstNames;
        /// <summary>Langue préférée pour le titulaire de la carte.</summary>
        public string cardHolderPreferredLanguage;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les valeurs.</param>
        internal WorkshopCardIdentification(byte[] data)
            : base(data)
        {
            cardIssuingMemberState = data[0];
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 1, 16));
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
