/*
 * Keeps up to ten access-point entries, each split across four parallel arrays of WiFi, LAN,
 * server and proxy settings at the same index. Public changes go first to delegates supplied by
 * the creator and then to the local arrays. Reads of an empty slot call the insert delegate before
 * returning whatever the slot then holds.
 */
namespace Valnenix.digiDevice
{
    public class WiFiAccessPoints
    {
        private const int count = 10;

        private WiFiConnection[] wifiConnection = new WiFiConnection[count];
        private LANConnection[] lanConnection = new LANConnection[count];
        private ServerConfiguration[] serverConfiguration = new ServerConfiguration[count];
        private ProxyServer[] proxyServer = new ProxyServer[count];

        private WiFiAccessPointsClear listClear;
        private WiFiAccessPointsInsertAt listInsertAt;
        private WiFiAccessPointsReplace listReplace;

        internal WiFiAccessPoints(WiFiAccessPointsReplace replace, WiFiAccessPointsClear clear, WiFiAccessPointsInsertAt insert)
        {
            listClear = clear;
            listInsertAt = insert;
            listReplace = replace;
        }

        public void Clear()
        {
            // The delegate runs before the arrays are reset, so every slot reads as empty
            // afterwards.
            listClear();

            wifiConnection = new WiFiConnection[count];
            lanConnection = new LANConnection[count];
            serverConfiguration = new ServerConfiguration[count];
            proxyServer = new ProxyServer[count];
        }

        public void Replace(byte position, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy)
        {
            // The delegate is called first, then InsertAt stores the same four objects locally; a
            // position above 9 throws IndexOutOfRangeException after the delegate call.
            listReplace(position, wifi, lan, server, proxy);

            InsertAt(position, wifi, lan, server, proxy);
        }

        internal void InsertAt(byte index, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy)
        {
            wifiConnection[index] = wifi;
            lanConnection[index] = lan;
            serverConfiguration[index] = server;
            proxyServer[index] = proxy;
        }

        public bool IsValid(byte index)
        {
            return IsValid(this.WiFiConnection(index));
        }

        internal bool IsValid(WiFiConnection wifi)
        {
            return !(string.IsNullOrEmpty(wifi.SSID));
        }

        public int Count
        {
            // Always 10, the slot capacity, not the number of filled entries.
            get { return count; }
        }

        public WiFiConnection WiFiConnection(byte index)
        {
            // An empty slot calls the insert delegate and then returns the slot as it stands, so
            // it stays null unless that delegate stored entries, for example through InsertAt.
            if (wifiConnection[index] == null)
            {
                listInsertAt(index);
            }

            return wifiConnection[index];
        }

        public LANConnection LANConnection(byte index)
        {
            // All four getters judge emptiness by the WiFi slot, not by their own slot.
            if (wifiConnection[index] == null)
            {
                listInsertAt(index);
            }

            return lanConnection[index];
        }

        public ServerConfiguration ServerConfiguration(byte index)
        {
            if (wifiConnection[index] == null)
            {
                listInsertAt(index);
            }

            return serverConfiguration[index];
        }

        public ProxyServer ProxyServer(byte index)
        {
            if (wifiConnection[index] == null)
            {
                listInsertAt(index);
            }

            return proxyServer[index];
        }
    }
}
