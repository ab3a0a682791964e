namespace Valnenix.Files
{
    using global::System.Linq;
    using global::System.Text;
    using Valnenix.System;

    /// <summary>
    /// Gestion des enregistrements de la liste des enregistrements de la carte d'atelier G1.
    /// </summary>
    public class CalibrationRecordCollection_G1 : DataModelCollection<CalibrationRecord_G1>
    {
        /// <summary>Nombre total d'enregistrements d'étalonnage stockés dans la carte.</summary>
        public int calibrationTotalNumber;
        /// <summary>Pointeur du plus récent enregistrement d'étalonnage stocké.</summary>
        public int calibrationPointerNewestRecord;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont instanciés les enregistrements.</param>

        internal CalibrationRecordCollection_G1(byte[] data)
            : base(data)
        {
            calibrationTotalNumber = ByteArray.ToUInt16(data, 0);
            calibrationPointerNewestRecord = ByteArray.ToUInt8(data, 2);

            // Documents regroupés de tous les enregistrements jusqu'à ce qu'il n'y ait plus de données.
            int dataLength = data.Length;
            int dataPosition = 3;
            while (dataPosition < dataLength)
            {
                if (data[dataPosition] != 0)
                {
                    InnerList.Add(new CalibrationRecord_G1(ByteArray.Subbyte(data, dataPosition, 105)));
                }
                dataPosition += 105;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public CalibrationRecord_G1 Newest
        { get { return new CalibrationRecord_G1(RecordInSlot(3, 105, calibrationPointerNewestRecord)); } }
    }

    /// <summary>Information sur l'étalonnage.</summary>
    public struct CalibrationRecord_G1
    {
        /// <summary>Raison de l'étalonnage.</summary>
        public CalibrationPurpose calibrationPurpose;
        /// <summary>Numéro d'identification du véhicule.</summary>
        public string vehicleIdentificationNumber;
        /// <summary>Nation de létatblissement de l'immatriculation.</summary>
        public byte vehicleRegistrationNation;
        /// <summary>Numéro d'identification du véhicule d'enregistrement de l'enregistrement.</summary>
        public string vehicleRegistrationNumber;
        /// <summary>Caractéristique de constante du véhicule.</summary>
        public ushort wVehicleCharacteristicConstant;
        /// <summary>Constante de l'enregistrement d'équipement.</summary>
        public ushort kConstantOfRecordingEquipment;
        /// <summary>Circonférence du pneumatique.</summary>
        public ushort lTyreCircumference;
        /// <summary>Taille du pneu.</summary>
        public string tyreSize;
        /// <summary>Vitesse autorisée.</summary>
        public byte authorisedSpeed;
        /// <summary>Odomètre.</summary>
        public uint oldOdometerValue;
        /// <summary>Nouvelles valeurs.</summary>
        public uint newOdometerValue;
        /// <summary>Valeur de l'heure.</summary>
        public System.TimeReal oldTimeValue;
        /// <summary>Nouvelles valeurs.</summary>
        public System.TimeReal newTimeValue;
        /// <summary>Prochaine date d'étalonnage.</summary>
        public System.TimeReal nextCalibrationDate;
        /// <summary>Numéro de la pièce VU.</summary>
        public string vuPartNumber;
        /// <summary>Numéro de série de VU.</summary>
        public ExtendedSerialNumber vuSerialNumber;
        /// <summary>Numéro de série du capteur.</summary>
        public ExtendedSerialNumber sensorSerialNumber;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes dont sont extraites les valeurs.</param>
        internal CalibrationRecord_G1(byte[] data)
        {
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 1, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 18);
            vehicleRegistrationNumber = ByteArray.ToString(data, 19, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 33);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 35);
            lTyreCircumference = (ushort)(ByteArray.ToUInt16(data, 37) * 0.125);
            tyreSize = ByteArray.ToIA5String(data, 39, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 54);
            oldOdometerValue = ByteArray.ToUInt24(data, 55);
            newOdometerValue = ByteArray.ToUInt24(data, 58);
            oldTimeValue = ByteArray.ToTimeReal(data, 61);
            newTimeValue = ByteArray.ToTimeReal(data, 65);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 69);
            vuPartNumber = ByteArray.ToIA5String(data, 73, 16);
            vuSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 89, 8));
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 97, 8));
        }
    }

    /// <summary>
    /// Gère la liste des enregistrements des enregistrements d'étalonnages G2.
    /// </summary>
    public class CalibrationRecordCollection_G2 : DataModelCollection<CalibrationRecord_G2>
    {
        // Variables.
        /// <summary>Nombre total d'enregistrements d'étalonnage stockés dans la carte.</summary>
        public int calibrationTotalNumber;
        /// <summary>Pointeur du plus récent enregistrement d'étalonnage stocké.</summary>
        public int calibrationPointerNewestRecord;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>

        internal CalibrationRecordCollection_G2(byte[] data)
            : base(data)
        {
            calibrationTotalNumber = ByteArray.ToUInt16(data, 0);
            calibrationPointerNewestRecord = ByteArray.ToUInt16(data, 2);

            // Documents regroupés de tous les enregistrements jusqu'à ce qu'il n'y ait plus de données.
            int dataLength = data.Length;
            int dataPosition = 4;
            while (dataPosition < dataLength)
            {
                if (data[dataPosition] != 0)
                {
                    InnerList.Add(new CalibrationRecord_G2(ByteArray.Subbyte(data, dataPosition, 178)));
                }
                dataPosition += 178;
            }
        }

        /// <summary>Récupère le document le plus récent.</summary>
        public CalibrationRecord_G2 Newest
        { get { return new CalibrationRecord_G2(RecordInSlot(4, 178, calibrationPointerNewestRecord)); } }
    }

    /// <summary>Information sur l'étalonnage.</summary>
    public struct CalibrationRecord_G2
    {
        /// <summary>Raison de l'étalonnage.</summary>
        public CalibrationPurpose calibrationPurpose;
        /// <summary>Numéro d'identification du véhicule (VIN).</summary>
        public string vehicleIdentificationNumber;
        /// <summary>Nation d'établissement de l'immatriculation.</summary>
        public byte vehicleRegistrationNation;
        /// <summary>Numéro d'identification d'immatriculation du véhicule d'enregistrement de l'enregistrement.</summary>
        public string vehicleRegistrationNumber;
        /// <summary>Caractéristique de constante du véhicule.</summary>
        public ushort wVehicleCharacteristicConstant;
        /// <summary>Constante de l'enregistrement d'équipement.</summary>
        public ushort kConstantOfRecordingEquipment;
        /// <summary>Circonférence du pneumatique.</summary>
        public ushort lTyreCircumference;
        /// <summary>Taille du pneu.</summary>
        public string tyreSize;
        /// <summary>Vitesse autorisée.</summary>
        public byte authorisedSpeed;
        /// <summary>Odomètre.</summary>
        public uint oldOdometerValue;
        /// <summary>Nouvelles valeurs.</summary>
        public uint newOdometerValue;
        /// <summary>Valeur de l'heure.</summary>
        public System.TimeReal oldTimeValue;
        /// <summary>Nouvelles valeurs.</summary>
        public System.TimeReal newTimeValue;
        /// <summary>Prochaine date d'étalonnage.</summary>
        public System.TimeReal nextCalibrationDate;
        /// <summary>Numéro de la pièce VU.</summary>
        public string vuPartNumber;
        /// <summary>Numéro de série de VU.</summary>
        public ExtendedSerialNumber vuSerialNumber;
        /// <summary>Numéro de série du capteur.</summary>
        public ExtendedSerialNumber sensorSerialNumber;
        /// <summary>Numéro de série du capteur GNSS.</summary>
        public ExtendedSerialNumber sensorGNSSSerialNumber;
        /// <summary>Numéro de série du module de surveillance distante.</summary>
        public ExtendedSerialNumber rcmSerialNumber;
        /// <summary>VuAbility.</summary>
        public VUAbility vuAbility;
        /// <summary>SealDataCard.</summary>
        public SealDataCard sealDataCard;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal CalibrationRecord_G2(byte[] data)
        {
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 1, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 18);
            vehicleRegistrationNumber = ByteArray.ToString(data, 19, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 33);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 35);
            lTyreCircumference = (ushort)(ByteArray.ToUInt16(data, 37) * 0.125);
            tyreSize = ByteArray.ToIA5String(data, 39, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 54);
            oldOdometerValue = ByteArray.ToUInt24(data, 55);
            newOdometerValue = ByteArray.ToUInt24(data, 58);
            oldTimeValue = ByteArray.ToTimeReal(data, 61);
            newTimeValue = ByteArray.ToTimeReal(data, 65);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 69);
            vuPartNumber = ByteArray.ToIA5String(data, 73, 16);
            vuSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 89, 8));
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 97, 8));
            sensorGNSSSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 105, 8));
            rcmSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 113, 8));
            vuAbility = (VUAbility)ByteArray.ToUInt8(data, 121);
            sealDataCard = new SealDataCard(ByteArray.Subbyte(data, 122, 56));
        }
    }

    /// <summary>
    /// Gère les enregistrements CalibrationAdditionalDataRecord.
    /// </summary>
    public class CalibrationAdditionalDataRecordCollection : DataModelCollection<CalibrationAdditionalDataRecord>
    {
        // Variables.
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int calibrationPointerNewestRecord;

        /// <summary>Constructeur</summary>
        /// <param name="data">Données brutes à partir desquelles les enregistrements sont extraits.</param>
        internal CalibrationAdditionalDataRecordCollection(byte[] data)
            : base(data)
        {
            calibrationPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            // Documents regroupés de tous les enregistrements jusqu'à ce qu'il n'y ait plus de données.
            int dataLength = data.Length;
            int dataPosition = 2;
            while (dataPosition < dataLength)
            {
                if (data[dataPosition] != 0)
                {
                    InnerList.Add(new CalibrationAdditionalDataRecord(ByteArray.Subbyte(data, dataPosition, 27)));
                }
                    dataPosition += 27;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public CalibrationAdditionalDataRecord Newest
        { get { return new CalibrationAdditionalDataRecord(RecordInSlot(2, 27, calibrationPointerNewestRecord)); } }
    }

    /// <summary>Information sur l'étalonnage.</summary>
    public struct CalibrationAdditionalDataRecord
    {
        /// <summary>Valeur de l'heure.</summary>
        public TimeReal oldTimeValue;
        /// <summary>Numéro d'identification du véhicule (VIN).</summary>
        public string vehicleIdentificationNumber;
        /// <summary>ByDefaultLoadType.</summary>
        public LoadType byDefaultLoadType;
        /// <summary>CalibrationCountry.</summary>
        public byte calibrationCountry;
        /// <summary>CalibrationCountryTimestamp.</summary>
        public System.TimeReal calibrationCountryTimestamp;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes dont sont extraites les valeurs.</param>
        internal CalibrationAdditionalDataRecord(byte[] data)
        {
            oldTimeValue = ByteArray.ToTimeReal(data, 0);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 4, 17);
            byDefaultLoadType = (LoadType)ByteArray.ToUInt8(data, 21);
            calibrationCountry = ByteArray.ToUInt8(data, 22);
            calibrationCountryTimestamp = ByteArray.ToTimeReal(data, 23);
        }
    }
}
