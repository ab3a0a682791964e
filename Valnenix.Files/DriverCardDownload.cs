/*
 * Holds one time value read from offset 0 of the download block.
 */
using Valnenix.System;
namespace Valnenix.Files;
public class DriverCardDownload : DataModel {
    public TimeReal lastCardDownload;
    internal DriverCardDownload(byte[] data)
        : base(data) {
        lastCardDownload = data.ToTimeReal(0);
    }
}
