namespace Valnenix.Files
{
    using System;
    using Valnenix.System;

    /// <summary>
    /// Information sur l'application de la carte entreprise.
    /// </summary>
    public class CompanyCardApplicationIdentification : DataModel
    {
        /// <summary>Type de carte tachygraphique.</summary>
        public EquipmentType typeOfTachographCardID;
        /// <summary>Version de la structure de la carte.</summary>
        public string cardStructureVersion;
        /// <summary>Nombre maximum d'enregistrements d'activités de la compagnie que peut contenir la carte.</summary>
        public int noOfCompanyActivityRecords;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal CompanyCardApplicationIdentification(byte[] data)
            : base(data)
        {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            noOfCompanyActivityRecords = ByteArray.ToUInt16(data, 3);
        }
    }
}
