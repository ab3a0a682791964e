namespace Valnenix.Files
{
    using System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion des enregistrements ControlActivityRecord sur la carte de contrôle.
    /// </summary>
    public class ControlActivityRecordCollection : DataModelCollection<ControlActivityRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int controlPointerNewestRecord;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les enregistrements.</param>
        internal ControlActivityRecordCollection(byte[] data)
            : base(data)
        {
            controlPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            int dataPosition = 2;
            while (dataPosition < dataLength)
            {
                if (data[dataPosition] != 0)
                {
                    InnerList.Add(new ControlActivityRecord(ByteArray.Subbyte(data, dataPosition, 46)));
                }
                dataPosition += 46;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public ControlActivityRecord Newest
        { get { return new ControlActivityRecord(RecordInSlot(2, 46, controlPointerNewestRecord)); } }
    }

    /// <summary>
    /// Fichier type "ControlActivityRecord" de la carte de contrôle.
    /// </summary>
    public struct ControlActivityRecord
    {
        /// <summary>Type de contrôle.</summary>
        public byte controlType;
        /// <summary>Horodatage de l'enregistrement.</summary>
        public System.TimeReal controlTime;
        /// <summary>Numéro de la carte contrôlée.</summary>
        public FullCardNumber controlledCardNumber;
        /// <summary>Nation d'immatriculation.</summary>
        public byte vehicleRegistrationNation;
        /// <summary>Numéro d'immatriculation.</summary>
        public string vehicleRegistrationNumber;
        /// <summary>Début de la période de téléchargement.</summary>
        public System.TimeReal downloadPeriodBegin;
        /// <summary>Fin de la période de téléchargement.</summary>
        public System.TimeReal downloadPeriodEnd;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal ControlActivityRecord(byte[] data)
        {
            controlType = data[0];
            controlTime = ByteArray.ToTimeReal(data, 1);
            controlledCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 5, 18));
            vehicleRegistrationNation = data[23];
            vehicleRegistrationNumber = ByteArray.ToString(data, 24, 14);
            downloadPeriodBegin = ByteArray.ToTimeReal(data, 38);
            downloadPeriodEnd = ByteArray.ToTimeReal(data, 42);
        }
    }
}
