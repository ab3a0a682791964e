/*
 * Walks the variable-length records in a circular byte buffer, from the oldest pointer to the
 * newest, yielding each one as an ActivityDailyRecord. The two bytes at offset 2 of each record
 * give its full length. MoveNext steps by that length, and GetActivityDailyRecord slices that many
 * bytes. The current field is -1 until the first MoveNext and again after Reset, and Current
 * throws while it is -1.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;

using Valnenix.System;

namespace Valnenix.Files {
    public class ActivityDailyRecordEnumerator : IEnumerator {
        private int activityPointerOldestRecord;
        private int activityPointerNewestRecord;
        private byte[] activityDailyRecords;
        private byte[] cyclicRecords; // the buffer twice over: a record may run on from its end to its start

        private int current = -1;

        internal ActivityDailyRecordEnumerator(int activityPointerOldestRecord, int activityPointerNewestRecord, byte[] activityDailyRecords) {
            this.activityPointerOldestRecord = activityPointerOldestRecord;
            this.activityPointerNewestRecord = activityPointerNewestRecord;
            this.activityDailyRecords = activityDailyRecords;
            this.cyclicRecords = ByteArray.Concat(activityDailyRecords, activityDailyRecords);
        }

        object IEnumerator.Current {
            get {
                return this.Current;
            }
        }

        public ActivityDailyRecord Current {
            get {
                if (current == -1) {
                    throw new IndexOutOfRangeException("Enumerator not started.");
                }

                return this.GetActivityDailyRecord(current);
            }
        }

        public bool MoveNext() {
            // Tested before advancing, so the record at the newest pointer is still yielded and
            // the next call ends the walk.
            if (current == activityPointerNewestRecord) {
                return false;
            }

            if (current == -1) {
                // A zero length at the oldest pointer means no records, so nothing is yielded.
                if (ByteArray.ToUInt16(cyclicRecords, activityPointerOldestRecord + 2) == 0) {
                    return false;
                }
                current = activityPointerOldestRecord;
            } else {
                int recordLength = ByteArray.ToUInt16(cyclicRecords, current + 2);
                // Example: with a 100-byte buffer, current 90 and length 20, the next record
                // starts at 10.
                current = (current + recordLength) % activityDailyRecords.Length;
            }

            return true;
        }

        public void Reset() {
            current = -1;
        }

        private ActivityDailyRecord GetActivityDailyRecord(int pointer) {
            int recordLength = ByteArray.ToUInt16(cyclicRecords, pointer + 2);
            if (recordLength == 0) {
                return null;
            }
            return new ActivityDailyRecord(ByteArray.Subbyte(cyclicRecords, pointer, recordLength));
        }
    }
}
