/*
 * Wraps one device connection and exposes the device's files, logs and configuration as members
 * that send protocol commands through the connection's ExecuteCommand. Many getters read once and
 * cache the result in a field, while setters write to the device and then replace the cache.
 * DirectoryList, DownloadLog, LastDownloads and WiFiAccessPoints instead hand lambdas to their
 * collection objects, so those collections call back into the device later. File operations first
 * ask FileSystem, which probes the device once and selects the Original or SD command set. Several
 * commands raise the connection's RequestTimeout for one slow command and then restore
 * DefaultRequestTimeout.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Valnenix.Files;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    public class Device
    {
        /// <summary>
        /// Every member talks to the device through this connection. Close sets it to null, after
        /// which no member can reach the device.
        /// </summary>
        private ConnectionBase connection;
        /// <summary>
        /// Events
        /// </summary>
        internal event EventHandler BatteryLow;
        /// <summary>
        /// Progress, DataReceived and DataSent are raised with this Device as sender, on whatever
        /// thread the connection or the running method is on. The connection's traffic events are
        /// relayed unchanged.
        /// </summary>
        public event FileProgressEventHandler Progress;
        public event DataEventHandler DataReceived;
        public event DataEventHandler DataSent;

        private void OnBatteryLow()
        {
            if (this.BatteryLow != null)
                this.BatteryLow(this, new EventArgs());
        }

        protected virtual void OnProgress(FileProgressEventArgs e)
        {
            if (this.Progress != null)
            {
                this.Progress(this, e);
            }
        }

        protected virtual void OnDataReceived(DataEventArgs e)
        {
            if (this.DataReceived != null)
            {
                this.DataReceived(this, e);
            }
        }

        protected virtual void OnDataSent(DataEventArgs e)
        {
            if (this.DataSent != null)
            {
                this.DataSent(this, e);
            }
        }

        /// <summary>
        /// Subscribes to the connection's events. Close can remove the same handlers because
        /// delegates for the same method and target compare equal.
        /// </summary>
        internal Device(ConnectionBase connection)
        {
            this.connection = connection;

            connection.BatteryLow += new EventHandler(connection_BatteryLow);
            connection.DataReceived += new DataEventHandler(connection_DataReceived);
            connection.DataSent += new DataEventHandler(connection_DataSent);
        }

        /// <summary>
        /// Detaches from the connection's events at collection time if Close has not already done
        /// so.
        /// </summary>
        ~Device()
        {
            this.Close();
        }

        /// <summary>
        /// A second call does nothing, because the connection is null by then.
        /// </summary>
        internal void Close()
        {
            if (this.connection != null)
            {
                this.connection.BatteryLow -= new EventHandler(connection_BatteryLow);
                this.connection.DataReceived -= new DataEventHandler(connection_DataReceived);
                this.connection.DataSent -= new DataEventHandler(connection_DataSent);
                this.connection = null;
            }
        }

        private void connection_BatteryLow(object sender, EventArgs e)
        {
            this.OnBatteryLow();
        }

        private void connection_DataReceived(object sender, DataEventArgs e)
        {
            this.OnDataReceived(e);
        }

        private void connection_DataSent(object sender, DataEventArgs e)
        {
            this.OnDataSent(e);
        }

        /// <summary>
        /// Properties
        /// </summary>
        public ConnectionType ConnectionType
        {
            // Any connection that is not an HIDConnection is reported as a USB serial port.
            get
            {
                if (this.connection is Valnenix.digiDevice.HIDConnection)
                {
                    return ConnectionType.USBHid;
                }
                else
                {
                    return ConnectionType.USBSerialPort;
                }
            }
        }

        public string ConnectionPath
        {
            get
            {
                return this.connection.ConnectionPath;
            }
        }

        public DateTime LastCommandTime
        {
            get
            {
                return this.connection.LastCommandTime;
            }
        }

        private DeviceIdentity identity;
        /// <summary>
        /// Created once. The identity object receives a lambda that reads the DeviceIdentity
        /// register, so it fetches its bytes through this connection when it needs them rather than
        /// here.
        /// </summary>
        public DeviceIdentity Identity
        {
            get
            {
                if (identity == null)
                {
                    this.identity = new DeviceIdentity(() =>
                    {
                        // The read happens only when DeviceIdentity invokes the lambda, using
                        // whatever connection this Device holds at that moment.
                        return (this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.DeviceIdentity)));
                    });
                }
                return this.identity;
            }
            set
            {
            }
        }

        private FirmwareVersion version;
        /// <summary>
        /// Read and parsed on first access, then cached for the life of this Device. A reply
        /// without a dot makes the FirmwareVersion parser throw, and nothing is cached.
        /// </summary>
        public FirmwareVersion FirmwareVersion
        {
            get
            {
                if (version == null)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.FirmwareVersion());
                    version = new FirmwareVersion(data);
                }

                return version;
            }
        }

        private FirmwareVersion languagesVersion;
        /// <summary>
        /// Four device types return null without caching, so each access re-enters the switch but
        /// sends no command. One type reads the Languages register and parses it as a version text.
        /// All other types get version 0.00.
        /// </summary>
        public FirmwareVersion LanguagesVersion
        {
            get
            {
                if (languagesVersion == null)
                {
                    switch (Identity.DeviceType)
                    {
                        case DeviceTypes.Unsupported:
                        case DeviceTypes.digifobpro:
                        case DeviceTypes.digipostpro:
                        case DeviceTypes.iTrack:
                            return null;

                        case DeviceTypes.digifob:
                            byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.Languages));
                            languagesVersion = new FirmwareVersion(data);
                            break;

                        case DeviceTypes.digivu:
                        case DeviceTypes.digidlx:
                        case DeviceTypes.digidle:
                        default:
                            languagesVersion = new FirmwareVersion(0, 0);
                            break;
                    }
                }

                return languagesVersion;
            }
        }

        /// <summary>
        /// Not cached: each access asks for language slots 0 to 31 by index and stops at the first
        /// empty name. The result is sorted before returning. For example, three installed
        /// languages cost four commands: three names and one empty reply.
        /// </summary>
        public Languages Languages
        {
            get
            {
                byte i = 0;

                Languages l = new Languages();
                for (i = 0; i < 32; i++)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.Languages(i));
                    // Decodes the whole reply as text; an empty reply gives an empty name and ends
                    // the scan.
                    string name = ByteArray.ToString(data, 0, data.Length);
                    if (String.IsNullOrEmpty(name))
                        break;

                    l.Add(new Language(i, name));
                }
                l.Sort();

                return l;
            }
        }

        /// <summary>
        /// Methods
        /// </summary>
        public void Message(byte x1, byte y1, byte x2, byte y2, string text)
        {
            // Coordinates and text go to Protocol.Message unchanged; this method does no checking
            // of its own.
            this.connection.ExecuteCommand(Protocol.Message(x1, y1, x2, y2, text));
        }

        public void ShowPopup(int codepage, string text)
        {
            this.connection.ExecuteCommand(Protocol.ShowPopup(codepage, text));
        }

        /// <summary>
        /// The getter decodes the reply's TimeReal (seconds since 1970, UTC) from offset 0. The
        /// setter sends the given value back to the device.
        /// </summary>
        public TimeReal UTCDate
        {
            get
            {
                byte[] data = this.connection.ExecuteCommand(Protocol.UTCDate());
                return ByteArray.ToTimeReal(data, 0);
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.UTCDate(value));
            }
        }

        /// <summary>
        /// Allows 10 seconds for the backup reply, then restores the connection's default timeout.
        /// </summary>
        public void Backup()
        {
            this.connection.RequestTimeout = 10;
            this.connection.ExecuteCommand(Protocol.Backup());
            this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
        }

        /// <summary>
        /// On the Original file system, the file's info record is read first, and the low nibble of
        /// its first byte must equal Types.Firmware; for example 0x3n is read as type n. Any other
        /// type throws FirmwareFileException before a restore command is sent. The SD restore
        /// command takes no file id, so fileID is not used there.
        /// </summary>
        public void Restore(ushort fileID)
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    byte[] info = this.connection.ExecuteCommand(Protocol.OriginalFileInfo((byte)fileID));
                    if ((info[0] & 0x0F) == (byte)Types.Firmware)
                    {
                        this.connection.ExecuteCommand(Protocol.Restore((byte)fileID));
                    }
                    else
                    {
                        throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                    }
                    break;

                case FileSystem.SD:
                    this.connection.ExecuteCommand(Protocol.Restore());
                    break;

                default:
                    throw new FileSystemUnknownException();
            }
        }

        public void BeginConfiguration()
        {
            this.connection.ExecuteCommand(Protocol.BeginConfiguration());
        }

        public void EndConfiguration()
        {
            this.connection.ExecuteCommand(Protocol.EndConfiguration());
        }

        /// <summary>
        /// Disconnects the connection right after the reboot command is sent; the Device keeps its
        /// reference to that connection.
        /// </summary>
        public void Reboot()
        {
            this.connection.ExecuteCommand(Protocol.Reboot());
            this.connection.Disconnect();
        }

        /// <summary>
        /// Both file systems read a 16-bit value from the first two reply bytes; only the command
        /// differs.
        /// </summary>
        public int FreeBlocks()
        {
            byte[] data;
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    data = this.connection.ExecuteCommand(Protocol.OriginalFreeBlocks());
                    return ByteArray.ToInt16(data, 0);

                case FileSystem.SD:
                    data = this.connection.ExecuteCommand(Protocol.SDFreeBlocks());
                    return ByteArray.ToInt16(data, 0);

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// File management functions
        /// </summary>

        /// <summary>
        /// Directory listing
        /// </summary>
        private DirectoryListItems directoryList;
        /// <summary>
        /// Built once per Device. The collection receives a loader lambda that reads the listing
        /// and reports, through its out parameter, how many files still need archiving. FileStatus
        /// clears this field, so the next access builds a new loader.
        /// </summary>
        public DirectoryListItems DirectoryList
        {
            get
            {
                if (directoryList == null)
                {
                    switch (this.FileSystem)
                    {
                        case FileSystem.Original:
                            // Read directory listing
                            this.directoryList = new DirectoryListItems((out int requiresArchiving) =>
                            {
                                requiresArchiving = 0;

                                List<DirectoryListItem> directory = new List<DirectoryListItem>();

                                // The directory command gets 5 seconds. The default timeout is
                                // restored before the per-file info reads.
                                this.connection.RequestTimeout = 5;

                                // Read list of files on tachograph
                                byte[] data = this.connection.ExecuteCommand(Protocol.OriginalFileDirectory());

                                this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

                                // Read file information for each file
                                foreach (byte fileID in data)
                                {
                                    // Reassigning data here does not disturb the loop, because C#
                                    // foreach over an array keeps its own reference to the
                                    // original directory array.
                                    data = this.connection.ExecuteCommand(Protocol.OriginalFileInfo(fileID));
                                    DirectoryListItem dli = new DirectoryListItem
                                    (
                                        fileID,
                                        data[0],
                                        ByteArray.ToUInt24(data, 1),
                                        ByteArray.ToTimeReal(data, 4),
                                        ByteArray.Subbyte(data, 8, 56)
                                    );
                                    // Check whether archive is required
                                    if ((dli.Status & Status.Archived) != Status.Archived &&
                                       (dli.Type == Types.DownloadedCardFile || dli.Type == Types.DownloadedManufacturingFile))
                                    {
                                        // Counts files of the two downloaded types whose Archived
                                        // flag is clear. For example, three downloaded card files,
                                        // one of them archived, give 2.
                                        requiresArchiving++;
                                    }

                                    directory.Add(dli);
                                }
                                return directory;
                            });
                            break;

                        case FileSystem.SD:
                            // Read directory listing
                            this.directoryList = new DirectoryListItems((out int requiresArchiving) =>
                            {
                                requiresArchiving = 0;
                                this.unarchivedFiles = null;

                                List<DirectoryListItem> directory = new List<DirectoryListItem>();

                                // Reads entries by index until the first empty reply, at most
                                // 4096. Layout: bytes 0–1 file id, byte 2 a flag read as Bit, byte
                                // 3, bytes 4–6 length, bytes 7–10 time, and 120 bytes from offset
                                // 11.
                                for (ushort fileIndex = 0; fileIndex < 4096; fileIndex++)
                                {
                                    byte[] data = this.connection.ExecuteCommand(Protocol.SDFileDirectory(fileIndex));
                                    if (data.Length == 0)
                                        break;

                                    DirectoryListItem dli = new DirectoryListItem
                                    (
                                        ByteArray.ToUInt16(data, 0),
                                        (Bit)data[2],
                                        data[3],
                                        ByteArray.ToUInt24(data, 4),
                                        ByteArray.ToTimeReal(data, 7),
                                        ByteArray.Subbyte(data, 11, 120)
                                    );
                                    // Check whether archive is required
                                    if ((dli.Status & Status.Archived) != Status.Archived &&
                                       (dli.Type == Types.DownloadedCardFile || dli.Type == Types.DownloadedManufacturingFile))
                                    {
                                        requiresArchiving++;
                                    }
                                    directory.Add(dli);
                                }
                                return directory;
                            });
                            break;

                        default:
                            throw new FileSystemUnknownException();
                    }
                }

                return this.directoryList;
            }
        }

        private List<DirectoryListItem> unarchivedFiles;
        /// <summary>
        /// Reads entries from the device's unarchived list by index until an empty reply, using the
        /// same layout as the SD listing. The result is cached until FileStatus or a reload of the
        /// SD listing sets it back to null.
        /// </summary>
        public List<DirectoryListItem> UnarchivedFiles()
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    throw new NotImplementedException();

                case FileSystem.SD:
                    if (this.unarchivedFiles == null)
                    {
                        this.unarchivedFiles = new List<DirectoryListItem>();

                        for (ushort fileindex = 0; fileindex < 4096; fileindex++)
                        {
                            byte[] data = this.connection.ExecuteCommand(Protocol.SDUnarchivedFiles(fileindex));
                            if (data.Length == 0)
                                break;

                            DirectoryListItem dli = new DirectoryListItem
                            (
                                ByteArray.ToUInt16(data, 0),
                                (Bit)data[2],
                                data[3],
                                ByteArray.ToUInt24(data, 4),
                                ByteArray.ToTimeReal(data, 7),
                                ByteArray.Subbyte(data, 11, 120)
                            );

                            this.unarchivedFiles.Add(dli);
                        }
                    }
                    return this.unarchivedFiles;

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// Original counts through the directory loader. SD checks whether the device's unarchived
        /// list is non-empty, which can cost one round of reads if that list is not cached.
        /// </summary>
        public bool IsArchiveRequired
        {
            get
            {
                switch (this.FileSystem)
                {
                    case FileSystem.Original:
                        return this.DirectoryList.IsArchiveRequired;

                    case FileSystem.SD:
                        return (this.UnarchivedFiles().Count != 0);

                    default:
                        throw new FileSystemUnknownException();
                }
            }
        }

        /// <summary>
        /// Download log
        /// </summary>
        private DownloadLogItems downloadLog;
        /// <summary>
        /// Built once. The collection gets a clear lambda that sends the clear command and drops
        /// this cache, so the next access reads the log again. The field is assigned before the
        /// pages are read, and the loop fills it in place.
        /// </summary>
        public DownloadLogItems DownloadLog
        {
            get
            {
                if (this.downloadLog == null)
                {
                    this.downloadLog = new DownloadLogItems(() =>
                    {
                        this.connection.ExecuteCommand(Protocol.DownloadLogClear());
                        this.downloadLog = null;
                    });

                    byte page = 0;
                    do
                    {
                        byte[] directory;
                        switch (this.FileSystem)
                        {
                            case FileSystem.Original:
                                directory = this.connection.ExecuteCommand(Protocol.OriginalDownloadLogDirectory(page));
                                break;

                            case FileSystem.SD:
                                directory = this.connection.ExecuteCommand(Protocol.SDDownloadLogDirectory(page));
                                break;

                            default:
                                throw new FileSystemUnknownException();
                        }

                        // An empty page ends the read early.
                        if (directory.Length == 0)
                            break;

                        // Each page is split into 32-byte records: byte 0, bytes 1–3 length, bytes
                        // 4–7 time, and the remaining 24 bytes.
                        for (int offset = 0; offset < directory.Length; offset += 32)
                        {
                            byte[] data = ByteArray.Subbyte(directory, offset, 32);
                            this.downloadLog.Add(new DownloadLogItem
                            (
                                data[0],
                                ByteArray.ToUInt24(data, 1),
                                ByteArray.ToTimeReal(data, 4),
                                ByteArray.Subbyte(data, 8, 24)
                            ));
                        }

                        // page is a byte, so after 248 adding 8 wraps to 0 and ends the loop. The
                        // pages read are 0, 8, …, 248, which is 32 requests when no page comes
                        // back empty.
                        page += 8;
                    }
                    while (page != 0);
                }
                return this.downloadLog;
            }
        }

        /// <summary>
        /// Last downloads
        /// </summary>
        private LastDownloadItems lastDownloads;
        /// <summary>
        /// The collection gets an add lambda, which writes one entry to the device, and a clear
        /// lambda, which clears the device's list and drops this cache.
        /// </summary>
        public LastDownloadItems LastDownloads
        {
            get
            {
                if (this.lastDownloads == null)
                {
                    this.lastDownloads = new LastDownloadItems((registration, lastDownload) =>
                    {
                        this.connection.ExecuteCommand(Protocol.LastDownloadsAdd(registration, lastDownload));
                    }, () =>
                    {
                        this.connection.ExecuteCommand(Protocol.LastDownloadsClear());
                        this.lastDownloads = null;
                    });

                    byte[] data;
                    data = this.connection.ExecuteCommand(Protocol.LastDownloadsCount());
                    // The item count comes from the first two bytes of the count reply; zero sends
                    // no read commands.
                    int itemsCount = ByteArray.ToUInt16(data, 0);

                    for (ushort index = 0; index < itemsCount; index++)
                    {
                        data = this.connection.ExecuteCommand(Protocol.LastDownloadsRead(index));
                        // Registration is the first 14 bytes decoded as ISO-8859-1 and cut at the
                        // first NUL. The time is read from offset 14.
                        Encoding IA5 = Encoding.GetEncoding("iso-8859-1");
                        lastDownloads.Add(new LastDownloadItem
                        (
                            index,
                            Device.TrimFromNullChar(IA5.GetString(ByteArray.Subbyte(data, 0, 14))),
                            ByteArray.ToTimeReal(data, 14)
                        ));
                    }

                }
                return this.lastDownloads;
            }
        }

        /// <summary>
        /// Returns the text before the first NUL character, for example "AB12\0\0" gives "AB12".
        /// Text without a NUL comes back whole, and a leading NUL gives an empty string.
        /// </summary>
        private static string TrimFromNullChar(string text)
        {
            int index = text.IndexOf('\0');
            if (index >= 0)
            {
                return text.Substring(0, index);
            }
            else
            {
                return text;
            }
        }

        private FileSystem fileSystem;
        /// <summary>
        /// Zero means the file system has not been detected yet. The SD free-blocks command serves
        /// as a probe: success selects SD, and any exception at all selects Original. The result is
        /// cached for the life of this Device.
        /// </summary>
        public FileSystem FileSystem
        {
            get
            {
                if (this.fileSystem == 0)
                {
                    try
                    {
                        this.connection.ExecuteCommand(Protocol.SDFreeBlocks());
                        this.fileSystem = FileSystem.SD;
                    }
                    catch
                    {
                        this.fileSystem = FileSystem.Original;
                    }
                }

                return this.fileSystem;
            }
        }

        /// <summary>
        /// Progress starts at zero against a total computed per file system. Each branch repeats
        /// its read until the collected length reaches the file length from the directory entry.
        /// </summary>
        public byte[] DownloadFile(DirectoryListItem file)
        {
            int progressMinimum = 0;
            byte[] data;
            ByteArray ba = new ByteArray(0);

            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    // Page count rounded up, for example a 300-byte file with 128-byte pages gives
                    // 299/128 + 1 = 3.
                    int blockcount = (file.Length - 1) / Protocol.Memory.OriginalPageSize + 1;
                    this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, 0));

                    // The reply lists the device block numbers the file occupies. Pages 0–255 of
                    // each listed block are read in turn, then the next listed block.
                    data = this.connection.ExecuteCommand(Protocol.OriginalFileBlocks((byte)file.FileID));
                    int len = data.Length;
                    byte[] blocks = new byte[len];
                    Array.Copy(data, blocks, len);

                    int itemIndex = 0;
                    byte block = 0;
                    do
                    {
                        data = this.connection.ExecuteCommand(Protocol.OriginalFileRead(blocks[itemIndex], block));
                        // Appends only as many bytes as the file still lacks, so a final partial
                        // page adds no padding.
                        ba.Append(data, Math.Min(Protocol.Memory.OriginalPageSize, file.Length - ba.Length));

                        if (block == 255)
                        {
                            block = 0;
                            itemIndex++;
                        }
                        else
                        {
                            block++;
                        }
                        // Pages done are counted as block + itemIndex × BlockPageCount.
                        this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, block + itemIndex * Protocol.Memory.BlockPageCount));
                    }
                    while (ba.Length < file.Length);

                    return ba.ToBytes();

                // Reads pages with increasing ids until the file length is reached. Progress here
                // is counted in bytes, not pages.
                case FileSystem.SD:
                    ushort blockID = 0;
                    do
                    {
                        data = this.connection.ExecuteCommand(Protocol.SDFileRead(file.FileID, blockID));
                        ba.Append(data, Math.Min(Protocol.Memory.SDPageSize, file.Length - ba.Length));
                        blockID++;

                        this.OnProgress(new FileProgressEventArgs(progressMinimum, file.Length, ba.Length));
                    }
                    while (ba.Length < file.Length);

                    return ba.ToBytes();

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// Reads the page at AnalysisFilePageOffset first. Its byte 3, n, gives the size as (n + 1)
        /// × 128 bytes, for example n = 2 gives 384. That first reply becomes the first append, and
        /// following pages are read until enough bytes are collected.
        /// </summary>
        public byte[] DownloadAnalysis(DirectoryListItem file)
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    byte[] data;
                    data = this.connection.ExecuteCommand(Protocol.OriginalFileRead((byte)file.FileID, Protocol.Memory.AnalysisFilePageOffset));
                    int nlength = data[3];

                    int byteLength = (nlength + 1) * 128;
                    int progressMinimum = 0;
                    int blockCount = (byteLength - 1) / Protocol.Memory.OriginalPageSize + 1;
                    this.OnProgress(new FileProgressEventArgs(progressMinimum, blockCount, 0));

                    ByteArray ba = new ByteArray(0);
                    int blockIndex = Protocol.Memory.AnalysisFilePageOffset;
                    while (true)
                    {
                        ba.Append(data, Math.Min(Protocol.Memory.OriginalPageSize, byteLength - ba.Length));

                        blockIndex++;
                        this.OnProgress(new FileProgressEventArgs(progressMinimum, blockCount, blockIndex - Protocol.Memory.AnalysisFilePageOffset));

                        if (ba.Length >= byteLength)
                            break;

                        data = this.connection.ExecuteCommand(Protocol.OriginalFileRead((byte)file.FileID, (byte)blockIndex));
                    }

                    return ba.ToBytes();

                case FileSystem.SD:
                    throw new NotImplementedException();

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// On SD, a firmware file must pass the checksum and serial-number checks. It then goes
        /// through the firmware write path, which returns 0xFFFF instead of a file id.
        /// </summary>
        public ushort UploadFile(string filename)
        {

            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    return UploadFileOriginalFileSystem(filename);

                case FileSystem.SD:
                    int freeblocks = FreeBlocks();

                    TachographFile file = new TachographFile(filename);
                    if (file.Type == Types.Firmware)
                    {
                        // Check firmware file
                        Files.Firmware firmware = file.Firmware;
                        if (!firmware.IsChecksumCorrect())
                        {
                            throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                        }
                        if (!firmware.IsUpgradeAllowed(Identity.SerialNumber))
                        {
                            throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
                        }
                        return UploadFirmwareSDFileSystem(filename);
                    }
                    else
                    {
                        // Both limits compare the length in blocks rounded up, for example 1.5
                        // blocks counts as 2: first against the per-file maximum, then against the
                        // device's free blocks.
                        if ((Math.Ceiling(1.0M * file.Length / Protocol.Memory.BlockSize)) > Protocol.Memory.MaxBlocksPerFile)
                        {
                            throw new FileSizeExceededException();
                        }
                        if ((Math.Ceiling(1.0M * file.Length / Protocol.Memory.BlockSize)) > freeblocks)
                        {
                            throw new MemoryFullException(freeblocks, file.Length);
                        }

                        byte[] data = file.GetDeviceFileHeader();
                        if (file.Type == Types.Ctp)
                        {
                            // Ctp files get a leading 0x01 byte in front of their device header.
                            data = ByteArray.Concat(new byte[] { 0x01 }, data);
                        }

                        return UploadFileSDFileSystem(filename, file.Type, data);
                    }

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// A firmware file not allowed for this serial number is still accepted if the portable
        /// check passes, and is then created as type PortableMotionSensor. If the firmware's device
        /// header has 0xAA at byte 4, the upload skips the file's first 64 bytes.
        /// </summary>
        private byte UploadFileOriginalFileSystem(string filename)
        {
            byte ret = 0;
            TachographFile file = new TachographFile(filename);
            Types type = file.Type;
            int length = file.Length;
            bool isDownloadFile = false;

            switch (type)
            {
                case Types.Firmware:
                    // Check firmware file
                    Files.Firmware firmware = file.Firmware;
                    if (!firmware.IsChecksumCorrect())
                    {
                        throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
                    }
                    if (!firmware.IsUpgradeAllowed(Identity.SerialNumber))
                    {
                        if (firmware.IsPortableAllowed(Identity.SerialNumber))
                        {
                            type = Types.PortableMotionSensor;
                        }
                        else
                        {
                            throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
                        }
                    }
                    // Checked only for firmware; other types keep the full file length.
                    isDownloadFile = firmware.GetDeviceFileHeader()[4] == 0xAA;
                    break;
            }

            int freeblocks = FreeBlocks();

            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Only a file still typed Firmware skips the 64-byte prefix. One retyped as
                // PortableMotionSensor is sent whole.
                if (type == Types.Firmware)
                {
                    if (isDownloadFile)
                    {
                        length -= 64;
                        fs.Position = 64;
                    }
                }

                if ((Math.Ceiling(1.0M * length / Protocol.Memory.BlockSize)) > Protocol.Memory.MaxBlocksPerFile)
                {
                    throw new FileSizeExceededException();
                }
                if ((Math.Ceiling(1.0M * length / Protocol.Memory.BlockSize)) > freeblocks)
                {
                    throw new MemoryFullException(freeblocks, length);
                }

                this.connection.RequestTimeout = 10; // 10 seconds
                // Create gets 10 seconds and returns the device blocks allocated to the file. The
                // first of them is returned as the file id and is passed later to set the type.
                byte[] data = this.connection.ExecuteCommand(Protocol.OriginalFileCreate(type, length, file.GetDeviceFileHeader()));
                this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

                int len = data.Length;
                byte[] blocks = new byte[len];
                Array.Copy(data, blocks, len);
                ret = blocks[0];

                int progressMinimum = 0;
                int blockcount = (int)Math.Ceiling(1.0M * length / Protocol.Memory.OriginalPageSize);
                this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, 0));

                BinaryReader br = new BinaryReader(fs);

                int bytesread = 0;
                int itemIndex = 0;
                byte block = 0;

                // Reads up to one page from the stream, trims a short last page, and stops when
                // nothing is left, when progress is set to the total.
                while (true)
                {
                    data = new byte[Protocol.Memory.OriginalPageSize];
                    bytesread = br.Read(data, 0, Protocol.Memory.OriginalPageSize);
                    if (bytesread == 0)
                    {
                        this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, blockcount));
                        break;
                    }
                    Array.Resize<byte>(ref data, bytesread);

                    // Pages are written into the allocated blocks in the same block/page order
                    // DownloadFile reads them.
                    this.connection.ExecuteCommand(Protocol.OriginalFileWrite(blocks[itemIndex], block, data));

                    if (block == 255)
                    {
                        block = 0;
                        itemIndex++;
                    }
                    else
                    {
                        block++;
                    }
                    this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, block + itemIndex * Protocol.Memory.BlockPageCount));
                }
                br.Close();
            }

            // The file type is set last, with a 30-second allowance, after every page has been
            // written.
            this.connection.RequestTimeout = 30; // 30 seconds
            this.connection.ExecuteCommand(Protocol.OriginalFileType(ret, type));
            this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

            return ret;
        }

        /// <summary>
        /// Sends the whole file in 516-byte chunks; a short last chunk is sent padded with zeros,
        /// because the buffer is not trimmed. Progress is counted in bytes.
        /// </summary>
        private ushort UploadFirmwareSDFileSystem(string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int progressMinimum = 0;
                int blockcount = (int)fs.Length;
                this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, 0));

                BinaryReader br = new BinaryReader(fs);

                int result;
                while (true)
                {
                    byte[] data = new byte[516];
                    result = br.Read(data, 0, data.Length);
                    if (result == 0)
                    {
                        this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, blockcount));
                        break;
                    }

                    try
                    {
                        this.connection.ExecuteCommand(Protocol.WriteFirmware(data));
                    }
                    catch (AcknowledgeTimeoutException)
                    {
                        // A chunk whose acknowledgement times out is sent once more; an exception
                        // from that second try propagates.
                        this.connection.ExecuteCommand(Protocol.WriteFirmware(data));
                    }

                    this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, (int)fs.Position));
                }

                br.Close();
            }

            // DeleteFile on SD returns at once for this id.
            return 0xFFFF;
        }

        private ushort UploadFileSDFileSystem(string filename, Types type, byte[] header)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                this.connection.RequestTimeout = 10; // 10 seconds
                byte[] result = this.connection.ExecuteCommand(Protocol.SDFileCreate((int)fs.Length, header));
                this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

                // The file id is the first two bytes of the create reply.
                ushort fileID = ByteArray.ToUInt16(result, 0);

                int progressMinimum = 0;
                int blockcount = (int)fs.Length;
                this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, 0));

                BinaryReader br = new BinaryReader(fs);

                ushort blockid = 0;
                while (true)
                {
                    byte[] data = new byte[Protocol.Memory.SDPageSize];
                    // Each page goes out in a full SDPageSize buffer, so a short last page is
                    // padded with zeros while progress follows the stream position.
                    int read = br.Read(data, 0, data.Length);
                    if (read == 0)
                    {
                        this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, blockcount));
                        break;
                    }

                    this.connection.ExecuteCommand(Protocol.SDFileWrite(fileID, blockid, data));
                    this.OnProgress(new FileProgressEventArgs(progressMinimum, blockcount, (int)fs.Position));

                    blockid++;
                }


                this.connection.RequestTimeout = 10; // 10 seconds
                // The type is set only after every page is written, with a 10-second allowance.
                this.connection.ExecuteCommand(Protocol.SDFileType(fileID, type));
                this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

                br.Close();

                return fileID;
            }
        }

        /// <summary>
        /// Original deletion allows up to ten minutes, and the finally restores the default timeout
        /// even when the command throws.
        /// </summary>
        public void DeleteAllFiles()
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    this.connection.RequestTimeout = 10 * 60;
                    try
                    {
                        this.connection.ExecuteCommand(Protocol.OriginalDeleteAllFiles());
                    }
                    finally
                    {
                        this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
                    }
                    break;

                case FileSystem.SD:
                    this.connection.ExecuteCommand(Protocol.SDDeleteAllFiles());
                    break;

                default:
                    throw new FileSystemUnknownException();
            }
        }

        /// <summary>
        /// Original ids are cut to one byte. On SD, 0xFFFF returns without sending anything,
        /// matching the id that UploadFile reports for firmware.
        /// </summary>
        public void DeleteFile(ushort fileID)
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    this.connection.RequestTimeout = 10 * 60;
                    this.connection.ExecuteCommand(Protocol.OriginalDeleteFile((byte)fileID));
                    this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
                    break;

                case FileSystem.SD:
                    if (fileID == 0xFFFF)
                        return;
                    this.connection.ExecuteCommand(Protocol.SDDeleteFile(fileID));
                    break;

                default:
                    throw new FileSystemUnknownException();
            }

        }

        /// <summary>
        /// Original sends the whole status value. SD sends only whether Archived is set. Both clear
        /// the cached listings, so the next read shows the change.
        /// </summary>
        public void FileStatus(ushort fileID, Status status)
        {
            switch (this.FileSystem)
            {
                case FileSystem.Original:
                    this.connection.ExecuteCommand(Protocol.OriginalFileStatus((byte)fileID, status));
                    this.directoryList = null;
                    break;

                case FileSystem.SD:
                    this.connection.ExecuteCommand(Protocol.SDFileArchived(fileID, (Bit)((status & Status.Archived) == Status.Archived)));
                    this.directoryList = null;
                    this.unarchivedFiles = null;
                    break;

                default:
                    throw new FileSystemUnknownException();
            }
        }


        public void FactoryReset()
        {
            Byte[] data = new Byte[1] { 0 };
            // Writes a single zero byte to the factory-reset config section.
            this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.FactoryReset, data));
        }


        private DeviceConfiguration deviceConfiguration;
        /// <summary>
        /// The getter rereads the register on every access and chooses a configuration class by
        /// device type, with the base class for other types. The field stores the last value but is
        /// not used to answer reads.
        /// </summary>
        public DeviceConfiguration DeviceConfiguration
        {
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.DeviceConfiguration, value.ToBytes()));
                this.deviceConfiguration = value;
            }
            get
            {
                DeviceTypes deviceType = this.Identity.DeviceType;

                byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.DeviceConfiguration));
                switch (deviceType)
                {
                    case DeviceTypes.digifobpro2:
                        this.deviceConfiguration = new digifobpro2Configuration(data);
                        break;

                    case DeviceTypes.digifobpro:
                        this.deviceConfiguration = new digifobproConfiguration(data);
                        break;

                    case DeviceTypes.digivu2:
                        this.deviceConfiguration = new digivu2Configuration(data);
                        break;

                    case DeviceTypes.digivu:
                        this.deviceConfiguration = new digivuConfiguration(data);
                        break;

                    case DeviceTypes.digipostpro:
                        this.deviceConfiguration = new digipostproConfiguration(data);
                        break;

                    case DeviceTypes.digidl:
                        this.deviceConfiguration = new digidlConfiguration(data);
                        break;

                    case DeviceTypes.digidleex:
                        this.deviceConfiguration = new digiDLeexConfiguration(data);
                        break;

                    default:
                        this.deviceConfiguration = new DeviceConfiguration(data);
                        break;
                }
                return this.deviceConfiguration;
            }
        }

        /// <summary>
        /// Reads use the Device sub-index; writes send the whole register without one.
        /// </summary>
        public byte[] DeviceStatus
        {
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.DeviceStatus, value));
            }
            get
            {
                return this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.DeviceStatus, (byte)DeviceStatusInfo.Device));
            }
        }

        /// <summary>
        /// Sends the index unchanged and returns the raw reply.
        /// </summary>
        public byte[] CurrentStatus(byte index)
        {
            return (this.connection.ExecuteCommand(Protocol.CurrentStatus(index)));
        }

        private WiFiAccessPoints wifiAccessPoints;
        /// <summary>
        /// The collection gets three lambdas: a save that writes the network, LAN, server and proxy
        /// records for one position, a clear that blanks network records 0–9, and a loader for one
        /// position.
        /// </summary>
        public WiFiAccessPoints WiFiAccessPoints
        {
            get
            {
                if (this.wifiAccessPoints == null)
                {
                    this.wifiAccessPoints = new WiFiAccessPoints((position, wifiConnection, lanConnection, serverConfiguration, proxyServer) =>
                    {
                        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionNetwork, position, wifiConnection.ToBytes()));
                        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionLANIP, position, lanConnection.ToBytes()));
                        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionServer, position, serverConfiguration.ToBytes()));
                        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionProxyServer, position, proxyServer.ToBytes()));
                    }, () =>
                    {
                        for (byte index = 0; index < 10; index++)
                        {
                            this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionNetwork, index, (new WiFiConnection()).ToBytes()));
                        }
                    }, (position) =>
                    {
                        byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.WiFiConnectionNetwork, position));
                        WiFiConnection wifi = new WiFiConnection(data);
                        // The loader reads the LAN, server and proxy records only when IsValid
                        // accepts the network record; otherwise it inserts default objects. It
                        // uses the wifiAccessPoints field, so it must run only after the
                        // constructor has assigned it.
                        if (wifiAccessPoints.IsValid(wifi))
                        {
                            data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.WiFiConnectionLANIP, position));
                            LANConnection lan = new LANConnection(data);
                            data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.WiFiConnectionServer, position));
                            ServerConfiguration server = new ServerConfiguration(data);
                            data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.WiFiConnectionProxyServer, position));
                            ProxyServer proxy = new ProxyServer(data);

                            wifiAccessPoints.InsertAt(position, wifi, lan, server, proxy);
                        }
                        else
                        {
                            wifiAccessPoints.InsertAt(position, wifi, new LANConnection(), new ServerConfiguration(), new ProxyServer());
                        }
                    }
                    );
                }
                return this.wifiAccessPoints;
            }
        }

        private LANConnection lanConnection;
        /// <summary>
        /// Read once and cached. The setter writes the device first, so the cache changes only if
        /// the write returns without throwing.
        /// </summary>
        public LANConnection LANConnection
        {
            get
            {
                if (this.lanConnection == null)
                {
                    byte[] ret = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.GlobalLANIP));
                    this.lanConnection = new LANConnection(ret);
                }
                return this.lanConnection;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.GlobalLANIP, value.ToBytes()));
                this.lanConnection = value;
            }
        }

        private MobileNetwork mobileNetwork;
        public MobileNetwork MobileNetwork
        {
            get
            {
                if (this.mobileNetwork == null)
                {
                    byte[] ret = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.MobileNetwork));
                    this.mobileNetwork = new MobileNetwork(ret);
                }
                return this.mobileNetwork;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.MobileNetwork, value.ToBytes()));
                this.mobileNetwork = value;
            }
        }

        private MobileNetworks mobileNetworks;
        public MobileNetworks MobileNetworks
        {
            get
            {
                if (this.mobileNetworks == null)
                {
                    byte[] ret = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.MobileNetworkPreferred));
                    this.mobileNetworks = new MobileNetworks(ret, (data) =>
                    {
                        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.MobileNetworkPreferred, data));
                    });
                    for (byte index = 0; index < 11; index++)
                    {
                        // The eleven network records sit at the register numbers after
                        // MobileNetworkPreferred: record 0 at +1, record 10 at +11.
                        ret = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)((byte)Register.MobileNetworkPreferred + 1 + index)));
                        this.mobileNetworks.Add(new MobileNetwork(ret));
                    }
                }
                return this.mobileNetworks;
            }
            set
            {
                int index = 0;
                // Writes the given networks in order and fills the rest of the eleven slots with
                // 96 zero bytes.
                foreach (MobileNetwork mnw in value)
                {
                    this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)((byte)Register.MobileNetworkPreferred + 1 + index), mnw.ToBytes()));
                    index++;
                }
                // Clear all remaining records
                for (; index < 11; index++)
                {
                    this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)((byte)Register.MobileNetworkPreferred + 1 + index), new Byte[96]));
                }
                // Drops the cache instead of keeping value, so the next get reads the device
                // again.
                this.mobileNetworks = null;
            }
        }

        /// <summary>
        /// SIM and IMEI reads are optional: a DigiDeviceException leaves them as empty arrays. A
        /// failure of the main info read propagates.
        /// </summary>
        public MobileNetworkInfo MobileNetworkInfo()
        {
            byte[] data = new byte[0];
            data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.MobileNetworkInfo));

            byte[] simNumber = new byte[0];
            try
            {
                simNumber = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.SIMNumber));
            }
            catch (DigiDeviceException)
            { }

            byte[] imeiNumber = new byte[0];
            try
            {
                imeiNumber = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.IMEINumber));
            }
            catch (DigiDeviceException)
            { }


            return new MobileNetworkInfo(data, simNumber, imeiNumber);
        }

        private ProxyServer proxyServer;
        public ProxyServer ProxyServer
        {
            get
            {
                if (this.proxyServer == null)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.ProxyServer));
                    this.proxyServer = new ProxyServer(data);
                }
                return this.proxyServer;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.ProxyServer, value.ToBytes()));
                this.proxyServer = value;
            }
        }

        private ServerConfiguration serverConfiguration;
        public ServerConfiguration ServerConfiguration
        {
            get
            {
                if (serverConfiguration == null)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.ServerConfiguration));
                    this.serverConfiguration = new ServerConfiguration(data);
                }
                return this.serverConfiguration;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.ServerConfiguration, value.ToBytes()));
                this.serverConfiguration = value;
            }
        }


        private ServerConfiguration fileForwardingServer;
        public ServerConfiguration FileForwardingServer
        {
            get
            {
                if (this.fileForwardingServer == null)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.FileForwardingServer));
                    this.fileForwardingServer = new ServerConfiguration(data);
                }
                return this.fileForwardingServer;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.FileForwardingServer, value.ToBytes()));
                this.fileForwardingServer = value;
            }
        }


        private WiFiConnections wifiConnections;
        public WiFiConnections WiFiConnections
        {
            get
            {
                if (wifiConnections == null)
                {
                    this.wifiConnections = new WiFiConnections();
                    // Reads up to 16 network slots and stops at the first one with an empty SSID.
                    for (byte index = 0; index < 16; index++)
                    {
                        byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.WiFiConnectionNetwork, index));
                        WiFiConnection wifi = new WiFiConnection(data);
                        if (String.IsNullOrEmpty(wifi.SSID))
                            break;

                        wifiConnections.Add(wifi);
                    }
                }
                return wifiConnections;
            }
            set
            {
                byte index = 0;
                // Writes the given list from slot 0, blanks every remaining slot up to 15 with 194
                // zero bytes, and caches the value.
                foreach (WiFiConnection wifi in value)
                {
                    this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionNetwork, index, wifi.ToBytes()));
                    index++;
                }
                // Clear all remaining records
                for (; index < 16; index++)
                {
                    this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.WiFiConnectionNetwork, index, new Byte[194]));
                }
                this.wifiConnections = value;
            }
        }

        private FileForwarding fileForwarding;
        public FileForwarding FileForwarding
        {
            get
            {
                if (this.fileForwarding == null)
                {
                    byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.FileForwardingInfo));
                    // The info record decides how many parameters exist. Each one is then read by
                    // index and decoded as an IA5 string.
                    this.fileForwarding = new FileForwarding(data);

                    // read all file forwarding parameters
                    for (byte index = 0; index < this.fileForwarding.FileForwardingParameters.Length; index++)
                    {
                        data = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.FileForwardingParameter, index));
                        this.fileForwarding.FileForwardingParameters[index].Value = ByteArray.ToIA5String(data);
                    }
                }
                return this.fileForwarding;
            }
            set
            {
                this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.FileForwardingInfo, value.ToBytes()));

                // write all file forwarding parameters
                for (byte index = 0; index < value.FileForwardingParameters.Length; index++)
                {
                    // Each parameter goes out in a zero-filled 128-byte buffer with its IA5 bytes
                    // at the start.
                    ByteArray ba = new ByteArray(128);
                    ba.SetRange(0, ByteArray.FromIA5String(value.FileForwardingParameters[index].Value));

                    this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.FileForwardingParameter, index, ba.ToBytes()));
                }
                this.fileForwarding = value;
            }
        }

        /// <summary>
        /// The scan allows up to ten minutes. The reply is ASCII lines split on CRLF, each split on
        /// commas: fields 1 and 3 become bytes and field 4 loses its double quotes. Any line that
        /// fails to parse is skipped.
        /// </summary>
        public WiFiScanInfoCollection WiFiScan()
        {
            WiFiScanInfoCollection infoCollection = new WiFiScanInfoCollection();

            this.connection.RequestTimeout = 10 * 60;
            byte[] data = this.connection.ExecuteCommand(Protocol.WiFiScan());
            this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;

            String info = Encoding.ASCII.GetString(data, 0, data.Length);
            String[] lines = info.Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (String line in lines)
            {
                try
                {
                    String[] values = line.Split(',');
                    infoCollection.Add(new WiFiScanInfo
                    (
                        Convert.ToByte(values[1]),
                        Convert.ToByte(values[3]),
                        values[4].Replace(@"""", "")
                    ));
                }
                catch
                { }
            }

            return infoCollection;
        }
        private VUDownloadOptions vuDownloadOptions;
        /// <summary>
        /// Four registers are always read or written. The date-range register is read or written
        /// only when IsFeatureSupported reports VUDownloadDateRange.
        /// </summary>
        public VUDownloadOptions VUDownloadOptions
        {
            get
            {
                if (vuDownloadOptions == null)
                {
                    vuDownloadOptions = new VUDownloadOptions();

                    byte[] data = connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.VUDownloadOptionLatest));
                    vuDownloadOptions.LatestBytes = data;

                    data = connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.VUDownloadOptionAll));
                    vuDownloadOptions.AllBytes = data;

                    data = connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.VUDownloadOptionCustom));
                    vuDownloadOptions.CustomBytes = data;

                    data = connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.VUDownloadOptionSpecial));
                    vuDownloadOptions.Special = data;

                    if (IsFeatureSupported(Feature.VUDownloadDateRange))
                    {
                        data = connection.ExecuteCommand(Protocol.ConfigRead((byte)Register.VUDownloadOptionDates));
                        vuDownloadOptions.DownloadDateRangeBytes = data;

                    }
                }

                return vuDownloadOptions;
            }
            set
            {
                connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.VUDownloadOptionLatest, value.LatestBytes));
                connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.VUDownloadOptionAll, value.AllBytes));
                connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.VUDownloadOptionCustom, value.CustomBytes));
                connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.VUDownloadOptionSpecial, value.Special));

                if (IsFeatureSupported(Feature.VUDownloadDateRange))
                {
                    connection.ExecuteCommand(Protocol.ConfigWrite((byte)Register.VUDownloadOptionDates, value.DownloadDateRangeBytes));
                }
                this.vuDownloadOptions = value;
            }
        }

        /// <summary>
        /// EEPROM functions
        /// </summary>

        public byte[] EEPROMRead(UInt32 address, UInt16 length)
        {
            return new byte[0];
        }

        public void EEPROMWrite(UInt32 address, byte[] data)
        {
        }

        /// <summary>
        /// Features
        /// </summary>
        public bool IsBatteryLow
        {
            get;
            internal set;
        }

        /// <summary>
        /// Maps the first reply byte: 0–4 give 20–100 percent in steps of 20, 5 gives 0, and
        /// anything above 5 gives 100. For example, 2 gives 60.
        /// </summary>
        public int BatteryLevel()
        {
            byte[] data = this.connection.ExecuteCommand(Protocol.BatteryLevel());
            if (data[0] == 5)
            {
                return 0;
            }
            else if (data[0] >= 0 && data[0] < 5)
            {
                return ((data[0] + 1) * 20);
            }
            else
            {
                return 100;
            }
        }


        /// <summary>
        /// Decides from the device type, and for some features a minimum firmware version compared
        /// by major, then minor, ignoring the release letter; for example 2.04 passes a 1.50 check
        /// because 2 &gt; 1. Checks may trigger the identity and firmware reads on first use.
        /// Features not listed return false.
        /// </summary>
        public bool IsFeatureSupported(Feature feature)
        {
            switch (feature)
            {
                case Feature.AutoArchive:
                    return (
                        this.Identity.DeviceType == DeviceTypes.digivu ||
                        this.Identity.DeviceType == DeviceTypes.digivu2 ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                        );

                case Feature.AutoDeleteMode:
                    if (
                        this.Identity.DeviceType == DeviceTypes.digivu ||
                        this.Identity.DeviceType == DeviceTypes.digivu2 ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50) ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                         )
                        return true;
                    else
                        return false;

                case Feature.CurrentStatus:
                    return (
                            this.Identity.DeviceType == DeviceTypes.digidl ||
                            this.Identity.DeviceType == DeviceTypes.digidleex
                        );

                case Feature.DownloadSpeed:
                    if (
                        (this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(1, 4)) ||
                        this.Identity.DeviceType == DeviceTypes.digivu2 ||
                        (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2, 00)) ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                    )
                        return true;
                    else
                        return false;

                case Feature.FirmwareUpgradeable:
                    return true;

                case Feature.IsBatteryPowered:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro2);

                case Feature.Modem:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2, 00));

                case Feature.PowerSave:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro);

                case Feature.Printer:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 51));

                case Feature.SpecialDownloadIncludeActivity:
                    if (this.Identity.DeviceType == DeviceTypes.digivu ||
                        (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50)))
                        return true;
                    else
                        return false;

                case Feature.VUDownloadLog:
                    if (
                        this.Identity.DeviceType == DeviceTypes.digivu ||
                        this.Identity.DeviceType == DeviceTypes.digivu2 ||
                        (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50)) ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                    )
                        return true;
                    else
                        return false;

                case Feature.VUDownloadDateRange:
                    return (this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(2, 04));

                case Feature.VUDownloadSinceLast:
                    if (
                        this.Identity.DeviceType == DeviceTypes.digivu ||
                        (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50))
                    )
                        return true;
                    else
                        return false;

                case Feature.VUDownloadVULast:
                    if (
                        (this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(1, 8)) ||
                        (this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2, 04))
                    )
                        return true;
                    else
                        return false;

                case Feature.UsesTimeZone:
                    return (
                        this.Identity.DeviceType == DeviceTypes.digifobpro || 
                        this.Identity.DeviceType == DeviceTypes.digipostpro
                        );

                case Feature.UsesLocalTimeOffset:
                    return (
                        this.Identity.DeviceType == DeviceTypes.digifob ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                        );

                case Feature.IsMassStorageDevice:
                    return (
                        this.Identity.DeviceType == DeviceTypes.digivu2 ||
                        this.Identity.DeviceType == DeviceTypes.digifobpro2
                        );

                case Feature.UsesClockChip:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro2);

                case Feature.IsMultilingual:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro2);

                case Feature.UsesWiFiAdaptor:
                    return (this.Identity.DeviceType == DeviceTypes.digifobpro2 && this.FirmwareVersion >= new FirmwareVersion(1, 7));
                default:
                    return false;
            }
        }
    }
}
