using Valnenix.System;
namespace Valnenix.Files;
public class CardIccIdentification : DataModel {
    public string clockStop;
    public ExtendedSerialNumber cardSerialNumber;
    /// <summary>Defines the approval number of the card ICC.</summary>
    public string cardApprovalNumber;
    /// <summary>Defines the personaliser of the card ICC.</summary>
    public byte cardPersonaliserID;
    /// <summary>Defines the embedder, IC manufacturer/assembler identification of the card inlay.</summary>
    public string embedderIcAssemblerId;
    /// <summary>Defines the Integrated circuit identifier (or code).</summary>
    public string icIdentifier;
    internal CardIccIdentification(byte[] data)
        : base(data) {
        clockStop = data.ToHexString(0, 1);
        cardSerialNumber = new ExtendedSerialNumber(data.Subbyte(1, 8));
        cardApprovalNumber = data.ToIA5String(9, 8);
        cardPersonaliserID = data[17];
        embedderIcAssemblerId = data.ToIA5String(18, 2) + " " + data.ToBCDString(20, 2) + " " + data.ToHexString(22, 1);
        icIdentifier = data.ToHexString(23, 2);
    }
}
