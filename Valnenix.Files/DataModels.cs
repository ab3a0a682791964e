/*
 * Turns fixed-layout byte slices into typed records: timestamps, card numbers, registrations,
 * activity changes and lock or control entries. Each record collection cuts a FileContent's
 * contents into noOfRecords slices of fileLength bytes, where slice h starts at h * fileLength,
 * and parses each slice. The day-of-activity classes decode only the day and the midnight odometer
 * when built. They keep their FileContent inputs and build each sub-collection on its first
 * property read, then cache it. The G2 layouts carry a 19-byte FullCardNumberAndGeneration where
 * G1 has an 18-byte FullCardNumber, so every later offset is one byte higher.
 */
using Valnenix.System;

namespace Valnenix.Files
{
  /// <summary>
  /// Each activity change is a two-byte word, so entry h is read from bytes h*2 and h*2+1. The
  /// buffer must hold at least 2 * activityRecordCount bytes.
  /// </summary>
  public class ActivityChangeInfoCollection : global::System.Collections.ObjectModel.Collection<ActivityChangeInfo>
  {
    /// <summary>
    /// Passes false for IsVehicleUnit, so a word whose card-status bit is not Inserted gets the 2/3
    /// driving-status mapping.
    /// </summary>
    internal ActivityChangeInfoCollection(int activityRecordCount, TimeReal activityRecordDate, byte[] activityChangeInfo) : this(activityRecordCount, activityRecordDate, activityChangeInfo, false) { }
    internal ActivityChangeInfoCollection(int activityRecordCount, TimeReal activityRecordDate, byte[] activityChangeInfo, bool IsVehicleUnit)
    {
      // With a count of 3, the words come from offsets 0, 2 and 4. A count of zero or less leaves
      // the collection empty.
      for (int h = 0; h < activityRecordCount; h++)
        Add(new ActivityChangeInfo(activityRecordDate, ByteArray.Subbyte(activityChangeInfo, h * 2, 2), IsVehicleUnit));
    }
  }

  /// <summary>
  /// Only the first byte's high bits are read as flags; the low 11 bits of the two-byte value give
  /// the time.
  /// </summary>
  public struct ActivityChangeInfo
  {
    public Slot slot;
    public DrivingStatus drivingStatus;
    public CardStatus cardStatus;
    public Activity activity;
    public TimeReal time;
    internal ActivityChangeInfo(TimeReal activityRecordDate, byte[] info, bool IsVehicleUnit)
    {
      // Bit 7 of the first byte gives the slot, 0 or 1.
      slot = (Slot)((info[0] & 0x80) >> 7);
      // Bit 5 gives the card status, 0 or 1. The next line relies on it, so it is decoded before
      // drivingStatus.
      cardStatus = (CardStatus)((info[0] & 0x20) >> 5);
      // One bit (0x40) feeds two value pairs. For vehicle-unit data, or when a card is inserted,
      // it becomes 1 or 0. Otherwise it becomes 3 or 2, so the meaning depends on both
      // IsVehicleUnit and cardStatus.
      if (IsVehicleUnit || cardStatus == CardStatus.Inserted)
        drivingStatus = (DrivingStatus)((info[0] & 0x40) == 0x40 ? 1 : 0);
      else // G3, Appendix 1.2, Figure 7
        drivingStatus = (DrivingStatus)((info[0] & 0x40) == 0x40 ? 3 : 2);
      // Bits 3 and 4 give the activity, 0 to 3; for example, a first byte of 0x18 gives 3.
      activity = (Activity)((info[0] & 0x18) >> 3);
      // Masking with 0x07FF keeps the low 11 bits as a minute offset, 0 to 2047, from
      // activityRecordDate. A read value of 0x82D0 masks to 0x02D0, which is 720 minutes, so the
      // time is 12:00 on that date.
      time = activityRecordDate.AddMinutes((int)ByteArray.ToUInt32(info, 0, 2) & 0x07FF);
    }
  }

  /// <summary>
  /// Each record is 5 bytes: a 4-byte TimeReal followed by a 1-byte condition type.
  /// </summary>
  public struct SpecificConditionRecord
  {
    public TimeReal entryTime;
    public SpecificConditionType specificConditionType;
    internal SpecificConditionRecord(byte[] data)
    {
      //specificConditionRecordFormat: SET OF SpecificConditionRecord
      //SpecificConditionRecord: ::= SEQUENCE {
      //entryTime TimeReal,
      //specificConditionType SpecificConditionType }
      entryTime = ByteArray.ToTimeReal(data, 0); // TimeReal 4 bytes
      // Starts at offset 4, just past the 4-byte entryTime.
      specificConditionType = (SpecificConditionType)ByteArray.ToUInt8(data, 4); // SpecificConditionType 1 byte
    }
  }

  /// <summary>
  /// The two version bytes are read as a BCD string, not as a number.
  /// </summary>
  public class DownloadInterfaceVersion : DataModel
  {
    public string downloadInterfaceVersion;
    internal DownloadInterfaceVersion(byte[] data) : base(data)
    {
      //downloadInterfaceVersion: OCTET STRING SIZE (2)
      downloadInterfaceVersion = ByteArray.ToBCDString(data, 0, 2); // 2 bytes
    }
  }

  /// <summary>
  /// The layout is 32 bytes: a 17-byte VIN at 0, the nation byte at 17, then a 14-byte registration
  /// number at 18.
  /// </summary>
  public class VehicleIdentification : DataModel
  {
    public string vehicleIdentificationNumber;
    /// <summary>
    /// The raw nation code is kept as one byte, 0 to 255, with no lookup.
    /// </summary>
    public byte vehicleRegistrationNation;
    public string vehicleRegistrationNumber;
    internal VehicleIdentification(byte[] data) : base(data)
    {
      //VehicleRegistrationIdentification ::= SEQUENCE {
      //vehicleRegistrationNation Nation,
      //vehicleRegistrationNumber VehicleRegistrationNumber }
      //vehicleIdentificationNumber: IA5String SIZE (17)
      vehicleIdentificationNumber = ByteArray.ToIA5String(data, 0, 17); // 17 bytes
      //VehicleRegistrationIdentification ::= SEQUENCE {
      //vehicleRegistrationNation Nation,
      //vehicleRegistrationNumber VehicleRegistrationNumber }
      //Nation ::= INTEGER {
      //Integer (0..255)
      vehicleRegistrationNation = data[17]; // 1 byte
      //VehicleRegistrationNumber : := CHARACTER STRING (Size (1 .. 14))
      vehicleRegistrationNumber = ByteArray.ToString(data, 18, 14); // 14 bytes
    }
  }

  /// <summary>
  /// Reads only the 17-byte VIN from offset 0; the layout matches the first field of
  /// VehicleIdentification.
  /// </summary>
  public class VehicleIdentificationNumber : DataModel
  {
    public string vehicleIdentificationNumber;
    internal VehicleIdentificationNumber(byte[] data) : base(data)
    {
      //vehicleIdentificationNumber: IA5String SIZE (17)
      vehicleIdentificationNumber = ByteArray.ToIA5String(data, 0, 17); // 17 bytes
    }
  }

  /// <summary>
  /// Reads a fixed 14-byte field from offset 0, the same layout as the tail of
  /// VehicleIdentification.
  /// </summary>
  public class VehicleRegistrationNumber : DataModel
  {
    public string vehicleRegistrationNumber;
    internal VehicleRegistrationNumber(byte[] data) : base(data)
    {
      //VehicleRegistrationNumber : := CHARACTER STRING (Size (1 .. 14)) 
      vehicleRegistrationNumber = ByteArray.ToString(data, 0, 14); // 14 bytes
    }
  }

  /// <summary>
  /// The layout is 15 bytes: the nation byte at 0, then the registration number at 1.
  /// </summary>
  public class VehicleRegistrationIdentification : DataModel
  {
    public byte vehicleRegistrationNation;
    public string vehicleRegistrationNumber;
    internal VehicleRegistrationIdentification(byte[] data) : base(data)
    {
      //VehicleRegistrationIdentification ::= SEQUENCE {
      //vehicleRegistrationNation Nation,
      //vehicleRegistrationNumber VehicleRegistrationNumber }
      //Nation ::= INTEGER {
      //Integer (0..255)
      vehicleRegistrationNation = data[0]; // 1 byte
      //VehicleRegistrationNumber : := CHARACTER STRING (Size (1 .. 14))
      vehicleRegistrationNumber = ByteArray.ToString(data, 1, 14); // 14 bytes
    }
  }

  /// <summary>
  /// Reads a single 4-byte TimeReal from offset 0.
  /// </summary>
  public class CurrentDateTime : DataModel
  {
    public TimeReal currentDateTime;
    internal CurrentDateTime(byte[] data) : base(data)
    {
      currentDateTime = ByteArray.ToTimeReal(data, 0); //TimeReal 4 bytes
    }
  }

  /// <summary>
  /// Reads two 4-byte TimeReal values, the earliest time at 0 and the latest at 4, so the data
  /// needs at least 8 bytes.
  /// </summary>
  public class VUDownloadablePeriod : DataModel
  {
    public TimeReal minDownloadableTime;
    public TimeReal maxDownloadableTime;
    internal VUDownloadablePeriod(byte[] data) : base(data)
    {
      minDownloadableTime = ByteArray.ToTimeReal(data, 0); //TimeReal 4 bytes
      maxDownloadableTime = ByteArray.ToTimeReal(data, 4); //TimeReal 4 bytes
    }
  }

  /// <summary>
  /// Both slots are packed into one byte, one nibble each; for example, 0x21 gives driver slot 1
  /// and co-driver slot 2.
  /// </summary>
  public class CardSlotsStatus : DataModel
  {
    public InsertedCardType driverCardSlot;
    public InsertedCardType coDriverCardSlot;
    internal CardSlotsStatus(byte[] data) : base(data)
    {
      // The low nibble, 0 to 15, is the driver slot.
      driverCardSlot = (InsertedCardType)(data[0] & 0x0F);
      // Shifting a byte right by 4 keeps the high nibble, 0 to 15; the masked-off low nibble never
      // leaks in.
      coDriverCardSlot = (InsertedCardType)(data[0] >> 4);
    }
  }

  /// <summary>
  /// The layout is 58 bytes: time at 0, an 18-byte card number at 4, then a 36-byte name at 22.
  /// </summary>
  public class VUDownloadActivityData_G1 : DataModel
  {
    public TimeReal downloadingTime;
    public FullCardNumber fullCardNumber;
    public string companyOrWorkshopName;
    internal VUDownloadActivityData_G1(byte[] data) : base(data)
    {
      downloadingTime = ByteArray.ToTimeReal(data, 0); //TimeReal 4 bytes
      fullCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 4, 18)); //FullCardNumber 18 bytes
      companyOrWorkshopName = ByteArray.ToString(data, 22, 36); //IA5String (SIZE (36)) 36 bytes
    }
  }

  /// <summary>
  /// Same as G1, except the 19-byte card number moves the name to offset 23, for 59 bytes in all.
  /// </summary>
  public class VUDownloadActivityData_G2 : DataModel
  {
    public TimeReal downloadingTime;
    public FullCardNumberAndGeneration fullCardNumberAndGeneration;
    public string companyOrWorkshopName;
    internal VUDownloadActivityData_G2(byte[] data) : base(data)
    {
      downloadingTime = ByteArray.ToTimeReal(data, 0); //TimeReal 4 bytes
      fullCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 4, 19)); //FullCardNumberAndGeneration 19 bytes
      companyOrWorkshopName = ByteArray.ToString(data, 23, 36); //IA5String (SIZE (36)) 36 bytes
    }
  }

  /// <summary>
  /// fileLength is the size of one record here. Record h covers bytes h*fileLength to
  /// (h+1)*fileLength - 1 of contents. For example, with fileLength 98 the second record starts at
  /// 98.
  /// </summary>
  public class VUCompanyLocksRecordCollection_G1 : DataModelCollection<VUCompanyLocksRecord_G1>
  {
    internal VUCompanyLocksRecordCollection_G1(FileContent fileContent) : base(fileContent.contents)
    {
      //vuCompanyLocksRecords: SET OF VuCompanyLocksRecord
      for (int h = 0; h < fileContent.noOfRecords; h++)
        InnerList.Add(new VUCompanyLocksRecord_G1(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  /// <summary>
  /// The layout is 98 bytes: two times at 0 and 4, two 36-byte strings at 8 and 44, then an 18-byte
  /// card number at 80.
  /// </summary>
  public struct VUCompanyLocksRecord_G1
  {
    public TimeReal lockInTime;
    public TimeReal lockOutTime;
    public string companyName;
    public string companyAddress;
    public FullCardNumber companyCardNumber;
    internal VUCompanyLocksRecord_G1(byte[] data)
    {
      //VuCompanyLocksRecord::=SEQUENCE {
      //lockInTime TimeReal,
      //lockOutTime TimeReal,
      //companyName OCTET STRING(SIZE (36)),
      //companyAddress OCTET STRING(SIZE (36)),
      //companyCardNumber FullCardNumber }
      lockInTime = ByteArray.ToTimeReal(data, 0); // TimeReal 4 bytes
      lockOutTime = ByteArray.ToTimeReal(data, 4); // TimeReal 4 bytes
      companyName = ByteArray.ToString(data, 8, 36); // OCTET STRING(SIZE (36)) 36 bytes
      companyAddress = ByteArray.ToString(data, 44, 36); // OCTET STRING(SIZE (36)) 36 bytes
      companyCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 80, 18)); // FullCardNumber 18 bytes
    }
  }

  /// <summary>
  /// Works like the G1 lock collection; each slice is parsed with the 99-byte G2 layout.
  /// </summary>
  public class VUCompanyLocksRecordCollection_G2 : DataModelCollection<VUCompanyLocksRecord_G2>
  {
    internal VUCompanyLocksRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
    {
      //vuCompanyLocksRecords: SET OF VuCompanyLocksRecord
      for (int h = 0; h < fileContent.noOfRecords; h++)
        InnerList.Add(new VUCompanyLocksRecord_G2(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  /// <summary>
  /// Same as G1 up to offset 80, where a 19-byte card-number-and-generation makes the record 99
  /// bytes.
  /// </summary>
  public struct VUCompanyLocksRecord_G2
  {
    public TimeReal lockInTime;
    public TimeReal lockOutTime;
    public string companyName;
    public string companyAddress;
    public FullCardNumberAndGeneration companyCardNumberAndGeneration;
    internal VUCompanyLocksRecord_G2(byte[] data)
    {
      //VuCompanyLocksRecord::=SEQUENCE {
      //lockInTime TimeReal,
      //lockOutTime TimeReal,
      //companyName OCTET STRING(SIZE (36)),
      //companyAddress OCTET STRING(SIZE (36)),
      //companyCardNumber FullCardNumberAndGeneration }
      lockInTime = ByteArray.ToTimeReal(data, 0); // TimeReal 4 bytes
      lockOutTime = ByteArray.ToTimeReal(data, 4); // TimeReal 4 bytes
      companyName = ByteArray.ToString(data, 8, 36); // OCTET STRING(SIZE (36)) 36 bytes
      companyAddress = ByteArray.ToString(data, 44, 36); // OCTET STRING(SIZE (36)) 36 bytes
      companyCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 80, 19)); // FullCardNumberAndGeneration 19 bytes
    }
  }

  /// <summary>
  /// Cuts contents into noOfRecords slices of fileLength bytes and parses each as a G1 control
  /// record.
  /// </summary>
  public class VUControlActivityRecordCollection_G1 : DataModelCollection<VUControlActivityRecord_G1>
  {
    internal VUControlActivityRecordCollection_G1(FileContent fileContent) : base(fileContent.contents)
    {
      //vuControlActivityRecordArray: SET OF VuControlActivityRecord
      for (int h = 0; h < fileContent.noOfRecords; h++)
        InnerList.Add(new VUControlActivityRecord_G1(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  /// <summary>
  /// The layout is 31 bytes: type byte at 0, time at 1, an 18-byte card number at 5, then period
  /// times at 23 and 27.
  /// </summary>
  public struct VUControlActivityRecord_G1
  {
    public byte controlType;
    public TimeReal controlTime;
    public FullCardNumber controlCardNumber;
    public TimeReal downloadPeriodBegin;
    public TimeReal downloadPeriodEnd;
    internal VUControlActivityRecord_G1(byte[] data)
    {
      //VuControlActivityRecord::= SEQUENCE {
      //controlType OCTET STRING (SIZE(1)),
      //controlTime TimeReal,
      //controlCardNumber FullCardNumber,
      //downloadPeriodBegin TimeReal,
      //downloadPeriodEnd TimeReal }
      controlType = data[0]; //OCTET STRING (SIZE(1))
      // The time starts at offset 1, right after the one-byte controlType, so it is not 4-byte
      // aligned.
      controlTime = ByteArray.ToTimeReal(data, 1); // TimeReal 4 bytes
      controlCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 5, 18)); // FullCardNumber 18 bytes
      downloadPeriodBegin = ByteArray.ToTimeReal(data, 23); // TimeReal 4 bytes
      downloadPeriodEnd = ByteArray.ToTimeReal(data, 27); // TimeReal 4 bytes
    }
  }

  /// <summary>
  /// Works like the G1 control collection; each slice uses the 32-byte G2 layout.
  /// </summary>
  public class VUControlActivityRecordCollection_G2 : DataModelCollection<VUControlActivityRecord_G2>
  {
    internal VUControlActivityRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
    {
      //vuControlActivityRecordArray: SET OF VuControlActivityRecord
      for (int h = 0; h < fileContent.noOfRecords; h++)
        InnerList.Add(new VUControlActivityRecord_G2(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  /// <summary>
  /// The layout is 32 bytes. The 19-byte card field pushes the period times to 24 and 28, one byte
  /// later than in G1.
  /// </summary>
  public struct VUControlActivityRecord_G2
  {
    public byte controlType;
    public TimeReal controlTime;
    public FullCardNumberAndGeneration controlCardNumberAndGeneration;
    public TimeReal downloadPeriodBegin;
    public TimeReal downloadPeriodEnd;
    internal VUControlActivityRecord_G2(byte[] data)
    {
      //VuControlActivityRecord::= SEQUENCE {
      //controlType OCTET STRING (SIZE(1)),
      //controlTime TimeReal,
      //controlCardNumber FullCardNumberAndGeneration,
      //downloadPeriodBegin TimeReal,
      //downloadPeriodEnd TimeReal }
      controlType = data[0]; //OCTET STRING (SIZE(1))
      controlTime = ByteArray.ToTimeReal(data, 1); // TimeReal 4 bytes
      controlCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 5, 19)); // FullCardNumberAndGeneration 19 bytes
      downloadPeriodBegin = ByteArray.ToTimeReal(data, 24); // TimeReal 4 bytes
      downloadPeriodEnd = ByteArray.ToTimeReal(data, 28); // TimeReal 4 bytes
    }
  }

  /// <summary>
  /// Starts empty, with an empty source buffer, and is filled through the internal Add one day
  /// record at a time.
  /// </summary>
  public class DayOfActivityRecordCollection_G1 : DataModelCollection<DayOfActivityRecord_G1>
  {
    internal DayOfActivityRecordCollection_G1() : base(new byte[0]) { }
    internal void Add(DayOfActivityRecord_G1 record)
    {
      InnerList.Add(record);
    }

    /// <summary>
    /// Scans the list in order and returns the index of the first record whose date equals the
    /// argument under TimeReal's == operator. It returns -1 when there is no match. Record dates
    /// are stored as the .Date of the parsed time, so pass a value of the same form.
    /// </summary>
    public int IndexOf(TimeReal date)
    {
      for (int h = 0; h < InnerList.Count; h++)
        if (InnerList[h].date == date) return h;
      return -1;
    }
  }

  /// <summary>
  /// Same empty-start, Add-driven list as the G1 version, holding G2 day records.
  /// </summary>
  public class DayOfActivityRecordCollection_G2 : DataModelCollection<DayOfActivityRecord_G2>
  {
    internal DayOfActivityRecordCollection_G2() : base(new byte[0]) { }
    internal void Add(DayOfActivityRecord_G2 record)
    {
      InnerList.Add(record);
    }

    /// <summary>
    /// Linear scan in insertion order; the first match wins, and -1 means no day matched.
    /// </summary>
    public int IndexOf(TimeReal date)
    {
      for (int h = 0; h < InnerList.Count; h++)
        if (InnerList[h].date == date) return h;
      return -1;
    }
  }

  /// <summary>
  /// Same pattern again, for G2v2 day records.
  /// </summary>
  public class DayOfActivityRecordCollection_G2v2 : DataModelCollection<DayOfActivityRecord_G2v2>
  {
    internal DayOfActivityRecordCollection_G2v2() : base(new byte[0]) { }
    internal void Add(DayOfActivityRecord_G2v2 record)
    {
      InnerList.Add(record);
    }

    /// <summary>
    /// Returns the first index whose stored day equals date, or -1.
    /// </summary>
    public int IndexOf(TimeReal date)
    {
      for (int h = 0; h < InnerList.Count; h++)
        if (InnerList[h].date == date) return h;
      return -1;
    }
  }

  /// <summary>
  /// Decodes the day and midnight odometer at once. It holds the other four sections as raw
  /// FileContent until their properties are first read.
  /// </summary>
  public class DayOfActivityRecord_G1
  {
    /// <summary>
    /// These references stay the source for the lazy properties below, so they must outlive this
    /// object's first property reads.
    /// </summary>
    FileContent fcCardIWDataRecords;
    FileContent fcActivityDailyData;
    FileContent fcPlaceDailyWorkPeriodData;
    FileContent fcSpecificConditionData;

    /// <summary>
    /// Always the day part of the parsed time, because the constructor applies .Date.
    /// </summary>
    public TimeReal date;
    public uint odometerValueMidnight;
    CardIWDataRecordCollection_G1 cardIWDataRecords;
    ActivityChangeInfoCollection activityChangeInfo;
    VUPlaceDailyWorkPeriodRecordCollection_G1 placeDailyWorkPeriodData;
    VUSpecificConditionRecordCollection specificConditionRecords;
    internal DayOfActivityRecord_G1(FileContent dayOfActivity, FileContent cardIWDataRecords, FileContent activityDailyData, FileContent placeDailyWorkPeriodData, FileContent specificConditionData)
    {
      // dayOfActivity holds a 4-byte time at offset 0, truncated to its day, followed by a 3-byte
      // odometer value at offset 4.
      date = ByteArray.ToTimeReal(dayOfActivity.contents, 0).Date; //TimeReal 4 bytes
      odometerValueMidnight = ByteArray.ToUInt24(dayOfActivity.contents, 4); //OdometerShort - 3 bytes

      fcCardIWDataRecords = cardIWDataRecords;
      fcActivityDailyData = activityDailyData;
      fcPlaceDailyWorkPeriodData = placeDailyWorkPeriodData;
      fcSpecificConditionData = specificConditionData;
    }

    /// <summary>
    /// Builds the collection from the stored FileContent on the first read and returns the cached
    /// instance after that.
    /// </summary>
    public CardIWDataRecordCollection_G1 CardIWDataRecords
    {
      get
      {
        if (cardIWDataRecords == null)
          cardIWDataRecords = new CardIWDataRecordCollection_G1(fcCardIWDataRecords);
        return cardIWDataRecords;
      }
    }

    /// <summary>
    /// Minute offsets from each activity word are added to the start of this record's day.
    /// </summary>
    public ActivityChangeInfoCollection ActivityChangeInfo
    {
      get
      {
        // Passes true for IsVehicleUnit, so the driving bit always decodes to 1 or 0 here,
        // whatever the card-status bit holds.
        if (activityChangeInfo == null)
          activityChangeInfo = new ActivityChangeInfoCollection(fcActivityDailyData.noOfRecords, date.Date, fcActivityDailyData.contents, true);
        return activityChangeInfo;
      }
    }

    /// <summary>
    /// Built on first read from the stored place data, then cached in placeDailyWorkPeriodData.
    /// </summary>
    public VUPlaceDailyWorkPeriodRecordCollection_G1 VUPlaceDailyWorkPeriodData
    {
      get
      {
        if (placeDailyWorkPeriodData == null)
          placeDailyWorkPeriodData = new VUPlaceDailyWorkPeriodRecordCollection_G1(fcPlaceDailyWorkPeriodData);
        return placeDailyWorkPeriodData;
      }
    }

    /// <summary>
    /// Built on first read from the specific-condition FileContent, then reused on later reads.
    /// </summary>
    public VUSpecificConditionRecordCollection VUSpecificConditionRecords
    {
      get
      {
        if (specificConditionRecords == null)
          specificConditionRecords = new VUSpecificConditionRecordCollection(fcSpecificConditionData);
        return specificConditionRecords;
      }
    }
  }

  /// <summary>
  /// Unlike G1, the day and the odometer arrive as separate FileContent inputs, each read from
  /// offset 0. It also adds a lazily built GNSS section.
  /// </summary>
  public class DayOfActivityRecord_G2
  {
    FileContent fcCardIWDataRecordArray;
    FileContent fcActivityDailyRecordArray;
    FileContent fcPlaceDailyWorkPeriodRecordArray;
    FileContent fcGNSSADRecordArray;
    FileContent fcSpecificConditionRecordArray;

    public TimeReal date;
    public uint odometerValueMidnight;
    CardIWDataRecordCollection_G2 cardIWDataRecords;
    ActivityChangeInfoCollection activityChangeInfo;
    VUPlaceDailyWorkPeriodRecordCollection_G2 placeDailyWorkPeriodRecords;
    VUGNSSADRecordCollection_G2 gnssADRecords;
    VUSpecificConditionRecordCollection specificConditionRecordCollection;

    internal DayOfActivityRecord_G2(FileContent dateOfDayDownloaded, FileContent odometerValueMidnight, FileContent cardIWDataRecordArray, FileContent activityDailyRecordArray, FileContent placeDailyWorkPeriodRecordArray, FileContent gnssADRecordArray, FileContent specificConditionRecordArray)
    {
      // Keeps only the day part of the 4-byte time at the start of dateOfDayDownloaded.
      date = ByteArray.ToTimeReal(dateOfDayDownloaded.contents, 0).Date; //TimeReal 4 bytes
      // this. is required because the parameter has the same name as the field. Without it, the
      // assignment would target the parameter.
      this.odometerValueMidnight = ByteArray.ToUInt24(odometerValueMidnight.contents, 0); //OdometerShort - 3 bytes

      fcCardIWDataRecordArray = cardIWDataRecordArray;
      fcActivityDailyRecordArray = activityDailyRecordArray;
      fcPlaceDailyWorkPeriodRecordArray = placeDailyWorkPeriodRecordArray;
      fcGNSSADRecordArray = gnssADRecordArray;
      fcSpecificConditionRecordArray = specificConditionRecordArray;
    }

    /// <summary>
    /// Parses the stored array into G2 records on the first read and caches the result.
    /// </summary>
    public CardIWDataRecordCollection_G2 CardIWDataRecords
    {
      get
      {
        if (cardIWDataRecords == null)
          cardIWDataRecords = new CardIWDataRecordCollection_G2(fcCardIWDataRecordArray);
        return cardIWDataRecords;
      }
    }

    /// <summary>
    /// The activity words are decoded against the day start, with IsVehicleUnit set to true.
    /// </summary>
    public ActivityChangeInfoCollection ActivityChangeInfo
    {
      get
      {
        if (activityChangeInfo == null)
          activityChangeInfo = new ActivityChangeInfoCollection(fcActivityDailyRecordArray.noOfRecords, date.Date, fcActivityDailyRecordArray.contents, true);
        return activityChangeInfo;
      }
    }

    /// <summary>
    /// Built once from the stored array and returned from the cache on later reads.
    /// </summary>
    public VUPlaceDailyWorkPeriodRecordCollection_G2 VUPlaceDailyWorkPeriodRecords
    {
      get
      {
        if (placeDailyWorkPeriodRecords == null)
          placeDailyWorkPeriodRecords = new VUPlaceDailyWorkPeriodRecordCollection_G2(fcPlaceDailyWorkPeriodRecordArray);
        return placeDailyWorkPeriodRecords;
      }
    }

    /// <summary>
    /// Parsed from fcGNSSADRecordArray on the first read only.
    /// </summary>
    public VUGNSSADRecordCollection_G2 VUGNSSADRecords
    {
      get
      {
        if (gnssADRecords == null)
          gnssADRecords = new VUGNSSADRecordCollection_G2(fcGNSSADRecordArray);
        return gnssADRecords;
      }
    }

    /// <summary>
    /// Built on first read, then reused from the cache.
    /// </summary>
    public VUSpecificConditionRecordCollection VUSpecificConditionRecordCollection
    {
      get
      {
        if (specificConditionRecordCollection == null)
          specificConditionRecordCollection = new VUSpecificConditionRecordCollection(fcSpecificConditionRecordArray);
        return specificConditionRecordCollection;
      }
    }
  }

  /// <summary>
  /// Extends the G2 day layout with border-crossing and load/unload sections. Place and GNSS data
  /// use the G2v2 collection types; card insertion data keeps the G2 type.
  /// </summary>
  public class DayOfActivityRecord_G2v2
  {
    FileContent fcCardIWDataRecordArray;
    FileContent fcActivityDailyRecordArray;
    FileContent fcPlaceDailyWorkPeriodRecordArray;
    FileContent fcGNSSADRecordArray;
    FileContent fcSpecificConditionRecordArray;
    FileContent fcBorderCrossingRecordArray;
    FileContent fcLoadUnloadOperationRecordArray;

    public TimeReal date;
    public uint odometerValueMidnight;
    CardIWDataRecordCollection_G2 cardIWDataRecords;
    ActivityChangeInfoCollection activityChangeInfo;
    VUPlaceDailyWorkPeriodRecordCollection_G2v2 placeDailyWorkPeriodRecords;
    VUGNSSADRecordCollection_G2v2 gnssADRecords;
    VUSpecificConditionRecordCollection specificConditionRecordCollection;
    VUBorderCrossingRecordCollection borderCrossingRecordCollection;
    VULoadUnloadRecordCollection loadUnloadRecordCollection;

    /// <summary>
    /// Only the date and the odometer are decoded here. The other seven inputs are stored for the
    /// lazy properties.
    /// </summary>
    internal DayOfActivityRecord_G2v2(FileContent dateOfDayDownloaded, FileContent odometerValueMidnight, FileContent cardIWDataRecordArray, FileContent activityDailyRecordArray, FileContent placeDailyWorkPeriodRecordArray, FileContent gnssADRecordArray, FileContent specificConditionRecordArray, FileContent borderCrossingRecordArray, FileContent loadUnloadOperationRecordArray)
    {
      date = ByteArray.ToTimeReal(dateOfDayDownloaded.contents, 0).Date; //TimeReal 4 bytes
      // this. separates the field from the parameter of the same name, which is a FileContent.
      this.odometerValueMidnight = ByteArray.ToUInt24(odometerValueMidnight.contents, 0); //OdometerShort - 3 bytes

      fcCardIWDataRecordArray = cardIWDataRecordArray;
      fcActivityDailyRecordArray = activityDailyRecordArray;
      fcPlaceDailyWorkPeriodRecordArray = placeDailyWorkPeriodRecordArray;
      fcGNSSADRecordArray = gnssADRecordArray;
      fcSpecificConditionRecordArray = specificConditionRecordArray;
      fcBorderCrossingRecordArray = borderCrossingRecordArray;
      fcLoadUnloadOperationRecordArray = loadUnloadOperationRecordArray;
    }

    /// <summary>
    /// Reuses the G2 card insertion collection type, built on first read.
    /// </summary>
    public CardIWDataRecordCollection_G2 CardIWDataRecords
    {
      get
      {
        if (cardIWDataRecords == null)
          cardIWDataRecords = new CardIWDataRecordCollection_G2(fcCardIWDataRecordArray);
        return cardIWDataRecords;
      }
    }

    /// <summary>
    /// Same decoding as in G1 and G2: vehicle-unit mapping, with minutes added to the day start.
    /// </summary>
    public ActivityChangeInfoCollection ActivityChangeInfo
    {
      get
      {
        if (activityChangeInfo == null)
          activityChangeInfo = new ActivityChangeInfoCollection(fcActivityDailyRecordArray.noOfRecords, date.Date, fcActivityDailyRecordArray.contents, true);
        return activityChangeInfo;
      }
    }

    /// <summary>
    /// Uses the G2v2 place collection, built once from the stored array.
    /// </summary>
    public VUPlaceDailyWorkPeriodRecordCollection_G2v2 VUPlaceDailyWorkPeriodRecords
    {
      get
      {
        if (placeDailyWorkPeriodRecords == null)
          placeDailyWorkPeriodRecords = new VUPlaceDailyWorkPeriodRecordCollection_G2v2(fcPlaceDailyWorkPeriodRecordArray);
        return placeDailyWorkPeriodRecords;
      }
    }

    /// <summary>
    /// Uses the G2v2 GNSS collection, built on first read and cached.
    /// </summary>
    public VUGNSSADRecordCollection_G2v2 VUGNSSADRecords
    {
      get
      {
        if (gnssADRecords == null)
          gnssADRecords = new VUGNSSADRecordCollection_G2v2(fcGNSSADRecordArray);
        return gnssADRecords;
      }
    }

    /// <summary>
    /// Built on first read from the specific-condition array and cached.
    /// </summary>
    public VUSpecificConditionRecordCollection VUSpecificConditionRecordCollection
    {
      get
      {
        if (specificConditionRecordCollection == null)
          specificConditionRecordCollection = new VUSpecificConditionRecordCollection(fcSpecificConditionRecordArray);
        return specificConditionRecordCollection;
      }
    }

    /// <summary>
    /// Built on first read from fcBorderCrossingRecordArray and cached.
    /// </summary>
    public VUBorderCrossingRecordCollection VUBorderCrossingRecordCollection
    {
      get
      {
        if (borderCrossingRecordCollection == null)
          borderCrossingRecordCollection = new VUBorderCrossingRecordCollection(fcBorderCrossingRecordArray);
        return borderCrossingRecordCollection;
      }
    }

    /// <summary>
    /// Built on first read from the load/unload array and cached for later reads.
    /// </summary>
    public VULoadUnloadRecordCollection VULoadUnloadRecordCollection
    {
      get
      {
        if (loadUnloadRecordCollection == null)
          loadUnloadRecordCollection = new VULoadUnloadRecordCollection(fcLoadUnloadOperationRecordArray);
        return loadUnloadRecordCollection;
      }
    }

  }
}
