/*
 * Reads a 36-byte authority name, a nation byte at 36 and a 16-character licence number at 37, so
 * 53 bytes in all.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class DrivingLicenceInfo : DataModel {
    public string drivingLicenceIssuingAuthority;
    public byte drivingLicenceIssuingNation;
    public string drivingLicenceNumber;
    internal DrivingLicenceInfo(byte[] data)
        : base(data) {
        drivingLicenceIssuingAuthority = data.ToString(0, 36);
        drivingLicenceIssuingNation = data[36];
        drivingLicenceNumber = data.ToIA5String(37, 16);
    }
}
