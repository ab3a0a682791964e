/*
 * Holds a device's server address and its Wi-Fi connection list, and converts each entry to and
 * from the fixed-length byte records the device stores. ServerConfiguration packs a two-byte port
 * and a host name into 127 bytes. WiFiConnection packs an encryption/format byte, an SSID and a
 * passphrase into 194 bytes. Inside a WiFiConnection the passphrase is kept only in encrypted
 * form, with a key taken from the SSID, so changing the SSID re-encrypts it. WiFiConnections is a
 * list wrapper that callers can add to, remove from and enumerate.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Valnenix.System;
using ObveRix.Cryptography;
using System.Xml;
using System.Xml.Serialization;

namespace Valnenix.digiDevice
{
    [Serializable]
    public class ServerConfiguration : ICloneable
    {
        public ServerConfiguration()
        {
            // 4616 is also the fallback when a stored record has a zero port.
            PortNumber = 4616;
        }

        internal ServerConfiguration(byte[] b)
        {
            PortNumber = ByteArray.ToUInt16(b, 0);
            // A zero port in the record counts as unset, so the default replaces it.
            if (PortNumber == 0)
                PortNumber = 4616;
            // The host name fills bytes 2 to 126, 125 bytes in all.
            HostName = ByteArray.ToIA5String(b, 2, 125);
        }

        public string HostName { get; set; }

        public ushort PortNumber { get; set; }

        public byte[] ToBytes()
        {
            // Uses the same 127-byte layout the byte constructor reads: the port in bytes 0–1 and
            // the host name from byte 2.
            ByteArray b = new ByteArray(127);
            b.SetRange(0, ByteArray.FromUInt16(PortNumber));
            b.SetRange(2, ByteArray.FromIA5String(HostName));
            return b.ToBytes();
        }

        public ServerConfiguration Clone()
        {
            // MemberwiseClone gives a shallow copy, but both fields are immutable values, so the
            // copy is independent of the original.
            return (ServerConfiguration)MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }

    [Serializable]
    public class WiFiConnection : ICloneable
    {
        public WiFiConnection()
        {
            this.SSID = "";
            this.Passphrase = "";
        }

        internal WiFiConnection(byte[] b)
        {
            // Byte 1 holds two nibbles: the low one is Encryption and the high one is
            // PassphraseFormat. For 0x23, Encryption is 3 and PassphraseFormat is 2.
            this.Encryption = (Encryption)(b[1] & 0x0F);
            this.PassphraseFormat = (PassphraseFormat)((b[1] & 0xF0) / 16);
            // An SSID whose first byte is 0xFF is read as empty.
            if (b[2] == 0xFF)
                this.SSID = "";
            else 
                this.SSID = ByteArray.ToIA5String(b, 2, 64);
            // SSID is assigned first, so the passphrase is encrypted with the key from this SSID.
            // The passphrase occupies bytes 66 to 193.
            this.Passphrase = ByteArray.ToIA5String(b, 66, 128);
        }

        public Encryption Encryption { get; set; }
        private string ssid;
        public string SSID
        {
            get { return ssid; }
            set
            {
                // The passphrase's key is the SSID's first byte: what Passphrase encrypted is encrypted again
                // with the new one (not a PassphraseEncrypted read from XML before the SSID).
                string passphrase = PassphraseEncrypted != null && PassphraseEncrypted == passphraseEncrypted ? Passphrase : null;
                // The old passphrase has to be read before ssid changes, because the getter
                // derives its key from the current SSID.
                ssid = value;
                if (passphrase != null)
                    Passphrase = passphrase;
            }
        }
        public PassphraseFormat PassphraseFormat { get; set; }

        [XmlElement("Passphrase")]
        public byte[] PassphraseEncrypted;
        private byte[] passphraseEncrypted;

        [XmlIgnore]
        public string Passphrase
        {
            get
            {
                if (PassphraseEncrypted == null)
                    return null;

                ByteArray b = new ByteArray(ByteArray.FromIA5String(SSID));
                // When the SSID is empty, the key falls back to 0.
                byte key = b.Length > 0 ? b[0] : (byte)0;
                return ByteArray.ToIA5String(Data.Decrypt(PassphraseEncrypted, key));
            }
            set
            {
                ByteArray b = new ByteArray(ByteArray.FromIA5String(SSID));
                byte key = b.Length > 0 ? b[0] : (byte)0;
                // The plain passphrase is zero-padded into a 256-byte block before encryption, so
                // Encrypt always gets 256 bytes whatever the passphrase length.
                b = new ByteArray(256);
                b.SetRange(0, ByteArray.FromIA5String(value));
                PassphraseEncrypted = passphraseEncrypted = Data.Encrypt(b.ToBytes(), key);
            }
        }

        public byte[] ToBytes()
        {
            ByteArray b = new ByteArray(194);
            // Multiplying by 16 shifts PassphraseFormat into the high nibble, the inverse of the
            // division in the byte constructor.
            b[1] = (byte)((byte)Encryption | ((byte)PassphraseFormat * 16));
            b.SetRange(2, ByteArray.FromIA5String(SSID));
            b.SetRange(66, ByteArray.FromIA5String(Passphrase));
            return b.ToBytes();
        }

        public WiFiConnection Clone()
        {
            // This is a shallow copy, so the clone shares the PassphraseEncrypted array with the
            // original.
            return (WiFiConnection)MemberwiseClone();
        }
        object ICloneable.Clone()
        {
            return MemberwiseClone();
        }
    }

    public class WiFiConnections : IEnumerable<WiFiConnection>
    {
        internal WiFiConnections()
        {
            list = new List<WiFiConnection>();
        }

        public void Add(WiFiConnection item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        public void Remove(WiFiConnection item)
        {
            // Removes the first element equal to item. WiFiConnection does not override Equals, so
            // that means the same instance.
            list.Remove(item);
        }

        private List<WiFiConnection> list;

        public IEnumerator<WiFiConnection> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}// namespace
