namespace Valnenix.Files
{
    using Valnenix.System;

    /// <summary>
    /// Gestion de la carte contrôle.
    /// </summary>
    public class ControlCardIdentification : DataModel
    {
        // Variables.
        /// <summary>Nation de l'autorité émettrice de la carte.</summary>
        public byte cardIssuingMemberState;
        /// <summary>Numéro de la carte.</summary>
        public CardNumber cardNumber;
        /// <summary>Autorité émettrice de la carte.</summary>
        public string cardIssuingAuthorityName;
        /// <summary>Date d'émission de la carte.</summary>
        public System.TimeReal cardIssueDate;
        /// <summary>Date du début de validité de la carte.</summary>
        public System.TimeReal cardValidityBegin;
        /// <summary>Date de fin de validité de la carte.</summary>
        public System.TimeReal cardExpiryDate;
        /// <summary>Nom du contrôleur.</summary>
        public string controlBodyName;
        /// <summary>Adresse du contrôleur.</summary>
        public string controlBodyAddress;
        /// <summary>Nom du titulaire de la carte.</summary>
        public string cardHolderSurname;
        /// <summary>Prénom du titulaire de la carte.</summary>
        public string cardHolderFirstNames;
        /// <summary>Langue choisie par le titulaire de la carte.</summary>
        public string cardHolderPreferredLanguage;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal ControlCardIdentification(byte[] data)
            : base(data)
        {
            cardIssuingMemberState = data[0];
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 1, 16));
            cardIssuingAuthorityName = ByteArray.ToString(data, 17, 36);
            cardIssueDate = ByteArray.ToTimeReal(data, 53);
            cardValidityBegin = ByteArray.ToTimeReal(data, 57);
            cardExpiryDate = ByteArray.ToTimeReal(data, 61);
            controlBodyName = ByteArray.ToString(data, 65, 36);
            controlBodyAddress = ByteArray.ToString(data, 101, 36);
            cardHolderSurname = ByteArray.ToString(data, 137, 36);
            cardHolderFirstNames = ByteArray.ToString(data, 173, 36);
            cardHolderPreferredLanguage = ByteArray.ToIA5String(data, 209, 2);
        }
    }
}
