using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the LAN connection parameters.
    /// </summary>
    [Serializable]
    public class LANConnection : global::System.ICloneable
    {
        /// <summary>
        /// Creates an instance of type LANConnection that uses DHCP.
        /// </summary>
        public LANConnection()
        {
            this.UseDHCP = true;
        }
        
        /// <summary>
        /// Creates an instance of type LANConnection with the provided identification.
        /// </summary>
        /// <param name="b"></param>
        /// <example>
        /// <code>
        /// Get the LAN connection parameters:
        /// LANConnection connParam = device.Data.LANConnection;
        /// </code>
        /// </example>
        internal LANConnection(byte[] b)
        {
            UseDHCP = b[0];
            IPAddress = AddressToBytes(ByteArray.ToIA5String(b, 1, 16));
            SubnetMask = AddressToBytes(ByteArray.ToIA5String(b, 17, 16));
            DefaultGateway = AddressToBytes(ByteArray.ToIA5String(b, 33, 16));
            PreferredDNS = AddressToBytes(ByteArray.ToIA5String(b, 49, 16));
            AlternateDNS = AddressToBytes(ByteArray.ToIA5String(b, 65, 16));
        }

        /// <summary>
        /// Gets or sets the value indicating whether DHCP is use to obtain network parameters.
        /// </summary>
        public Bit UseDHCP { get; set; }
        /// <summary>
        /// Gets or sets the hosts internet protocol address.
        /// </summary>
        public byte[] IPAddress { get; set; }
        /// <summary>
        /// Gets or sets the hosts subnet mask.
        /// </summary>
        public byte[] SubnetMask { get; set; }
        /// <summary>
        /// Gets or sets the hosts gateway.
        /// </summary>
        public byte[] DefaultGateway { get; set; }
        /// <summary>
        /// Gets or sets the preferred domain name server (DNS) address.
        /// </summary>
        public byte[] PreferredDNS { get; set; }
        /// <summary>
        /// Gets or sets the alternate DNS server address.
        /// </summary>
        public byte[] AlternateDNS { get; set; }

        /// <summary>
        /// Converts the current state to a byte-array.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArray data = new ByteArray(81);
            data[0] = UseDHCP;
            if (IPAddress != null)
            {
                data.SetRange(1, ByteArray.FromIA5String(AddressToString(IPAddress)));
            }
            if (SubnetMask != null)
            {
                data.SetRange(17, ByteArray.FromIA5String(AddressToString(SubnetMask)));
            }
            if (DefaultGateway != null)
            {
                data.SetRange(33, ByteArray.FromIA5String(AddressToString(DefaultGateway)));
            }
            if (PreferredDNS != null)
            {
                data.SetRange(49, ByteArray.FromIA5String(AddressToString(PreferredDNS)));
            }
            if (AlternateDNS != null)
            {
                data.SetRange(65, ByteArray.FromIA5String(AddressToString(AlternateDNS)));
            }
            return data.ToBytes();
        }

        /// <summary>
        /// Creates a shallow copy of the current LANConnection.
        /// </summary>
        public LANConnection Clone()
        {
            return (LANConnection)this.MemberwiseClone();
        }
        
        object global::System.ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

        private byte[] AddressToBytes(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            byte[] ip = new byte[4];
            string[] numbers = address.Split(new char[] { '.' });
            for (int i = 0; i < 4; i++)
            {
                ip[i] = Convert.ToByte(numbers[i]);
            }
            return ip;
        }

        private string AddressToString(byte[] address)
        {
            string[] numbers = new string[4];
            for (int i = 0; i < 4; i++)
            {
                numbers[i] = address[i].ToString("000");
            }
            return string.Join(".", numbers);
        }
    }
}
