/*
 * Stand-in for the download device itself (see Program.cs): its state and its answers to the
 * packets 55 | cmd | length (2, big-endian) | data | checksum. Every reply is computed from the
 * state: identity, configuration sections (kept as written, plain defaults until then),
 * languages, firmware version (with backup, restore, upload and reboot), clock, display, battery,
 * WiFi networks in reach, the download log, the last downloads list, and a file system (the SD one
 * with 512-byte pages, or the original one of 64 KB blocks of 256-byte pages) holding the files of
 * the --files folder as the device's own downloads (an uploaded driver card or vehicle unit is listed on the
 * SD one by what its own bytes hold).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DeviceStandIn
{
    /// <summary>
    /// Simulates the device's side of a packet link, with state kept in memory only. The
    /// constructor reads the files of a folder in path order and turns them into stored files, each
    /// with a directory name, a download-log entry and, for vehicle units, an entry in the last
    /// downloads list. TakePacket cuts one packet out of the received buffer, answers AC when the
    /// additive checksum fails, and stores the command byte in a field that Execute and the
    /// file-system handlers then switch on. Commands outside Execute's own list go to the SD
    /// handler (0x9_) or the original handler (0xF_), depending on the mode chosen at construction.
    /// A good reply starts A0, or AB while the battery flag is set. A refused or malformed request
    /// gets AE with the command and a reason code, and an unknown command gets AF.
    /// </summary>
    internal class DownloadDevice
    {
        private class StoredFile
        {
            public ushort Id;
            public byte Type, Status;
            public bool Archived, Complete;
            public byte[] Date = new byte[4], Name = new byte[120], Data;
            public List<byte> Blocks = new List<byte>();
        }

        /// <summary>A command the device refuses: reply AE with the command and a reason code.</summary>
        private class Refused : Exception
        {
            public readonly byte Reason;
            public Refused(byte reason) { Reason = reason; }
        }

        private class NotRecognised : Exception { }

        private const int SDBlocks = 2048, OriginalBlocks = 63;
        private static readonly byte[] IndexedSections = { 0x21, 0x71, 0x72, 0x73, 0x74 };
        private static readonly string[] LanguageNames = { "en-GB", "de-DE", "fr-FR", "nl-NL" };
        private static readonly string[] NetworksInReach = { "AP,0,-48,1,\"Depot\"", "AP,0,-71,0,\"Workshop-Guest\"", "AP,1,-80,1,\"Van 12\"" };

        private readonly string serial;
        private readonly bool original;
        private readonly Dictionary<string, byte[]> sections = new Dictionary<string, byte[]>();
        private readonly List<StoredFile> files = new List<StoredFile>();
        private readonly Dictionary<byte, byte[]> blocks = new Dictionary<byte, byte[]>();
        private readonly List<byte[]> downloadLog = new List<byte[]>();
        private readonly List<byte[]> lastDownloads = new List<byte[]>();
        private string firmware = "V2.10A", backup;
        private List<byte> firmwareUpload;
        private long clockOffset;
        private ushort nextId = 1;
        private bool configuring;
        private byte command;

        private bool batteryLow;
        public bool BatteryLow
        {
            get { return batteryLow; }
            set { batteryLow = value; Log(value ? "battery low" : "battery ok"); }
        }
        public Action<string> Log = delegate { };

        public DownloadDevice(string serial, bool original, string folder)
        {
            this.serial = serial;
            this.original = original;
            foreach (string path in Directory.GetFiles(folder).OrderBy(p => p))
            {
                byte[] data = File.ReadAllBytes(path);
                bool vu = data.Length > 1 && data[0] == 0x76;
                StoredFile f = Create((byte)(vu ? 3 : 1), data.Length, Concat(Time(File.GetLastWriteTimeUtc(path)), vu ? VUName(data) : CardName(data)));
                Store(f, 0, data);
                f.Complete = true;
                int vid = 2 + 194 + 194, id = vu ? 0 : CardIdentification(data);
                // Log names: card number (16), or registration (14) and 0x80 (TREP list follows).
                byte[] logName = vu ? Concat(data.Skip(vid + 19).Take(13).ToArray(), new byte[] { 0x20, 0x80 }) : data.Skip(id + 1).Take(16).ToArray();
                downloadLog.Add(Concat(new byte[] { (byte)(0x10 | f.Type) }, U24(data.Length), f.Date, Fit(logName, 24)));
                if (vu)
                {
                    lastDownloads.Add(Concat(Fit(data.Skip(vid + 19).Take(13).ToArray(), 14), f.Date));
                    WriteAnalysis(f, "Vehicle unit " + Text(data, vid, 17) + " " + Text(data, vid + 19, 13) + ", overview");
                }
                else
                    WriteAnalysis(f, "Driver card " + Text(data, id + 1, 16) + " " + Text(data, id + 66, 35) + " " + Text(data, id + 102, 35));
            }
        }

        /// <summary>
        /// Takes the first whole packet out of the bytes received and gives the reply to send, or
        /// null while no whole packet is there.
        /// </summary>
        public byte[] TakePacket(ref byte[] received)
        {
            int start = Array.IndexOf(received, (byte)0x55);
            if (start < 0) { received = new byte[0]; return null; }
            if (received.Length - start < 5) return null;
            int length = received[start + 2] << 8 | received[start + 3];
            if (received.Length - start < 5 + length) return null;

            byte[] packet = received.Skip(start).Take(5 + length).ToArray();
            received = received.Skip(start + 5 + length).ToArray();

            if (Checksum(packet, packet.Length - 1) != packet[packet.Length - 1])
                return Reply(0xAC, new byte[0]);
            command = packet[1];
            try
            {
                return Reply(BatteryLow ? (byte)0xAB : (byte)0xA0, Execute(packet.Skip(4).Take(length).ToArray()));
            }
            catch (NotRecognised)
            {
                return Reply(0xAF, new byte[0]);
            }
            catch (Exception e)
            {
                // Refused, or a packet too short or naming what is not there.
                return Reply(0xAE, new byte[] { command, e is Refused ? ((Refused)e).Reason : (byte)0xFF });
            }
        }

        private byte[] Execute(byte[] d)
        {
            switch (command)
            {
                case 0xAA: return new byte[0];
                case 0xCA: return d[0] == 0x01 ? Identity() : ReadSection(d);
                case 0xCC: WriteSection(d); return new byte[0];
                case 0xC1: return d[0] < LanguageNames.Length ? Concat(new byte[] { 1 }, Encoding.ASCII.GetBytes(LanguageNames[d[0]])) : new byte[0]; // code page, name
                case 0xD0: return Encoding.ASCII.GetBytes(firmware);
                case 0xDC:
                    Log(string.Format("display ({0},{1})-({2},{3}): {4}", d[0], d[1], d[2], d[3], Encoding.ASCII.GetString(d, 5, d.Length - 6)));
                    return new byte[0];
                case 0xDF:
                    Log(string.Format("popup (code page {0}): {1}", d[0], Encoding.GetEncoding("iso-8859-1").GetString(d, 1, d.Length - 1)));
                    return new byte[0];
                case 0xDA:
                    if (d.Length == 4)
                    {
                        clockOffset = U32(d, 0) - Seconds(DateTime.UtcNow);
                        return new byte[0];
                    }
                    return Time(DateTime.UtcNow.AddSeconds(clockOffset));
                case 0xBA: return new byte[] { BatteryLow ? (byte)0 : (byte)3 };
                case 0x50: configuring = true; return new byte[0];
                case 0x51: configuring = false; return new byte[0];
                case 0x5C:
                    if (d[0] != 0) throw new Refused(0x01);
                    // configuring, low battery, files held, free blocks
                    return Concat(new byte[] { configuring ? (byte)1 : (byte)0, BatteryLow ? (byte)1 : (byte)0 }, U16Bytes(files.Count(f => f.Complete)), U16Bytes(FreeBlocks()));
                case 0x52:
                    if (d.Length > 0) throw new Refused(0x01);
                    return Encoding.ASCII.GetBytes(string.Join("\r\n", NetworksInReach) + "\r\n");
                case 0xCB:
                    backup = firmware;
                    Log("firmware " + firmware + " backed up");
                    return new byte[0];
                case 0xCF: Restore(d); return new byte[0];
                case 0xCD:
                    if (original) throw new NotRecognised();
                    if (firmwareUpload == null) firmwareUpload = new List<byte>();
                    firmwareUpload.AddRange(d);
                    return new byte[0];
                case 0xD5:
                    if (firmwareUpload != null && firmwareUpload.Count > 15 && firmwareUpload[9] == 'V')
                        firmware = Encoding.ASCII.GetString(firmwareUpload.ToArray(), 9, 6);
                    firmwareUpload = null;
                    configuring = false;
                    Log("reboot, firmware " + firmware);
                    return new byte[0];
                case 0x7A: return DownloadLogPage(d.Length == 1 ? d[0] : U16(d, 0));
                case 0x7C: downloadLog.Clear(); return new byte[0];
                case 0x71: return U16Bytes(lastDownloads.Count);
                case 0x72: return lastDownloads[U16(d, 0)];
                case 0x73:
                    int same = lastDownloads.FindIndex(l => Text(l, 0, 14) == Text(d, 0, 14));
                    if (same >= 0) lastDownloads[same] = d.Take(18).ToArray();
                    else lastDownloads.Add(d.Take(18).ToArray());
                    return new byte[0];
                case 0x70: lastDownloads.Clear(); return new byte[0];
            }
            if ((command & 0xF0) == 0x90 && !original) return SDFileSystem(d);
            if ((command & 0xF0) == 0xF0 && original) return OriginalFileSystem(d);
            throw new NotRecognised();
        }

        #region Identity and configuration

        private byte[] Identity()
        {
            byte[] id = new byte[32];
            Encoding.ASCII.GetBytes(serial).CopyTo(id, 0);
            Time(new DateTime(2023, 5, 2, 0, 0, 0, DateTimeKind.Utc)).CopyTo(id, 26);
            id[30] = 6; // WiFi module
            return id;
        }

        private static byte[] DefaultSection(byte section)
        {
            switch (section)
            {
                case 0x02: return new byte[75];
                case 0x03: return new byte[16];
                case 0x06: return Encoding.ASCII.GetBytes("V1.03");
                case 0x10: case 0x11: case 0x12: return new byte[] { 0xFF, 1, 1, 1 };
                case 0x13: return new byte[5];
                case 0x14: return new byte[8];
                case 0x20: return new byte[96];
                case 0x21: return new byte[128];
                case 0x22: case 0x40: return Concat(new byte[] { 0x12, 0x08 }, new byte[125]);
                case 0x41: case 0x72: return new byte[81];
                case 0x42: return new byte[104];
                case 0x43: return new byte[2];
                case 0x4F: case 0x73: return new byte[128];
                case 0x70: return Encoding.ASCII.GetBytes("00101 Stand-in network ");
                case 0x71: return new byte[127];
                case 0x74: return new byte[194];
                case 0x76: return Encoding.ASCII.GetBytes("894900000000004242");
                case 0x77: return Encoding.ASCII.GetBytes("490154203237518");
                case 0x7C: return new byte[64];
            }
            if (section >= 0x44 && section <= 0x4E) return new byte[104];
            return null;
        }

        private static bool ReadOnly(byte section)
        {
            return section == 0x06 || section == 0x70 || section == 0x76 || section == 0x77;
        }

        private static string Key(byte[] d)
        {
            return IndexedSections.Contains(d[0]) ? d[0] + "," + d[1] : d[0].ToString();
        }

        private byte[] ReadSection(byte[] d)
        {
            byte[] value;
            if (sections.TryGetValue(Key(d), out value)) return value;
            value = DefaultSection(d[0]);
            if (value == null) throw new Refused(d[0]);
            return value;
        }

        private void WriteSection(byte[] d)
        {
            if (d[0] == 0xFF)
            {
                sections.Clear();
                Log("factory reset");
                return;
            }
            if (DefaultSection(d[0]) == null || ReadOnly(d[0])) throw new Refused(d[0]);
            int skip = IndexedSections.Contains(d[0]) ? 2 : 1;
            sections[Key(d)] = d.Skip(skip).ToArray();
        }

        private void Restore(byte[] d)
        {
            if (d.Length == 0)
            {
                if (backup == null) throw new Refused(0x01);
                firmware = backup;
            }
            else
            {
                StoredFile f = Find(d[0]);
                if (f.Type != 15) throw new Refused(0x02);
                firmware = Encoding.ASCII.GetString(f.Name, 1, 6);
            }
            Log("firmware restored to " + firmware);
        }

        #endregion

        #region File systems

        private StoredFile Create(byte type, int length, byte[] header)
        {
            StoredFile f = new StoredFile { Type = type, Data = new byte[length] };
            Array.Copy(header, 0, f.Date, 0, 4);
            Array.Copy(header, 4, f.Name, 0, Math.Min(header.Length - 4, f.Name.Length));
            int needed = Math.Max(1, (length + 65535) / 65536);
            if (needed > FreeBlocks()) throw new Refused(0x10);
            if (original)
            {
                for (byte b = 1; f.Blocks.Count < needed; b++)
                    if (!blocks.ContainsKey(b))
                    {
                        blocks[b] = new byte[65536];
                        f.Blocks.Add(b);
                    }
                f.Id = f.Blocks[0];
            }
            else
            {
                f.Id = nextId++;
            }
            files.Add(f);
            return f;
        }

        private void Store(StoredFile f, int offset, byte[] data)
        {
            int count = Math.Max(0, Math.Min(data.Length, f.Data.Length - offset));
            Array.Copy(data, 0, f.Data, offset, count);
            for (int i = 0; original && i < count; i++)
                blocks[f.Blocks[(offset + i) / 65536]][(offset + i) % 65536] = data[i];
        }

        private void Delete(StoredFile f)
        {
            foreach (byte b in f.Blocks) blocks.Remove(b);
            files.Remove(f);
        }

        private int FreeBlocks()
        {
            return original ? OriginalBlocks - blocks.Count : SDBlocks - files.Sum(f => Math.Max(1, (f.Data.Length + 65535) / 65536));
        }

        private StoredFile Find(int id)
        {
            StoredFile f = files.FirstOrDefault(x => x.Id == id);
            if (f == null) throw new Refused(0x01);
            return f;
        }

        /// <summary>
        /// The device's analysis of one of its downloads: a 4-byte head ("AN", type, n) and a text,
        /// (n + 1) * 128 bytes, in the pages from 128 of the file's first block (original file
        /// system, files up to 32 KB).
        /// </summary>
        private void WriteAnalysis(StoredFile f, string text)
        {
            if (!original || f.Data.Length > 32768) return;
            byte[] body = Encoding.ASCII.GetBytes(text);
            int n = (4 + body.Length + 127) / 128 - 1;
            byte[] analysis = new byte[(n + 1) * 128];
            Concat(new byte[] { (byte)'A', (byte)'N', f.Type, (byte)n }, body).CopyTo(analysis, 0);
            analysis.CopyTo(blocks[f.Blocks[0]], 128 * 256);
        }

        private byte[] SDFileSystem(byte[] d)
        {
            switch (command)
            {
                case 0x92: return U16Bytes(FreeBlocks());
                case 0x9F:
                    List<StoredFile> listed = files.Where(f => f.Complete && (d.Length < 3 || d[2] == 0 || !f.Archived)).ToList();
                    int index = U16(d, 0);
                    if (index >= listed.Count) return new byte[0];
                    StoredFile e = listed[index];
                    return Concat(U16Bytes(e.Id), new byte[] { e.Archived ? (byte)1 : (byte)0, e.Type }, U24(e.Data.Length), e.Date, e.Name);
                case 0x9A: return Page(Find(U16(d, 0)).Data, U16(d, 2), 512);
                case 0x9C: return U16Bytes(Create(0, (int)U24(d, 1), d.Skip(4).ToArray()).Id);
                case 0x9D:
                    Store(Find(U16(d, 0)), U16(d, 2) * 512, d.Skip(4).ToArray());
                    return new byte[0];
                case 0x97:
                    StoredFile typed = Find(U16(d, 0));
                    typed.Type = d[2];
                    typed.Complete = true;
                    if (typed.Type == 1 || typed.Type == 3) typed.Name = Fit(typed.Type == 3 ? VUName(typed.Data) : CardName(typed.Data), 120);
                    return new byte[0];
                case 0x95: Find(U16(d, 0)).Archived = d[2] != 0; return new byte[0];
                case 0x91: Delete(Find(U16(d, 0))); return new byte[0];
                case 0x90:
                    if (Encoding.ASCII.GetString(d) != "YES") throw new Refused(0x01);
                    files.Clear();
                    return new byte[0];
            }
            throw new NotRecognised();
        }

        private byte[] OriginalFileSystem(byte[] d)
        {
            switch (command)
            {
                case 0xF2: return U16Bytes(FreeBlocks());
                case 0xFF: return files.Where(f => f.Complete).Select(f => (byte)f.Id).ToArray();
                case 0xFE:
                    StoredFile e = Find(d[0]);
                    return Concat(new byte[] { (byte)(e.Status | e.Type) }, U24(e.Data.Length), e.Date, e.Name.Take(56).ToArray());
                case 0xFB: return Find(d[0]).Blocks.ToArray();
                case 0xFA:
                    byte[] block;
                    if (!blocks.TryGetValue(d[0], out block)) throw new Refused(0x01);
                    return Page(block, d[1], 256);
                case 0xFC:
                    StoredFile created = Create(0, (int)U24(d, 1), d.Skip(4).ToArray());
                    return created.Blocks.ToArray();
                case 0xFD:
                    byte[] target;
                    if (!blocks.TryGetValue(d[0], out target)) throw new Refused(0x01);
                    StoredFile owner = files.First(f => f.Blocks.Contains(d[0]));
                    Store(owner, owner.Blocks.IndexOf(d[0]) * 65536 + d[1] * 256, d.Skip(2).ToArray());
                    return new byte[0];
                case 0xF7:
                    StoredFile typed = Find(d[0]);
                    typed.Type = (byte)(d[1] & 0x0F);
                    typed.Complete = true;
                    return new byte[0];
                case 0xF5: Find(d[0]).Status = (byte)(d[1] & 0xF0); return new byte[0];
                case 0xF1: Delete(Find(d[0])); return new byte[0];
                case 0xF0:
                    if (Encoding.ASCII.GetString(d) != "YES") throw new Refused(0x01);
                    files.Clear();
                    blocks.Clear();
                    return new byte[0];
            }
            throw new NotRecognised();
        }

        private byte[] DownloadLogPage(int first)
        {
            return downloadLog.Skip(first).Take(8).SelectMany(x => x).ToArray();
        }

        #endregion

        #region The device's own downloads: names as its directory shows them

        private static int CardIdentification(byte[] card)
        {
            for (int i = 0; i + 5 <= card.Length; i += 5 + (card[i + 3] << 8 | card[i + 4]))
                if (card[i] == 0x05 && card[i + 1] == 0x20) return i + 5;
            throw new InvalidDataException("driver card image without EF 0520");
        }

        // SD: card number (16), surname and first names (36 each, code page first, kept without trailing blanks).
        // Original: card number (14), 0, surname and first names (code page first, 41).
        private byte[] CardName(byte[] card)
        {
            int id = CardIdentification(card);
            if (!original) return Concat(card.Skip(id + 1).Take(16).ToArray(), Unpadded(card, id + 65, 36), Unpadded(card, id + 101, 36));
            string holder = Text(card, id + 66, 35) + " " + Text(card, id + 102, 35);
            return Concat(card.Skip(id + 1).Take(14).ToArray(), new byte[] { 0, 1 }, Encoding.ASCII.GetBytes(holder));
        }

        // SD: registration (14, code page first), VIN (17), TREPs, days of activity.
        // Original: registration (13), its code page, 0x80 (TREP list follows), TREPs, days.
        // VIN at vid, registration (code page first) at reg: in G1 at fixed places of 7601, in G2 in
        // the record arrays 0A and 0B (G2v2: 24, nation first) of the overview.
        private byte[] VUName(byte[] vu)
        {
            int vid = 2 + 194 + 194, reg = vid + 18;
            for (int i = 2; vu[1] != 0x01 && i + 5 <= vu.Length && vu[i] != 0x76; i += 5 + (vu[i + 1] << 8 | vu[i + 2]) * (vu[i + 3] << 8 | vu[i + 4]))
            {
                if (vu[i] == 0x0A) vid = i + 5;
                if (vu[i] == 0x0B || vu[i] == 0x24) reg = i + 5 + (vu[i] == 0x24 ? 1 : 0);
            }
            if (!original) return Concat(vu.Skip(reg).Take(14).ToArray(), vu.Skip(vid).Take(17).ToArray());
            return Concat(vu.Skip(reg + 1).Take(13).ToArray(), new byte[] { vu[reg], 0x80 });
        }

        #endregion

        #region Bytes

        private static byte[] Reply(byte code, byte[] data)
        {
            byte[] packet = Concat(new byte[] { 0x55, code }, U16Bytes(data.Length), data, new byte[1]);
            packet[packet.Length - 1] = Checksum(packet, packet.Length - 1);
            return packet;
        }

        private static byte Checksum(byte[] packet, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++) sum += packet[i];
            return (byte)sum;
        }

        private static byte[] Page(byte[] data, int page, int size)
        {
            byte[] result = new byte[size];
            if (page * size < data.Length) Array.Copy(data, page * size, result, 0, Math.Min(size, data.Length - page * size));
            return result;
        }

        private static byte[] Concat(params byte[][] parts) { return parts.SelectMany(p => p).ToArray(); }
        private static byte[] Unpadded(byte[] data, int offset, int length) { return Fit(data.Skip(offset).Take(length).Reverse().SkipWhile(b => b == 0x20).Reverse().ToArray(), length); }
        private static byte[] Fit(byte[] data, int length) { byte[] r = new byte[length]; Array.Copy(data, r, Math.Min(length, data.Length)); return r; }
        private static string Text(byte[] data, int offset, int length) { return Encoding.GetEncoding("iso-8859-1").GetString(data, offset, length).TrimEnd(' ', '\0'); }
        private static int U16(byte[] d, int o) { return d[o] << 8 | d[o + 1]; }
        private static uint U24(byte[] d, int o) { return (uint)(d[o] << 16 | d[o + 1] << 8 | d[o + 2]); }
        private static long U32(byte[] d, int o) { return (long)d[o] << 24 | (long)d[o + 1] << 16 | (long)d[o + 2] << 8 | d[o + 3]; }
        private static byte[] U16Bytes(int v) { return new byte[] { (byte)(v >> 8), (byte)v }; }
        private static byte[] U24(int v) { return new byte[] { (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
        private static long Seconds(DateTime utc) { return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }
        private static byte[] Time(DateTime utc) { long s = Seconds(utc); return new byte[] { (byte)(s >> 24), (byte)(s >> 16), (byte)(s >> 8), (byte)s }; }

        #endregion
    }
}
