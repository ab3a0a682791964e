/*
 * Parses a block of daily activity records stored as a ring buffer. A 4-byte header holds the
 * offsets of the oldest and newest records, and the record bytes follow. The constructor rotates
 * the ring so the oldest record sits at offset 0. It then walks record by record using each
 * record's own length field, stopping at the newest offset, at an invalid record or at the end.
 * GetActivityDailyRecord is the bounds-checked reader shared by that walk, Newest and Oldest.
 */
using System.Linq;
using Valnenix.System;

namespace Valnenix.Files;
public class ActivityDailyRecordCollection : DataModelCollection<ActivityDailyRecord> {
    public int activityPointerOldestRecord;
    public int activityPointerNewestRecord;
    public byte[] activityDailyRecords;
    internal ActivityDailyRecordCollection(byte[] data)
        :base(data){
        activityPointerOldestRecord = data.ToUInt16(0);
        activityPointerNewestRecord = data.ToUInt16(2);
        int len = data.Length - 4;
        activityDailyRecords = data.Subbyte(4, len);

        // If oldest was not at start of buffer..
        if (activityPointerOldestRecord > 0 && activityPointerOldestRecord < len) {
            // Rotate buffer to make it start from oldest
            activityDailyRecords = activityDailyRecords.Subbyte(activityPointerOldestRecord, len - activityPointerOldestRecord).
                Concat(activityDailyRecords.Subbyte(0, activityPointerOldestRecord));
            // And update pointers accordingly
            activityPointerNewestRecord = (activityPointerNewestRecord - activityPointerOldestRecord + len) % len;
            activityPointerOldestRecord = 0;
        }
        //Construct list of items
        int p = activityPointerOldestRecord;
        // If oldest is at or beyond len, no rotation takes place and nothing is added. Each step
        // advances at least 12 bytes, because smaller lengths give null, so the walk ends even
        // when the newest offset is never hit.
        while (p >= 0 && p + 4 <= len) {
            ActivityDailyRecord rec = GetActivityDailyRecord(p);
            if (rec == null) {
                break;
            }
            InnerList.Add(rec);
            if (p == activityPointerNewestRecord) break;
            p += rec.activityRecordLength;
        }
    }
    public ActivityDailyRecord Newest {
        get {
            return GetActivityDailyRecord(activityPointerNewestRecord);
        }
    }
    public ActivityDailyRecord Oldest {
        get {
            return GetActivityDailyRecord(activityPointerOldestRecord);
        }
    }
    /// <summary>Searches for the index of the specified TimeReal date.</summary>
    public int IndexOf(TimeReal date) {
        // Scans the list in walked order, oldest first, and returns the first match or -1.
        for (int i = 0; i < this.InnerList.Count; i++) {
            if (this.InnerList[i].activityRecordDate == date) {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Returns null instead of throwing in three cases: the 4 length bytes would pass the buffer
    /// end, the length read at pointer + 2 is below the 12 fixed bytes, or the record would overrun
    /// the buffer.
    /// </summary>
    private ActivityDailyRecord GetActivityDailyRecord(int pointer) {
        if (pointer < 0 || pointer + 4 > activityDailyRecords.Length) {
            return null;
        }
        int size = activityDailyRecords.ToUInt16(pointer + 2);
        if (size < 12 || pointer + size > activityDailyRecords.Length) {
            return null;
        }
        return new ActivityDailyRecord(activityDailyRecords.Subbyte(pointer, size));
    }
}
public class ActivityDailyRecord {
    public int activityPreviousRecordLength;
    public int activityRecordLength;
    public TimeReal activityRecordDate;
    public string activityDailyPresenceCounter;
    public int activityDayDistance; // km
    private byte[] activityChangeInfo;
    // 2 Bytes - Activity Previous Record Length
    // 2 Bytes - Activity Record Length
    // 4 Bytes - Activity Record Date
    // 2 Bytes - Activity Daily Presence Counter
    // 2 Bytes - Activity Day Distance
    // no. of bytes - Activity Change Info
    internal ActivityDailyRecord(byte[] data) {
        activityPreviousRecordLength = data.ToUInt16(0);
        activityRecordLength = data.ToUInt16(2);
        activityRecordDate = data.ToTimeReal(4).Date;
        activityDailyPresenceCounter = data.ToBCDString(8, 2);
        activityDayDistance = data.ToUInt16(10);
        activityChangeInfo = data.Subbyte(12, data.Length - 12);
    }
    public ActivityChangeInfoCollection ActivityChangeInfos {
        get {
            // Each change entry takes two bytes after the 12-byte header, so a record length of 20
            // gives 4 entries. A new collection is built on every read.
            return new ActivityChangeInfoCollection((this.activityRecordLength - 12) / 2, this.activityRecordDate, this.activityChangeInfo);
        }
    }
}
