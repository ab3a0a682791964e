namespace Valnenix.digiDevice
{
    public struct WiFiScanInfo
    {
        internal WiFiScanInfo(byte adhoc, byte encrypted, string ssid)
        {
            this.IsAdhoc    = (adhoc != 0 ? true : false);
            this.IsEncrypted= (encrypted == 1 ? true : false);
            this.SSID       = ssid;
        }

        public bool     IsAdhoc;
        public bool     IsEncrypted;
        public string   SSID;
    }
}
