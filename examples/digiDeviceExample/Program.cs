/*
 * Example for Valnenix.digiDevice: lists the card readers as they connect and, for a named
 * reader, shows whether a card is in it, its type and ATR, sends an APDU, downloads the card
 * to a file and writes the download date to it.
 *
 *   mono digiDeviceExample.exe ["reader name" [download file]]
 */
using System;
using System.IO;
using System.Threading;
using Valnenix.digiDevice;
using Valnenix.System;

namespace digiDeviceExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            CardReaders readers = DeviceManager.CardReaders;
            readers.CardReaderConnected += (s, e) => Console.WriteLine("Card reader connected: {0} ({1})", e.CardReader.Name, e.CardReader.CardReaderType);
            readers.CardReaderDisconnected += (s, e) => Console.WriteLine("Card reader disconnected: {0}", e.CardReader.Name);
            Thread.Sleep(3000); // the first scan runs one second after the readers are first asked for
            Console.WriteLine("{0} card reader(s)", readers.Count);
            int result = 0;

            try
            {
                if (args.Length > 0)
                    ShowCardReader(readers.FindReader(args[0]), args.Length > 1 ? args[1] : null);
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                result = 1;
            }

            DeviceManager.Close();
            return result;
        }

        private static void ShowCardReader(CardReader reader, string downloadFile)
        {
            if (reader == null)
            {
                Console.WriteLine("No such card reader.");
                return;
            }
            Console.WriteLine("Reader {0}: identity {1}", reader.Name, reader.Identity.DeviceType);
            reader.LEDFlash(LEDColor.Green, 200, 2);
            if (!reader.IsCardInserted())
            {
                Console.WriteLine("No card inserted.");
                return;
            }
            Console.WriteLine("Card type: {0}", reader.GetTachographCardType());
            Console.WriteLine("ATR: {0}", ByteArray.ToHexString(reader.GetATR()));
            // SELECT the tachograph application
            Console.WriteLine("APDU 00A4040C06FF544143484F -> {0}", ByteArray.ToHexString(reader.Transmit(ByteArray.FromHexString("00A4040C06FF544143484F"))));

            if (downloadFile != null)
            {
                reader.CardReadProgress += (s, e) => Console.WriteLine("  {0} {1}/{2}", e.Status, e.Value, e.Maximum);
                EquipmentType type;
                byte[] contents = reader.GetTachographCardContents(out type);
                File.WriteAllBytes(downloadFile, contents);
                Console.WriteLine("Downloaded the {0} to {1} ({2} bytes)", type, downloadFile, contents.Length);
                reader.WriteTachographCardDownloadDate();
                Console.WriteLine("Download date written to the card.");
            }
        }
    }
}
