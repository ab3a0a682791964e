using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using digiCentral;
using digiCentralAuthenticate.Properties;
using Xunit;

namespace digiCentralAuthenticate.Tests
{
    // The service in an AppDomain of its own, its settings folder redirected: nothing stops a
    // CompanyCard's reconnect loop, so each job gets fresh statics.
    public class ServiceHost : MarshalByRefObject
    {
        /// <summary>
        /// Exposes the protected OnStart and OnStop so the host can run the service without a
        /// service controller.
        /// </summary>
        private class TestService : Service
        {
            public void Start() { OnStart(null); }
            public void Stop() { OnStop(); }
        }

        private TestService service;

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so the proxy held by the test domain
        /// stays valid however long a test runs.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        // settings: "Property=value;..." and "Card=ID,KEY,READER", saved to application.config; null: no file.
        public void Start(string folder, string settings)
        {
            // Redirects the private static settings folder through reflection, before
            // ApplicationSettings.Default is read in this domain.
            typeof(ApplicationSettings).GetField("pathAppData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, folder);
            ApplicationSettings s = ApplicationSettings.Default;
            s.LogFolder = Path.Combine(folder, "Log");
            if (settings != null)
            {
                // Pairs are applied in order. For example "PortNumber=5000;...;PortNumber=6000"
                // ends with 6000, which is how a test overrides the server port that Start puts
                // first.
                foreach (string[] pair in settings.Split(';').Select(p => p.Split('=')))
                {
                    // Split for every pair but used only by a "Card" pair, whose value must hold
                    // account, key and reader separated by commas.
                    string[] card = pair[1].Split(',');
                    PropertyInfo p = typeof(ApplicationSettings).GetProperty(pair[0]);
                    if (pair[0] == "Card")
                        s.CompanyCardSettings.Add(new CompanyCardSetting { AccountID = card[0], Key = card[1], CardReader = card[2] });
                    else
                        p.SetValue(s, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, pair[1]) : Convert.ChangeType(pair[1], p.PropertyType));
                }
                // Saved only when settings were given. With null there is no application.config,
                // and the service logs that no settings could be read.
                ApplicationSettings.SaveSettings();
            }
            service = new TestService();
            service.Start();
        }

        // Then its cards try a closed port once a minute.
        public void Stop()
        {
            // Clearing service makes a second call a no-op: S1 stops its host and Dispose stops it
            // again.
            if (service == null) return;
            service.Stop();
            service = null;
            ApplicationSettings.Default.UseProxy = ProxyOptions.None;
            ApplicationSettings.Default.PortNumber = 1;
        }
    }

    // Against the stand-ins of stubs/start (reader 0: company card, reader 1: driver card; SOCKS proxy on
    // 127.0.0.1:1080) and a digiCentral server stand-in of the test's own.
    public class ServiceTests : IDisposable
    {
        private const string Company = "Virtual PCD 00 00", Driver = "Virtual PCD 00 01";
        private const string Proxy = "ProxyServer=127.0.0.1;ProxyPortNumber=1080;ProxyUsername=valnenix-socks;Card=ACC1,KEY1," + Company;
        private readonly StringWriter output = new StringWriter();
        private readonly digiCentralServer.Server server;
        /// <summary>
        /// A fresh folder per test instance, so logs and settings from different tests never mix.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dca-tests", Guid.NewGuid().ToString("N"));
        private readonly List<ServiceHost> hosts = new List<ServiceHost>();

        public ServiceTests()
        {
            // Port 0 lets the system pick a free port, which server.Port then reports. ACC1 with
            // KEY1 is the only account the server accepts.
            server = new digiCentralServer.Server(0, new Dictionary<string, string> { { "ACC1", "KEY1" } }, output);
            server.Start();
        }

        public void Dispose()
        {
            // Hosts stop before the server. A delete failure on leftover files is ignored.
            hosts.ForEach(h => h.Stop());
            server.Stop();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        private ServiceHost Start(string name, string settings)
        {
            // Reuses the current setup information so the child domain resolves the same
            // assemblies.
            AppDomain domain = AppDomain.CreateDomain(name, null, AppDomain.CurrentDomain.SetupInformation);
            ServiceHost host = (ServiceHost)domain.CreateInstanceAndUnwrap(typeof(ServiceHost).Assembly.FullName, typeof(ServiceHost).FullName);
            // Added before Start runs, so Dispose stops this host even if Start throws.
            hosts.Add(host);
            // With null settings no host name or port is prefixed either, and no settings file is
            // written.
            host.Start(Path.Combine(folder, name), settings == null ? null : "HostName=127.0.0.1;PortNumber=" + server.Port + ";" + settings);
            return host;
        }

        private string Log(string name)
        {
            // Reads today's log. FileShare.ReadWrite lets it open while the service still has the
            // file open for writing. A missing file gives "", so WaitFor keeps polling.
            string path = Path.Combine(folder, name, "Log", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            if (!File.Exists(path)) return "";
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd();
        }

        private string Output { get { lock (output) return output.ToString(); } }

        /// <summary>
        /// Regex.Escape makes text such as "(digiCentral Authenticate 1.00)" match literally.
        /// </summary>
        private static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }

        private static void WaitFor(Func<string> text, string part, int times = 1)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds. The failure message includes the
            // whole text.
            for (int i = 0; i < 300 && Count(text(), part) < times; i++) Thread.Sleep(100);
            Assert.True(Count(text(), part) >= times, part + " missing in:\n" + text());
        }

        private static void InsertCard(int reader, string card)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "start"))) dir = Path.GetDirectoryName(dir);
            using (Process p = Process.Start(new ProcessStartInfo("bash", string.Format("stubs/start card {0} {1}", reader, card)) { WorkingDirectory = dir, UseShellExecute = false }))
                p.WaitForExit();
        }

        private static byte[] Frame(byte instruction, params byte[] data)
        {
            // Layout: 0x55, the instruction, a two-byte big-endian data length, the data, then a
            // checksum byte.
            byte[] frame = new byte[] { 0x55, instruction, (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).Concat(new byte[1]).ToArray();
            // The checksum is the low byte of the sum of all preceding bytes. For example
            // Frame(0xA0) is 55 A0 00 00 F5, since 0x55 + 0xA0 = 0xF5.
            frame[frame.Length - 1] = (byte)frame.Take(frame.Length - 1).Sum(b => b);
            return frame;
        }

        private static byte[] ReadFrame(NetworkStream stream)
        {
            byte[] frame = new byte[4];
            for (int n = 0, read; n < frame.Length; n += read)
            {
                if ((read = stream.Read(frame, n, frame.Length - n)) == 0) throw new EndOfStreamException();
                // Once the four header bytes are in, the buffer grows to the full frame and the
                // loop keeps reading. For example header 55 AE 00 11 gives 5 + 17 = 22 bytes.
                if (n + read == 4) Array.Resize(ref frame, 5 + (frame[2] << 8 | frame[3]));
            }
            return frame;
        }

        [Fact]
        public void S1_S7_StartWithoutSettingsLogsTheApplicationAndRemovesOldLogs_StopIsLogged()
        {
            // One log file is dated 31 days back and one 29 days back, to show where removal
            // starts.
            string logs = Path.Combine(folder, "s1", "Log"), old = Path.Combine(logs, "2000-01-01.log"), kept = Path.Combine(logs, "2000-01-02.log");
            Directory.CreateDirectory(logs);
            File.WriteAllText(old, "");
            File.WriteAllText(kept, "");
            // Mono takes the earlier of change and write time as the creation time
            File.SetLastWriteTimeUtc(old, DateTime.UtcNow.AddDays(-31));
            File.SetLastWriteTimeUtc(kept, DateTime.UtcNow.AddDays(-29));

            ServiceHost host = Start("s1", null);

            // Read right after Start returns, so the application lines must already be written by
            // then.
            string log = Log("s1");
            foreach (string line in new[] { "Valnenix digiCentral Authenticate", "Version 1.00.0.0", "Copyright © Valnenix", "Language: English",
                "No settings could be read from " + Path.Combine(folder, "s1", "application.config") })
                Assert.Contains(" - " + line, log);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(kept));
            host.Stop();
            Assert.EndsWith(" - Service stopped.\n", Log("s1"));
        }

        [Fact]
        public void S2_RelaysTheCompanyCard_LogShowsWhatTheFlagsAsk()
        {
            // LogSocketDataReceived is off while LogSocketInstructionsReceived is on, so the
            // received line below must end right after the four header bytes.
            Start("s2", "Card=ACC1,KEY1," + Company + ";LogSocketDataSent=true;LogSocketDataReceived=false;LogSocketInstructionsReceived=true;LogReaderDataSent=true;LogReaderDataReceived=false");

            WaitFor(() => Output, "card session done");
            Assert.Contains("card number: C000000001234000", Output);
            Assert.Contains("company name: Virtual Transport Ltd", Output);
            string log = Log("s2");
            // The first frame the service sends has instruction 0x44 and a data length of 0x0028,
            // that is 40 bytes.
            Assert.Contains("Socket sent: 55 44 00 28 41 43 43 31 00 4B 45 59 31 00", log);
            // The header of a 0x4C frame with 5 data bytes, the instruction that carries APDUs to
            // the reader.
            Assert.Contains("Socket received: 55 4C 00 05\n", log);
            Assert.Contains("Reader sent: 00 B0 00 00 8B\n", log); // Le from the card's 6C 8B
            // LogReaderDataReceived is false, so card replies never appear.
            Assert.DoesNotContain("Reader received", log);
        }

        [Fact]
        public void S3_ThroughSocks4AndSocks5WithLogin_RefusedLoginIsLogged()
        {
            // The wrong-password host starts first. Its refusal is only checked at the end, after
            // both working hosts have finished a session.
            Start("refused", Proxy + ";UseProxy=SOCKS5;ProxyPassword=wrong");
            Start("socks4", Proxy + ";UseProxy=SOCKS4");
            WaitFor(() => Output, "card session done");
            Start("socks5", Proxy + ";UseProxy=SOCKS5;ProxyPassword=socks-pass");
            WaitFor(() => Output, "card session done", 2);

            // Under SOCKS4, reply code 0x5A means the request was granted. Under SOCKS5
            // username/password authentication, 01 00 means success and 01 01 means failure.
            Assert.Contains("Socket received: 00 5A", Log("socks4"));
            Assert.Contains("Socket received: 01 00\n", Log("socks5"));
            Assert.Contains("Socket received: 01 01\n", Log("refused"));
            Assert.Contains("Could not connect to digiCentral.", Log("refused"));
            Assert.DoesNotContain("Connected to digiCentral.", Log("refused"));
        }

        [Fact]
        public void S4_UnknownAccount_MessageLoggedAndTriedAgain()
        {
            Start("s4", "Card=ACC9,KEY9," + Company);

            // Two occurrences show the service tries again after the refusal instead of giving up.
            WaitFor(() => Log("s4"), " - Unknown account\n", 2);
            Assert.True(Count(Output, "account ACC9 refused") >= 2, Output);
        }

        // A NAK makes the service connect again; the new connection then reads each frame once.
        private static TcpClient AcceptAfterNak(TcpListener peer, NetworkStream stream)
        {
            // Reads the first frame, instruction 0x44, and answers A0. After a pause it sends AF,
            // which the client reports as an unrecognised command.
            stream.ReadTimeout = 10000;
            Assert.Equal(0x44, ReadFrame(stream)[1]);
            stream.Write(Frame(0xA0), 0, 5);
            Thread.Sleep(500);
            stream.Write(Frame(0xAF), 0, 5);
            // Waits up to 20 seconds (the Poll timeout is in microseconds) for the service to
            // connect again.
            Assert.True(peer.Server.Poll(20000000, SelectMode.SelectRead));
            return peer.AcceptTcpClient();
        }

        [Fact]
        public void S5_CardProblemsReachTheServer_FailedApduAnsweredWithAE()
        {
            // Each host is given a bad reader name or the driver card, and the error text must
            // reach the server.
            Start("noreader", "Card=ACC1,KEY1,No such reader");
            Start("driver", "Card=ACC1,KEY1," + Driver);
            WaitFor(() => Output, "(digiCentral Authenticate 1.00): Card reader not found.");
            WaitFor(() => Output, "(digiCentral Authenticate 1.00): The inserted card is not a company card.");

            // A raw listener on a free port takes the server's place, so the test can control
            // every frame.
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            // This PortNumber comes after the one Start prefixes, so it wins.
            Start("apdu", "Card=ACC1,KEY1," + Company + ";PortNumber=" + ((IPEndPoint)peer.LocalEndpoint).Port);
            Assert.True(peer.Server.Poll(20000000, SelectMode.SelectRead));
            try
            {
                using (TcpClient nak = peer.AcceptTcpClient())
                using (TcpClient connection = AcceptAfterNak(peer, nak.GetStream()))
                {
                    NetworkStream stream = connection.GetStream();
                    stream.ReadTimeout = 10000;
                    Assert.Equal(0x44, ReadFrame(stream)[1]);
                    stream.Write(Frame(0xA0), 0, 5);
                    Thread.Sleep(500);
                    // 0x99 is an instruction the service must answer with AF, which is checked
                    // next.
                    stream.Write(Frame(0x99), 0, 5);
                    Assert.Equal(0xAF, ReadFrame(stream)[1]);
                    // Removes the company card before the APDU is relayed, so the reader fails.
                    InsertCard(0, "none");
                    byte[] apdu = Frame(0x4C, 0x00, 0xB0, 0x00, 0x00, 0x05);
                    stream.Write(apdu, 0, apdu.Length);
                    byte[] reply = ReadFrame(stream);
                    // Byte 1 is the instruction AE. Data bytes 4 and 5 are 4C 00, followed by the
                    // message text.
                    Assert.Equal(new byte[] { 0xAE, 0x4C, 0x00 }, new[] { reply[1], reply[4], reply[5] });
                    // The text runs from byte 6 up to, but not including, the final checksum byte.
                    Assert.Equal("The card has been removed.", Encoding.ASCII.GetString(reply, 6, reply.Length - 7));
                }
                // A host connecting to the real server with no card present must report the
                // removal there too.
                Start("nocard", "Card=ACC1,KEY1," + Company);
                WaitFor(() => Output, "(digiCentral Authenticate 1.00): The card has been removed.");
            }
            finally
            {
                peer.Stop();
                // Always puts the company card back so later tests find it.
                InsertCard(0, "company");
            }
        }

        [Fact]
        public void S6_InactivityDisconnectsLogsAndConnectsAgain()
        {
            Start("s6", "Card=ACC1,KEY1," + Company + ";InactivityTimeout=3");

            // The timer logs its disconnect after closing, so the reconnect may stand before that line.
            WaitFor(() => Log("s6"), "Inactivity timeout reached; disconnecting.");
            // A second "Connected to digiCentral." shows the service connected again after the
            // timeout.
            WaitFor(() => Log("s6"), "Connected to digiCentral.", 2);
            string log = Log("s6");
            // Only checks that the disconnect line comes after the first "Listening...". It may
            // come after the reconnect.
            Assert.InRange(log.IndexOf("Inactivity timeout reached; disconnecting."), log.IndexOf("Listening..."), log.Length);
        }

        // What SetCardHost throws when the server answers with reply (null: not at all).
        private static Exception Reply(byte[] reply)
        {
            TcpListener peer = new TcpListener(IPAddress.Loopback, 0);
            peer.Start();
            try
            {
                // The test plays the server: it connects a Client to a bare listener, optionally
                // writes a canned reply, then calls SetCardHost. Record.Exception returns null
                // when nothing is thrown.
                using (Client client = new Client())
                {
                    client.Connect("127.0.0.1", ((IPEndPoint)peer.LocalEndpoint).Port);
                    using (TcpClient connection = peer.AcceptTcpClient())
                    {
                        if (reply != null) connection.GetStream().Write(reply, 0, reply.Length);
                        return Record.Exception(() => client.SetCardHost(new byte[] { 0x41, 0x00, 0x4B, 0x00 }));
                    }
                }
            }
            finally
            {
                peer.Stop();
            }
        }

        [Fact]
        public void Client_TimeoutChecksumAndErrorReplies()
        {
            // A plain acknowledgement: no exception.
            Assert.Null(Reply(Frame(0xA0)));
            Assert.IsType<AcknowledgeTimeoutException>(Reply(null));
            byte[] bad = Frame(0xA0);
            // Index 4 of a five-byte frame is the checksum, so incrementing it breaks only the
            // checksum.
            bad[4]++;
            Assert.IsType<ChecksumFailureException>(Reply(bad));
            // An AE reply whose data starts D3 00 maps to UnauthorisedDeviceException, with the
            // rest of the data as its message.
            Exception e = Reply(Frame(0xAE, new byte[] { 0xD3, 0x00 }.Concat(Encoding.ASCII.GetBytes("Unknown account")).ToArray()));
            Assert.IsType<UnauthorisedDeviceException>(e);
            Assert.Equal("Unknown account", e.Message);
            // D2 00 gives a plain DigiCentralException whose message is the text that follows,
            // here the single byte 0x78, "x".
            e = Reply(Frame(0xAE, 0xD2, 0x00, 0x78));
            Assert.Equal(typeof(DigiCentralException), e.GetType());
            Assert.Equal("x", e.Message);
            // Any other code is shown as its two bytes in hex digits: 12 34 gives "digiCentral
            // error 1234.".
            Assert.Equal("digiCentral error 1234.", Reply(Frame(0xAE, 0x12, 0x34)).Message);
            Assert.Equal("Command not recognised by digiCentral.", Reply(Frame(0xAF)).Message);
        }

        private string ProxyFailure(ProxyOptions proxy, string password, int port)
        {
            using (Client client = new Client())
            {
                client.SetProxyServer(proxy, "127.0.0.1", 1080, "valnenix-socks", password);
                return Assert.Throws<ConnectionFailureException>(() => client.Connect("127.0.0.1", port)).InnerException.Message;
            }
        }

        [Fact]
        public void Client_ProxyRefusals()
        {
            // Nothing listens on port 1.
            Assert.Equal("Proxy connection failed (code 91).", ProxyFailure(ProxyOptions.SOCKS4, "", 1));
            // The proxy itself cannot reach port 1. SOCKS4 code 91 means the request was rejected
            // or failed, and SOCKS5 code 5 means the connection was refused.
            Assert.Equal("Proxy connection failed (code 5).", ProxyFailure(ProxyOptions.SOCKS5, "socks-pass", 1));
            // The wrong password fails at authentication, before the target port matters.
            Assert.Equal("Proxy rejected username/password.", ProxyFailure(ProxyOptions.SOCKS5, "wrong", server.Port));
        }
    }
}
