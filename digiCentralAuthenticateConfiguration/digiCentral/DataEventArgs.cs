/*
 * Carries a byte array as event data; handlers can't reassign Data.
 */
using System;

namespace digiCentral
{
	public class DataEventArgs : EventArgs
	{

		public byte[] Data { get; private set; }

		public DataEventArgs(byte[] data)
		{
			Data = data;
		}

	}
}
