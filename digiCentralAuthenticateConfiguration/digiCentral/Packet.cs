/*
 * Every packet starts with 0x55 and ends with a byte that equals the sum of the bytes before it,
 * modulo 256.
 */
using System;
using Valnenix.System;

namespace digiCentral
{
	public static class Packet
	{

		public const byte Header = 0x55;

		public static byte GetChecksum(byte[] buffer)
		{
			int checksum = 0;
			foreach (byte value in buffer)
			{
				// For example, 0xF0 followed by 0x20 sums to 0x110, which is kept as 0x10.
				checksum = (checksum + value) % 256;
			}
			return (byte)checksum;
		}

		public static bool CheckChecksum(byte[] packet)
		{
			byte[] withoutChecksum = new byte[packet.Length - 1];
			Array.Copy(packet, withoutChecksum, packet.Length - 1);
			return packet[packet.Length - 1] == Packet.GetChecksum(withoutChecksum);
		}

	}
}
