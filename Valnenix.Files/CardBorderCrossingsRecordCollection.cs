/*
 * Reads a raw block into border-crossing records: a 2-byte big-endian pointer to the newest slot,
 * then a run of 17-byte slots. Each slot is decoded into a CardBorderCrossingRecord, and slots
 * whose timestamp equals TimeReal.MinValue are left out. The list therefore holds only filled
 * slots, in storage order. Newest does not use that list: it decodes the slot the pointer names
 * again from the raw bytes kept by the base class.
 */
namespace Valnenix.Files
{
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gestion de la collection des enregistrements CardBorderCrossingRecord.
    /// </summary>
    public class CardBorderCrossingsRecordCollection : DataModelCollection<CardBorderCrossingRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int borderCrossingPointerNewestRecord;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles les enregistrements sont extraits.</param>
        internal CardBorderCrossingsRecordCollection(byte[] data)
            : base(data)
        {
            // The pointer is a slot index, not a byte offset; Newest turns it into offset 2 + 17 ×
            // pointer, so pointer 3 reads bytes 53 to 69.
            borderCrossingPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            int dataPosition = 2;

            // The body must be a whole number of 17-byte slots; a shorter tail makes Subbyte throw
            // from Buffer.BlockCopy.
            while (dataPosition < dataLength)
            {
                var record = new CardBorderCrossingRecord(ByteArray.Subbyte(data, dataPosition, 17));
                // A MinValue timestamp marks an unused slot, so Count gives the filled slots, not
                // the slots the block holds.
                if (record.gnssPlaceAuthRecordTimestamp != TimeReal.MinValue)
                {
                    InnerList.Add(record);
                }
                dataPosition += 17;
            }
        }

        /// <summary>Récupère le document le plus récent.</summary>
        public CardBorderCrossingRecord Newest
        { get { return new CardBorderCrossingRecord(RecordInSlot(2, 17, this.borderCrossingPointerNewestRecord)); } }
    }

    /// <summary>
    /// CardBorderCrossingRecord.
    /// </summary>
    public struct CardBorderCrossingRecord
    {
        /// <summary>CountryLeft.</summary>
        public byte countryLeft;
        /// <summary>CountryEntered.</summary>
        public byte countryEntered;
        /// <summary>GnssPlaceAuthRecordTimestamp.</summary>
        public System.TimeReal gnssPlaceAuthRecordTimestamp;
        /// <summary>GnssPlaceAuthRecordAccuracy.</summary>
        public decimal gnssPlaceAuthRecordAccuracy;
        /// <summary>GnssPlaceAuthRecordGeoCoordinates.</summary>
        public System.GeoCoordinates gnssPlaceAuthRecordGeoCoordinates;
        /// <summary>AuthenticationStatus.</summary>
        public PositionAuthenticationStatus authenticationStatus;
        /// <summary>VehicleOdometerValue.</summary>
        public uint vehicleOdometerValue;

        /// <summary>Constructeur.</summary>
        /// <param name="data">Données brutes à partir desquelles sont extraits les données.</param>
        internal CardBorderCrossingRecord(byte[] data)
        {
            // Layout of the 17 bytes: two country bytes, a 4-byte timestamp, one accuracy byte, 6
            // bytes of coordinates, one status byte, then a 3-byte odometer.
            countryLeft = ByteArray.ToUInt8(data, 0);
            countryEntered = ByteArray.ToUInt8(data, 1);
            gnssPlaceAuthRecordTimestamp = ByteArray.ToTimeReal(data, 2);
            // The byte holds tenths, so 25 becomes 2.5.
            gnssPlaceAuthRecordAccuracy = ((decimal)ByteArray.ToUInt8(data, 6)) / 10;
            gnssPlaceAuthRecordGeoCoordinates = ByteArray.ToGeoCoordinates(data, 7);
            authenticationStatus = (PositionAuthenticationStatus)ByteArray.ToUInt8(data, 13);
            // Bytes 14 to 16 are the last three of the record, read big-endian.
            vehicleOdometerValue = ByteArray.ToUInt24(data, 14);
        }
    }
}
