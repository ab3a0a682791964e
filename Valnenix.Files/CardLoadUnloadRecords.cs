/*
 * Reads a raw card file of load and unload records: a two-byte pointer to the newest record, then
 * fixed 20-byte slots, each decoded by the CardLoadUnloadRecord constructor. Slots whose timestamp
 * equals TimeReal.MinValue are skipped, so the list holds only filled slots in the order they are
 * stored. Newest ignores that list and rebuilds the slot the pointer names through RecordInSlot,
 * using the same 2-byte header and 20-byte slot size.
 */
namespace Valnenix.Files
{
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion de la collection des CardLoadUnloadRecord.
    /// </summary>
    public class CardLoadUnloadRecordCollection : DataModelCollection<CardLoadUnloadRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int loadUnloadPointerNewestRecord;

        /// <summary>Constructeur</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les enregistrements.</param>
        internal CardLoadUnloadRecordCollection(byte[] data)
            : base(data)
        {
            // The pointer is read here but only used by Newest; the loop below does not depend on
            // it.
            loadUnloadPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            // Slots start right after the two pointer bytes, at offset 2.
            int dataPosition = 2;

            while (dataPosition < dataLength)
            {
                var record = new CardLoadUnloadRecord(ByteArray.Subbyte(data, dataPosition, 20));
                // A slot with the minimum timestamp counts as empty and is left out.
                if (record.timeStamp != TimeReal.MinValue)
                {
                    InnerList.Add(record);
                }
                // The position moves on by one slot whether or not the record was kept.
                dataPosition += 20;
            }
        }

        /// <summary>Document le plus récent.</summary>
        public CardLoadUnloadRecord Newest
        { get { return new CardLoadUnloadRecord(RecordInSlot(2, 20, this.loadUnloadPointerNewestRecord)); } }
    }

    /// <summary>CardLoadUnloadRecord</summary>
    public struct CardLoadUnloadRecord
    {
        /// <summary>TimeStamp</summary>
        public System.TimeReal timeStamp;
        /// <summary>OperationType</summary>
        public OperationType operationType;
        /// <summary>GnssPlaceAuthRecordTimestamp</summary>
        public System.TimeReal gnssPlaceAuthRecordTimestamp;
        /// <summary>GnssPlaceAuthRecordAccuracy</summary>
        public decimal gnssPlaceAuthRecordAccuracy;
        /// <summary>GnssPlaceAuthRecordGeoCoordinates</summary>
        public System.GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;
        /// <summary>AuthenticationStatus</summary>
        public PositionAuthenticationStatus authenticationStatus;
        /// <summary>VehicleOdometerValue</summary>
        public uint vehicleOdometerValue;

        /// <summary>Constructeur</summary>
        /// <param name="data">Données dont sont extraites les valeurs.</param>
        internal CardLoadUnloadRecord(byte[] data)
        {
            timeStamp = ByteArray.ToTimeReal(data, 0);
            operationType = (OperationType)ByteArray.ToUInt8(data, 4);
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 5);
            // Accuracy is stored in tenths, so a raw byte of 25 gives 2.5.
            gnssPlaceAuthRecordAccuracy = ((decimal)ByteArray.ToUInt8(data, 9)) / 10;
            // The coordinates take bytes 10 to 15, which is why the status byte sits at 16.
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 10);
            authenticationStatus = (PositionAuthenticationStatus)ByteArray.ToUInt8(data, 16);
            // The three-byte odometer at offset 17 ends exactly at byte 20, the slot size.
            vehicleOdometerValue = ByteArray.ToUInt24(data, 17);
        }
    }
}
