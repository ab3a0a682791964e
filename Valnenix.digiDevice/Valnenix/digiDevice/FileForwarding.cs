using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents the parameters of the file forwarding service.
    /// </summary>
    public class FileForwarding
    {
        /// <summary>
        /// Creates an instance of type FileForwarding with the provided services parameters.
        /// </summary>
        /// <param name="data"></param>
        /// <example>
        /// <code>
        /// Get the file forwarding parameters:
        /// FileForwarding fwdParam = device.Data.FileForwarding;
        /// </code>
        /// </example>
        internal FileForwarding(byte[] data)
        {
            ForwardingType = ByteArray.ToIA5String(data, 0, 20);
            FileForwardingParameters = new Parameters(data[32]);
            for (byte i = 0; i < FileForwardingParameters.Length; i++)
            {
                FileForwardingParameters[i].Name = ByteArray.ToUInt16(data, 64 + (i * 4));
                FileForwardingParameters[i].Datatype = (Datatypes)ByteArray.ToUInt16(data, 66 + (i * 4));
            }
        }

        /// <summary>
        /// Gets or sets the file forwarding type.
        /// </summary>
        public string ForwardingType { get; set; }
        /// <summary>
        /// Gets or sets the file forwarding parameters.
        /// </summary>
        public Parameters FileForwardingParameters { get; set; }

        /// <summary>
        /// Converts the current state to a byte-array.
        /// </summary>
        internal byte[] ToBytes()
        {
            ByteArray data = new ByteArray(96);
            data.SetRange(0, ByteArray.FromIA5String(ForwardingType));
            data[32] = (byte)FileForwardingParameters.Length;
            for (byte i = 0; i < FileForwardingParameters.Length; i++)
            {
                data.SetRange(64 + (i * 4), ByteArray.FromUInt16(FileForwardingParameters[i].Name));
                data.SetRange(66 + (i * 4), ByteArray.FromUInt16((ushort)FileForwardingParameters[i].Datatype));
            }
            return data.ToBytes();
        }

        /// <summary>
        /// Represents a file forwarding parameter.
        /// </summary>
        public class Parameter : global::System.ICloneable
        {
            /// <summary>
            /// Gets or sets the parameter name.
            /// </summary>
            public ushort Name { get; set; }
            /// <summary>
            /// Gets or sets the parameter datatype.
            /// </summary>
            public Datatypes Datatype { get; set; }
            /// <summary>
            /// Gets or sets the parameter value.
            /// </summary>
            public string Value { get; set; }

            /// <summary>
            /// Creates a shallow copy of the current Parameter.
            /// </summary>
            public Parameter Clone()
            {
                return (Parameter)this.MemberwiseClone();
            }

            object global::System.ICloneable.Clone()
            {
                return this.MemberwiseClone();
            }
        }

        /// <summary>
        /// Represents a collection of file forwarding parameters.
        /// </summary>
        public class Parameters
        {
            private Parameter[] list;
            /// <summary>
            /// Creates an instance of type Parameters.
            /// </summary>
            /// <param name="count">Specifies the amount of parameters that the collection may contain.</param>
            public Parameters(byte count)
            {
                list = new Parameter[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = new Parameter();
                }
            }

            /// <summary>
            /// Gets the parameter at the specified index.
            /// </summary>
            public Parameter this[byte index]
            {
                get { return list[index]; }
                set { list[index] = value; }
            }

            /// <summary>
            /// The amount of parameters that the collection may contain.
            /// </summary>
            public int Length
            {
                get { return list.Length; }
            }
        }

        /// <summary>
        /// Represents the possible datatypes of the file forwarding parameter.
        /// </summary>
        public enum Datatypes
        {
            URL = 0,
            Alphanumeric = 1,
            EmailAddress = 2,
            Numeric = 3
        }
    }  
}
