/*
 * Decodes one control activity block at fixed offsets: a type byte at 0, a time at 1, an 18-byte
 * card number at 5, a nation byte at 23, a 14-byte registration at 24, and period times at 38 and
 * 42.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class CardControlActivityData : DataModel {
    public byte controlType;
    public TimeReal controlTime;
    public FullCardNumber controlCardNumber;
    public byte controlVehicleRegistrationNation;
    public string controlVehicleRegistrationNumber;
    public TimeReal controlDownloadPeriodBegin;
    public TimeReal controlDownloadPeriodEnd;

    internal CardControlActivityData(byte[] data) : base(data) {
        controlType = data[0];
        controlTime = data.ToTimeReal(1);
        controlCardNumber = new FullCardNumber(data.Subbyte(5, 18));
        controlVehicleRegistrationNation = data[23];
        controlVehicleRegistrationNumber = data.ToString(24, 14);
        controlDownloadPeriodBegin = data.ToTimeReal(38);
        controlDownloadPeriodEnd = data.ToTimeReal(42);
    }
}
