namespace Valnenix.Files
{
    using System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion des enregistrements CompanyActivityRecord de la carte entreprise.
    /// </summary>

    public class CompanyActivityRecordCollection : DataModelCollection<CompanyActivityRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int companyPointerNewestRecord;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les enregistrements.</param>

        internal CompanyActivityRecordCollection(byte[] data)
            : base(data)
        {
            companyPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            int dataPosition = 2;
            while (dataPosition < dataLength)
            {
                if (data[dataPosition] != 0)
                {
                    InnerList.Add(new CompanyActivityRecord(ByteArray.Subbyte(data, dataPosition, 46)));
                }
                dataPosition += 46;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public CompanyActivityRecord Newest
        { get { return new CompanyActivityRecord(RecordInSlot(2, 46, companyPointerNewestRecord)); } }
    }
    
    /// <summary>
    ///  Enregistrement stocké sur la carte d'entreprise. Type EF_Company_Activity.
    /// </summary>
    public struct CompanyActivityRecord
    {
        /// <summary>Type d'activité.</summary>
        public CompanyActivityType companyActivityType;
        /// <summary>Date de l'activité.</summary>
        public TimeReal companyActivityTime;
        /// <summary>Numéro de la carte active.</summary>
        public FullCardNumber companyCardNumber;
        /// <summary>Nation d'immatriculation.</summary>
        public byte vehicleRegistrationNation;
        /// <summary>Numéro d'immatriculation.</summary>
        public string vehicleRegistrationNumber;
        /// <summary>Date de début de la plage de téléchargement.</summary>
        public System.TimeReal downloadPeriodBegin;
        /// <summary>Date de fin de la plage de téléchargement.</summary>
        public System.TimeReal downloadPeriodEnd;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraites les valeurs.</param>
        internal CompanyActivityRecord(byte[] data)
        {
            companyActivityType = (CompanyActivityType)data[0];
            companyActivityTime = ByteArray.ToTimeReal(data, 1);
            companyCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 5, 18));
            vehicleRegistrationNation = data[23];
            vehicleRegistrationNumber = ByteArray.ToString(data, 24, 14);
            downloadPeriodBegin = ByteArray.ToTimeReal(data, 38);
            downloadPeriodEnd = ByteArray.ToTimeReal(data, 42);
        }
    }
}
