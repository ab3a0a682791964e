/*
 * Maps mobile network settings to a 104-byte record of fixed-width IA5 fields and back. The name,
 * APN, user, password and PIN fields start at offsets 0, 16, 48, 72 and 96 and are 16, 32, 24, 24
 * and 8 bytes long. MobileNetworks keeps an in-memory list of these entries plus a configuration
 * array whose first two bytes hold the selected and last-used network. Setting either of those
 * bytes writes it into that array and passes the whole array to the setConfig delegate. Add, Clear
 * and Remove change only the in-memory list.
 */
using System;
using System.Collections.Generic;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    public class MobileNetwork : ICloneable
    {
        #region Constructors

        public MobileNetwork() {
            this.Name = "";
            this.APN = "";
            this.User = "";
            this.PWD = "";
            this.PIN = "";
        }

        #endregion

        #region Internal Constructors
        internal MobileNetwork(byte[] b) : this() {
            // A first byte of 0xFF or 0 marks an empty record, and all fields stay "".
            if (b[0] == 0xFF | b[0] == 0) { return; }
            this.Name = ByteArray.ToIA5String(b, 0, 16);
            this.APN = ByteArray.ToIA5String(b, 16, 32);
            this.User = ByteArray.ToIA5String(b, 48, 24);
            this.PWD = ByteArray.ToIA5String(b, 72, 24);
            // The PIN is read only when the record is longer than 96 bytes, so a 96-byte record
            // leaves it "".
            if (b.Length > 96) { this.PIN = ByteArray.ToIA5String(b, 96, 8); }
        }
        #endregion

        #region Public Properties

        public string Name { get; set; }
        public string APN { get; set; }
        public string User { get; set; }
        public string PWD { get; set; }
        public string PIN { get; set; }

        #endregion

        #region Public Methods

        public byte[] ToBytes() {
            ByteArray b = new ByteArray(104);
            // When Name is null or empty, no field is written, so the other settings of an unnamed
            // entry are not stored.
            if (!string.IsNullOrEmpty(this.Name)) {
                b.SetRange(0, ByteArray.FromIA5String(this.Name));
                b.SetRange(16, ByteArray.FromIA5String(this.APN));
                b.SetRange(48, ByteArray.FromIA5String(this.User));
                b.SetRange(72, ByteArray.FromIA5String(this.PWD));
                b.SetRange(96, ByteArray.FromIA5String(this.PIN));
            }
            return b.ToBytes();
        }
        #endregion

        #region Custom Methods
        /// <summary>
        /// A memberwise copy is enough here, because every field is an immutable string and setting
        /// a property on the clone leaves the original unchanged.
        /// </summary>
        public MobileNetwork Clone() { return (MobileNetwork)MemberwiseClone(); }
        object ICloneable.Clone() { return MemberwiseClone(); }
        #endregion
    }

    public class MobileNetworks : IEnumerable<MobileNetwork>
    {
        #region Variables
        private SetConfiguration setConfig;
        /// <summary>
        /// This is the caller's array, kept without copying, so the setters change it in place
        /// before passing it to setConfig.
        /// </summary>
        private byte[] data;
        private List<MobileNetwork> list;
        #endregion

        #region Constructors

        internal MobileNetworks(byte[] data, SetConfiguration setConfig)
        {
            this.setConfig = setConfig;
            this.data = data;
            this.list = new List<MobileNetwork>();
        }

        #endregion

        #region Public Methods
        public void Add(MobileNetwork item) { this.list.Add(item); }

        public void Clear() { this.list.Clear(); }
        public void Remove(MobileNetwork item) { this.list.Remove(item); }
        public IEnumerator<MobileNetwork> GetEnumerator() { return this.list.GetEnumerator(); }
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator() { return this.list.GetEnumerator(); }
        #endregion

        #region Public Properties
        public byte SelectedNetwork
        {
            get { return this.data[0]; }
            set
            {
                // The whole configuration array is sent on every change, not just the byte that
                // changed.
                this.data[0] = value;
                this.setConfig(this.data);
            }
        }

        public byte LastUsedNetwork
        {
            get { return this.data[1]; }
            set {
                this.data[1] = value;
                this.setConfig(this.data);
            }
        }
        #endregion
    }
}
