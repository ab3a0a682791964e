using System;
using Valnenix.System;

namespace Valnenix.Files
{
  public class CardIWDataRecordCollection_G1 : global::System.Collections.ObjectModel.Collection<CardIWDataRecord_G1>
  {
    internal CardIWDataRecordCollection_G1(FileContent fileContent)
    {
      for (int h = 0; h < fileContent.noOfRecords; h++)
        Add(new CardIWDataRecord_G1(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  public struct CardIWDataRecord_G1
  {
    public string cardHolderSurname;
    public string cardHolderFirstNames;
    public FullCardNumber fullCardNumber;
    public TimeReal cardExpiryDate;
    public TimeReal cardInsertionTime;
    public UInt32 vehicleOdometerValueAtInsertion;
    public Slot cardSlotNumber;
    public TimeReal cardWithdrawalTime;
    public UInt32 vehicleOdometerValueAtWithdrawal;
    public byte previousVehicleRegistrationNation;
    public string previousVehicleRegistrationNumber;
    public TimeReal previousVehicleCardWithdrawalTime;
    public ManualInput manualInputFlag;

    internal CardIWDataRecord_G1(byte[] data)
    {
      //cardIWRecords VUCardIWData::= SET OF VuCardIWRecord
      //VuCardIWRecord ::= SEQUENCE {
      //cardHolderSurname OCTET STRING(SIZE (36)),
      //cardHolderFirstNames OCTET STRING(SIZE (36)),
      //cardNumber FullCardNumber, ^
      //cardExpiryDate TimeReal,
      //cardInsertionTime TimeReal,
      //vehicleOdometerValueAtInsertion OdometerShort,
      //cardSlotNumber CardSlotNumber,
      //cardWithdrawalTime TimeReal,
      //vehicleOdometerValueAtWithdrawal OdometerShort,
      //previousVehicleRegistrationNation Nation,
      //previousVehicleRegistrationNumber VehicleRegistrationNumber,
      //previousVehicleCardWithdrawalTime TimeReal,
      //manualInputFlag ManualInputFlag }
      cardHolderSurname = ByteArray.ToString(data, 0, 36); //OCTET STRING(SIZE (36)) 36 bytes
      cardHolderFirstNames = ByteArray.ToString(data, 36, 36); //OCTET STRING(SIZE (36)) 36 bytes
      fullCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 72, 18)); //FullCardNumber 18 bytes
      cardExpiryDate = ByteArray.ToTimeReal(data, 90); //TimeReal 4 bytes
      cardInsertionTime = ByteArray.ToTimeReal(data, 94); //TimeReal 4 bytes
      vehicleOdometerValueAtInsertion = ByteArray.ToUInt24(data, 98); //OdometerShort 3 bytes
      cardSlotNumber = (Slot)ByteArray.ToUInt8(data, 101); //CardSlotNumber 
      cardWithdrawalTime = ByteArray.ToTimeReal(data, 102); //TimeReal 4 bytes
      vehicleOdometerValueAtWithdrawal = ByteArray.ToUInt24(data, 106); //OdometerShort 3 bytes
      previousVehicleRegistrationNation = data[109]; //Nation 1 byte
      previousVehicleRegistrationNumber = ByteArray.ToString(data, 110, 14); //VehicleRegistrationNumber : := CHARACTER STRING (Size (1 .. 14)) 
      previousVehicleCardWithdrawalTime = ByteArray.ToTimeReal(data, 124); //TimeReal 4 bytes
      manualInputFlag = (ManualInput)ByteArray.ToUInt8(data, 128); //ManualInputFlag
    }
  }

  public class CardIWDataRecordCollection_G2 : global::System.Collections.ObjectModel.Collection<CardIWDataRecord_G2>
  {
    internal CardIWDataRecordCollection_G2(FileContent fileContent)
    {
      for (int h = 0; h < fileContent.noOfRecords; h++)
        Add(new CardIWDataRecord_G2(ByteArray.Subbyte(fileContent.contents, h * fileContent.fileLength, fileContent.fileLength)));
    }
  }

  public struct CardIWDataRecord_G2
  {
    //VUCardIWData_G2 is identical to VUCardIWData_G1 but for the generation added in the previousVehicleGeneration data element.
    public string cardHolderSurname;
    public string cardHolderFirstNames;
    public FullCardNumberAndGeneration fullCardNumberAndGeneration;
    public TimeReal cardExpiryDate;
    public TimeReal cardInsertionTime;
    public UInt32 vehicleOdometerValueAtInsertion;
    public Slot cardSlotNumber;
    public TimeReal cardWithdrawalTime;
    public UInt32 vehicleOdometerValueAtWithdrawal;
    public byte previousVehicleRegistrationNation;
    public string previousVehicleRegistrationNumber;
    public TimeReal previousVehicleCardWithdrawalTime;
    public Generation previousVehicleGeneration;
    public ManualInput manualInputFlag;
    internal CardIWDataRecord_G2(byte[] data)
    {
      //cardIWRecords VUCardIWData::= SET OF VuCardIWRecord
      //VuCardIWRecord ::= SEQUENCE {
      //cardHolderSurname OCTET STRING(SIZE (36)),
      //cardHolderFirstNames OCTET STRING(SIZE (36)),
      //fullCardNumberAndGeneration FullCardNumberAndGeneration,
      //cardExpiryDate TimeReal,
      //cardInsertionTime TimeReal,
      //vehicleOdometerValueAtInsertion OdometerShort,
      //cardSlotNumber CardSlotNumber,
      //cardWithdrawalTime TimeReal,
      //vehicleOdometerValueAtWithdrawal OdometerShort,
      //previousVehicleRegistrationNation Nation,
      //previousVehicleRegistrationNumber VehicleRegistrationNumber,
      //previousVehicleCardWithdrawalTime TimeReal,
      // previousVehicleGeneration Generation,
      //manualInputFlag ManualInputFlag }
      cardHolderSurname = ByteArray.ToString(data, 0, 36); //OCTET STRING(SIZE (36)) 36 bytes
      cardHolderFirstNames = ByteArray.ToString(data, 36, 36); //OCTET STRING(SIZE (36)) 36 bytes
      fullCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 72, 19)); //FullCardNumberAndGeneration 19 bytes
      cardExpiryDate = ByteArray.ToTimeReal(data, 91); //TimeReal 4 bytes
      cardInsertionTime = ByteArray.ToTimeReal(data, 95); //TimeReal 4 bytes
      vehicleOdometerValueAtInsertion = ByteArray.ToUInt24(data, 99); //OdometerShort 3 bytes
      cardSlotNumber = (Slot)ByteArray.ToUInt8(data, 102); //CardSlotNumber 1 byte
      cardWithdrawalTime = ByteArray.ToTimeReal(data, 103); //TimeReal 4 bytes
      vehicleOdometerValueAtWithdrawal = ByteArray.ToUInt24(data, 107); //OdometerShort 3 bytes
      previousVehicleRegistrationNation = data[110]; //Nation 1 byte
      previousVehicleRegistrationNumber = ByteArray.ToString(data, 111, 14); //VehicleRegistrationNumber : := CHARACTER STRING (Size (1 .. 14)) 14 bytes
      previousVehicleCardWithdrawalTime = ByteArray.ToTimeReal(data, 125); //TimeReal 4 bytes
      previousVehicleGeneration = (Generation)ByteArray.ToUInt8(data, 129); //Generation 1 byte
      manualInputFlag = (ManualInput)ByteArray.ToUInt8(data, 130); //ManualInputFlag 1 byte
    }
  }

}
