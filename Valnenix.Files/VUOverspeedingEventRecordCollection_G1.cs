/*
 * Decodes first-generation overspeeding event records. The collection slices fileContent.contents
 * into noOfRecords blocks of fileLength bytes and parses each into a VUOverspeedingEventRecord_G1
 * held in InnerList.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUOverspeedingEventRecordCollection_G1 : DataModelCollection<VUOverspeedingEventRecord_G1>
    {
        
		 internal VUOverspeedingEventRecordCollection_G1(FileContent fileContent)
            : base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUOverspeedingEventRecord_G1(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
    }

    public struct VUOverspeedingEventRecord_G1
    {
        public byte eventType;

        public byte eventRecordPurpose;

        public TimeReal eventBeginTime;

        public TimeReal eventEndTime;

        public byte maxSpeedValue;

        public byte averageSpeedValue;

        public FullCardNumber driverSlotBeginCardNumber;

        public int similarEventsNumber;

        internal VUOverspeedingEventRecord_G1(byte[] data)
        {
            eventType = data[0];
            eventRecordPurpose = data[1];
            eventBeginTime = ByteArray.ToTimeReal(data, 2);
            eventEndTime = ByteArray.ToTimeReal(data, 6);
            // The maximum and average speeds are kept as raw bytes at 10 and 11, with no scaling.
            maxSpeedValue = data[10];
            averageSpeedValue = data[11];
            // Only one card field is read, 18 bytes from offset 12, so the count byte sits at 30.
            driverSlotBeginCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 12, 18));
            similarEventsNumber = ByteArray.ToUInt8(data, 30);
        }
    }    
}
