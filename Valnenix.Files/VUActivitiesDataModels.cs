using Valnenix.System;

namespace Valnenix.Files
{
  public class VUPlaceDailyWorkPeriodRecordCollection_G1 : global::System.Collections.ObjectModel.Collection<VUPlaceDailyWorkPeriodRecord_G1>
  {
    internal VUPlaceDailyWorkPeriodRecordCollection_G1(FileContent fileContent)
    {
      for (int h = 0; h < fileContent.noOfRecords; h++)
        Add(new VUPlaceDailyWorkPeriodRecord_G1(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  public struct VUPlaceDailyWorkPeriodRecord_G1
  {
    public FullCardNumber fullCardNumber;
    public TimeReal entryTime;
    public byte entryTypeDailyWorkPeriod;
    public byte dailyWorkPeriodCountry;
    public byte dailyWorkPeriodRegion;
    public uint vehicleOdometerValue;
    internal VUPlaceDailyWorkPeriodRecord_G1(byte[] data)
    {
      //vuPlaceDailyWorkPeriodRecords set of VuPlaceDailyWorkPeriodRecord
      //VuPlaceDailyWorkPeriodRecord ::= SEQUENCE {
      //fullCardNumber FullCardNumber,
      //entryTime TimeReal,
      //entryTypeDailyWorkPeriod EntryTypeDailyWorkPeriod,
      //dailyWorkPeriodCountry DailyWorkPeriodCountry, ^
      //dailyWorkPeriodRegion DailyWorkPeriodRegion,
      //vehicleOdometerValue VehicleOdometerValue }
      //FullCardNumber ::= SEQUENCE {
      //cardType EquipmentType,
      //cardIssuingMemberState MemberStateCertificate,
      //cardNumber CardNumber }
      //EquipmentType::= INTEGER {
      //driverCard (1),
      //workshopCard (2),
      //controlCard (3),
      //companyCard (4),
      //manufacturingCard (5)
      //Integer (1..5) }
      //MemberStateCertificate ::ANY – not used data element left for compatibility reason
      //CardNumber::= CHOICE {
      //driverIdentification IA5String(SIZE(14)), |
      //constructionIdentification IA5String(SIZE(14)), |
      //serialNumber OCTET STRING (SIZE (8)), |
      //oldSerialNumber OCTET STRING (SIZE (8)) |
      fullCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 0, 18)); // 18 bytes
      //TimeReal ::= INTEGER
      //INTEGER (0..4294967295)
      entryTime = ByteArray.ToTimeReal(data, 18); // 4 bytes
      //DailyWorkPeriodCountry ::= CountryCode
      //CountryCode :: INTEGER {
      //INTEGER (0..255)
      dailyWorkPeriodCountry = data[23]; //1 byte
      dailyWorkPeriodRegion = data[24];
      //VehicleOdometerValue::= OdometerShort
      //OdometerShort ::= INTEGER
      //INTEGER (0..16777215)
      vehicleOdometerValue = ByteArray.ToUInt24(data, 25); // 3 bytes
      entryTypeDailyWorkPeriod = data[22];
    }
  }
  public class VUPlaceDailyWorkPeriodRecordCollection_G2 : global::System.Collections.ObjectModel.Collection<VUPlaceDailyWorkPeriodRecord_G2>
  {
    internal VUPlaceDailyWorkPeriodRecordCollection_G2(FileContent fileContent)
    {
      for (int h = 0; h < fileContent.noOfRecords; h++)
        Add(new VUPlaceDailyWorkPeriodRecord_G2(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }
}
