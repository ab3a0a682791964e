/*
 * Example for Valnenix.digiDevice: lists the card readers as they connect and, for a named
 * reader, shows whether a card is in it, its type and ATR, sends an APDU, downloads the card
 * to a file and writes the download date to it. With --device, for the download device on a
 * serial port: its identity, its files (the first one downloaded into a folder), and its server
 * setting read and, when a host is given, written.
 *
 *   mono digiDeviceExample.exe ["reader name" [download file]]
 *   mono digiDeviceExample.exe --device PORT [download folder [server host]]
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Valnenix.digiDevice;
using Valnenix.System;

namespace digiDeviceExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length > 1 && args[0] == "--device")
                return ShowDevice(args[1], args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null);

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

        private static int ShowDevice(string port, string downloadFolder, string serverHost)
        {
            DeviceManager.Settings.UseSerialPort = port;
            Devices devices = DeviceManager.Devices;
            devices.DeviceConnected += (s, e) => Console.WriteLine("Device connected: {0} on {1}", e.Device.Identity.SerialNumber, e.Device.ConnectionPath);
            devices.DeviceDisconnected += (s, e) => Console.WriteLine("Device disconnected: {0}", e.Device.ConnectionPath);
            devices.BatteryLow += (s, e) => Console.WriteLine("Battery low: {0}", e.Device.Identity.SerialNumber);
            Device device = null;
            for (int i = 0; i < 100 && (device = devices[port]) == null; i++)
                Thread.Sleep(100); // the port is first tried one second after the devices are first asked for
            int result = 0;

            try
            {
                if (device == null)
                    throw new TimeoutException("No device on " + port);
                Console.WriteLine("Device {0}: {1}, firmware {2}, {3} file system, battery {4}%", device.Identity.SerialNumber,
                    device.Identity.DeviceType, device.FirmwareVersion, device.FileSystem, device.BatteryLevel());
                foreach (DirectoryListItem file in device.DirectoryList)
                    Console.WriteLine("  file {0}: {1}, {2} bytes, downloaded {3}, {4}", file.FileID, file.Type, file.Length, file.DownloadDate, file.Status);
                if (downloadFolder != null && device.DirectoryList.Any())
                {
                    DirectoryListItem first = device.DirectoryList[0];
                    string path = Path.Combine(downloadFolder, "device-file-" + first.FileID + ".ddd");
                    File.WriteAllBytes(path, device.DownloadFile(first));
                    Console.WriteLine("Downloaded file {0} to {1}", first.FileID, path);
                }
                ServerConfiguration server = device.ServerConfiguration;
                Console.WriteLine("Server: {0}:{1}", server.HostName, server.PortNumber);
                if (serverHost != null)
                {
                    server.HostName = serverHost;
                    device.BeginConfiguration();
                    device.ServerConfiguration = server;
                    device.EndConfiguration();
                    Console.WriteLine("Server set to {0}:{1}", server.HostName, server.PortNumber);
                }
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
