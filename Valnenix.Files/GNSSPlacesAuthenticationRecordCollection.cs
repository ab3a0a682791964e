/*
 * Reads a raw block into accumulated-driving authentication records. The block holds a 2-byte
 * big-endian pointer to the newest slot, then 5-byte slots of a timestamp and a status byte. Slots
 * whose timestamp equals TimeReal.MinValue are left out of the list. Newest decodes the pointed
 * slot again from the raw bytes, whether or not it was listed.
 */
namespace Valnenix.Files
{
    using global::System.Linq;
    using Valnenix.System;

    /// <summary>
    /// Gère la coollection des enregistrements "GNSS Places Authentication".
    /// </summary>
    public class GNSSPlacesAuthenticationRecordCollection : DataModelCollection<GNSSAuthStatusAccumulatedDrivingRecord>
    {
        /// <summary>Pointeur du dernier enregistrement.</summary>
        public int gnssAuthAccumulatedDrivingPointerNewestRecord;

        internal GNSSPlacesAuthenticationRecordCollection(byte[] data)
            : base(data)
        {
            // A slot index; Newest reads offset 2 + 5 × pointer, so pointer 4 gives bytes 22 to
            // 26.
            gnssAuthAccumulatedDrivingPointerNewestRecord = ByteArray.ToUInt16(data, 0);

            int dataLength = data.Length;
            int dataPosition = 2;

            // The body must be a whole number of 5-byte slots, or Subbyte throws on the short
            // tail.
            while (dataPosition < dataLength)
            {
                var record = new GNSSAuthStatusAccumulatedDrivingRecord(ByteArray.Subbyte(data, dataPosition, 5));
                // An unused slot carries a MinValue timestamp and is skipped, so Count counts only
                // filled slots.
                if (record.entryTime != TimeReal.MinValue)
                {
                    InnerList.Add(record);
                }
                dataPosition += 5;
            }
        }

        /// <summary>Enregistrement le plus récent des autés GNSS.</summary>
        public GNSSAuthStatusAccumulatedDrivingRecord Newest
        { get { return new GNSSAuthStatusAccumulatedDrivingRecord(RecordInSlot(2, 5, this.gnssAuthAccumulatedDrivingPointerNewestRecord)); } }
    }

    /// <summary>GNSS Authentication record.</summary>
    public struct GNSSAuthStatusAccumulatedDrivingRecord
    {
        /// <summary>Time fo the record.</summary>
        public System.TimeReal entryTime;
        /// <summary>Authenticity of the driving status.</summary>
        public PositionAuthenticationStatus authenticationStatus;

        internal GNSSAuthStatusAccumulatedDrivingRecord(byte[] data)
        {
            entryTime = ByteArray.ToTimeReal(data, 0);
            // The status byte is cast without a range check, so an undefined value stays as its
            // raw number in the enum.
            authenticationStatus = (PositionAuthenticationStatus)ByteArray.ToUInt8(data, 4);
        }
    }
}
