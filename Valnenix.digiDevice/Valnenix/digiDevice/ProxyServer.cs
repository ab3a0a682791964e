using System;
using Valnenix.System;
using System.Xml.Serialization;
using ObveRix.Cryptography;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the basic parameters of the proxy server to be used by the device unit.
    /// </summary>
    [Serializable]
    public class ProxyServer : global::System.ICloneable
    {
        /// <summary>
        /// Creates an instance of type ProxyServer with the default port number.
        /// </summary>
        public ProxyServer()
        {
            this.PortNumber = 1080;
        }
        
        /// <summary>
        /// Creates an instance of type Proxy with the provided identification.
        /// </summary>
        /// <param name="b"></param>
        /// <example>
        /// <code>
        /// Get the proxy server parameters:
        /// ProxyServer serverParam = device.Data.ProxyServer;
        /// </code>
        /// </example>
        internal ProxyServer(byte[] b)
        {
            UseProxy = (ProxyOptions)b[0];
            PortNumber = ByteArray.ToUInt16(b, 1);
            if (PortNumber == 0)
            {
                PortNumber = 1080;
            }
            HostName = ByteArray.ToIA5String(b, 3, 61);
            Username = ByteArray.ToIA5String(b, 64, 32);
            Password = ByteArray.ToIA5String(b, 96, 32);
      }

        /// <summary>
        /// Gets or sets the proxy option.
        /// </summary>
        public ProxyOptions UseProxy { get; set; }
        /// <summary>
        /// Gets or sets the name of the proxy server.
        /// </summary>
        public string HostName
        {
            get { return hostName; }
            set
            {
                // The password's key is the host name's first byte: what Password encrypted is encrypted again
                // with the new one (not a PasswordEncrypted read from XML before the host name).
                string password = PasswordEncrypted != null && PasswordEncrypted == passwordEncrypted ? Password : null;
                hostName = value;
                if (password != null)
                    Password = password;
            }
        }
        private string hostName;
        private byte[] passwordEncrypted;
        /// <summary>
        /// Gets or sets the port number that handles the proxy connection.
        /// </summary>
        public ushort PortNumber { get; set; }
        /// <summary>
        /// Gets or sets the username for identifying the device unit at the proxy service.
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// Gets or sets the password for identifying the device unit at the proxy service.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                if (PasswordEncrypted == null)
                {
                    return null;
                }
                byte[] hostname = ByteArray.FromIA5String(this.HostName);
                byte key = hostname.Length > 0 ? hostname[0] : ((byte)0);
                return ByteArray.ToIA5String(Data.Decrypt(PasswordEncrypted, key));
            }
            set
            {
                byte[] hostname = ByteArray.FromIA5String(this.HostName);
                byte key = hostname.Length > 0 ? hostname[0] : ((byte)0);
                ByteArray data = new ByteArray(256);
                data.SetRange(0, ByteArray.FromIA5String(value));
                this.PasswordEncrypted = this.passwordEncrypted = Data.Encrypt(data.ToBytes(), key);
            }
        }

        /// <summary>
        /// Gets or sets an encrypted PasswordEncrypted property.
        /// <para>This property is created when using the Serialize method to store properties to USB Flash.</para>
        /// <para>This property must not be used.</para>
        /// </summary>
        [XmlElement("Password")]
        public byte[] PasswordEncrypted;

        /// <summary>
        /// Converts the current state to a byte-array.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArray data = new ByteArray(128);
            data[0] = (byte)UseProxy;
            data.SetRange(1, ByteArray.FromUInt16(PortNumber));
            if (HostName != null)
            {
                data.SetRange(3, ByteArray.FromIA5String(HostName));
            }
            if (Username != null)
            {
                data.SetRange(64, ByteArray.FromIA5String(Username));
            }
            if (Password != null)
            {
                data.SetRange(96, ByteArray.FromIA5String(Password));
            }
            return data.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the current Proxy.
        /// </summary>
        public ProxyServer Clone()
        {
            return (ProxyServer)this.MemberwiseClone();
        }

        object global::System.ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
