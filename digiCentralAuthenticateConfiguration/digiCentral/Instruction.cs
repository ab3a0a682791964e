/*
 * Builds one outgoing packet: header, command, two-byte data length, data and a checksum byte;
 * ToBytes returns that same array.
 */
using System;
using Valnenix.System;

namespace digiCentral
{
	public class Instruction
	{

		private byte[] instruction;

		public Instruction(byte command)
		{
			instruction = new byte[] { Packet.Header, command, 0x00, 0x00, 0x00 };
			// The last byte is still 0 when it is summed, so the checksum covers only the bytes
			// before it: 0x55 plus command 0x01 gives 0x56.
			instruction[instruction.Length - 1] = Packet.GetChecksum(instruction);
		}

		public Instruction(byte command, byte[] data)
		{
			byte[] arrLength = ByteArray.FromUInt16((ushort)data.Length);

			instruction = new byte[data.Length + 4 + 1];
			instruction[0] = Packet.Header;
			instruction[1] = command;
			arrLength.CopyTo(instruction, 2);
			data.CopyTo(instruction, 4);
			instruction[instruction.Length - 1] = Packet.GetChecksum(instruction);
		}

		public byte[] ToBytes()
		{
			return instruction;
		}

	}
}
