/*
 * Holds one network found by a scan; IsAdhoc is set for any non-zero flag, but IsEncrypted only
 * for exactly 1.
 */
namespace Valnenix.digiDevice
{
    public struct WiFiScanInfo
    {
        internal WiFiScanInfo(byte adhoc, byte encrypted, string ssid)
        {
            this.IsAdhoc    = adhoc != 0;
            this.IsEncrypted= encrypted == 1;
            this.SSID       = ssid;
        }

        public bool     IsAdhoc;
        public bool     IsEncrypted;
        public string   SSID;
    }
}
