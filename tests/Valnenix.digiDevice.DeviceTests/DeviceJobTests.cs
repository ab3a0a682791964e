/*
 * Drives a Device over its serial link to StandIn and checks connection events, identity, stored
 * files, firmware, logs, settings, display output and raw packets. StandIn takes a file system
 * kind ("sd" or "original") and optionally a serial number, holds the sample files in
 * StandIn.Files and reports what the device printed. Each test creates StandIn in a using block
 * and gets a Device from Connect. It reconnects with Connect, or with Next after a reboot, to read
 * back what was written or installed. Event handlers append to lists under a lock, and the lists
 * are read under the same lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Valnenix.Files;
using Valnenix.System;
using Xunit;

namespace Valnenix.digiDevice.DeviceTests
{
    /// <summary>Download device jobs J10-J18 through DeviceManager.Devices against the device stand-in.</summary>
    public class DeviceJobTests
    {
        /// <summary>
        /// Read once per run; downloads are compared byte for byte with these arrays, and listed
        /// sizes with their lengths.
        /// </summary>
        private static readonly byte[] Card = File.ReadAllBytes(Path.Combine(StandIn.Files, "driver-card.ddd"));
        private static readonly byte[] Vu = File.ReadAllBytes(Path.Combine(StandIn.Files, "vehicle-unit.ddd"));

        [Fact]
        public void J10_DeviceConnectsReportsBatteryLowAndDisconnects()
        {
            using (StandIn s = new StandIn("sd"))
            {
                // DeviceManager is static, so it is closed and pointed at this StandIn's port
                // before Devices is read; the device then appears without Connect being called.
                DeviceManager.Close();
                DeviceManager.Settings.UseSerialPort = s.Port;
                // A ManualResetEvent stays set once signalled, so a WaitOne after the event has
                // already fired still returns true.
                var connected = new ManualResetEvent(false);
                var disconnected = new ManualResetEvent(false);
                var low = new ManualResetEvent(false);
                Devices devices = DeviceManager.Devices;
                devices.DeviceConnected += (o, e) => connected.Set();
                devices.DeviceDisconnected += (o, e) => disconnected.Set();
                // The BatteryLow event counts only when the device itself reports IsBatteryLow.
                devices.BatteryLow += (o, e) => { if (e.Device.IsBatteryLow) low.Set(); };
                Assert.True(connected.WaitOne(10000));
                Assert.Equal(1, devices.Count);
                Device d = devices[s.Port];

                s.Send("battery-low"); // replies AB from now on: BatteryLow after more than five within 10 s
                Assert.True(s.Printed("battery low"));
                // Seven reads, each answered with level 20, are more than five, so the event and
                // IsBatteryLow must follow within the wait.
                for (int i = 0; i < 7; i++) Assert.Equal(20, d.BatteryLevel());
                Assert.True(low.WaitOne(2000));
                Assert.True(devices[s.Port].IsBatteryLow);

                s.Stop();
                Assert.True(disconnected.WaitOne(10000));
                // Once StandIn stops, DeviceDisconnected fires and the indexer returns null for
                // the port.
                Assert.Null(devices[s.Port]);
            }
        }

        /// <summary>
        /// The serial number decides the reported type: 20xxxxxx gives digifobpro2, the only case
        /// here with the WiFi adaptor feature; 5xxxxxx gives digivu, the only one with VU date
        /// range download; 15xxxxxx gives digifob, which reports languages version 1.03.
        /// </summary>
        [Theory]
        [InlineData("20000042", DeviceTypes.digifobpro2, "0.00", true)]
        [InlineData("5000042", DeviceTypes.digivu, "0.00", false)]
        [InlineData("15000042", DeviceTypes.digifob, "1.03", false)]
        public void J11_IdentityAndCapability(string serial, DeviceTypes type, string languagesVersion, bool wifi)
        {
            using (StandIn s = new StandIn("sd", serial))
            {
                Device d = s.Connect();
                Assert.Equal(serial, d.Identity.SerialNumber);
                Assert.Equal(type, d.Identity.DeviceType);
                // Only the date part of BuildDate is compared, as the first ten characters of its
                // string.
                Assert.Equal("2023-05-02", d.Identity.BuildDate.ToString().Substring(0, 10));
                Assert.Equal(ConnectivityTypes.WiFi, d.Identity.Connectivity);
                Assert.Equal("2.10A", d.FirmwareVersion.ToString());
                Assert.Equal(languagesVersion, d.LanguagesVersion.ToString());
                Assert.Equal(new[] { "de-DE", "en-GB", "fr-FR", "nl-NL" }, d.Languages.Cast<Language>().Select(l => l.NativeName));
                Assert.Equal(wifi, d.IsFeatureSupported(Feature.UsesWiFiAdaptor));
                Assert.Equal(type == DeviceTypes.digivu, d.IsFeatureSupported(Feature.VUDownloadDateRange));
                // Without the battery-low command, the level reads 80.
                Assert.Equal(80, d.BatteryLevel());
                Assert.Equal(FileSystem.SD, d.FileSystem);
                Assert.Equal(ConnectionType.USBSerialPort, d.ConnectionType);
            }
        }

        [Theory]
        [InlineData("sd")]
        [InlineData("original")]
        public void J12_ListDownloadArchiveAndDeleteFiles(string fs)
        {
            using (StandIn s = new StandIn(fs))
            {
                Device d = s.Connect();
                Assert.Equal(fs == "sd" ? FileSystem.SD : FileSystem.Original, d.FileSystem);
                // ToList copies the listing, so the items used below stay as first listed after
                // later deletes and refreshes.
                List<DirectoryListItem> files = d.DirectoryList.ToList();
                Assert.Equal(new[] { Types.DriverCard, Types.VehicleUnit }, files.Select(f => f.Type).ToArray());
                Assert.Equal(new[] { Card.Length, Vu.Length }, files.Select(f => f.Length));
                Assert.Equal("B-XY 123", files[1].Name);
                // On sd the identification is the full 16-character card number or the VIN; on
                // original it is the 14-character card number and nothing for the VU, which leaves
                // a leading space.
                Assert.Equal(fs == "sd" ? new[] { "DF00000012345600 Mustermann Max", "WDB9634031L123456 B-XY 123" } : new[] { "DF000000123456 Mustermann Max", " B-XY 123" },
                    files.Select(f => f.Identification + " " + f.Name));
                Assert.True(d.IsArchiveRequired);

                var progress = new List<int>();
                // Progress values are gathered across both downloads, and only their presence is
                // checked.
                d.Progress += (o, e) => progress.Add(e.Value);
                byte[] card = d.DownloadFile(files[0]);
                Assert.Equal(Card, card);
                Assert.Equal("DF00000012345600", new TachographFile(card).DriverCard.CardNumber.ToString());
                Assert.Equal(Vu, d.DownloadFile(files[1]));
                Assert.NotEmpty(progress);
                // On sd both files still count as unarchived; on original the analysis of the
                // driver card file starts with an AN header followed by a text naming the card.
                if (fs == "sd")
                    Assert.Equal(2, d.UnarchivedFiles().Count);
                else
                    Assert.StartsWith("AN\u0001\u0000Driver card DF00000012345600 Mustermann Max", Encoding.ASCII.GetString(d.DownloadAnalysis(files[0])));

                // After the first file is archived, the list shows its new status without Refresh,
                // leaving one file that requires archiving.
                d.FileStatus(files[0].FileID, Status.Archived);
                Assert.Equal(Status.Archived, d.DirectoryList[0].Status);
                Assert.Equal(1, d.DirectoryList.RequiresArchiving);

                // Deleting one file frees exactly one block here. The list is refreshed before it
                // shows that only the VU file remains, and DeleteAllFiles leaves it empty after
                // another refresh.
                int free = d.FreeBlocks();
                d.DeleteFile(files[0].FileID);
                Assert.Equal(free + 1, d.FreeBlocks());
                d.DirectoryList.Refresh();
                Assert.Equal(files[1].FileID, d.DirectoryList.Single().FileID);
                d.DeleteAllFiles();
                d.DirectoryList.Refresh();
                Assert.Empty(d.DirectoryList);
            }
        }

        [Theory]
        [InlineData("sd")]
        [InlineData("original")]
        public void J13_UploadedFileIsStoredAndListed(string fs)
        {
            using (StandIn s = new StandIn(fs))
            {
                Device d = s.Connect();
                string path = Path.Combine(StandIn.Files, "driver-card.ddd");
                // UploadFile returns the new file ID. After Refresh the list holds the two stored
                // files plus the upload, which downloads back unchanged; identification is checked
                // on sd only.
                ushort id = d.UploadFile(path);
                d.DirectoryList.Refresh();
                DirectoryListItem item = d.DirectoryList.Single(f => f.FileID == id);
                Assert.Equal(3, d.DirectoryList.Count());
                Assert.Equal(Types.DriverCard, item.Type);
                if (fs == "sd") Assert.Equal("DF00000012345600 Mustermann Max", item.Identification + " " + item.Name);
                Assert.Equal(Card, d.DownloadFile(item));
            }
        }

        /// <summary>A firmware image with its header at 0 (type AA: mask and checksum in the header) for devices 20xxxxxx.</summary>
        private static string Firmware(string version, bool good)
        {
            // Header fields sit at fixed offsets: type AA at 8, version at 9, language at 17,
            // checksum text at 47 and mask at 56. The body from 64 is filled with the low byte of
            // i * 7, e.g. image[64] = 448 & 0xFF = 192.
            byte[] image = new byte[3000];
            image[8] = 0xAA;
            Encoding.ASCII.GetBytes(version).CopyTo(image, 9);
            Encoding.ASCII.GetBytes("English").CopyTo(image, 17);
            Encoding.ASCII.GetBytes("20______").CopyTo(image, 56);
            for (int i = 64; i < image.Length; i++) image[i] = (byte)(i * 7);
            int sum = 0;
            // The checksum adds each mask byte XOR (i + 0x55) to the sum of all body bytes, and
            // only its low 16 bits are encoded. For the first mask character '2' (0x32) the term
            // is 0x55 ^ 0x32 = 0x67 = 103.
            for (int i = 0; i < 8; i++) sum += (i + 0x55) ^ image[56 + i];
            for (int i = 64; i < image.Length; i++) sum += image[i];
            // Numeric.Encrypt(int) is reached by reflection in the assembly that defines
            // TachographFile, and its text is stored at offset 47.
            var numeric = typeof(TachographFile).Assembly.GetType("ObveRix.Cryptography.Numeric");
            string code = (string)numeric.GetMethod("Encrypt", new[] { typeof(int) }).Invoke(null, new object[] { sum & 0xFFFF });
            Encoding.ASCII.GetBytes(code).CopyTo(image, 47);
            // The bad image changes a body byte after the checksum was stored, so the two no
            // longer match; its file name gets -bad so both variants can exist side by side.
            if (!good) image[100]++;
            string path = Path.Combine(Path.GetTempPath(), "device-firmware-" + version + (good ? "" : "-bad") + ".bin");
            File.WriteAllBytes(path, image);
            return path;
        }

        [Theory]
        [InlineData("sd")]
        [InlineData("original")]
        public void J14_FirmwareUploadBackupRestoreRebootAndFactoryReset(string fs)
        {
            using (StandIn s = new StandIn(fs))
            {
                Device d = s.Connect();
                var sent = new List<byte>();
                d.DataSent += (o, e) => { lock (sent) sent.Add(e.Data[1]); };
                // A bad image must be rejected with FirmwareFileException before any packet whose
                // second byte is CD or FC goes out; DataSent records the second byte of every
                // packet sent.
                Assert.Throws<FirmwareFileException>(() => d.UploadFile(Firmware("V2.11A", false)));
                lock (sent) Assert.DoesNotContain(sent, c => c == 0xCD || c == 0xFC);

                // The backup is taken before the upload. On original, Restore(id) installs the
                // upload; on sd the reboot alone brings 2.11A, and Restore(0) returns to the
                // backed-up 2.10A. Each reboot needs Next to get the reconnected Device.
                d.Backup();
                ushort id = d.UploadFile(Firmware("V2.11A", true));
                if (fs == "original") d.Restore(id); // installs the firmware file
                d.Reboot();
                d = s.Next(d);
                Assert.Equal("2.11A", d.FirmwareVersion.ToString());
                if (fs == "sd")
                {
                    d.Restore(0); // the backup
                    d.Reboot();
                    d = s.Next(d);
                    Assert.Equal("2.10A", d.FirmwareVersion.ToString());
                }

                // FactoryReset must clear the server host name, which reads as empty on a fresh
                // connection.
                d.ServerConfiguration = new ServerConfiguration { HostName = "127.0.0.1" };
                d.FactoryReset();
                Assert.Equal("", s.Connect().ServerConfiguration.HostName);
            }
        }

        [Theory]
        [InlineData("sd")]
        [InlineData("original")]
        public void J15_DownloadLogAndLastDownloads(string fs)
        {
            using (StandIn s = new StandIn(fs))
            {
                Device d = s.Connect();
                // The log lists the driver card first, with Success and its card number, then the
                // VU with its size; Clear empties it.
                DownloadLogItem[] log = d.DownloadLog.ToArray();
                Assert.Equal(new[] { Types.DriverCard, Types.VehicleUnit }, log.Select(l => l.Type).ToArray());
                Assert.Equal(DownloadLogStatus.Success, log[0].Status);
                Assert.Equal("DF00000012345600", log[0].Identification);
                Assert.Equal(Vu.Length, log[1].Size);
                d.DownloadLog.Clear();
                Assert.Empty(d.DownloadLog);

                Assert.Equal("B-XY 123", d.LastDownloads.Single().Registration.Trim());
                // Adding the registration already listed updates its entry instead of adding a
                // third. After reconnecting there are two entries, with B-XY 123 first and holding
                // the later time 1700000100.
                d.LastDownloads.Add("K AB 123", new TimeReal(1700000000));
                d.LastDownloads.Add("B-XY 123", new TimeReal(1700000100));
                d = s.Connect();
                LastDownloadItem[] last = d.LastDownloads.ToArray();
                Assert.Equal(new[] { "B-XY 123", "K AB 123" }, last.Select(l => l.Registration.Trim()));
                Assert.Equal(1700000100u, last[0].LastDownload.Seconds);
                // Clear persists, which a new connection shows.
                d.LastDownloads.Clear();
                Assert.Empty(s.Connect().LastDownloads);
            }
        }

        [Fact]
        public void J16_DeviceSettingsRoundTrip()
        {
            using (StandIn s = new StandIn("sd"))
            {
                Device d = s.Connect();
                // The changes are bracketed by BeginConfiguration and EndConfiguration, then read
                // back on a new connection.
                d.BeginConfiguration();
                var config = (digifobpro2Configuration)d.DeviceConfiguration;
                config.TimeZone = 3;
                config.AutoDeleteMode = AutoDeleteMode.Archived;
                d.DeviceConfiguration = config;
                d.DeviceStatus = new byte[] { 1, 2, 3 };
                VUDownloadOptions options = d.VUDownloadOptions;
                // Only Latest.TREP03 is cleared; All.TREP03 must still read true afterwards.
                options.Latest.TREP03 = false;
                options.All.TREP02 = VUDownloadOptions.TREP02.Since;
                options.Special = new byte[] { 1, 2, 3, 4, 5 };
                d.VUDownloadOptions = options;
                FileForwarding forwarding = d.FileForwarding;
                forwarding.ForwardingType = "FTP";
                // Two forwarding parameters: entry 1 gets name 7, type URL and a value, and entry
                // 0 an empty value.
                forwarding.FileForwardingParameters = new FileForwarding.Parameters(2);
                forwarding.FileForwardingParameters[1].Name = 7;
                forwarding.FileForwardingParameters[1].Datatype = FileForwarding.Datatypes.URL;
                forwarding.FileForwardingParameters[1].Value = "ftp://127.0.0.1/in";
                forwarding.FileForwardingParameters[0].Value = "";
                d.FileForwarding = forwarding;
                d.ServerConfiguration = new ServerConfiguration { HostName = "127.0.0.1", PortNumber = 4617 };
                d.FileForwardingServer = new ServerConfiguration { HostName = "localhost", PortNumber = 21 };
                d.EndConfiguration();

                d = s.Connect();
                config = (digifobpro2Configuration)d.DeviceConfiguration;
                Assert.Equal(new object[] { (byte)3, AutoDeleteMode.Archived }, new object[] { config.TimeZone, config.AutoDeleteMode });
                Assert.Equal(new byte[] { 1, 2, 3 }, d.DeviceStatus);
                options = d.VUDownloadOptions;
                Assert.Equal(new[] { false, true }, new bool[] { options.Latest.TREP03, options.All.TREP03 });
                Assert.Equal(VUDownloadOptions.TREP02.Since, options.All.TREP02);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, options.Special);
                forwarding = d.FileForwarding;
                Assert.Equal("FTP", forwarding.ForwardingType);
                Assert.Equal(new object[] { (ushort)7, FileForwarding.Datatypes.URL, "ftp://127.0.0.1/in" },
                    new object[] { forwarding.FileForwardingParameters[1].Name, forwarding.FileForwardingParameters[1].Datatype, forwarding.FileForwardingParameters[1].Value });
                Assert.Equal("127.0.0.1:4617", d.ServerConfiguration.HostName + ":" + d.ServerConfiguration.PortNumber);
                Assert.Equal("localhost:21", d.FileForwardingServer.HostName + ":" + d.FileForwardingServer.PortNumber);
            }
        }

        [Fact]
        public void J16_NetworkSettingsRoundTripWithSecrets()
        {
            using (StandIn s = new StandIn("sd"))
            {
                Device d = s.Connect();
                // The proxy port is never set, yet it reads back as 1080.
                d.ProxyServer = new ProxyServer { UseProxy = ProxyOptions.SOCKS5, HostName = "proxy.local", Username = "user", Password = "proxy secret" };
                d.LANConnection = new LANConnection { UseDHCP = false, IPAddress = new byte[] { 10, 0, 0, 5 }, SubnetMask = new byte[] { 255, 255, 255, 0 } };
                WiFiConnections wifis = d.WiFiConnections;
                wifis.Add(new WiFiConnection { SSID = "Depot", Encryption = Encryption.WPA2_AES, Passphrase = "wifi pass phrase" });
                d.WiFiConnections = wifis;
                // Replace fills access point slot 2 with its Wi-Fi, LAN, server and proxy settings
                // in one call.
                d.WiFiAccessPoints.Replace(2, new WiFiConnection { Passphrase = "yard key", SSID = "Yard" }, new LANConnection(),
                    new ServerConfiguration { HostName = "10.0.0.1" }, new ProxyServer { Password = "pp", HostName = "p" });
                d.MobileNetwork = new MobileNetwork { Name = "Net", APN = "internet", User = "u", PWD = "p", PIN = "1234" };
                MobileNetworks networks = d.MobileNetworks;
                networks.Clear();
                networks.Add(new MobileNetwork { Name = "First", APN = "apn1" });
                d.MobileNetworks = networks;
                // SelectedNetwork is set after MobileNetworks was written and must still read back
                // as 1.
                networks.SelectedNetwork = 1;

                d = s.Connect();
                ProxyServer proxy = d.ProxyServer; // after the mobile networks were written
                Assert.Equal(new object[] { ProxyOptions.SOCKS5, "proxy.local", (ushort)1080, "user", "proxy secret" },
                    new object[] { proxy.UseProxy, proxy.HostName, proxy.PortNumber, proxy.Username, proxy.Password });
                Assert.Equal(new object[] { false, "10.0.0.5", "255.255.255.0" },
                    new object[] { (bool)d.LANConnection.UseDHCP, string.Join(".", d.LANConnection.IPAddress), string.Join(".", d.LANConnection.SubnetMask) });
                WiFiConnection wifi = d.WiFiConnections.Single();
                Assert.Equal(new object[] { "Depot", Encryption.WPA2_AES, "wifi pass phrase" }, new object[] { wifi.SSID, wifi.Encryption, wifi.Passphrase });
                Assert.Equal(new[] { "yard key", "10.0.0.1", "pp" },
                    new[] { d.WiFiAccessPoints.WiFiConnection(2).Passphrase, d.WiFiAccessPoints.ServerConfiguration(2).HostName, d.WiFiAccessPoints.ProxyServer(2).Password });
                Assert.Equal("Net internet u p 1234", string.Join(" ", d.MobileNetwork.Name, d.MobileNetwork.APN, d.MobileNetwork.User, d.MobileNetwork.PWD, d.MobileNetwork.PIN));
                networks = d.MobileNetworks;
                // After Clear one network was added, and the second listed slot reads back with an
                // empty name.
                Assert.Equal(new[] { "First", "" }, networks.Take(2).Select(n => n.Name));
                Assert.Equal(1, networks.SelectedNetwork);
                MobileNetworkInfo info = d.MobileNetworkInfo();
                Assert.Equal(new[] { "00101", "Stand-in network", "894900000000004242", "490154203237518" }, new[] { info.ID.Trim(), info.Name.Trim(), info.SIMNumber, info.IMEINumber });
                // The scan is expected to return three networks: the second unencrypted, the third
                // ad hoc.
                WiFiScanInfoCollection scan = d.WiFiScan();
                Assert.Equal(new[] { "Depot", "Workshop-Guest", "Van 12" }, scan.Select(w => w.SSID));
                Assert.Equal(new[] { true, false, true }, scan.Select(w => w.IsEncrypted));
                Assert.True(scan[2].IsAdhoc);
            }
        }

        [Fact]
        public void J17_DisplayPopupAndClock()
        {
            using (StandIn s = new StandIn("sd"))
            {
                Device d = s.Connect();
                // StandIn prints the display text with its corner coordinates and the popup with
                // its code page.
                d.Message(0, 1, 19, 1, "Download done");
                Assert.True(s.Printed("display (0,1)-(19,1): Download done"));
                d.ShowPopup(1, "Card removed");
                Assert.True(s.Printed("popup (code page 1): Card removed"));
                d.UTCDate = new TimeReal(1700000000);
                // The clock set to 1700000000 may have advanced by up to three seconds when it is
                // read back.
                Assert.InRange(d.UTCDate.Seconds, 1700000000u, 1700000003u);
                // The refusal surfaces as a DigiDeviceException whose message holds the reply
                // code.
                DigiDeviceException e = Assert.Throws<DigiDeviceException>(() => d.CurrentStatus(9));
                Assert.Contains("5C01", e.Message); // refused: AE 5C 01
            }
        }

        [Fact]
        public void J18_DataSentAndReceivedShowThePackets()
        {
            using (StandIn s = new StandIn("sd"))
            {
                Device d = s.Connect();
                var packets = new List<string>();
                // Each packet is recorded as hex with its direction; a single BatteryLevel call
                // must show both the request and its reply.
                d.DataSent += (o, e) => { lock (packets) packets.Add("> " + ByteArray.ToHexString(e.Data)); };
                d.DataReceived += (o, e) => { lock (packets) packets.Add("< " + ByteArray.ToHexString(e.Data)); };
                d.BatteryLevel();
                lock (packets)
                {
                    Assert.Contains("> 55BA00000F", packets);
                    Assert.Contains("< 55A0000103F9", packets);
                }
            }
        }
    }
}
