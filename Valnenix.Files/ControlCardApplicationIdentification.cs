namespace Valnenix.Files
{
    using System;
    using Valnenix.System;

    /// <summary>
    /// Information sur l'application de la carte de contrôle.
    /// </summary>
    public class ControlCardApplicationIdentification : DataModel
    {
        // Variables.
        /// <summary>Type de carte tachygraphique.</summary>
        public EquipmentType typeOfTachographCardID;
        /// <summary>Version de structure de la carte.</summary>
        public string cardStructureVersion;
        /// <summary>Nombre maximum d'enregistrements d'activités de contrôle stockés sur la carte.</summary>
        public int noOfControlActivityRecords;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal ControlCardApplicationIdentification(byte[] data)
            : base(data)
        {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            noOfControlActivityRecords = ByteArray.ToUInt16(data, 3);
        }
    }
}
