/*
 * Parses detailed speed blocks into VUSpeedRecord values kept in the base class's InnerList, in
 * file order, and lets callers look up a block by its begin time.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public class VUDetailedSpeedRecordCollection : DataModelCollection<VUSpeedRecord>
    {
        internal VUDetailedSpeedRecordCollection(FileContent fileContent) :
            base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUSpeedRecord(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
		
		/// <summary>
		/// Scans linearly and returns the first index whose speedBlockBeginDate equals date.
		/// Returns -1 when nothing matches or the list is empty.
		/// </summary>
		public int IndexOf(TimeReal date)
		{
			for (int i = 0; i < this.InnerList.Count; i++) 
			{
				if (this.InnerList[i].speedBlockBeginDate == date)
				{
					return i;
				}
			}
			return -1;
		}
    }
	
	public struct VUSpeedRecord
	{
		public TimeReal speedBlockBeginDate;
		public byte[] speedsPerSecond;
		
		internal VUSpeedRecord(byte[] data)
		{
			speedBlockBeginDate = ByteArray.ToTimeReal(data, 0);
			speedsPerSecond = ByteArray.Subbyte(data, 4, 60);
		}
	}
}
