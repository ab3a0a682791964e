/*
 * Stand-in for a tachograph card in a PC/SC reader: a virtual card for Debian's vsmartcard-vpcd
 * reader driver (loaded by pcscd). It connects to vpcd on 127.0.0.1:<port> whenever its card
 * image exists, and leaves (the card is pulled) when the image is deleted or replaced.
 *
 *   mono VirtualCard.exe <port> <card image>
 *
 * The image is a card download file (per EF: FID(2) type(1) length(2) data, big-endian, as
 * Valnenix.Files reads it): type 0 records are the EFs of DF Tachograph (EF ICC 0002 and EF IC
 * 0005 sit in the MF), type 2 records those of the second-generation DF; signature records are
 * ignored. An RSA key in .NET XML form beside the image (same name, ".key") signs files.
 *
 * vpcd protocol: each message is a 2-byte big-endian length and the payload. A 1-byte payload is
 * 00 power off, 01 power on, 02 reset (no reply) or 04 ATR (reply: the ATR); anything else is a
 * command APDU, answered with the response APDU. Writes stay in memory until the card is pulled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;

namespace VirtualCard
{
    internal class Card
    {
        // T=0 only (no interface bytes), historical bytes "TACH".
        public static readonly byte[] ATR = { 0x3B, 0x04, 0x54, 0x41, 0x43, 0x48 };
        private static readonly byte[] DFTachograph = { 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F };
        private static readonly byte[] DFSmartTachograph = { 0xFF, 0x53, 0x4D, 0x52, 0x44, 0x54 };

        private readonly Dictionary<ushort, byte[]> mf = new Dictionary<ushort, byte[]>();
        private readonly Dictionary<ushort, byte[]> tachograph = new Dictionary<ushort, byte[]>();
        private readonly Dictionary<ushort, byte[]> smartTachograph = new Dictionary<ushort, byte[]>();
        private readonly RSACryptoServiceProvider key;

        private Dictionary<ushort, byte[]> currentDF;
        private byte[] currentEF;
        private byte[] hash;

        public Card(string imagePath)
        {
            byte[] image = File.ReadAllBytes(imagePath);
            for (int i = 0; i + 5 <= image.Length; )
            {
                ushort fid = (ushort)(image[i] << 8 | image[i + 1]);
                byte type = image[i + 2];
                int length = image[i + 3] << 8 | image[i + 4];
                byte[] data = image.Skip(i + 5).Take(length).ToArray();
                i += 5 + length;
                if (type == 0)
                    (fid == 0x0002 || fid == 0x0005 ? mf : tachograph)[fid] = data;
                else if (type == 2)
                    smartTachograph[fid] = data;
            }
            string keyPath = Path.ChangeExtension(imagePath, ".key");
            if (File.Exists(keyPath))
            {
                key = new RSACryptoServiceProvider();
                key.FromXmlString(File.ReadAllText(keyPath));
            }
            Reset();
        }

        public void Reset()
        {
            currentDF = mf;
            currentEF = null;
            hash = null;
        }

        public byte[] Process(byte[] apdu)
        {
            if (apdu.Length < 4) return Status(0x6700);
            byte[] data = new byte[0];
            int le = 0;
            if (apdu.Length == 5)
            {
                le = apdu[4] == 0 ? 256 : apdu[4];
            }
            else if (apdu.Length > 5)
            {
                int lc = apdu[4];
                if (apdu.Length != 5 + lc && apdu.Length != 6 + lc) return Status(0x6700);
                data = apdu.Skip(5).Take(lc).ToArray();
                if (apdu.Length == 6 + lc) le = apdu[5 + lc] == 0 ? 256 : apdu[5 + lc];
            }
            if (apdu[0] != 0x00 && apdu[0] != 0x80) return Status(0x6E00);
            int offset = (apdu[2] & 0x7F) << 8 | apdu[3];

            switch (apdu[1])
            {
                case 0xA4: return Select(apdu[2], data);
                case 0xB0: return ReadBinary(offset, le);
                case 0xD6: return UpdateBinary(offset, data);
                case 0x2A:
                    if (apdu[2] == 0x90 && apdu[3] == 0x00) return PerformHash();
                    if (apdu[2] == 0x9E && apdu[3] == 0x9A) return ComputeSignature();
                    return Status(0x6A86);
            }
            return Status(0x6D00);
        }

        private byte[] Select(byte p1, byte[] data)
        {
            if (p1 == 0x04)
            {
                // by DF name
                if (data.SequenceEqual(DFTachograph)) currentDF = tachograph;
                else if (data.SequenceEqual(DFSmartTachograph) && smartTachograph.Count > 0) currentDF = smartTachograph;
                else return Status(0x6A82);
                currentEF = null;
                return Status(0x9000);
            }
            if (data.Length != 2) return Status(p1 == 0x02 || p1 == 0x00 ? 0x6700 : 0x6A86);
            ushort fid = (ushort)(data[0] << 8 | data[1]);
            if (p1 == 0x00 && fid == 0x3F00)
            {
                currentDF = mf;
                currentEF = null;
                return Status(0x9000);
            }
            if (p1 != 0x02) return Status(0x6A86);
            // an EF of the current DF
            byte[] ef;
            if (!currentDF.TryGetValue(fid, out ef)) return Status(0x6A82);
            currentEF = ef;
            return Status(0x9000);
        }

        private byte[] ReadBinary(int offset, int le)
        {
            if (currentEF == null) return Status(0x6986);
            if (offset >= currentEF.Length) return Status(0x6B00);
            int available = currentEF.Length - offset;
            // T=0: a length past the end is refused with the length that is there
            if (le > available) return Status(0x6C00 | Math.Min(available, 0xFF));
            return Response(currentEF.Skip(offset).Take(le).ToArray(), 0x9000);
        }

        private byte[] UpdateBinary(int offset, byte[] data)
        {
            if (currentEF == null) return Status(0x6986);
            if (data.Length == 0) return Status(0x6700);
            if (offset + data.Length > currentEF.Length) return Status(0x6B00);
            Array.Copy(data, 0, currentEF, offset, data.Length);
            return Status(0x9000);
        }

        private byte[] PerformHash()
        {
            if (currentEF == null) return Status(0x6986);
            using (SHA1 sha1 = SHA1.Create())
            {
                hash = sha1.ComputeHash(currentEF);
            }
            return Status(0x9000);
        }

        private byte[] ComputeSignature()
        {
            if (key == null) return Status(0x6A88);
            if (hash == null) return Status(0x6985);
            // RSA, PKCS #1 v1.5 over the SHA-1 hash of the file
            return Response(key.SignHash(hash, CryptoConfig.MapNameToOID("SHA1")), 0x9000);
        }

        private static byte[] Response(byte[] data, int sw)
        {
            return data.Concat(Status(sw)).ToArray();
        }

        private static byte[] Status(int sw)
        {
            return new byte[] { (byte)(sw >> 8), (byte)sw };
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: VirtualCard <vpcd port> <card image>");
                return 2;
            }
            int port = int.Parse(args[0]);
            string imagePath = Path.GetFullPath(args[1]);

            while (true)
            {
                // No image: no card in the reader.
                if (!File.Exists(imagePath))
                {
                    Thread.Sleep(250);
                    continue;
                }
                DateTime stamp = File.GetLastWriteTimeUtc(imagePath);
                Card card = new Card(imagePath);
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        Console.WriteLine("card {0} in the reader on port {1}", Path.GetFileName(imagePath), port);
                        NetworkStream stream = client.GetStream();
                        while (File.Exists(imagePath) && File.GetLastWriteTimeUtc(imagePath) == stamp)
                        {
                            if (!client.Client.Poll(250000, SelectMode.SelectRead)) continue;
                            byte[] message = Receive(stream);
                            if (message == null) break;
                            byte[] reply = null;
                            if (message.Length == 1)
                            {
                                if (message[0] == 0x04) reply = Card.ATR;
                                else card.Reset();
                            }
                            else
                            {
                                reply = card.Process(message);
                            }
                            if (reply != null)
                            {
                                byte[] packet = new byte[] { (byte)(reply.Length >> 8), (byte)reply.Length }.Concat(reply).ToArray();
                                stream.Write(packet, 0, packet.Length);
                            }
                        }
                        Console.WriteLine("card {0} out of the reader on port {1}", Path.GetFileName(imagePath), port);
                    }
                }
                catch (Exception e) when (e is SocketException || e is IOException)
                {
                    // vpcd not (yet) listening, or gone: try again.
                    Thread.Sleep(1000);
                }
            }
        }

        private static byte[] Receive(NetworkStream stream)
        {
            byte[] header = ReadExactly(stream, 2);
            return header == null ? null : ReadExactly(stream, header[0] << 8 | header[1]);
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count; )
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
                read += n;
            }
            return buffer;
        }
    }
}
