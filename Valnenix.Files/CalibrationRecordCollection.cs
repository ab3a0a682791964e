/*
 * Holds the calibration records parsed from a buffer of back-to-back 105-byte slots, along with
 * the total count and newest-record pointer supplied by the caller. Records are exposed through
 * the typed indexer, Newest and a typed enumerator.
 */
#pragma warning disable 1591

using System.Collections;

using Valnenix.System;

namespace Valnenix.Files {
    public class CalibrationRecordCollection : CollectionBase {
        public int calibrationTotalNumber;
        public int calibrationPointerNewestRecord;

        internal CalibrationRecordCollection(int calibrationTotalNumber, int calibrationPointerNewestRecord, byte[] data) {
            this.calibrationTotalNumber = calibrationTotalNumber;
            this.calibrationPointerNewestRecord = calibrationPointerNewestRecord;

            for (int position = 0; position < data.Length; position += 105) {
                // A slot whose first byte is zero is skipped, so a 315-byte buffer with an empty
                // middle slot yields two records, at list indexes 0 and 1.
                if (data[position] != 0x00) {
                    InnerList.Add(new CalibrationRecord(ByteArray.Subbyte(data, position, 105)));
                }
            }
        }

        public CalibrationRecordEnumerator GetEnumerator() {
            return new CalibrationRecordEnumerator(this);
        }

        public CalibrationRecord Newest {
            get {
                return this[calibrationPointerNewestRecord];
            }
        }

        public CalibrationRecord this[int index] {
            get {
                return (CalibrationRecord)InnerList[index];
            }
        }
    }
}
