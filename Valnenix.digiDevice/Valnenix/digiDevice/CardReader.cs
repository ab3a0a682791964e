/*
 * Drives a tachograph card reader through a ConnectionBase. It reads and writes device settings,
 * uploads firmware and language files, runs self tests, controls the LED, and reads or writes an
 * inserted tachograph card. Most operations build a request with Protocol and send it through
 * connection.ExecuteCommand. Settings are fetched on first access and cached in fields; setters
 * write to the device first and update the cache only if that write returns. Card operations open
 * a TachographCard on the same connection, raise the request timeout while they run and restore
 * DefaultRequestTimeout in finally blocks. Connection traffic is re-raised as DataReceived and
 * DataSent, and card reads report progress through one shared CardReadProgressEventArgs that
 * exists only during GetTachographCardContents.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Valnenix.Files;
using ObveRix.Utilities;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    public class CardReader
    {
        private ConnectionBase connection;
        /// <summary>
        /// Holds a value only while GetTachographCardContents runs, and its finally block sets it
        /// back to null. tachoCard_DataReceived and the per-card readers change this one instance
        /// and raise it again, so handlers receive the same object every time.
        /// </summary>
        private CardReadProgressEventArgs cardReaderProgress;
        public event CardReadProgressEventHandler CardReadProgress;
        public event DataEventHandler DataReceived;
        public event DataEventHandler DataSent;
        public event FileProgressEventHandler FileProgress;

        /// <summary>
        /// Each raiser checks for subscribers before invoking, so raising an event with no handlers
        /// attached does nothing. The raisers are virtual, so a subclass can intercept them.
        /// </summary>
        protected virtual void OnCardReadProgress(CardReadProgressEventArgs e)
        {
            if (CardReadProgress != null)
                CardReadProgress(this, e);
        }

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            if (DataReceived != null)
                DataReceived(this, e);
        }

        protected virtual void OnDataSent(DataEventArgs e)
        {
            if (DataSent != null)
                DataSent(this, e);
        }

        protected virtual void OnFileProgress(FileProgressEventArgs e)
        {
            if (FileProgress != null)
                FileProgress(this, e);
        }

        /// <summary>
        /// Only code inside the assembly can create a reader, and it must pass an open connection.
        /// That connection's traffic events are forwarded through this reader's own DataReceived
        /// and DataSent.
        /// </summary>
        internal CardReader(ConnectionBase connection)
        {
            this.connection = connection;
            // These subscriptions let the connection hold a reference to this reader until Close
            // removes them again.
            connection.DataReceived += new DataEventHandler(connection_DataReceived);
            connection.DataSent += new DataEventHandler(connection_DataSent);
        }
        
        /// <summary>
        /// The finalizer calls Close, which detaches the handlers if that has not been done
        /// already.
        /// </summary>
        ~CardReader()
        {
            Close();
        }

        /// <summary>
        /// Calling this more than once is harmless, because later calls see a null connection and
        /// do nothing. Afterwards CardReaderType reports PCSC, since null is not an HIDConnection.
        /// Members that check for a closed connection then throw ConnectionClosedException.
        /// </summary>
        internal void Close()
        {
            if (connection != null)
            {
                connection.DataReceived -= connection_DataReceived;
                connection.DataSent -= connection_DataSent;
                connection = null;
            }
        }

        void connection_DataReceived(object sender, DataEventArgs e)
        {
            OnDataReceived(e);
        }

        void connection_DataSent(object sender, DataEventArgs e)
        {
            OnDataSent(e);
        }

        /// <summary>
        /// Progress is counted only after a card reader has set Maximum from the card size, so
        /// bytes from the ATR, ICC, IC and application identification reads are not added here.
        /// Each per-file step in the card readers later overwrites Value with the total length read
        /// so far.
        /// </summary>
        private void tachoCard_DataReceived(object sender, DataEventArgs e)
        {
            if (e.Data != null)
            {
                if (cardReaderProgress.Maximum > 0)
                {
                    cardReaderProgress.Value += e.Data.Length;
                    OnCardReadProgress(cardReaderProgress);
                }
            }
        }

        /// <summary>
        /// Gets the type of the tachograph card reader.  Can be either 'digicard' or 'PCSC'.
        /// </summary>
        /// <value>The type of the card reader.</value>
        public CardReaderType CardReaderType
        {
            get
            {
                // The reader type depends only on the connection class: an HID connection means a
                // digicard device, and any other connection means PCSC.
                if (connection is HIDConnection)
                    return CardReaderType.digicard;
                return CardReaderType.PCSC;
            }
        }
        
        public string ConnectionPath
        {
            get
            {
                return connection.ConnectionPath;
            }
        }
        
        public DateTime LastCommandTime
        {
            get
            {
                return connection.LastCommandTime;
            }
        }

        /// <summary>
        /// Gets the name of this instance of the tachograph card reader.  This is complete with the serial number.
        /// </summary>
        /// <value>Name of the card reader.</value>
        private string name = null;
        /// <summary>
        /// The computed name is cached, but the check is IsNullOrEmpty, so a null or empty result
        /// is built again on the next access.
        /// </summary>
        public string Name
        {
            get
            {
                if (String.IsNullOrEmpty(name))
                {
                    switch (CardReaderType)
                    {
                        case CardReaderType.digicard:
                            // For a digicard, the manufacturer text is removed from the product
                            // string so it does not appear twice. For example, manufacturer "M"
                            // and product "M Reader" give "M Reader (serial)".
                            string manufacturer = Hid.ManufacturerString(connection.ConnectionPath);
                            string product = Hid.ProductString(connection.ConnectionPath);
                            product = product.Replace(manufacturer, "").Trim();
                            name = String.Format("{0} {1} ({2})", manufacturer, product, Identity.SerialNumber);
                            break;
                        case CardReaderType.PCSC:
                            name = ConnectionPath;
                            break;
                        default:
                            name = null;
                            break;
                    }
                }
                
                return name;
            }
        }

        /// <summary>
        /// Gets the identity of this instance of the tachograph card reader.
        /// </summary>
        /// <value></value>
        private CardReaderIdentity identity = null;
        public CardReaderIdentity Identity
        {
            get
            {
                // PCSC readers get a new, empty identity on every call and are never cached. For
                // digicard devices, the HID serial string and a delegate that issues the
                // DeviceIdentity config read are handed to CardReaderIdentity, which decides when
                // that delegate runs.
                if (CardReaderType == CardReaderType.PCSC)
                    return new CardReaderIdentity();

                if (identity == null)
                {
                    identity = new CardReaderIdentity(
                        Hid.SerialNumberString(connection.ConnectionPath),
                        () =>
                        {
                            return connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceIdentity));
                        });
                }
                return identity;
            }
            // The setter accepts a value and stores nothing, so assigning Identity has no effect.
            set { }
        }

        /// <summary>
        /// Gets the firmware version of this instance of the tachograph card reader.
        /// </summary>
        /// <value>The firmware version.</value>
        private FirmwareVersion version = null;
        public FirmwareVersion FirmwareVersion
        {
            get
            {
                // The firmware version is read from the device once and reused for the life of
                // this reader.
                if (version == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.FirmwareVersion());
                    version = new FirmwareVersion(data);
                }
                return version;
            }
        }

        /// <summary>
        /// Gets the languages version of this instance of the tachograph card reader.
        /// </summary>
        /// <value>The language version.</value>
        private FirmwareVersion languagesVersion = null;
        public FirmwareVersion LanguagesVersion
        {
            get
            {
                if (languagesVersion == null)
                {
                    // Only digifob devices are queried for a language version. For any other
                    // device type this returns null without caching, so Identity.DeviceType is
                    // checked again on every access. UploadLanguages clears the cache so the
                    // version is read again afterwards.
                    DeviceTypes deviceType = Identity.DeviceType;
                    switch (deviceType)
                    {
                        case DeviceTypes.digifob:
                            byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.LanguagesVersion));
                            languagesVersion = new FirmwareVersion(data);
                            break;
                        default:
                            return null;
                    }
                }
                return languagesVersion;
            }
        }

        /// <summary>
        /// Sends text and the four coordinate bytes to the device in a single command; it returns
        /// nothing and ignores the device's reply.
        /// </summary>
        public void Message(byte x1, byte y1, byte x2, byte y2, string text)
        {
            connection.ExecuteCommand(Protocol.Message(x1, y1, x2, y2, text));
        }

        private DeviceConfiguration deviceConfiguration = null;

        /// <summary>
        /// Gets the device configuration of this instance of the tachograph card reader.
        /// </summary>
        /// <value>The device configuration.</value>
        public DeviceConfiguration DeviceConfiguration
        {
            get
            {
                if (deviceConfiguration == null)
                {
                    // The device type is read before the configuration bytes, and it decides how
                    // they are parsed: digifob devices use digifobConfiguration, and every other
                    // type uses the base DeviceConfiguration.
                    DeviceTypes deviceType = Identity.DeviceType;
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceConfiguration));
                    switch (deviceType)
                    {
                        case DeviceTypes.digifob:
                            deviceConfiguration = new digifobConfiguration(data);
                            break;
                        default:
                            deviceConfiguration = new DeviceConfiguration(data);
                            break;
                    }
                }
                return deviceConfiguration;
            }
            set
            {
                // The write happens before the cache is updated, so if ExecuteCommand throws, the
                // cached configuration stays as it was. CompanyCardIdentification,
                // ServerConfiguration and WiFiConnection follow the same order.
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceConfiguration, value.ToBytes()));
                deviceConfiguration = value;
            }
        }

        /// <summary>
        /// Gets the languages of this instance of the tachograph card reader.
        /// </summary>
        /// <value>The languages.</value>
        private CardReaderLanguages languages = null;
        public CardReaderLanguages Languages
        {
            get
            {
                if (languages == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceLanguages));
                    
                    // The languages object receives a callback that writes changed bytes back to
                    // the DeviceLanguages section, so it can save itself without holding the
                    // connection.
                    languages = new CardReaderLanguages(data, delegate(byte[] d)
                    {
                        connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceLanguages, d));
                    });
                }
              
                return languages;
            }
        }

        public void Restore()
        {
            // Sends the restore command with argument 0 and ignores the reply.
            connection.ExecuteCommand(Protocol.Restore(0));
        }

        /// <summary>
        /// Uploads a firmware file on to the device.
        /// </summary>
        /// <param name="filename">The filename of the original firmware file.</param>
        public void UploadFirmware(string filename)
        {
            // If the file is not of the Firmware type, IsFirmwareFile returns false and this
            // method does nothing. A firmware file that fails its checks throws instead.
            TachographFile tachoFile = new TachographFile(filename);

            if (IsFirmwareFile(tachoFile))
            {
                Types tachoFileType = tachoFile.Type;
                int tachoFileLength = tachoFile.Length;
                bool tachoFileSigned = false;

                Files.Firmware fw = tachoFile.Firmware;
                // The file counts as signed when the fifth byte of its device file header equals
                // 0xAA. Only signed files have their first 64 bytes skipped below.
                if (fw.GetDeviceFileHeader()[4] == 0xAA)
                    tachoFileSigned = true;

                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    //  strip off the header, and adjust the length accordingly
                    if (tachoFileType == Types.Firmware)
                    {
                        // For example, a signed file of 40,000 bytes is announced as 39,936 bytes
                        // and streamed from offset 64. An unsigned file is announced at full
                        // length and streamed from offset 0.
                        if (tachoFileSigned)
                        {
                            tachoFileLength -= 64;
                            fs.Position = 64;
                        }
                    }

                    // The file must be created on the device, with its type, length and header,
                    // before any chunks are written. UploadFile then writes to that file starting
                    // at sequence 0.
                    connection.ExecuteCommand(Protocol.OriginalFileCreate(tachoFileType, tachoFileLength, tachoFile.GetDeviceFileHeader()));
                    UploadFile(fs);
                }
            }
        }

        /// <summary>
        /// Uploads a languages file on to the device.
        /// </summary>
        /// <param name="filename">The filename of the original firmware file.</param>
        public void UploadLanguages(string filename)
        {
            TachographFile tachoFile = new TachographFile(filename);

            if (IsFirmwareFile(tachoFile))
            {
                using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The language data begins at offset 65536 in the file. Its first 16 bytes
                    // carry the revision as one character at offset 10 and the release as two
                    // characters at offset 12.
                    fs.Position = 65536;
                    byte[] data = new byte[16];
                    fs.Read(data, 0, 16);

                    // Both fields are parsed as decimal text, so the characters "3" and "07" give
                    // revision 3 and release 7. Non-numeric text or a value above 255 makes
                    // Convert.ToByte throw, and the upload does not start.
                    byte revision = Convert.ToByte(ByteArray.ToIA5String(data, 10, 1));
                    byte release = Convert.ToByte(ByteArray.ToIA5String(data, 12, 2));

                    // The stream is moved back to 65536 so the 16 bytes just read are sent as
                    // well.
                    fs.Position = 65536;
                    UploadFile(fs);
                    // The version bytes are written only after every chunk has been sent, as
                    // revision, release and then the fixed byte 0x20.
                    connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.LanguagesVersion, new byte[] { revision, release, 0x20 }));
                    languagesVersion = null; // force version refresh on next reference
                }
            }
        }

        /// <summary>
        /// Returns false only when the file's type is not Firmware. A firmware file either passes
        /// both checks or throws FirmwareFileException. The device check reads
        /// Identity.SerialNumber, which on a PCSC reader comes from an empty identity.
        /// </summary>
        private bool IsFirmwareFile(TachographFile file)
        {
            Types tachoFileType = file.Type;
            if (tachoFileType == Types.Firmware)
            {
                Files.Firmware fw = file.Firmware;

                if (!fw.IsChecksumCorrect())
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);

                if (!fw.IsUpgradeAllowed(Identity.SerialNumber))
                    throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);

                return true;
            }
            return false;
        }

        private void UploadFile(FileStream fs)
        {
            // The progress range 0 to 255 matches the one-byte chunk sequence, so each event's
            // value is the number of chunks sent so far.
            int min = 0, max = 255;

            OnFileProgress(new FileProgressEventArgs(min, max, 0));

            BinaryReader binReader = new BinaryReader(fs);
            int nbrBytesRead = 0;
            byte sequence = 0;
            while (true)
            {
                byte[] transaction = new byte[256];
                // The stream is read from its current position in blocks of up to 256 bytes. A
                // read that returns 0 bytes means the end of the file.
                nbrBytesRead = binReader.Read(transaction, 0, 256);
                if (nbrBytesRead == 0)
                {
                    OnFileProgress(new FileProgressEventArgs(min, max, max));
                    break;
                }
                // A final partial block is trimmed so only the bytes actually read are sent. For
                // example, 300 bytes go out as one chunk of 256 and one of 44.
                Array.Resize(ref transaction, nbrBytesRead);
                connection.ExecuteCommand(Protocol.OriginalFileWrite(0, sequence, transaction));
                
                // The upload also stops after the chunk with sequence 0xff. At most 256 chunks of
                // 256 bytes, 65,536 bytes in total, are sent per call, and the sequence byte never
                // wraps.
                if (sequence == 0xff)
                {
                    OnFileProgress(new FileProgressEventArgs(min, max, max));
                    break;
                }
                else
                {
                    sequence++;
                    OnFileProgress(new FileProgressEventArgs(min, max, sequence));
                }
            }
            // Closing the BinaryReader also closes the FileStream it wraps. The caller's using
            // block then disposes a stream that is already closed.
            binReader.Close();
        }

        public void Reboot()
        {
            // The connection is dropped right after the reboot command is sent, so this reader
            // cannot be used again until a new connection is made.
            connection.ExecuteCommand(Protocol.Reboot());
            connection.Disconnect();
        }

        public SelfTestResult PerformSelfTest(Valnenix.digiDevice.SelfTest test, out Exception exception)
        {
            // The 30-second timeout is set before the connectivity check. The early return
            // therefore restores the default itself, because the finally block below does not
            // cover that path.
            connection.RequestTimeout = 30;
            // Only devices with WiFi connectivity support self tests; any other device returns
            // NotSupported without sending a command.
            if (Identity.Connectivity != ConnectivityTypes.WiFi)
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
                exception = null;
                return SelfTestResult.NotSupported;
            }
            // Any exception from the device is returned through the out parameter with the result
            // Failed, rather than thrown.
            try
            {
                connection.ExecuteCommand(Protocol.SelfTest(test));
                exception = null;
                return SelfTestResult.Success;
            }
            catch (Exception ex)
            {
                exception = ex;
                return SelfTestResult.Failed;
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// This overload drops the exception, so callers see only Success, Failed or NotSupported.
        /// </summary>
        public SelfTestResult PerformSelfTest(Valnenix.digiDevice.SelfTest test)
        {
            Exception ex;
            return PerformSelfTest(test, out ex);
        }

        private CompanyCardIdentification companyCardIdentification = null;

        /// <summary>
        /// Gets the company card identification for this Card Reader.
        /// </summary>
        /// <value>The company card identification.</value>
        public CompanyCardIdentification CompanyCardIdentification
        {
            get
            {
                if (companyCardIdentification == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.CompanyCardIdentification));
                    companyCardIdentification = new CompanyCardIdentification(data);
                }
                return companyCardIdentification;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.CompanyCardIdentification, value.ToBytes()));
                companyCardIdentification = value;
            }
        }

        private ServerConfiguration serverConfiguration = null;

        /// <summary>
        /// Gets or sets the ServerConfiguration to use when (auto-)submitting files via WiFi.
        /// </summary>
        public ServerConfiguration ServerConfiguration
        {
            get
            {
                if (serverConfiguration == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.ServerConfiguration));
                    serverConfiguration = new ServerConfiguration(data);
                }
                return serverConfiguration;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.ServerConfiguration, value.ToBytes()));
                serverConfiguration = value;
            }
        }


        private WiFiConnection wifiConnection = null;

        /// <summary>
        /// Gets or sets the WiFi configuration for the Card Reader.
        /// </summary>
        public WiFiConnection WiFiConnection
        {
            get
            {
                if (wifiConnection == null)
                {
                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.Wifi));
                    wifiConnection = new WiFiConnection(data);
                }
                return wifiConnection;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.Wifi, value.ToBytes()));
                wifiConnection = value;
            }
        }

        public WiFiScanInfoCollection WiFiScan()
        {
            WiFiScanInfoCollection ret = new WiFiScanInfoCollection();
            // The scan gets a 600-second timeout. The finally block restores the default even when
            // the command throws, and that exception still reaches the caller.
            connection.RequestTimeout = 600;
            byte[] data;
            try
            {
                data = connection.ExecuteCommand(Protocol.WiFiScan());
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }

            // The reply is ASCII text with one network per CRLF-separated line. In each line the
            // comma-separated fields 1 and 3 become bytes and field 4, with its quotes removed,
            // becomes the name. For example, a,5,b,7,"Home" gives (5, 7, "Home").
            string info = Encoding.ASCII.GetString(data, 0, data.Length);
            string[] lines = info.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                try
                {
                    string[] values = line.Split(new char[] { ',' });
                    // A line with fewer than five fields, a non-numeric field or a value above 255
                    // throws here. The catch skips that line, so the scan can return an empty
                    // collection.
                    ret.Add(new WiFiScanInfo(Convert.ToByte(values[1]), Convert.ToByte(values[3]), values[4].Replace("\"", "")));
                }
                catch
                {
                    // ignore this corrupt line
                }
            }
            return ret;
        }

        public bool IsCardInserted()
        {
            if (connection == null)
                throw new ConnectionClosedException();

            byte[] data = connection.ExecuteCommand(Protocol.IsCardInserted());
            // Only the first reply byte is used: it is converted through Bit to a bool. An empty
            // reply makes this indexing throw.
            return (bool)(Bit)data[0];
        }

        public byte[] GetATR()
        {
            // The card check runs before the try block, so a missing card throws
            // CardRemovedException while the timeout is still unchanged.
            if (!IsCardInserted())
                throw new CardRemovedException();
            try
            {
                // Card exchanges are slower than device commands, so the timeout is 15 seconds for
                // this call and the default afterwards.
                connection.RequestTimeout = 15;
                TachographCard tachoCard = new TachographCard(connection);
                return tachoCard.ATR();
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        public EquipmentType GetTachographCardType()
        {
            // A missing card still throws CardRemovedException, because this check sits outside
            // the try block whose catch would otherwise absorb it.
            if (!IsCardInserted())
                throw new CardRemovedException();
            try
            {
                connection.RequestTimeout = 15;
                TachographCard tachoCard = new TachographCard(connection);
                tachoCard.ATR();
                tachoCard.SelectDFTachograph();
                return tachoCard.GetTachographCardType();
            }
            catch
            {
                // Any failure while reading the ATR, selecting the tachograph application or
                // reading the card type is reported as NotValidated instead of an exception.
                return EquipmentType.NotValidated;
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        public byte[] GetTachographCardContents()
        {
            EquipmentType cardType;
            return GetTachographCardContents(out cardType);
        }

        public byte[] GetTachographCardContents(out EquipmentType cardType)
        {
            if (!IsCardInserted())
                throw new CardRemovedException();

            try
            {
                // Starts with Maximum 0 so tachoCard_DataReceived does not count bytes until a
                // card reader has set the real card size.
                cardReaderProgress = new CardReadProgressEventArgs(Valnenix.digiDevice.Properties.Resources.CardReading, 0, 0, 0);
                OnCardReadProgress(cardReaderProgress);
                connection.RequestTimeout = 15;

                // The result is the ICC and IC data followed by the card-specific files, in the
                // order they are appended here.
                ByteArray fileSequence = new ByteArray(0);
                TachographCard tachoCard = new TachographCard(connection);
                // This handler is attached only to this method's TachographCard, so it receives
                // only the bytes read during this call.
                tachoCard.DataReceived += new DataEventHandler(tachoCard_DataReceived);
                tachoCard.ATR();
                fileSequence.Append(tachoCard.GetICC());
                fileSequence.Append(tachoCard.GetIC());
                tachoCard.SelectDFTachograph();
                // cardType is assigned before the switch, so a caller still receives the detected
                // type even when an unsupported type throws below.
                cardType = tachoCard.GetTachographCardType();

                switch (cardType)
                {
                    case EquipmentType.DriverCard:
                        cardReaderProgress.Status = String.Format(Valnenix.digiDevice.Properties.Resources.CardReadingCard, Valnenix.digiDevice.Properties.Resources.CardTypeDriverCard);
                        OnCardReadProgress(cardReaderProgress);
                        fileSequence.Append(GetDriverCardContents(tachoCard));
                        return fileSequence.ToBytes();
                    case EquipmentType.WorkshopCard:
                        cardReaderProgress.Status = String.Format(Valnenix.digiDevice.Properties.Resources.CardReadingCard, Valnenix.digiDevice.Properties.Resources.CardTypeWorkshopCard);
                        OnCardReadProgress(cardReaderProgress);
                        fileSequence.Append(GetWorkshopCardContents(tachoCard));
                        return fileSequence.ToBytes();
                }
                // Card types other than driver and workshop cards end here with
                // SmartCardException, after the ICC and IC data have already been read.
                throw new SmartCardException(Valnenix.digiDevice.Properties.Resources.CardReadNotSupported);
            }
            finally
            {
                // Clearing the progress object and restoring the timeout happen on every exit
                // path, whether the read succeeds, fails or finds an unsupported card.
                cardReaderProgress = null;
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        /// <summary>
        /// Reads the driver card's files in a fixed order and returns them concatenated. The caller
        /// must already have set cardReaderProgress, because this method changes it directly.
        /// </summary>
        private byte[] GetDriverCardContents(TachographCard tachoCard)
        {
            ByteArray ba = new ByteArray(0);
            DriverCard driverCard = new DriverCard(tachoCard);
            ba.Append(driverCard.GetEFApplicationIdentification());
            // The card size from the application identification becomes the progress maximum. From
            // here on tachoCard_DataReceived adds each block, and after each file Value is set to
            // the exact total length read so far.
            cardReaderProgress.Maximum = driverCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            ba.Append(driverCard.GetEFCardCertificate());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFCACertificate());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFIdentification());
            cardReaderProgress.Value = ba.Length;
            // Once the identification file has been read, the status shows the card holder's
            // names, trimmed of trailing padding, and is raised before the remaining files are
            // read.
            cardReaderProgress.Status = String.Format(Valnenix.digiDevice.Properties.Resources.CardReadingCardName, Valnenix.digiDevice.Properties.Resources.CardTypeDriverCard, driverCard.Identification.cardHolderFirstNames.TrimEnd() + " " + driverCard.Identification.cardHolderSurname.TrimEnd());
            OnCardReadProgress(cardReaderProgress);
            ba.Append(driverCard.GetEFCardDownload());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFDrivingLicenceInfo());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFEventsData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFFaultsData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFDriverActivityData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFVehiclesUsed());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFPlaces());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFCurrentUsage());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFControlActivityData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(driverCard.GetEFSpecificConditions());
            cardReaderProgress.Value = ba.Length;
            return ba.ToBytes();
        }

        /// <summary>
        /// Works the same way as GetDriverCardContents, but reads a workshop card. Its file list
        /// also includes EF calibration, and there is no driving licence file.
        /// </summary>
        private byte[] GetWorkshopCardContents(TachographCard tachoCard)
        {
            ByteArray ba = new ByteArray(0);
            WorkshopCard workshopCard = new WorkshopCard(tachoCard);
            ba.Append(workshopCard.GetEFApplicationIdentification());
            cardReaderProgress.Maximum = workshopCard.CardSize;
            OnCardReadProgress(cardReaderProgress);
            ba.Append(workshopCard.GetEFCardCertificate());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFCACertificate());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFIdentification());
            cardReaderProgress.Value = ba.Length;
            cardReaderProgress.Status = String.Format(Valnenix.digiDevice.Properties.Resources.CardReadingCardName, Valnenix.digiDevice.Properties.Resources.CardTypeWorkshopCard, workshopCard.Identification.cardHolderFirstNames.TrimEnd() + " " + workshopCard.Identification.cardHolderSurname.TrimEnd());
            OnCardReadProgress(cardReaderProgress);
            ba.Append(workshopCard.GetEFCardDownload());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFCalibration());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFEventsData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFFaultsData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFDriverActivityData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFVehiclesUsed());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFPlaces());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFCurrentUsage());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFControlActivityData());
            cardReaderProgress.Value = ba.Length;
            ba.Append(workshopCard.GetEFSpecificConditions());
            cardReaderProgress.Value = ba.Length;
            return ba.ToBytes();
        }

        public void WriteTachographCardDownloadDate()
        {
            if (!IsCardInserted())
                throw new CardRemovedException();

            try
            {
                connection.RequestTimeout = 15;

                TachographCard tachoCard = new TachographCard(connection);
                tachoCard.ATR();
                tachoCard.SelectDFTachograph();

                // Only driver cards can be written here. Any other card type throws
                // SmartCardException after the card has been opened, and the timeout is still
                // restored.
                EquipmentType cardType = tachoCard.GetTachographCardType();
                if (cardType == EquipmentType.DriverCard)
                {
                    DriverCard driverCard = new DriverCard(tachoCard);
                    // The card download file is read before it is written; the write depends on
                    // this read having run on the same card object.
                    driverCard.GetEFCardDownload();
                    // The current UTC time is converted to TimeReal and written as the new last
                    // card download date.
                    driverCard.WriteEFCardDownload(ByteArray.FromTimeReal((TimeReal)DateTime.UtcNow));
                }
                else
                {
                    throw new SmartCardException(Valnenix.digiDevice.Properties.Resources.CardWriteNotSupported);
                }
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        public void ResetNoOfCalibrationsSinceDownload()
        {
            if (!IsCardInserted())
                throw new CardRemovedException();

            try
            {
                connection.RequestTimeout = 15;

                TachographCard tachoCard = new TachographCard(connection);
                tachoCard.ATR();
                tachoCard.SelectDFTachograph();

                EquipmentType cardType = tachoCard.GetTachographCardType();
                // Works the same way as WriteTachographCardDownloadDate, but for workshop cards
                // only. It writes the 16-bit value 0 into the workshop card's card download file.
                if (cardType == EquipmentType.WorkshopCard)
                {
                    WorkshopCard workshopCard = new WorkshopCard(tachoCard);
                    workshopCard.GetEFCardDownload();
                    workshopCard.WriteEFCardDownload(ByteArray.FromUInt16(0));
                }
                else
                {
                    throw new SmartCardException(Valnenix.digiDevice.Properties.Resources.CardWriteNotSupported);
                }
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        public byte[] Transmit(byte[] command)
        {
            if (connection == null)
                throw new ConnectionClosedException();
            
            try
            {
                connection.RequestTimeout = 15;
                // The raw command is wrapped by Protocol.CardCommand, and the card's reply is
                // returned as the device delivers it, with a 15-second timeout.
                return connection.ExecuteCommand(Protocol.CardCommand(command));
            }
            finally
            {
                connection.RequestTimeout = connection.DefaultRequestTimeout;
            }
        }

        public int BatteryLevel()
        {
            byte[] data = connection.ExecuteCommand(Protocol.BatteryLevel());
            // The first reply byte is capped at 8 and scaled to a percentage, and the cast
            // truncates the result. For example, 5 gives 5 / 8 × 100 = 62.5, returned as 62, and
            // any value of 8 or more gives 100.
            return (int)((Math.Min(8, (int)data[0]) / 8.0) * 100.0);
        }

        public void LEDColor(LEDColor color)
        {
            // Switching the LED off on a closed reader does not throw. With a null connection,
            // CardReaderType reports PCSC, so no command is sent at all.
            if (connection == null && color != Valnenix.digiDevice.LEDColor.Off)
                throw new ConnectionClosedException();

            // Only digicard devices receive LED commands; on PCSC readers this method does
            // nothing.
            if (CardReaderType == CardReaderType.digicard)
            {
                try
                {
                    // If the command to switch the LED off throws, the exception is ignored.
                    // Failures for any other colour are thrown again.
                    connection.ExecuteCommand(Protocol.LEDColor(color));
                }
                catch (Exception)
                {
                    // Seems that when the device is slow in responding, we get an exception here!
                    if (color != Valnenix.digiDevice.LEDColor.Off)
                        throw;
                }
            }
        }

        public void LEDFlash(LEDColor color, int interval, int count)
        {
            // Flashing between color and Off, with the same interval and count as given.
            LEDFlash(color, Valnenix.digiDevice.LEDColor.Off, interval, count);
        }

        public void LEDFlash(LEDColor color, LEDColor alternate, int interval, int count)
        {
            if (connection == null)
                throw new ConnectionClosedException();

            // PCSC readers have no LED command here. Instead the card is opened by reading its ATR
            // and selecting the tachograph application, and any failure is ignored.
            if (CardReaderType == CardReaderType.PCSC)
            {
                try
                {
                    TachographCard tachoCard = new TachographCard(connection);
                    tachoCard.ATR();
                    tachoCard.SelectDFTachograph();
                }
                catch
                {
                }
            }
            else
            {
                Timer timer = null;
                int i = 0;
                // The callback and the method share the counter i. Even ticks show color and odd
                // ticks show alternate, and each colour change goes through LEDColor, which can
                // throw.
                timer = new Timer(state =>
                {
                    try
                    {
                        if (i % 2 == 0)
                            LEDColor(color);
                        else
                            LEDColor(alternate);
                    }
                    catch
                    {
                        // Seems that some devices in some situations are not capable of an LED change because the user only temporarily removed the device. 
                        // As long as the card is still there, we do not care.
                    }
                    i++;
                    // The timer is disposed after count × 2 ticks. For example, count 3 with
                    // interval 500 gives six changes at 0, 500, … and 2500 ms, ending on
                    // alternate.
                    if (i == count * 2)
                        timer.Dispose();
                });
                // The timer was created without a due time, so it does not fire until this call
                // starts it at once with a period of interval milliseconds.
                timer.Change(0, interval);
            }
        }

        public bool IsFeatureSupported(Feature feature)
        {
            switch (feature)
            {
                case Feature.FirmwareUpgradeable:
                    // Every feature requires a digicard reader. Because && evaluates left to
                    // right, a PCSC reader returns false without reading Identity. Any feature not
                    // listed here returns false.
                    return (CardReaderType == CardReaderType.digicard &&
                            (Identity.DeviceType == DeviceTypes.digifob || Identity.DeviceType == DeviceTypes.digicard2));
                case Feature.LanguageUpgradeable:
                    return CardReaderType == CardReaderType.digicard && Identity.DeviceType == DeviceTypes.digifob;
                case Feature.IsBatteryPowered:
                    return CardReaderType == CardReaderType.digicard && Identity.DeviceType == DeviceTypes.digifob;
                case Feature.IsMultilingual:
                    return CardReaderType == CardReaderType.digicard && Identity.DeviceType == DeviceTypes.digifob;
            }
            return false;
        }
    }
}
