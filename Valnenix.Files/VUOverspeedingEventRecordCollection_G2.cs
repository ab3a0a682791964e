/*
 * Decodes second-generation overspeeding event records, one VUOverspeedingEventRecord_G2 per
 * fileLength-byte slice of fileContent.contents, stored in InnerList. The full contents array goes
 * to the DataModelCollection base.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUOverspeedingEventRecordCollection_G2 : DataModelCollection<VUOverspeedingEventRecord_G2>
    {
        
		 internal VUOverspeedingEventRecordCollection_G2(FileContent fileContent)
            : base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUOverspeedingEventRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
    }

    public struct VUOverspeedingEventRecord_G2
    {
        public byte eventType;

        public byte eventRecordPurpose;

        public TimeReal eventBeginTime;

        public TimeReal eventEndTime;

        public byte maxSpeedValue;

        public byte averageSpeedValue;

        public FullCardNumberAndGeneration driverSlotBeginCardNumberAndGeneration;

        public int similarEventsNumber;

        internal VUOverspeedingEventRecord_G2(byte[] data)
        {
            eventType = data[0];
            eventRecordPurpose = data[1];
            eventBeginTime = ByteArray.ToTimeReal(data, 2);
            eventEndTime = ByteArray.ToTimeReal(data, 6);
            maxSpeedValue = data[10];
            averageSpeedValue = data[11];
            // The 19-byte card field runs from 12 to 30, which moves the count to 31, one byte
            // later than in the first-generation record.
            driverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 12, 19));
            // The count byte is widened to int, so it stays between 0 and 255.
            similarEventsNumber = ByteArray.ToUInt8(data, 31);
        }
    }    
}
