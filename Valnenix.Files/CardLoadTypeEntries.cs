namespace Valnenix.Files
{
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion des CardLoadTypeEntryRecord.
    /// </summary>
    public class CardLoadTypeEntriesRecordCollection : DataModelCollection<CardLoadTypeEntryRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
       
        public int loadTypeEntryPointerNewestRecord;

        /// <summary>Constructeur</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les enregistrements.</param>

        internal CardLoadTypeEntriesRecordCollection(byte[] data)
            : base(data)
        {
            loadTypeEntryPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            int dataPosition = 2;

            while (dataPosition < dataLength)
            {
                var record = new CardLoadTypeEntryRecord(ByteArray.Subbyte(data, dataPosition, 5));
                if (record.timeStamp != TimeReal.MinValue)
                {
                    InnerList.Add(record);
                }
                dataPosition += 5;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public CardLoadTypeEntryRecord Newest
        { get { return new CardLoadTypeEntryRecord(RecordInSlot(2, 5, this.loadTypeEntryPointerNewestRecord)); } }
    }

    /// <summary>
    /// DataModel CardLoadTypeEntryRecord.
    /// </summary>
    public struct CardLoadTypeEntryRecord
    {
        /// <summary>TimeStamp.</summary>
        public System.TimeReal timeStamp;
        /// <summary>LoadTypeEntered.</summary>
        public LoadType loadTypeEntered;

        /// <summary>Constructeur</summary>
        /// <param name="data">Données dont sont extraites les valeurs.</param>
        internal CardLoadTypeEntryRecord(byte[] data)
        {
            timeStamp = ByteArray.ToTimeReal(data, 0);
            loadTypeEntered = (LoadType)ByteArray.ToUInt8(data, 4);
        }
    }
}
