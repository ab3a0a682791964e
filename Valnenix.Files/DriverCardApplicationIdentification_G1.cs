/*
 * Decodes the card application identification block at fixed offsets. It reads a type byte cast to
 * EquipmentType and a 2-byte version kept as hex. Then come capacity counts for events, faults,
 * activity bytes, vehicle records and place records, the last being a single byte at 9.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class DriverCardApplicationIdentification_G1 : DataModel {
    public EquipmentType typeOfTachographCardID;
    public string cardStructureVersion;
    public int noOfEventsPerType;
    public int noOfFaultsPerType;
    public int activityStructureLength;
    public int noOfCardVehicleRecords;
    public int noOfCardPlaceRecords;
    internal DriverCardApplicationIdentification_G1(byte[] data)
        : base(data) {
        typeOfTachographCardID = (EquipmentType)data.ToUInt8(0);
        cardStructureVersion = data.ToHexString( 1, 2);
        noOfEventsPerType = data.ToUInt8( 3);
        noOfFaultsPerType = data.ToUInt8( 4);
        activityStructureLength = data.ToUInt16( 5);
        noOfCardVehicleRecords = data.ToUInt16( 7);
        noOfCardPlaceRecords = data.ToUInt8(9);
    }
}
