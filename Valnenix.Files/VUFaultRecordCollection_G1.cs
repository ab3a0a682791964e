/*
 * Decodes first-generation fault records, one VUFaultRecord_G1 per fileLength-byte slice of
 * fileContent.contents, kept in InnerList. The layout matches the first-generation event record up
 * to offset 81 but has no similar-events count.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUFaultRecordCollection_G1 : DataModelCollection<VUFaultRecord_G1>
    {
        
        internal VUFaultRecordCollection_G1(FileContent fileContent)
            : base(fileContent.contents) 
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUFaultRecord_G1(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }       
        
    }

    public struct VUFaultRecord_G1
    {
        public byte faultType;

        public byte faultRecordPurpose;

        public TimeReal faultBeginTime;

        public TimeReal faultEndTime;

        public FullCardNumber driverSlotBeginCardNumber;

        public FullCardNumber codriverSlotBeginCardNumber;

        public FullCardNumber driverSlotEndCardNumber;

        public FullCardNumber codriverSlotEndCardNumber;

        internal VUFaultRecord_G1(byte[] data)
        {
            faultType = data[0];
            faultRecordPurpose = data[1];
            faultBeginTime = ByteArray.ToTimeReal(data, 2);
            faultEndTime = ByteArray.ToTimeReal(data, 6);
            // The four 18-byte card slices start at 10, 28, 46 and 64, so the last one ends at
            // offset 81.
            driverSlotBeginCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 10, 18));
            codriverSlotBeginCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 28, 18));
            driverSlotEndCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 46, 18));
            codriverSlotEndCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 64, 18));
        }
    }    
}
