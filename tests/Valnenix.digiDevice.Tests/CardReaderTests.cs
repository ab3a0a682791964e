using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using Valnenix.digiDevice;
using Valnenix.Files;
using Valnenix.System;
using Xunit;

namespace Valnenix.digiDevice.Tests
{
    // Against the stand-ins of stubs/start: reader 0 holds the company card, reader 1 the driver card.
    public class CardReaderTests
    {
        private const string CompanyReader = "Virtual PCD 00 00", DriverReader = "Virtual PCD 00 01";

        /// <summary>
        /// Up to 100 tries at 100 ms, about 10 seconds, before giving up.
        /// </summary>
        private static CardReader Reader(string name)
        {
            for (int i = 0; i < 100; i++)
            {
                CardReader reader = DeviceManager.CardReaders.FindReader(name);
                if (reader != null) return reader;
                Thread.Sleep(100);
            }
            throw new Exception(name + " not found: are the stand-ins running (stubs/start up)?");
        }

        private static void InsertCard(int reader, string card)
        {
            // Climbs from the binaries' folder to the one holding stubs/start, then runs the
            // script from there and waits for it to exit.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "start"))) dir = Path.GetDirectoryName(dir);
            using (Process p = Process.Start(new ProcessStartInfo("bash", string.Format("stubs/start card {0} {1}", reader, card)) { WorkingDirectory = dir, UseShellExecute = false }))
                p.WaitForExit();
        }

        /// <summary>
        /// Sends an APDU given as hex and returns the card's response, status word included, as
        /// hex.
        /// </summary>
        private static string Hex(CardReader reader, string apdu)
        {
            return ByteArray.ToHexString(reader.Transmit(ByteArray.FromHexString(apdu)));
        }

        [Fact]
        public void J1_J2_J19_ReadersAreDetectedNamedAndRescannedAfterClose()
        {
            Reader(CompanyReader);
            DeviceManager.Settings.Language = new CultureInfo("de-DE");
            DeviceManager.Close();
            List<string> connected = new List<string>();
            CultureInfo detectionCulture = null;
            // Records the reader names and the UI culture of the thread that raises each event,
            // which shows the Language setting reaches the detection thread.
            DeviceManager.CardReaders.CardReaderConnected += (s, e) => { connected.Add(e.CardReader.Name); detectionCulture = Thread.CurrentThread.CurrentUICulture; };

            CardReader reader = Reader(DriverReader);
            Reader(CompanyReader);
            // The event can come from another thread, so the test waits up to 2 seconds for both
            // events.
            for (int i = 0; i < 20 && connected.Count < 2; i++) Thread.Sleep(100);

            Assert.Equal(new[] { CompanyReader, DriverReader }, connected.ToArray());
            Assert.Equal("de-DE", detectionCulture.Name);
            Assert.Equal(2, DeviceManager.CardReaders.Count);
            Assert.Equal(CardReaderType.PCSC, reader.CardReaderType);
            Assert.Equal(DeviceTypes.Unsupported, reader.Identity.DeviceType);
            Assert.True(string.IsNullOrEmpty(reader.Identity.SerialNumber));
        }

        [Fact]
        public void J3_CardTypeAndAtrPerReader_EmptyReaderIsNotAnError()
        {
            Assert.Equal(EquipmentType.CompanyCard, Reader(CompanyReader).GetTachographCardType());
            Assert.Equal(EquipmentType.DriverCard, Reader(DriverReader).GetTachographCardType());
            Assert.Equal("3B0454414348", ByteArray.ToHexString(Reader(DriverReader).GetATR()));
            // Empties reader 0. The finally block restores the company card even when an assertion
            // fails.
            InsertCard(0, "none");
            try
            {
                Assert.False(Reader(CompanyReader).IsCardInserted());
                Assert.Throws<CardRemovedException>(() => Reader(CompanyReader).GetATR());
            }
            finally
            {
                InsertCard(0, "company");
            }
            Assert.True(Reader(CompanyReader).IsCardInserted());
        }

        [Fact]
        public void J4_J5_TransmitRelaysApdus_LEDFlashSelectsTheTachographApplication()
        {
            CardReader reader = Reader(DriverReader);
            reader.LEDColor(LEDColor.Green);
            Assert.True(reader.IsCardInserted()); // powers the card up afresh: the MF is selected
            // Status 6A82 (ISO 7816 "file not found"): the file is not reachable from the master
            // file.
            Assert.Equal("6A82", Hex(reader, "00A4020C020501"));
            reader.LEDFlash(LEDColor.Green, 100, 1);
            // The same SELECT now succeeds, which shows LEDFlash left the tachograph application
            // selected.
            Assert.Equal("9000", Hex(reader, "00A4020C020501"));
            Assert.Equal("01000101019000", Hex(reader, "00B0000005"));
            // Asking for 0x20 bytes gets 6C0A, the ISO 7816 "wrong Le" status, with 0x0A as the
            // length to use.
            Assert.Equal("6C0A", Hex(reader, "00B0000020"));
            Assert.Equal("6A82", Hex(reader, "00A4020C02FFFF"));
        }

        [Fact]
        public void J6_DownloadsTheDriverCard_OtherCardsAreRefused()
        {
            CardReader reader = Reader(DriverReader);
            List<int> progress = new List<int>();
            reader.CardReadProgress += (s, e) => progress.Add(e.Value);
            EquipmentType type;
            TachographFile file = new TachographFile(reader.GetTachographCardContents(out type));

            Assert.Equal(EquipmentType.DriverCard, type);
            Assert.Equal(Types.DriverCard, file.Type);
            Assert.Equal("D000000001234500", file.DriverCard.CardNumber.ToString());
            Assert.Equal(VerifyResult.Success, file.VerifySignatures().Result);
            // Expects more than ten progress events and a last value above 2000.
            Assert.True(progress.Count > 10 && progress[progress.Count - 1] > 2000);
            Assert.Throws<SmartCardException>(() => Reader(CompanyReader).GetTachographCardContents());
        }

        [Fact]
        public void J7_WritesTheDownloadDateToEF050E()
        {
            CardReader reader = Reader(DriverReader);
            reader.WriteTachographCardDownloadDate();

            // Selects the application by name and then EF 050E, so the read below returns the
            // written date.
            Hex(reader, "00A4040C06FF544143484F");
            Hex(reader, "00A4020C02050E");
            byte[] date = reader.Transmit(ByteArray.FromHexString("00B0000004"));
            // The four bytes, read as a count of seconds since 1970, must be no more than 60
            // seconds older than the current time.
            Assert.InRange(ByteArray.ToUInt32(date, 0), (uint)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds - 60, uint.MaxValue);
            // The company card is refused for this write.
            Assert.Throws<SmartCardException>(() => Reader(CompanyReader).WriteTachographCardDownloadDate());
        }
    }
}
