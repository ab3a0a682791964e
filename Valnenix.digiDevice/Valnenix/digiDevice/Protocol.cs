/*
 * Turns each device operation into a complete byte packet ready to be written to the connection.
 * Every public static method picks a command byte from Instructions and lays out its arguments as
 * the data bytes. It then hands both to Instruction, which adds the 0x55 header, a two-byte data
 * length and a trailing one-byte additive checksum. No method here sends or waits for anything,
 * and no state is kept between calls, so the methods can be called in any order.
 * Packet.CheckChecksum applies the same sum to packets coming back. The constant classes at the
 * end hold the command bytes, config section numbers, memory geometry and byte offsets that
 * callers use to build and read these packets.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
  /// <summary>
  /// Internal protocol commands.
  /// </summary>
  internal class Protocol
  {
    #region Commands
    /// <summary>
    /// Acknowledge
    /// </summary>
    /// <returns></returns>
    public static byte[] Acknowledge()
    {
      // Sends Ask with no data, giving the five-byte packet 55 AA 00 00 FF. The checksum is 0x55 +
      // 0xAA = 0xFF, and the zero length bytes add nothing to it.
      return new Instruction(Instructions.Acknowledge.Ask).ToBytes();
    }

    /// <summary>
    /// Read config section
    /// </summary>
    /// <param name="section">Section identifier</param>
    /// <returns></returns>
    public static byte[] ConfigRead(byte section)
    {
      // A one-byte payload asks for a whole section. The overload below uses the same Read command
      // with an extra index byte, so the length field (1 or 2) is all that tells the two requests
      // apart.
      return new Instruction(Instructions.Config.Read, new byte[] { section }).ToBytes();
    }

    /// <summary>
    /// Read config section item
    /// </summary>
    /// <param name="section">Section identifier</param>
    /// <param name="index">Index identifier</param>
    /// <returns></returns>
    public static byte[] ConfigRead(byte section, byte index)
    {
      // The section and item index become a two-byte payload, so the length field is 2 instead of
      // 1.
      return new Instruction(Instructions.Config.Read, new byte[] { section, index }).ToBytes();
    }

    /// <summary>
    /// Write to config.
    /// </summary>
    /// <param name="section">Section to write to</param>
    /// <param name="data">Data to write</param>
    /// <returns></returns>
    public static byte[] ConfigWrite(byte section, byte[] data)
    {
      // The section byte goes in front of the caller's data, so the payload is one byte longer
      // than data. For example, section 0x40 with data {0x01, 0x02} gives payload {0x40, 0x01,
      // 0x02} and a length of 3. A null data array throws here at data.Length.
      byte[] result = new byte[data.Length + 1];
      result[0] = section;
      Array.Copy(data, 0, result, 1, data.Length);
      return new Instruction(Instructions.Config.Write, result).ToBytes();
    }

    /// <summary>
    /// Write to config
    /// </summary>
    /// <param name="section">Section to write to</param>
    /// <param name="index">Index to write to</param>
    /// <param name="data">Data to write</param>
    /// <returns></returns>
    public static byte[] ConfigWrite(byte section, byte index, byte[] data)
    {
      // Two prefix bytes, section then index, come before the data, which is copied from offset 2.
      // The payload is therefore data.Length + 2 bytes.
      byte[] result = new byte[data.Length + 2];
      result[0] = section;
      result[1] = index;
      Array.Copy(data, 0, result, 2, data.Length);
      return new Instruction(Instructions.Config.Write, result).ToBytes();
    }

    /// <summary>
    /// Write firmware to the device
    /// </summary>
    /// <param name="data">Firmware file bytes</param>
    public static byte[] WriteFirmware(byte[] data)
    {
      // The firmware file bytes are the whole payload, with no prefix. Any size limit comes from
      // the 16-bit length field written by Instruction.
      return new Instruction(Instructions.Config.WriteFirmware, data).ToBytes();
    }

    /// <summary>
    /// Make the tachograph display a message
    /// </summary>
    /// <param name="x1">column start</param>
    /// <param name="y1">row start</param>
    /// <param name="x2">column end</param>
    /// <param name="y2">row end</param>
    /// <param name="text"></param>
    public static byte[] Message(byte x1, byte y1, byte x2, byte y2, string text)
    {
      // The payload is the four display coordinates, a zero byte, the text in IA5 form and a
      // closing zero byte. It is therefore always six bytes longer than the encoded text.
      byte[] m = new byte[] { x1, y1, x2, y2, 0 };
      byte[] x = ByteArray.FromIA5String(text);
      byte[] e = new byte[] { 0 };
      return new Instruction(Instructions.Device.Message, ByteArray.Concat(m, x, e)).ToBytes();
    }

    /// <summary>
    /// Make the tachograph display a popup message
    /// </summary>
    /// <param name="codepage"></param>
    /// <param name="text"></param>
    public static byte[] ShowPopup(int codepage, string text)
    {
      // The text is encoded with the encoding TachographEncoding returns for this code page. The
      // code page number goes in front as one byte, so both travel together in one packet. The
      // byte cast keeps only the low 8 bits of codepage.
      global::System.Text.Encoding encoding = TachographEncoding.GetEncoding(codepage);
      byte[] c = new byte[] { (byte)codepage };
      byte[] t = encoding.GetBytes(text);
      return new Instruction(Instructions.Device.Popup, ByteArray.Concat(c, t)).ToBytes();
    }

    /// <summary>
    /// Get UTC date from tachograph
    /// </summary>
    public static byte[] UTCDate()
    {
      // Without data this packet reads the date. The overload below uses the same UTCDate command
      // with the date bytes as data, so an empty payload is what marks this as a read.
      return new Instruction(Instructions.Device.UTCDate).ToBytes();
    }

    /// <summary>
    /// Set UTC date
    /// </summary>
    /// <param name="date"></param>
    public static byte[] UTCDate(TimeReal date)
    {
      // The date is encoded by ByteArray.FromTimeReal and sent as the whole payload.
      return new Instruction(Instructions.Device.UTCDate, ByteArray.FromTimeReal(date)).ToBytes();
    }

    /// <summary>
    /// Get battery level
    /// </summary>
    public static byte[] BatteryLevel()
    {
      return new Instruction(Instructions.Device.BatteryLevel).ToBytes();
    }

    /// <summary>
    /// Begin firmware backup
    /// </summary>
    public static byte[] Backup()
    {
      return new Instruction(Instructions.Config.BackupFirmware).ToBytes();
    }

    /// <summary>
    /// Begin firmware restore
    /// </summary>
    public static byte[] Restore()
    {
      return new Instruction(Instructions.Config.RestoreFirmware).ToBytes();
    }

    /// <summary>
    /// Begin firmware restore
    /// </summary>
    /// <param name="fileID">Part of firmware to restore</param>
    public static byte[] Restore(byte fileID)
    {
      // This uses the same RestoreFirmware command as the parameterless Restore, with the file ID
      // as a one-byte payload to pick the part.
      return new Instruction(Instructions.Config.RestoreFirmware, new byte[] { fileID }).ToBytes();
    }

    /// <summary>
    /// Delete all analysis files on the original file system
    /// </summary>
    public static byte[] OriginalDeleteAllFiles()
    {
      // The payload is always the three ASCII bytes 'Y', 'E', 'S'. SDDeleteAllFiles sends the same
      // three bytes under its own command.
      return new Instruction(Instructions.OriginalFileSystem.DeleteAll, new byte[] { (byte)'Y', (byte)'E', (byte)'S' }).ToBytes();
    }

    /// <summary>
    /// Delete the specified file
    /// </summary>
    /// <param name="fileID"></param>
    public static byte[] OriginalDeleteFile(byte fileID)
    {
      // Original file system IDs are single bytes, so at most 256 IDs can be named. The SD
      // commands use two-byte IDs instead.
      return new Instruction(Instructions.OriginalFileSystem.Delete, new byte[] { fileID }).ToBytes();
    }

    /// <summary>
    /// Get original file system analysis file directory
    /// </summary>
    public static byte[] OriginalFileDirectory()
    {
      return new Instruction(Instructions.OriginalFileSystem.Directory).ToBytes();
    }

    /// <summary>
    /// Get original file system file information
    /// </summary>
    /// <param name="fileID"></param>
    public static byte[] OriginalFileInfo(byte fileID)
    {
      return new Instruction(Instructions.OriginalFileSystem.Info, new byte[] { fileID }).ToBytes();
    }

    /// <summary>
    /// Set original file system file status
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="status"></param>
    public static byte[] OriginalFileStatus(byte fileID, Files.Status status)
    {
      // The two-byte payload is the file ID, then the Files.Status value cast to a byte. The
      // enum's underlying numbers are what go on the wire.
      return new Instruction(Instructions.OriginalFileSystem.Status, new byte[] { fileID, (byte)status }).ToBytes();
    }

    /// <summary>
    /// Get original file system file blocks
    /// </summary>
    /// <param name="fileID"></param>
    public static byte[] OriginalFileBlocks(byte fileID)
    {
      return new Instruction(Instructions.OriginalFileSystem.BlocksUsed, new byte[] { fileID }).ToBytes();
    }

    /// <summary>
    /// Make file
    /// </summary>
    /// <param name="type"></param>
    /// <param name="length"></param>
    /// <param name="name"></param>
    public static byte[] OriginalFileCreate(Files.Types type, int length, byte[] name)
    {
      // C1B and V1B files get 0x10 as their first data byte, and every other type gets 0x30. The
      // rest of the payload is the same for all types: the length as three bytes from FromUInt24,
      // then the name bytes as given.
      switch (type)
      {
        case Files.Types.C1B:
        case Files.Types.V1B:
          // A negative length becomes a large uint in this unchecked cast before FromUInt24
          // receives it.
          return new Instruction(Instructions.OriginalFileSystem.Create, ByteArray.Concat(new byte[] { 0x10 }, ByteArray.FromUInt24((uint)length), name)).ToBytes();
        default:
          return new Instruction(Instructions.OriginalFileSystem.Create, ByteArray.Concat(new byte[] { 0x30 }, ByteArray.FromUInt24((uint)length), name)).ToBytes();
      }
    }

    /// <summary>
    /// Read original file page
    /// </summary>
    /// <param name="block"></param>
    /// <param name="page"></param>
    public static byte[] OriginalFileRead(byte block, byte page)
    {
      // Block and page are one byte each, so a read request always has a two-byte payload. Page
      // size and pages per block are in Memory.
      return new Instruction(Instructions.OriginalFileSystem.Read, new byte[] { block, page }).ToBytes();
    }

    /// <summary>
    /// Write original file page
    /// </summary>
    /// <param name="block"></param>
    /// <param name="page"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] OriginalFileWrite(byte block, byte page, byte[] data)
    {
      // The block and page bytes come before the page data. The data is sent as given, with no
      // padding to OriginalPageSize.
      return new Instruction(Instructions.OriginalFileSystem.Write, ByteArray.Concat(new byte[] { block, page }, data)).ToBytes();
    }

    /// <summary>
    /// Set original file type
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="type"></param>
    public static byte[] OriginalFileType(byte fileID, Files.Types type)
    {
      // The payload is the file ID followed by the Files.Types value cast to one byte.
      return new Instruction(Instructions.OriginalFileSystem.Type, new byte[] { fileID, (byte)type }).ToBytes();
    }

    /// <summary>
    /// Get free blocks on original file system
    /// </summary>
    /// <returns></returns>
    public static byte[] OriginalFreeBlocks()
    {
      return new Instruction(Instructions.OriginalFileSystem.FreeBlocks).ToBytes();
    }

    /// <summary>
    /// Delete all files from micro SD card
    /// </summary>
    public static byte[] SDDeleteAllFiles()
    {
      // Sends the same 'Y', 'E', 'S' payload as OriginalDeleteAllFiles, with the SD DeleteAll
      // command byte.
      return new Instruction(Instructions.SDFileSystem.DeleteAll, new byte[] { (byte)'Y', (byte)'E', (byte)'S' }).ToBytes();
    }

    /// <summary>
    /// Delete file from micro SD card
    /// </summary>
    /// <param name="fileID"></param>
    public static byte[] SDDeleteFile(ushort fileID)
    {
      // SD file IDs are two bytes from FromUInt16, unlike the one-byte IDs of the original file
      // system.
      return new Instruction(Instructions.SDFileSystem.Delete, ByteArray.FromUInt16(fileID)).ToBytes();
    }

    /// <summary>
    /// Set file archived status
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="archived"></param>
    public static byte[] SDFileArchived(ushort fileID, Bit archived)
    {
      // The payload is the two-byte file ID followed by the Bit value cast to one byte.
      return new Instruction(Instructions.SDFileSystem.Status, ByteArray.Concat(ByteArray.FromUInt16(fileID), new byte[] { (byte)archived })).ToBytes();
    }

    /// <summary>
    /// Get number of free blocks on micro SD file system
    /// </summary>
    /// <returns></returns>
    public static byte[] SDFreeBlocks()
    {
      return new Instruction(Instructions.SDFileSystem.FreeBlocks).ToBytes();
    }

    /// <summary>
    /// Get SD file system files directory
    /// </summary>
    public static byte[] SDFileDirectory(ushort index)
    {
      // The two-byte index is the whole payload. SDUnarchivedFiles sends the same command with one
      // more byte.
      return new Instruction(Instructions.SDFileSystem.Directory, ByteArray.FromUInt16(index)).ToBytes();
    }

    /// <summary>
    /// Get SD file system unarchived files directory
    /// </summary>
    public static byte[] SDUnarchivedFiles(ushort index)
    {
      // This differs from SDFileDirectory only by the trailing 0x01 byte, which makes the payload
      // three bytes instead of two.
      return new Instruction(Instructions.SDFileSystem.Directory, ByteArray.Concat(ByteArray.FromUInt16(index), new byte[] { 0x01 })).ToBytes();
    }

    /// <summary>
    /// Make file on micro SD card
    /// </summary>
    /// <param name="length"></param>
    /// <param name="name"></param>
    public static byte[] SDFileCreate(int length, byte[] name)
    {
      // Unlike OriginalFileCreate, there is no type argument. The first data byte is always 0x10,
      // followed by the three-byte length and the name.
      return new Instruction(Instructions.SDFileSystem.Create, ByteArray.Concat(new byte[] { 0x10 }, ByteArray.FromUInt24((uint)length), name)).ToBytes();
    }

    /// <summary>
    /// Read page from SD file system file
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="page"></param>
    public static byte[] SDFileRead(ushort fileID, ushort page)
    {
      // The payload is four bytes: the two-byte file ID, then the two-byte page number. The page
      // field can name 65536 pages, which at an SDPageSize of 512 bytes covers 33,554,432 bytes.
      return new Instruction(Instructions.SDFileSystem.Read, ByteArray.Concat(ByteArray.FromUInt16(fileID), ByteArray.FromUInt16(page))).ToBytes();
    }

    /// <summary>
    /// Write page to SD file system file
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="page"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] SDFileWrite(ushort fileID, ushort page, byte[] data)
    {
      // The page data follows the four bytes of file ID and page number, unchanged and unpadded.
      return new Instruction(Instructions.SDFileSystem.Write, ByteArray.Concat(ByteArray.FromUInt16(fileID), ByteArray.FromUInt16(page), data)).ToBytes();
    }

    /// <summary>
    /// Set SD file type
    /// </summary>
    /// <param name="fileID"></param>
    /// <param name="type"></param>
    public static byte[] SDFileType(ushort fileID, Files.Types type)
    {
      // The payload is the two-byte file ID followed by the Files.Types value cast to one byte.
      return new Instruction(Instructions.SDFileSystem.Type, ByteArray.Concat(ByteArray.FromUInt16(fileID), new byte[] { (byte)type })).ToBytes();
    }

    /// <summary>
    /// Read EEPROM memory
    /// </summary>
    /// <param name="address"></param>
    /// <param name="length"></param>
    public static byte[] EEPROMRead(uint address, ushort length)
    {
      // The address goes out as three bytes from FromUInt24, followed by the read length as two
      // bytes, for a five-byte payload.
      return new Instruction(Instructions.EEPROM.Read, ByteArray.Concat(ByteArray.FromUInt24(address), ByteArray.FromUInt16(length))).ToBytes();
    }

    /// <summary>
    /// Write EEPROM memory
    /// </summary>
    /// <param name="address"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] EEPROMWrite(uint address, byte[] data)
    {
      // The three-byte address comes first, then the bytes to write. The number of bytes written
      // is implied by the length field rather than sent separately.
      return new Instruction(Instructions.EEPROM.Write, ByteArray.Concat(ByteArray.FromUInt24(address), data)).ToBytes();
    }

    /// <summary>
    /// Change baud rate
    /// </summary>
    /// <param name="baudRate"></param>
    public static byte[] ChangeBaudRate(ushort baudRate)
    {
      // The baud rate argument is sent unchanged as the two-byte payload.
      return new Instruction(Instructions.Device.BaudChange, ByteArray.FromUInt16(baudRate)).ToBytes();
    }

    /// <summary>
    /// Get tachograph current status
    /// </summary>
    /// <param name="index"></param>
    public static byte[] CurrentStatus(byte index)
    {
      // The status index is the only data byte.
      return new Instruction(Instructions.Device.CurrentStatus, new byte[] { index }).ToBytes();
    }

    /// <summary>
    /// Begin configuration
    /// </summary>
    public static byte[] BeginConfiguration()
    {
      // BeginConfiguration and EndConfiguration carry no data and differ only in their command
      // byte.
      return new Instruction(Instructions.Device.BeginConfiguration).ToBytes();
    }

    /// <summary>
    /// End configuration
    /// </summary>
    public static byte[] EndConfiguration()
    {
      return new Instruction(Instructions.Device.EndConfiguration).ToBytes();
    }

    /// <summary>
    /// Reboot
    /// </summary>
    public static byte[] Reboot()
    {
      return new Instruction(Instructions.Device.Reboot).ToBytes();
    }

    /// <summary>
    /// Get firmware version
    /// </summary>
    public static byte[] FirmwareVersion()
    {
      return new Instruction(Instructions.Device.FirmwareVersion).ToBytes();
    }

    /// <summary>
    /// Get the specified language
    /// </summary>
    /// <param name="index"></param>
    public static byte[] Languages(byte index)
    {
      // The language index is the only data byte.
      return new Instruction(Instructions.Config.Languages, new byte[] { index }).ToBytes();
    }

    /// <summary>
    /// Get the download logs on the original file system
    /// </summary>
    public static byte[] OriginalDownloadLogDirectory(byte block)
    {
      // Original and SD download log requests share the DownloadLog.Read command. Here the block
      // is one byte, while in SDDownloadLogDirectory it is two, so the length field (1 or 2)
      // separates them.
      return new Instruction(Instructions.DownloadLog.Read, new byte[] { block }).ToBytes();
    }

    /// <summary>
    /// Get the download logs on the micro SD file system
    /// </summary>
    public static byte[] SDDownloadLogDirectory(ushort block)
    {
      return new Instruction(Instructions.DownloadLog.Read, ByteArray.FromUInt16(block)).ToBytes();
    }

    /// <summary>
    /// Clear original download logs
    /// </summary>
    public static byte[] DownloadLogClear()
    {
      return new Instruction(Instructions.DownloadLog.Clear).ToBytes();
    }

    /// <summary>
    /// Get the number of last downloads.
    /// </summary>
    public static byte[] LastDownloadsCount()
    {
      return new Instruction(Instructions.LastDownloads.Count).ToBytes();
    }

    /// <summary>
    /// Read the last downloads list.
    /// </summary>
    /// <param name="index">The index in last downloads list.</param>
    public static byte[] LastDownloadsRead(ushort index)
    {
      // The list index is sent as two bytes, the same width as the SD file IDs.
      return new Instruction(Instructions.LastDownloads.Read, ByteArray.FromUInt16(index)).ToBytes();
    }

    /// <summary>
    /// Add entry to last downloads list.
    /// </summary>
    /// <param name="registration">Vehicle registration</param>
    /// <param name="downloadDate">Download date</param>
    public static byte[] LastDownloadsAdd(string registration, TimeReal downloadDate)
    {
      // The payload is a fixed 18 bytes. The registration is placed from offset 0 and the date
      // from offset 14, so the registration has bytes 0 to 13, at most 14 characters.
      ByteArray buffer = new ByteArray(18);
      // ISO-8859-1 gives exactly one byte per character. Characters outside that set are replaced
      // by the encoding's default fallback, '?'.
      global::System.Text.Encoding encoding = global::System.Text.Encoding.GetEncoding("iso-8859-1");
      buffer.SetRange(0, encoding.GetBytes(registration));
      buffer.SetRange(14, ByteArray.FromTimeReal(downloadDate));
      return new Instruction(Instructions.LastDownloads.Add, buffer.ToBytes()).ToBytes();
    }

    /// <summary>
    /// Clear last downloads list.
    /// </summary>
    public static byte[] LastDownloadsClear()
    {
      return new Instruction(Instructions.LastDownloads.Clear).ToBytes();
    }

    /// <summary>
    /// Start WiFi Scan
    /// </summary>
    public static byte[] WiFiScan()
    {
      return new Instruction(Instructions.Device.WiFiScan).ToBytes();
    }

    /// <summary>
    /// Set time out for requests to card.
    /// </summary>
    /// <param name="timeout">Number of milliseconds before a request to the card times out</param>
    /// <returns></returns>
    public static byte[] CardRequestTimeout(ushort timeout)
    {
      // The timeout is in milliseconds as a two-byte value, so the longest timeout that can be
      // sent is 65535 ms.
      return new Instruction(Instructions.Card.RequestTimeout, ByteArray.FromUInt16(timeout)).ToBytes();
    }

    /// <summary>
    /// Reset card
    /// </summary>
    public static byte[] CardReset()
    {
      return new Instruction(Instructions.Card.Reset).ToBytes();
    }

    /// <summary>
    /// Send command to card
    /// </summary>
    /// <param name="data">The data to send to the card</param>
    /// <returns></returns>
    public static byte[] CardCommand(byte[] data)
    {
      // The caller's bytes are forwarded unchanged as the payload. Nothing here checks or wraps
      // them.
      return new Instruction(Instructions.Card.Command, data).ToBytes();
    }

    /// <summary>
    /// Sense whether card inserted in reader
    /// </summary>
    /// <returns></returns>
    public static byte[] IsCardInserted()
    {
      return new Instruction(Instructions.Card.IsCardInserted).ToBytes();
    }

    /// <summary>
    /// Set status LED colour
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static byte[] LEDColor(digiDevice.LEDColor color)
    {
      // The LEDColor enum value is cast to a single data byte.
      return new Instruction(Instructions.Card.LEDColor, new byte[] { (byte)color }).ToBytes();
    }

    /// <summary>
    /// Perform a factory self test
    /// </summary>
    public static byte[] SelfTest(digiDevice.SelfTest test)
    {
      // The SelfTest enum value is cast to a single data byte.
      return new Instruction(Instructions.Device.SelfTest, new byte[] { (byte)test }).ToBytes();
    }
    #endregion

    #region Internal classes
    /// <summary>
    /// A complete instruction from computer to device.
    /// </summary>
    private sealed class Instruction
    {
      /// <summary>
      /// Holds the finished packet bytes. The field is set once in a constructor and never changed
      /// afterwards.
      /// </summary>
      private byte[] instruction;

      /// <summary>
      /// Create an instruction packet.
      /// </summary>
      /// <param name="command">Command</param>
      public Instruction(byte command)
      {
        // The five bytes are the header, the command, two zero length bytes and a checksum slot.
        // The slot is still 0 when GetChecksum runs, so the checksum is the sum of the first four
        // bytes only.
        instruction = new byte[] { Packet.Header, command, 0x00, 0x00, 0x00 };
        instruction[instruction.Length - 1] = Packet.GetChecksum(instruction);
      }

      /// <summary>
      /// Create an instruction packet.
      /// </summary>
      /// <param name="command">Command</param>
      public Instruction(byte command, byte[] data)
      {
        // The length field counts data bytes only, not the header, command, length or checksum.
        // The ushort cast keeps only the low 16 bits, so data of 65536 bytes or more gives a
        // length field that no longer matches the data.
        byte[] length = ByteArray.FromUInt16((ushort)(data.Length));
        // The packet is 4 bytes of header, command and length, then the data, then 1 checksum
        // byte. For example, ConfigRead(0x01) gives 6 bytes: 55 CA, the two length bytes (one 00,
        // one 01, in FromUInt16's order), 01 and a checksum of 0x21. The checksum comes from 0x55
        // + 0xCA + 0x01 + 0x01 = 289, and 289 mod 256 = 33.
        instruction = new byte[4 + data.Length + 1];
        instruction[0] = Packet.Header;
        instruction[1] = command;
        length.CopyTo(instruction, 2);
        data.CopyTo(instruction, 4);
        // As in the short constructor, the last byte is still 0 when summed, so it does not count
        // toward its own value.
        instruction[instruction.Length - 1] = Packet.GetChecksum(instruction);
      }

      /// <summary>
      /// Convert the instruction to bytes.
      /// </summary>
      /// <returns></returns>
      public byte[] ToBytes()
      {
        // Returns the internal array itself rather than a copy. Each Protocol method builds a new
        // Instruction, so every call still yields its own array.
        return instruction;
      }
    }

    /// <summary>
    /// A packet to or from the device.
    /// </summary>
    internal static class Packet
    {
      /// <summary>
      /// The header for any packet. Always 0x55.
      /// </summary>
      public const byte Header = 0x55;

      /// <summary>
      /// Calculate checksum for the specified buffer.
      /// </summary>
      /// <param name="buffer"></param>
      /// <returns></returns>
      public static byte GetChecksum(byte[] buffer)
      {
        // Adds every byte and keeps the sum modulo 256 at each step, which equals the low byte of
        // the full sum. For example, 0x55 + 0xAA + 0x10 = 0x10F gives 0x0F. An empty buffer gives
        // 0.
        int result = 0;
        foreach (byte b in buffer)
        {
          result = (result + b) % 256;
        }
        return (byte)result;
      }

      /// <summary>
      /// Recomputes the checksum over every byte but the last and compares it with the last byte,
      /// matching how Instruction builds packets. The packet must hold at least one byte: an empty
      /// array leads to new byte[-1], which throws OverflowException.
      /// </summary>
      public static bool CheckChecksum(byte[] packet)
      {
        var rx = new byte[packet.Length - 1];
        Array.Copy(packet, rx, packet.Length - 1);

        return packet[packet.Length - 1] == GetChecksum(rx);
      }

    }

    /// <summary>
    /// The sections of the device config that can be read or written.
    /// </summary>
    internal static class ConfigSections
    {
      /// <summary>
      /// Contains serial number etc.
      /// </summary>
      public const byte DeviceIdentity = 0x01;

      /// <summary>
      /// The device's main configuration. Read only.
      /// </summary>
      public const byte DeviceConfiguration = 0x02;

      /// <summary>
      /// Device status information. Read only.
      /// </summary>
      public const byte DeviceStatus = 0x03;

      /// <summary>
      /// Available languages.
      /// </summary>
      public const byte DeviceLanguages = 0x05;

      /// <summary>
      /// Language versions
      /// </summary>
      public const byte LanguagesVersion = 0x06;

      /// <summary>
      /// VU data settings. Latest data only.
      /// </summary>
      public const byte VULatest = 0x10;

      /// <summary>
      /// VU data settings. All data since last download.
      /// </summary>
      public const byte VUAll = 0x11;

      /// <summary>
      /// VU data settings. Custom data range.
      /// </summary>
      public const byte VUCustom = 0x12;

      /// <summary>
      /// VU data settings. Special data settings.
      /// </summary>
      public const byte VUSpecial = 0x13;

      /// <summary>
      /// VU data settings. Download date range.
      /// </summary>
      public const byte VUDownloadDateRange = 0x14;

      /// <summary>
      /// File forwarding settings.
      /// </summary>
      public const byte FileForwarding = 0x20;

      /// <summary>
      /// File forwarding settings parameters.
      /// </summary>
      public const byte FileForwardingParamValues = 0x21;

      /// <summary>
      /// Server connection configuration.
      /// </summary>
      public const byte ServerConfiguration = 0x40;

      /// <summary>
      /// LAN connection configuration.
      /// </summary>
      public const byte LANConnection = 0x41;

      /// <summary>
      /// Modem configuration.
      /// </summary>
      public const byte Modem = 0x42;

      /// <summary>
      /// Mobile network settings.
      /// </summary>
      public const byte MobileNetworks = 0x43;

      /// <summary>
      /// Proxy server configuration.
      /// </summary>
      public const byte ProxyServer = 0x4F;

      /// <summary>
      /// WiFi configuration.
      /// </summary>
      public const byte Wifi = 0x50;

      /// <summary>
      /// Mobile network info. Read only.
      /// </summary>
      public const byte MobileNetworkInfo = 0x70;

      /// <summary>
      /// SIM number in ASCII. Read only.
      /// </summary>
      public const byte SIMNumber = 0x76;

      /// <summary>
      /// IMEI number in ASCII. Read only.
      /// </summary>
      public const byte IMEINumber = 0x77;

      /// <summary>
      /// Company card identification.
      /// </summary>
      public const byte CompanyCardIdentification = 0x7C;

      /// <summary>
      /// Clear all settings and perform a factory reset.
      /// </summary>
      public const byte FactoryReset = 0xFF;
    }

    /// <summary>
    /// Holds further section bytes, 0x71 to 0x74, kept apart from ConfigSections. None of these
    /// values is used by a ConfigSections constant.
    /// </summary>
    internal static class IndexedSections
    {
      public const byte WiFi = 0x74;
      public const byte LAN = 0x72;
      public const byte Server = 0x71;
      public const byte Proxy = 0x73;
    }

    /// <summary>
    /// Device instructions.
    /// </summary>
    internal static class Instructions
    {
      /// <summary>
      /// Instructions in reply to a command.
      /// </summary>
      public static class Acknowledge
      {
        /// <summary>
        /// OK.
        /// </summary>
        public const byte OK = 0xA0;

        /// <summary>
        /// Device asking if computer wishes to communicate.
        /// </summary>
        public const byte Ask = 0xAA;

        /// <summary>
        /// The device is nearly out of power.
        /// </summary>
        public const byte BatteryLow = 0xAB;

        /// <summary>
        /// Message to/from device was corrupt.
        /// </summary>
        public const byte ChecksumFailure = 0xAC;

        /// <summary>
        /// Error.
        /// </summary>
        public const byte Error = 0xAE;

        /// <summary>
        /// General failure.
        /// </summary>
        public const byte Failure = 0xAF;
      }

      /// <summary>
      /// Card instructions.
      /// </summary>
      public static class Card
      {
        /// <summary>
        /// Reset card
        /// </summary>
        public const byte Reset = 0x40;

        /// <summary>
        /// New timeout for requests to card.
        /// </summary>
        public const byte RequestTimeout = 0x4A;

        /// <summary>
        /// API command to card.
        /// </summary>
        public const byte Command = 0x4C;

        /// <summary>
        /// Sense whether card inserted.
        /// </summary>
        public const byte IsCardInserted = 0x47;

        /// <summary>
        /// Change status LED colour
        /// </summary>
        public const byte LEDColor = 0x49;
      }

      /// <summary>
      /// Reader configuration.
      /// </summary>
      public static class Config
      {
        /// <summary>
        /// Read section
        /// </summary>
        public const byte Read = 0xCA;

        /// <summary>
        /// Write to section
        /// </summary>
        public const byte Write = 0xCC;

        /// <summary>
        /// Begin firmware backup.
        /// </summary>
        public const byte BackupFirmware = 0xCB;

        /// <summary>
        /// Write firmware.
        /// </summary>
        public const byte WriteFirmware = 0xCD;

        /// <summary>
        /// Begin firmware restore.
        /// </summary>
        public const byte RestoreFirmware = 0xCF;

        /// <summary>
        /// Langauges file
        /// </summary>
        public const byte Languages = 0xC1;
      }

      /// <summary>
      /// Instructions to/from device configuration.
      /// </summary>
      public static class Device
      {
        /// <summary>
        /// Begin section configuration.
        /// </summary>
        public const byte BeginConfiguration = 0x50;

        /// <summary>
        /// End section configuration.
        /// </summary>
        public const byte EndConfiguration = 0x51;

        /// <summary>
        /// Stard wifi scan.
        /// </summary>
        public const byte WiFiScan = 0x52;

        /// <summary>
        /// Run self test.
        /// </summary>
        public const byte SelfTest = 0x52;

        /// <summary>
        /// Get current status
        /// </summary>
        public const byte CurrentStatus = 0x5C;

        /// <summary>
        /// Reboot.
        /// </summary>
        public const byte Reboot = 0xD5;

        /// <summary>
        /// Get firmware version.
        /// </summary>
        public const byte FirmwareVersion = 0xD0;

        /// <summary>
        /// Display message on tacho
        /// </summary>
        public const byte Message = 0xDC;

        /// <summary>
        /// Change baud rate
        /// </summary>
        public const byte BaudChange = 0xBC;

        /// <summary>
        /// Get battery level
        /// </summary>
        public const byte BatteryLevel = 0xBA;

        /// <summary>
        /// Get or set UTC time
        /// </summary>
        public const byte UTCDate = 0xDA;

        /// <summary>
        /// Display a popup message on the tacho
        /// </summary>
        public const byte Popup = 0xDF;
      }

      /// <summary>
      /// Vehicle downlaod log instructions.
      /// </summary>
      public static class DownloadLog
      {
        /// <summary>
        /// Read vehicle download log.
        /// </summary>
        public const byte Read = 0x7A;

        /// <summary>
        /// Delete all vehicle download log entries.
        /// </summary>
        public const byte Clear = 0x7C;
      }

      /// <summary>
      /// Instructions to and from the device's EEPROM memory.
      /// </summary>
      public static class EEPROM
      {
        /// <summary>
        /// Read EEPROM.
        /// </summary>
        public const byte Read = 0xEA;

        /// <summary>
        /// Write EEPROM.
        /// </summary>
        public const byte Write = 0xEC;
      }

      /// <summary>
      /// Operations on groups.
      /// </summary>
      public static class Groups
      {
        /// <summary>
        /// Acknowledge receipt of group communication by member.
        /// </summary>
        public const byte Acknowledge = 0x0A;
      }

      /// <summary>
      /// Instructions to and from the device's list of last successful downloads.
      /// </summary>
      public static class LastDownloads
      {
        /// <summary>
        /// Delete all entries in last downloads list.
        /// </summary>
        public const byte Clear = 0x70;

        /// <summary>
        /// Get number of last downloads entries.
        /// </summary>
        public const byte Count = 0x71;

        /// <summary>
        /// Read last downloads list.
        /// </summary>
        public const byte Read = 0x72;

        /// <summary>
        /// Add entry to last downloads list.
        /// </summary>
        public const byte Add = 0x73;
      }

      /// <summary>
      /// Instructions to and from the original device file system.
      /// </summary>
      public static class OriginalFileSystem
      {
        /// <summary>
        /// Create a new file.
        /// </summary>
        public const byte Create = 0xFC;

        /// <summary>
        /// Read memory block.
        /// </summary>
        public const byte Read = 0xFA;

        /// <summary>
        /// Write memory block.
        /// </summary>
        public const byte Write = 0xFD;

        /// <summary>
        /// Delete all analysis files.
        /// </summary>
        public const byte DeleteAll = 0xF0;

        /// <summary>
        /// Delete the specified file.
        /// </summary>
        public const byte Delete = 0xF1;

        /// <summary>
        /// Get the number of free blocks.
        /// </summary>
        public const byte FreeBlocks = 0xF2;

        /// <summary>
        /// Get the number of blocks that file uses.
        /// </summary>
        public const byte BlocksUsed = 0xFB;

        /// <summary>
        /// Get information about the specified file.
        /// </summary>
        public const byte Info = 0xFE;

        /// <summary>
        /// Set the status of the specified file.
        /// </summary>
        public const byte Status = 0xF5;

        /// <summary>
        /// Set the type of the specified file.
        /// </summary>
        public const byte Type = 0xF7;

        /// <summary>
        /// Get the files on the original file system.
        /// </summary>
        public const byte Directory = 0xFF;
      }

      /// <summary>
      /// Instructions to and from the device's micro SD file system.
      /// </summary>
      public static class SDFileSystem
      {
        /// <summary>
        /// Create a new file.
        /// </summary>
        public const byte Create = 0x9C;

        /// <summary>
        /// Read file page.
        /// </summary>
        public const byte Read = 0x9A;

        /// <summary>
        /// Write file page.
        /// </summary>
        public const byte Write = 0x9D;

        /// <summary>
        /// Delete all analysis files.
        /// </summary>
        public const byte DeleteAll = 0x90;

        /// <summary>
        /// Delete the specified file.
        /// </summary>
        public const byte Delete = 0x91;

        /// <summary>
        /// Get the number of free blocks.
        /// </summary>
        public const byte FreeBlocks = 0x92;

        /// <summary>
        /// Set the status of the specified file.
        /// </summary>
        public const byte Status = 0x95;

        /// <summary>
        /// Set the type of the specified file.
        /// </summary>
        public const byte Type = 0x97;

        /// <summary>
        /// Get the files on the micro SD file system.
        /// </summary>
        public const byte Directory = 0x9F;
      }
    }

    /// <summary>
    /// Holds the memory geometry. On the original file system, one block is BlockPageCount ×
    /// OriginalPageSize = 256 × 256 = 65536 bytes, equal to BlockSize, so a block byte plus a page
    /// byte pick out one page. A file of MaxBlocksPerFile blocks spans 127 × 65536 = 8,323,072
    /// bytes. SDPageSize is 512, so 256 SD pages would be 131072 bytes, not BlockSize.
    /// </summary>
    internal static class Memory
    {
      /// <summary>
      /// Page size on the original file system.
      /// </summary>
      public const int OriginalPageSize = 256;

      /// <summary>
      /// Page size on the micro SD file system.
      /// </summary>
      public const int SDPageSize = 512;

      /// <summary>
      /// The number of pages on each memory block.
      /// </summary>
      public const int BlockPageCount = 256;

      /// <summary>
      /// Block size.
      /// </summary>
      public const int BlockSize = 65536;

      /// <summary>
      /// The maximum number of blocks per file.
      /// </summary>
      public const int MaxBlocksPerFile = 127;

      /// <summary>
      /// Analysis file page offset.
      /// </summary>
      public const byte AnalysisFilePageOffset = 128;
    }

    /// <summary>
    /// The general structure of a packet: 1 byte header then 1 byte instruction, 2 bytes length,
    /// followed by data and a single byte checksum.
    /// </summary>
    internal static class PacketBytePosition
    {
      /// <summary>
      /// Byte that indicates the beginning of a packet.
      /// </summary>
      public const int Header = 0;

      /// <summary>
      /// Byte that identifies the type of packet.
      /// </summary>
      public const int Instruction = 1;

      /// <summary>
      /// Bytes that indicate the amount of data after this byte.
      /// </summary>
      public const int Length = 2;

      /// <summary>
      /// First byte of the data after the packet header.
      /// </summary>
      public const int Data = 4;
    }
    #endregion
  }
}
