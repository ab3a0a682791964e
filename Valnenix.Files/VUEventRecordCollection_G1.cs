/*
 * Decodes first-generation event records. The collection cuts fileContent.contents into
 * noOfRecords slices of fileLength bytes and stores one VUEventRecord_G1 per slice in InnerList.
 * The whole contents array goes to the DataModelCollection base.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUEventRecordCollection_G1 : DataModelCollection<VUEventRecord_G1>
    {
        
		 /// <summary>
		 /// The base gets the full contents buffer, not a single record, while the parsed records
		 /// are appended in file order.
		 /// </summary>
		 internal VUEventRecordCollection_G1(FileContent fileContent)
            : base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUEventRecord_G1(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUEventRecord_G1
    {
        public byte eventType;

        public byte eventRecordPurpose;

        public TimeReal eventBeginTime;

        public TimeReal eventEndTime;

        public FullCardNumber driverSlotBeginCardNumber;

        public FullCardNumber codriverSlotBeginCardNumber;

        public FullCardNumber driverSlotEndCardNumber;

        public FullCardNumber codriverSlotEndCardNumber;

        public int similarEventsNumber;

        internal VUEventRecord_G1(byte[] data)
        {
            eventType = data[0];
            eventRecordPurpose = data[1];
            eventBeginTime = ByteArray.ToTimeReal(data, 2);
            eventEndTime = ByteArray.ToTimeReal(data, 6);
            // The four 18-byte card slices sit back to back at 10, 28, 46 and 64, so the count
            // byte falls at 64 + 18 = 82.
            driverSlotBeginCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 10, 18));
            codriverSlotBeginCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 28, 18));
            driverSlotEndCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 46, 18));
            codriverSlotEndCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 64, 18));
            // The single count byte is widened to int, so its value stays between 0 and 255.
            similarEventsNumber = ByteArray.ToUInt8(data, 82);
        }
    }    
}
