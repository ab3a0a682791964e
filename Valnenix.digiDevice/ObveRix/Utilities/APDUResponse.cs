/*
 * Splits a raw card reply into the payload Data and the last two status bytes, whose big-endian
 * value is Status; for example, SW 90 00 gives 36864.
 */
using System;

namespace ObveRix.Utilities
{
    internal class APDUResponse
	{
		public APDUResponse(byte[] data)
		{
			// A reply of exactly two bytes leaves Data null.
			if(data.Length > SW_LENGTH)
			{
				Data = new byte[data.Length - SW_LENGTH];
				Array.Copy(data, Data, Data.Length);
            }

			SW = new byte[SW_LENGTH];
			Array.Copy(data, data.Length - SW_LENGTH, SW, 0, SW_LENGTH);
		}

		public byte[] Data
		{
			get;
			private set;
		}

		public byte[] SW
		{
			get;
			private set;
		}

		public int Status
		{
			get
			{
				return (SW[1] + (SW[0] * 256));
			}
		}

		public const int SW_LENGTH = 2;
	}
}
