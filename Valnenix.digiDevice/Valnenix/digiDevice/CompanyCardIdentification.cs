using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the company card identification in the device unit which is made up of the account ID and a key.
    /// </summary>
    public class CompanyCardIdentification
    {
        /// <summary>
        /// Creates an instance of type CompanyCardIdentification with the provided identification.
        /// </summary>
        /// <param name="b"></param>
        /// <example>
        /// <code>
        /// Get the company card identification:
        /// CompanyCardIdentification userCardID = device.Data.UserCardID;
        /// </code>
        /// </example>
        internal CompanyCardIdentification(byte[] b)
        {
            this.AccountID = ByteArray.ToIA5String(b, 0, 32);
            this.Key = ByteArray.ToIA5String(b, 32, 32);
        }

        /// <summary>
        /// Gets or sets the identifier of the service used to identify the device unit.
        /// </summary>
        public string AccountID { get; set; }
        /// <summary>
        /// Gets or sets the security code used to secure the signature.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Converts the current state to a byte-array.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArray data = new ByteArray(64);
            data.SetRange(0, ByteArray.FromIA5String(AccountID));
            data.SetRange(32, ByteArray.FromIA5String(Key));
            return data.ToBytes();
        }
    }  
}
