namespace Valnenix.Files
{
    using System;
    using Valnenix.System;

    /// <summary>
    /// Information sur l'application de la carte d'atelier.
    /// </summary>
    public class WorkshopCardApplicationIdentification_G1 : DataModel
    {
        /// <summary>Type de carte tachygraphique.</summary>
        public EquipmentType typeOfTachographCardID;
        /// <summary>Version de structure de la carte.</summary>
        public string cardStructureVersion;
        /// <summary>Nombre max d'enregistrements d'événements par type d'événements.</summary>
        public int noOfEventsPerType;
        /// <summary>Nombre max d'enregistrements de défauts par type de défauts.</summary>
        public int noOfFaultsPerType;
        /// <summary>Longueur de la structure d'activité.</summary>
        public int activityStructureLength;
        /// <summary>Nombre d'enregistrements de véhicule stockés sur la carte.</summary>
        public int noOfCardVehicleRecords;
        /// <summary>Nombre d'enregistrements de lieu (CartPlaceRecords) stockés sur la carte.</summary>
        public int noOfCardPlaceRecords;
        /// <summary>Nombre d'enregistrements d'étalonnage stockés sur la carte.</summary>
        public int noOfCalibrationRecords;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal WorkshopCardApplicationIdentification_G1(byte[] data)
            : base(data)
        {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            noOfEventsPerType = ByteArray.ToUInt8(data, 3);
            noOfFaultsPerType = ByteArray.ToUInt8(data, 4);
            activityStructureLength = ByteArray.ToUInt16(data, 5);
            noOfCardVehicleRecords = ByteArray.ToUInt16(data, 7);
            noOfCardPlaceRecords = ByteArray.ToUInt8(data, 9);
            noOfCalibrationRecords = ByteArray.ToUInt8(data, 10);
        }
    }

    /// <summary>
    /// DataModel WorkshopCardApplicationIdentification_G2.
    /// </summary>
    public class WorkshopCardApplicationIdentification_G2 : DataModel
    {
        /// <summary>TypeOfTachographCardId.</summary>
        public EquipmentType typeOfTachographCardID;
        /// <summary>CardStructureVersion.</summary>
        public string cardStructureVersion;
        /// <summary>NoOfEventsPerType.</summary>
        public int noOfEventsPerType;
        /// <summary>NoOfFaultsPerType.</summary>
        public int noOfFaultsPerType;
        /// <summary>ActivityStructureLength.</summary>
        public int activityStructureLength;
        /// <summary>NoOfCardVehicleRecords.</summary>
        public int noOfCardVehicleRecords;
        /// <summary>NoOfCardPlaceRecords.</summary>
        public int noOfCardPlaceRecords;
        /// <summary>NoOfCalibrationRecords.</summary>
        public int noOfCalibrationRecords;
        /// <summary>NoOfGNSSADRecords.</summary>
        public int noOfGNSSADRecords;
        /// <summary>NoOfSpecificConditionRecords.</summary>
        public int noOfSpecificConditionRecords;
        /// <summary>NoOfCardVehicleUnitRecords.</summary>
        public int noOfCardVehicleUnitRecords;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>

        internal WorkshopCardApplicationIdentification_G2(byte[] data)
            : base(data)
        {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            noOfEventsPerType = ByteArray.ToUInt8(data, 3);
            noOfFaultsPerType = ByteArray.ToUInt8(data, 4);
            activityStructureLength = ByteArray.ToUInt16(data, 5);
            noOfCardVehicleRecords = ByteArray.ToUInt16(data, 7);
            noOfCardPlaceRecords = ByteArray.ToUInt16(data, 9);
            noOfCalibrationRecords = ByteArray.ToUInt16(data, 11);
            noOfGNSSADRecords = ByteArray.ToUInt16(data, 13);
            noOfSpecificConditionRecords = ByteArray.ToUInt16(data, 15);
            noOfCardVehicleUnitRecords = ByteArray.ToUInt16(data, 17);
        }
    }

    /// <summary>
    /// DataModel WorkshopCardApplicationIdentification_G2v2.
    /// </summary>
    public class WorkshopCardApplicationIdentification_G2v2 : DataModel
    {
        /// <summary>LengthOfFollowingData.</summary>
        public int lengthOfFollowingData;
        /// <summary>NoOfBorderCrossingRecords.</summary>
        public int noOfBorderCrossingRecords;
        /// <summary>NoOfLoadUnloadRecords.</summary>
        public int noOfLoadUnloadRecords;
        /// <summary>NoOfLoadTypeEntryRecords.</summary>
        public int noOfLoadTypeEntryRecords;
        /// <summary>VuConfigurationLengthRange.</summary>
        public int vuConfigurationLengthRange;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles est instancié l'objet.</param>
        internal WorkshopCardApplicationIdentification_G2v2(byte[] data)
            : base(data)
        {
            lengthOfFollowingData = ByteArray.ToUInt16(data, 0);
            noOfBorderCrossingRecords = ByteArray.ToUInt16(data, 2);
            noOfLoadUnloadRecords = ByteArray.ToUInt16(data, 4);
            noOfLoadTypeEntryRecords = ByteArray.ToUInt16(data, 6);
            vuConfigurationLengthRange = ByteArray.ToUInt16(data, 8);
        }
    }
}
