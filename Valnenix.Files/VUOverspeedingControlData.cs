/*
 * Reads overspeed control data from one byte array, which is also handed whole to DataModel. It
 * holds two timestamps at offsets 0 and 4 and a count byte at 8.
 */
using Valnenix.System;

namespace Valnenix.Files
{
	public class VUOverspeedingControlData : DataModel
	{
        public TimeReal lastOverspeedControlTime;

        public TimeReal firstOverspeedSince;

        public byte numberOfOverspeedSince;

		internal VUOverspeedingControlData(byte[] data)
			: base(data)
		{
			lastOverspeedControlTime = ByteArray.ToTimeReal(data, 0);
			firstOverspeedSince = ByteArray.ToTimeReal(data, 4);
			numberOfOverspeedSince = data[8];
		}
	}
}
