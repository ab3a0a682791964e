namespace Valnenix.Files
{
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion du numéro de carte
    /// </summary>
    public struct CardNumber
    {
        /// <summary>Numéro de carte.</summary>
        private string cardNumber;
        /// <summary>Identification du titulaire.</summary>
        public string driverIdentification;
        /// <summary>Identification du propriétaire.</summary>
        public string ownerIdentification;
        /// <summary>Index de consécution.</summary>
        public string cardConsecutiveIndex;
        /// <summary>Index de remplacement.</summary>
        public string cardReplacementIndex;
        /// <summary>Index de renouvellement.</summary>
        public string cardRenewalIndex;

        internal CardNumber(byte[] data)
        {
            cardNumber = ByteArray.ToIA5String(data, 0, 16);
            driverIdentification = ByteArray.ToIA5String(data, 0, 14);
            ownerIdentification = ByteArray.ToIA5String(data, 0, 13);
            cardConsecutiveIndex = ByteArray.ToIA5String(data, 13, 1);
            cardReplacementIndex = ByteArray.ToIA5String(data, 14, 1);
            cardRenewalIndex = ByteArray.ToIA5String(data, 15, 1);
        }

        /// <summary>Convertion en string.</summary>
        /// <returns>Numéro de la carte.</returns>
        public override string ToString()
        {
            return cardNumber;
        }
    }

    /// <summary>
    /// Gestion du numéro de carte VU.
    /// </summary>
    public struct FullCardNumber
    {
        /// <summary>Données brutes.</summary>
        private byte[] data;
        /// <summary>Type de carte.</summary>
        public EquipmentType cardType;
        /// <summary>Etat membre émetteur de la carte.</summary>
        public byte cardIssuingMemberState;
        /// <summary>Numéro de carte.</summary>
        public CardNumber cardNumber;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Valeurs dont sont extraites les valeurs.</param>

        internal FullCardNumber(byte[] data)
        {
            this.data = data;
            cardType = (EquipmentType)data[0];
            cardIssuingMemberState = data[1];
            cardNumber =  new CardNumber(ByteArray.Subbyte(data,2,16));
        }

        public static bool IsNullCard(FullCardNumber value)
        {
            byte[] nullValues = new byte[2] { 0, 255 };
            return nullValues.Contains(value.data[0]) && nullValues.Contains(value.data[1]);
        }
    }

    /// <summary>
    /// Gestion du numéro de carte VU plus génération.
    /// </summary>
    public struct FullCardNumberAndGeneration
    {
        /// <summary>Données brutes.</summary>
        private byte[] data;
        /// <summary>Type de carte.</summary>
        public EquipmentType cardType;
        /// <summary>Etat membre émetteur de la carte.</summary>
        public byte cardIssuingMemberState;
        /// <summary>Numéro de carte.</summary>
        public CardNumber cardNumber;
        /// <summary>Génération.</summary>
        public Generation generation;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Valeurs dont sont extraites les valeurs.</param>
        internal FullCardNumberAndGeneration(byte[] data)
        {
            this.data = data;
            cardType = (EquipmentType)data[0];
            cardIssuingMemberState = data[1];
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 2, 16));
            generation = (Generation)data[18];
        }

        public static bool IsNullCard(FullCardNumberAndGeneration value)
        {
            byte[] nullValues = new byte[2] { 0, 255 };
            return nullValues.Contains(value.data[0]) && nullValues.Contains(value.data[1]) && nullValues.Contains(value.data[18]);
        }
    }
}
