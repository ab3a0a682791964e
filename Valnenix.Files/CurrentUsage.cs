using Valnenix.System;
namespace Valnenix.Files;
public class CurrentUsage : DataModel {
    // 4 Bytes - Session Open Time
    // 1 Byte - Session Open VRN Nation
    // 14 Bytes - Session Open VRN Number
    public TimeReal sessionOpenTime;
    public byte sessionOpenVehicleRegistrationNation;
    public string sessionOpenVehicleRegistrationNumber;
    internal CurrentUsage(byte[] data) : base(data) {
        sessionOpenTime = data.ToTimeReal(0);
        sessionOpenVehicleRegistrationNation = data[4];
        sessionOpenVehicleRegistrationNumber = data.ToString(5, 14);
    }
}
