/*
 * Holds one smart card command as class byte, instruction, two parameter bytes, optional data and
 * an expected response length, and turns it into bytes with ToBytes. Callers usually copy a shared
 * prototype and then set the parameters, data or length on the copy.
 */
using Valnenix.System;

namespace ObveRix.Utilities
{
    internal class APDUCommand
    {
        public APDUCommand(byte @class, byte instruction)
            : this(@class, instruction, 0x00, 0x00, 0x00)
        {
        }

        public APDUCommand(byte @class, byte instruction, byte parameter1, byte parameter2)
            : this(@class, instruction, parameter1, parameter2, 0x00)
        {
        }

        public APDUCommand(byte @class, byte instruction, byte parameter1, byte parameter2, byte length)
        {
            Class = @class;
            Instruction = instruction;
            Parameter1 = parameter1;
            Parameter2 = parameter2;
            ResponseLength = length;
        }

        /// <summary>
        /// The copy shares the prototype's Data array reference, because arrays are reference
        /// types, while the byte fields are copied by value.
        /// </summary>
        public APDUCommand(APDUCommand commandPrototype)
        {
            Class = commandPrototype.Class;
            Instruction = commandPrototype.Instruction;
            Parameter1 = commandPrototype.Parameter1;
            Parameter2 = commandPrototype.Parameter2;
            Data = commandPrototype.Data;
            ResponseLength = commandPrototype.ResponseLength;
        }

        public byte Class
        {
            get;
            private set;
        }

        public byte Instruction
        {
            get;
            private set;
        }

        public byte Parameter1
        {
            get;
            set;
        }

        public byte Parameter2
        {
            get;
            set;
        }

        public byte[] Data
        {
            get;
            set;
        }

        public byte ResponseLength
        {
            get;
            set;
        }

        /// <summary>
        /// Writes CLA INS P1 P2 and then one length byte. With no data, that byte is
        /// ResponseLength, so ReadBinary with length 25 gives 00 B0 00 00 19. With data, it is the
        /// data length followed by the data, so a select of file 05 01 gives 00 A4 02 0C 02 05 01
        /// and ResponseLength is not sent.
        /// </summary>
        public byte[] ToBytes()
        {
            ByteArray apdu = new ByteArray(new byte[] { Class, Instruction, this.Parameter1, this.Parameter2 });

            if (Data == null)
            {
                apdu.Append(new byte[] { ResponseLength });
            }
            else
            {
                // The cast keeps only the low 8 bits of the length.
                apdu.Append(new byte[] { (byte)Data.Length });
                apdu.Append(Data);
            }

            return apdu.ToBytes();
        }
    }
}
