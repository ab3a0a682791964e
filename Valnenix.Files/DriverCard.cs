/*
 * Decodes identification records and exposes the contents of a driver card. The two DataModel
 * classes each read one record at fixed byte offsets. DriverCard builds a DataController over the
 * file contents and reaches every section through GetDataModel by file ID and occurrence. Three
 * private properties fetch and cache the activity, identification and licence sections on first
 * use. The public properties read fields from those sections and fall back to fixed defaults when
 * a section is absent, and GetFilename joins those values with a download time into one of three
 * name forms.
 */
using System;
using Valnenix.System;
using System.Collections.Generic;

namespace Valnenix.Files
{
    /// <summary>
    /// Reads a 5-byte layout: byte 0 is cast to EquipmentType, bytes 1–2 become a hex string and
    /// bytes 3–4 a 16-bit length. The cast accepts any byte, including values the enum does not
    /// define.
    /// </summary>
    public class DriverKeyApplicationIdentification : DataModel
    {
        public EquipmentType typeOfTachographCardID;
        public string cardStructureVersion;
        public int activityStructureLength;

        internal DriverKeyApplicationIdentification(byte[] data) : base(data)
        {
            typeOfTachographCardID = (EquipmentType)ByteArray.ToUInt8(data, 0);
            cardStructureVersion = ByteArray.ToHexString(data, 1, 2);
            activityStructureLength = ByteArray.ToUInt16(data, 3);
        }
    }

    /// <summary>
    /// Reads a 92-byte layout. The issue date fills bytes 0–3, since the surname starts at 4. Two
    /// 36-byte name fields sit at 4 and 40, and a 16-byte IA5 company reference sits at 76–91.
    /// </summary>
    public class DriverKeyIdentification : DataModel
    {
        public TimeReal issueDate;
        public string cardHolderSurname;
        public string cardHolderFirstNames;
        public string companyReference;

        internal DriverKeyIdentification(byte[] data) : base(data)
        {
            issueDate = ByteArray.ToTimeReal(data, 0);
            cardHolderSurname = ByteArray.ToString(data, 4, 36);
            cardHolderFirstNames = ByteArray.ToString(data, 40, 36);
            companyReference = ByteArray.ToIA5String(data, 76, 16);
        }
    }

	/// <summary>
	/// Each instance owns one DataController, and every section lookup goes through it via
	/// GetDataModel.
	/// </summary>
	public class DriverCard
	{
		private readonly DataController dataController;
		/// <summary>
		/// Section caches that start null. A section missing from both occurrences is never stored,
		/// so its lookup runs again on every access.
		/// </summary>
		private ActivityDailyRecordCollection activityDailyRecords;
		private DriverCardIdentification driverCardIdentification;
		private DrivingLicenceInfo drivingLicenceInfo;

		internal DriverCard(FileContents contents)
        {
            dataController = new DataController(Types.DriverCard, contents);
        }

        /// <summary>
        /// Tries occurrence 0 of file 0504 before occurrence 2, the reverse of the identification
        /// and licence properties. A direct cast throws InvalidCastException if the returned model
        /// is of another type.
        /// </summary>
        private ActivityDailyRecordCollection ActivityDailyRecords
		{
			get
			{
				if (activityDailyRecords == null)
				{
					ActivityDailyRecordCollection activityDailyRecordCollection = (ActivityDailyRecordCollection)GetDataModel("0504", 0);
					if (activityDailyRecordCollection == null)
					{
						activityDailyRecordCollection = (ActivityDailyRecordCollection)GetDataModel("0504", 2);
					}
					this.activityDailyRecords = activityDailyRecordCollection;
				}
				return activityDailyRecords;
			}
		}

		/// <summary>
		/// Prefers occurrence 2 of file 0520 over occurrence 0, so when both exist the occurrence-2
		/// data feeds every public identity property below.
		/// </summary>
		private DriverCardIdentification DriverCardIdentification
		{
			get
			{
				if (driverCardIdentification == null)
				{
					DriverCardIdentification driverCardIdentification = (DriverCardIdentification)GetDataModel("0520", 2);
					if (driverCardIdentification == null)
					{
						driverCardIdentification = (DriverCardIdentification)GetDataModel("0520", 0);
					}
					this.driverCardIdentification = driverCardIdentification;
				}
				return driverCardIdentification;
			}
		}

		/// <summary>
		/// Same lookup order as DriverCardIdentification (occurrence 2 first, then 0), for file
		/// 0521.
		/// </summary>
		private DrivingLicenceInfo DrivingLicenceInfo
		{
			get
			{
				if (drivingLicenceInfo == null)
				{
					DrivingLicenceInfo drivingLicenceInfo = (DrivingLicenceInfo)GetDataModel("0521", 2);
					if (drivingLicenceInfo == null)
					{
						drivingLicenceInfo = (DrivingLicenceInfo)GetDataModel("0521", 0);
					}
					this.drivingLicenceInfo = drivingLicenceInfo;
				}
				return drivingLicenceInfo;
			}
		}

		/// <summary>
		/// Returns default(CardNumber) when no identification section exists. Each getter reads
		/// DriverCardIdentification twice, and the cache makes the second read cheap once the
		/// section has been found.
		/// </summary>
		public CardNumber CardNumber
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardNumber;
				}
				return default(CardNumber);
			}
		}

		public string DrivingLicenceNumber
		{
			get
			{
				if (DrivingLicenceInfo != null)
				{
					return DrivingLicenceInfo.drivingLicenceNumber;
				}
				return "";
			}
		}

		public TimeReal CardValidityBegin
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardValidityBegin;
				}
				// With no identification, validity begins at MinValue and CardExpiryDate gives
				// MaxValue, so a missing section reads as an unbounded validity period.
				return TimeReal.MinValue;
			}
		}

		public TimeReal CardExpiryDate
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardExpiryDate;
				}
				return TimeReal.MaxValue;
			}
		}

		public DateF CardHolderBirthDate
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardHolderBirthDate;
				}
				// The fallback birth date is built from four zero bytes.
				return new DateF(new byte[4]);
			}
		}

		public string CardHolderFirstNames
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardHolderFirstNames;
				}
				return "";
			}
		}

		public string CardHolderSurname
		{
			get
			{
				if (DriverCardIdentification != null)
				{
					return DriverCardIdentification.cardHolderSurname;
				}
				return "";
			}
		}

		public string CardIssuingMemberStateAlpha
		{
			get
			{
				// Returns an empty string without identification; GetFilename convention 1 then
				// pads it to three underscores.
				return DriverCardIdentification != null ? NationAlpha.GetNationAlpha(DriverCardIdentification.cardIssuingMemberState) : "";
			}
		}

		/// <summary>
		/// Finds the latest time in the newest daily record: the record date or any later change
		/// time. It returns MinValue when there are no records.
		/// </summary>
		public TimeReal LastActivity
		{
			get
			{
				ActivityDailyRecord newest = ActivityDailyRecords?.Newest;
				if (newest == null)
				{
					return TimeReal.MinValue;
				}
				if (newest.ActivityChangeInfos.Count == 0)
				{
					return newest.activityRecordDate;
				}
				TimeReal timeReal = newest.activityRecordDate;
				// Example: a record dated at midnight with changes at 08:00 and 17:30 returns
				// 17:30. A change time earlier than the record date is ignored.
				foreach (ActivityChangeInfo activityChangeInfo in newest.ActivityChangeInfos)
				{
					if (activityChangeInfo.time > timeReal)
					{
						timeReal = activityChangeInfo.time;
					}
				}
				return timeReal;
			}
		}

		public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, fileOccurrence);
        }

        /// <summary>
        /// Builds a file name from card data and the download time. Convention 0 joins with
        /// underscores and ends in .ddd, 1 concatenates and ends in .c1b, and 2 joins with
        /// underscores and ends in .tgd.
        /// </summary>
        public string GetFilename(DateTime downloadDate, int namingConvention)
        {
            var list = new List<string>();
			switch (namingConvention)
			{
				case 0:
					list.Add("C");
					list.Add(downloadDate.ToString("yyyyMMdd"));
					list.Add(downloadDate.ToString("HHmm"));
					// Only the first character of the first names is kept. Empty names leave a
					// blank segment, giving two adjacent underscores in the result.
					list.Add(string.IsNullOrEmpty(CardHolderFirstNames) ? "" : CardHolderFirstNames.Substring(0, 1));
					// Trailing spaces are removed from the fixed-width surname so they do not end
					// up in the file name.
					list.Add(CardHolderSurname.TrimEnd());
					list.Add(this.CardNumber.ToString());
					return string.Join("_", list.ToArray()) + ".ddd";
				case 1:
					// Pads the nation code to three characters: "D" becomes "D__". Codes of three
					// or more characters are left as they are.
					list.Add(CardIssuingMemberStateAlpha.PadRight(3, '_'));
					list.Add(this.CardNumber.driverIdentification);
					// Ten digits with no separators: two-digit year, month, day, hour and minute.
					list.Add(downloadDate.ToString("yyMMddHHmm"));
					return string.Join("", list.ToArray()) + ".c1b";
				case 2:
					list.Add("C");
					list.Add(this.CardNumber.ToString());
					list.Add(CardIssuingMemberStateAlpha);
					list.Add(downloadDate.ToString("yyyyMMdd_HHmm"));
					return string.Join("_", list.ToArray()) + ".tgd";
				// Any other convention number returns null, so callers must check the result.
				default:
					return null;
			}
		}
	}
}
