/*
 * Decodes two identification blocks. DriverCardApplicationIdentification_G2 keeps the _G1 field
 * order but reads the place record count as two bytes at 9. It then adds three more 2-byte counts
 * at 11, 13 and 15, so it needs at least 17 bytes. DriverCardApplicationIdentification_G2v2 is a
 * separate block of five 2-byte values starting at offset 0.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class DriverCardApplicationIdentification_G2 : DataModel {
    public EquipmentType typeOfTachographCardID;
    public string cardStructureVersion;
    public int noOfEventsPerType;
    public int noOfFaultsPerType;
    public int activityStructureLength;
    public int noOfCardVehicleRecords;
    public int noOfCardPlaceRecords;

    public int noOfGNSSADRecords;
    public int noOfSpecificConditionRecords;
    public int noOfCardVehicleUnitRecords;
    internal DriverCardApplicationIdentification_G2(byte[] data)
        : base(data) {
        typeOfTachographCardID = (EquipmentType)data.ToUInt8(0);
        cardStructureVersion = data.ToHexString(1, 2);
        noOfEventsPerType = data.ToUInt8(3);
        noOfFaultsPerType = data.ToUInt8(4);
        activityStructureLength = data.ToUInt16(5);
        noOfCardVehicleRecords = data.ToUInt16(7);
        // Two bytes here where _G1 reads one, which moves every later offset up by one.
        noOfCardPlaceRecords = data.ToUInt16(9);
        noOfGNSSADRecords = data.ToUInt16(11);
        noOfSpecificConditionRecords = data.ToUInt16(13);
        noOfCardVehicleUnitRecords = data.ToUInt16(15);
    }
}
public class DriverCardApplicationIdentification_G2v2 : DataModel {
    public int lengthOfFollowingData;
    public int noOfBorderCrossingRecords;
    public int noOfLoadUnloadRecords;
    public int noOfLoadTypeEntryRecords;
    public int vuConfigurationLengthRange;
    internal DriverCardApplicationIdentification_G2v2(byte[] data)
        : base(data) {
        lengthOfFollowingData = data.ToUInt16(0);
        noOfBorderCrossingRecords = data.ToUInt16(2);
        noOfLoadUnloadRecords = data.ToUInt16(4);
        noOfLoadTypeEntryRecords = data.ToUInt16(6);
        vuConfigurationLengthRange = data.ToUInt16(8);
    }
}
