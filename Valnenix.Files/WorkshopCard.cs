/*
 * Reads a workshop card file's contents through one DataController and exposes identification
 * fields, the time of the latest recorded activity, and download filenames. Identification and
 * activity data are fetched lazily by file ID, preferring occurrence 2 and falling back to
 * occurrence 0, then cached in private fields. Each identification property returns a fixed
 * fallback when no identification data is found: a minimum, maximum, null or empty value.
 */
using System;
using System.Collections.Generic;
using Valnenix.System;

namespace Valnenix.Files
{
    public class WorkshopCard
    {
        /// <summary>
        /// Built once in the constructor; every data lookup in this class goes through it.
        /// </summary>
        private readonly DataController dataController;
        /// <summary>
        /// Both cache fields stay null until first read, and stay null if neither occurrence is
        /// found, so in that case the lookup repeats on each access.
        /// </summary>
        private ActivityDailyRecordCollection activityDailyRecords;
        private WorkshopCardIdentification workshopCardIdentification;

        internal WorkshopCard(FileContents contents)
        {
            this.dataController = new DataController(Types.WorkshopCard, contents);
        }

        #region Public properties

        public CardNumber CardNumber
        {
            get => this.WorkshopCardIdentification == null
                ? default
                : this.WorkshopCardIdentification.cardNumber;
        }

        public TimeReal CardValidityBegin
        {
            get => this.WorkshopCardIdentification == null
                ? TimeReal.MinValue
                : this.WorkshopCardIdentification.cardValidityBegin;
        }

        /// <summary>
        /// Falls back to TimeReal.MaxValue while CardValidityBegin falls back to MinValue, so
        /// without identification data the validity window spans the whole TimeReal range.
        /// </summary>
        public TimeReal CardExpiryDate
        {
            get => this.WorkshopCardIdentification == null
                ? TimeReal.MaxValue
                : this.WorkshopCardIdentification.cardExpiryDate;
        }

        public string CardHolderFirstNames
        {
            get => this.WorkshopCardIdentification == null
                ? null
                : this.WorkshopCardIdentification.cardHolderFirstNames;
        }

        public string CardHolderSurname
        {
            get => this.WorkshopCardIdentification == null
                ? null
                : this.WorkshopCardIdentification.cardHolderSurname;
        }

        public string WorkshopName
        {
            get => this.WorkshopCardIdentification == null
                ? null
                : this.WorkshopCardIdentification.workshopName;
        }

        public string WorkshopAddress
        {
            get => this.WorkshopCardIdentification == null
                ? null
                : this.WorkshopCardIdentification.workshopAddress;
        }

        public string CardIssuingMemberStateAlpha
        {
            // Empty string rather than null; case 1 of GetFilename calls PadRight on this value
            // directly.
            get => this.WorkshopCardIdentification == null
                ? ""
                : NationAlpha.GetNationAlpha(this.WorkshopCardIdentification.cardIssuingMemberState);
        }

        public TimeReal LastActivity
        {
            get
            {
                ActivityDailyRecord activityDailyRecord = this.ActivityDailyRecords?.Newest;
                if (activityDailyRecord == null)
                {
                    return TimeReal.MinValue;
                }
                if (activityDailyRecord.ActivityChangeInfos.Count == 0)
                {
                    return activityDailyRecord.activityRecordDate;
                }
                // Starts from the record date and moves later only on a strict >, so a change time
                // at or before the date never replaces it. With a midnight record date and changes
                // stamped 08:00 and 17:30, the result is the 17:30 stamp.
                TimeReal lastActivity = activityDailyRecord.activityRecordDate;
                foreach (ActivityChangeInfo activityChangeInfo in activityDailyRecord.ActivityChangeInfos)
                {
                    if (activityChangeInfo.time > lastActivity)
                    {
                        lastActivity = activityChangeInfo.time;
                    }
                }
                return lastActivity;
            }
        }

        #endregion

        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return this.dataController.GetDataModel(fileID, fileOccurrence);
        }


        /// <summary>
        /// Returns null for any namingConvention other than 0, 1 or 2, so callers must check the
        /// result.
        /// </summary>
        public string GetFilename(DateTime downloadDate, int namingConvention)
        {
            List<string> filename = new List<string>();
            switch (namingConvention)
            {
                // tacho specifications
                case 0:
                    filename.Add("C");
                    filename.Add(downloadDate.ToString("yyyyMMdd"));
                    filename.Add(downloadDate.ToString("HHmm"));
                    // use initial of first name and surname
                    filename.Add(string.IsNullOrEmpty(this.CardHolderFirstNames) ? "" : this.CardHolderFirstNames.Substring(0, 1));
                    // string.Join treats a null surname as empty, which leaves two adjacent
                    // underscores rather than failing. The pattern is
                    // C_yyyyMMdd_HHmm_initial_surname_cardnumber.ddd.
                    filename.Add(CardHolderSurname?.TrimEnd());
                    filename.Add(CardNumber.ToString());
                    return string.Join("_", filename.ToArray()) + ".ddd";
                // Regulation
                case 1:
                    // Pads the nation code to three characters with underscores, so "B" becomes
                    // "B__" and a missing code becomes "___". The parts are then joined with no
                    // separator.
                    filename.Add(CardIssuingMemberStateAlpha.PadRight(3, '_'));
                    filename.Add(CardNumber.ownerIdentification);
                    filename.Add(downloadDate.ToString("yyMMddHHmm"));
                    return string.Join("", filename.ToArray()) + ".c1b";
                case 2:
                    filename.Add("C");
                    filename.Add(CardNumber.ToString());
                    filename.Add(CardIssuingMemberStateAlpha);
                    // This date format itself contains an underscore, so the name reads
                    // C_number_nation_yyyyMMdd_HHmm.tgd.
                    filename.Add(downloadDate.ToString("yyyyMMdd_HHmm"));
                    return string.Join("_", filename.ToArray()) + ".tgd";
            }
            return null; //unknown naming convention
        }


        #region And now: the data...

        private ActivityDailyRecordCollection ActivityDailyRecords
        {
            // The explicit cast throws InvalidCastException if the returned model is of another
            // type. A null result casts to null and is not cached.
            get =>
                this.activityDailyRecords ??
                (this.activityDailyRecords = (ActivityDailyRecordCollection)(GetDataModel("0504", 2) ??
                    GetDataModel("0504", 0)));
        }

        private WorkshopCardIdentification WorkshopCardIdentification
        {
            get =>
                this.workshopCardIdentification ??
                (this.workshopCardIdentification = (WorkshopCardIdentification)(GetDataModel("0520", 2) ??
                    GetDataModel("0520", 0)));
        }

        #endregion
    }
}
