/*
 * Declares the shared enums and delegate types of the device library. Public delegates give the
 * (sender, args) signatures for device, card-reader, data, file and battery events, while internal
 * delegates carry callbacks that clear, add to, refresh or replace lists and pass raw
 * configuration bytes. Enum members carry explicit numbers, mostly byte- or int-backed, so raw
 * numbers can be cast to and from them. Only the enums marked with FlagsAttribute hold values
 * meant to be OR'd together.
 */
namespace Valnenix.digiDevice
{
    using global::System;

    public delegate void BatteryLowEventHandler(object sender, BatteryLowEventArgs e);
    public delegate void CardReadProgressEventHandler(object sender, CardReadProgressEventArgs e);
    public delegate void CardReaderConnectionEventHandler(object sender, CardReaderConnectionEventArgs e);
    public enum CardReaderType
    {
        digicard = 0,
        PCSC = 1
    }
    /// <summary>
    /// Default is -1 so it stays apart from the real sources 0 to 2, and int backing allows the
    /// negative value.
    /// </summary>
    public enum ClockSource : int
    {
        Default = -1,
        TachographUnit = 0,
        GPS = 1,
        Server = 2,
    }
    public enum ConnectionType
    {
        USBSerialPort = 0,
        USBHid = 1,
    }
    /// <summary>
    /// These are distinct codes, not bits: there is no FlagsAttribute, and Network (0x3) shares a
    /// bit with Modem (0x2).
    /// </summary>
    public enum ConnectivityTypes : int
    {
        Unsupported = 0,
        Modem = 0x2,
        Network = 0x3,
        WiFi = 0x6,
    }
    public delegate void DataEventHandler(object sender, DataEventArgs e);
    public delegate void DeviceChangeEventHandler(object sender, DeviceChangeEventArgs e);
    public delegate void DeviceConnectionEventHandler(object sender, DeviceConnectionEventArgs e);
    /// <summary>
    /// Hex and decimal are mixed; digifobpro2 = 20 is 0x14, between digivu2 (0x13) and digicard2
    /// (0x17). Casting an unlisted code gives an unnamed value, not Unsupported.
    /// </summary>
    public enum DeviceTypes : int
    {
        Unsupported = 0,
        digifobpro = 0x4,
        digivu = 0x5,
        digipostpro = 0x6,
        digidl = 0x8,
        digicard = 0xb,
        iTrack = 0xd,
        digifob = 0xf,
        digidlx = 0x10,
        digidle = 0x11,
        digidleex = 0x12,
        digivu2 = 0x13,
        digifobpro2 = 20,
        digicard2 = 0x17,
    }
    /// <summary>
    /// The list is the return value and a second integer comes back through the out parameter,
    /// which every target must assign.
    /// </summary>
    internal delegate global::System.Collections.Generic.List<DirectoryListItem> DirectoryListItemsRefresh(out int requiresArchiving);
    internal delegate void DownloadLogItemsClear();
    /// <summary>
    /// Success (0x10) and Fail (0x20) are single codes here; this enum has no FlagsAttribute.
    /// </summary>
    public enum DownloadLogStatus : byte
    {
        Unknown = 0,
        Success = (byte)16,
        Fail = (byte)32,
    }
    public enum DownloadSpeed : byte
    {
        Standard = (byte)1,
        Optimised = (byte)2,
    }
    public enum Encryption : byte
    {
        Open = 0,
        WEP_64bit = 1,
        WEP_128bit = 2,
        WPA_TKIP = 3,
        WPA_AES = 4,
        WPA2_TKIP = 5,
        WPA2_AES = 6
    }
    public enum EquipmentType : int
    {
        Reserved = 0,
        DriverCard = 1,
        WorkshopCard = 2,
        ControlCard = 3,
        CompanyCard = 4,
        ManufacturingCard = 5,
        VehicleUnit = 6,
        MotionSensor = 7,
        /// <summary>
        /// -1 lies outside the 0 to 7 range of the real equipment kinds, so it cannot clash with
        /// them.
        /// </summary>
        NotValidated = -1,
    }
    /// <summary>
    /// Bit 0x08 is unused; for example DownloadStandard | InstantUpload gives 0x14.
    /// </summary>
    [FlagsAttribute]
    public enum ExtendedOptions : byte
    {
        DownloadTREP06 = (byte)1,
        DownloadVDOAdditional = (byte)2,
        DownloadStandard = (byte)4,
        InstantUpload = (byte)0x10,
        SuppressAnalysis = (byte)0x20,
        RequireConnection = (byte)0x40,
        DisableCompanyCard = (byte)0x80,
    }
    /// <summary>
    /// These are sequential indexes 0 to 20, not bits: 0x10 to 0x13 are 16 to 19, and
    /// UsesWiFiAdaptor = 20 follows on.
    /// </summary>
    public enum Feature : int
    {
        AutoArchive = 0,
        AutoDeleteMode = 1,
        CurrentStatus = 2,
        DownloadSpeed = 3,
        FirmwareUpgradeable = 4,
        LanguageUpgradeable = 5,
        IsBatteryPowered = 6,
        IsMultilingual = 7,
        Modem = 8,
        PowerSave = 9,
        Printer = 10,
        SpecialDownloadIncludeActivity = 11,
        VUDownloadLog = 12,
        VUDownloadDateRange = 13,
        VUDownloadSinceLast = 14,
        VUDownloadVULast = 15,
        UsesTimeZone = 0x10,
        UsesLocalTimeOffset = 0x11,
        IsMassStorageDevice = 0x12,
        UsesClockChip = 0x13,
        UsesWiFiAdaptor = 20,
    }
    public delegate void FileProgressEventHandler(object sender, FileProgressEventArgs e);
    public enum FileSystem : int
    {
        Unknown = 0,
        Original = 1,
        SD = 2,
    }
    /// <summary>
    /// None and Amber are aliases: Amber equals Both, which is Green | Red = 3. Flashing can be
    /// OR'd on, so Red | Flashing gives 0xA.
    /// </summary>
    [FlagsAttribute]
    public enum LEDColor : int
    {
        Off = 0x0,
        Green = 0x1,
        Red = 0x2,
        Both = 0x3,
        Auto = 0x4,
        None = Off,
        Amber = Both,
        Flashing = 0x8,
        Amber_Green = 0x10,
    }
    internal delegate void LastDownloadItemsAdd(string registration, Valnenix.System.TimeReal lastDownload);
    internal delegate void LastDownloadItemsClear();
    /// <summary>
    /// Any (0xFF) and None (0) sit at the two ends of the byte range, outside the two named makers.
    /// </summary>
    public enum ManufacturerCode : int
    {
        None = 0x0,
        VDO = 0xa1,
        Stoneridge = 0xa2,
        Any = 0xff,
    }
    public enum PassphraseFormat : byte
    {
        ASCII = 0,
        HexString = 1
    }
    /// <summary>
    /// Members are ASCII character codes: 'A' is 0x41 and 'P' is 0x50.
    /// </summary>
    public enum ProxyOptions : byte
    {
        None = (byte)0,
        SOCKS4 = (byte)'A',
        SOCKS5 = (byte)'P',
    }
    public enum RegistrationSource
    {
        Default = -1,
        Manual = 0,
        TachographUnit = 1,
        TPMS = 2,
    }
    public enum SelfTest : int
    {
        WiFiConnection = 0x1,
        ServerConfiguration = 0x2,
        CompanyCardIdentification = 0x3,
        RunAsAuthentication = 0x4,
    }
    public enum SelfTestResult : int
    {
        NotSupported = 0x0,
        Failed = 0x1,
        Success = 0x2,
    }
    internal delegate void SetConfiguration(byte[] data);
    [FlagsAttribute]
    public enum ShowOptions : byte
    {
        ShowTREP06 = (byte)1,
        ShowVDOAdditional = (byte)2,
    }
    public enum SinceLastDefault : byte
    {
        All = (byte)0xff,
        LastNinetyDays = (byte)0,
    }
    /// <summary>
    /// This enum has the same names as SinceLastDefault but with the byte values swapped, so a cast
    /// between the two turns All into LastNinetyDays; convert by name.
    /// </summary>
    public enum SinceLastDefaults : byte
    {
        All = (byte)0,
        LastNinetyDays = (byte)0xff,
    }
    /// <summary>
    /// Members are listed in reverse numeric order: D8 = 1, Kline = 2, CANC = 3.
    /// </summary>
    public enum TachographSource : int
    {
        Off = 0,
        CANC = 0x3,
        Kline = 0x2,
        D8 = 0x1,
    }
    internal delegate void WiFiAccessPointsClear();
    internal delegate void WiFiAccessPointsInsertAt(byte position);
    /// <summary>
    /// A byte position limits the index to 0 to 255.
    /// </summary>
    internal delegate void WiFiAccessPointsReplace(byte position, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy);

    /// <summary>
    /// All four flags together give 0x0F.
    /// </summary>
    [FlagsAttribute]
    public enum AnalysisIncludes : byte
    {
        Infringements = (byte)1,
        Summaries = (byte)2,
        Information = (byte)4,
        Latest = (byte)8,
    }
    // Configuration sections of the device (Protocol.ConfigSections, Protocol.IndexedSections).
    internal enum Register : byte
    {
        /// <summary>
        /// Codes come in groups: 0x10 to 0x14, 0x20 to 0x22, 0x40 to 0x43 plus 0x4F, and 0x70 to
        /// 0x77, where 0x75 is absent.
        /// </summary>
        DeviceIdentity = 0x01,
        DeviceConfiguration = 0x02,
        DeviceStatus = 0x03,
        Languages = 0x06,
        VUDownloadOptionLatest = 0x10,
        VUDownloadOptionAll = 0x11,
        VUDownloadOptionCustom = 0x12,
        VUDownloadOptionSpecial = 0x13,
        VUDownloadOptionDates = 0x14,
        FileForwardingInfo = 0x20,
        FileForwardingParameter = 0x21,
        FileForwardingServer = 0x22, // not among Protocol's sections: the next one after file forwarding
        ServerConfiguration = 0x40,
        GlobalLANIP = 0x41,
        MobileNetwork = 0x42,
        MobileNetworkPreferred = 0x43,
        ProxyServer = 0x4F,
        MobileNetworkInfo = 0x70,
        WiFiConnectionServer = 0x71,
        WiFiConnectionLANIP = 0x72,
        WiFiConnectionProxyServer = 0x73,
        WiFiConnectionNetwork = 0x74,
        SIMNumber = 0x76,
        IMEINumber = 0x77,
    }
    internal enum DeviceStatusInfo : byte
    {
        Device = 0x00,
    }
    /// <summary>
    /// Inside the Feature enum the name AutoDeleteMode means the member (value 1), not this type.
    /// </summary>
    public enum AutoDeleteMode : byte
    {
        Oldest = (byte)0,
        Archived = (byte)1,
        Off = (byte)2,
    }
}
