/*
 * Decodes second-generation event records, one VUEventRecord_G2 per fileLength-byte slice of
 * fileContent.contents, into InnerList. The layout follows the first-generation record, but each
 * card field is 19 bytes instead of 18, and a manufacturer code plus a 3-byte manufacturer field
 * follow the count.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUEventRecordCollection_G2 : DataModelCollection<VUEventRecord_G2>
    {
        
        internal VUEventRecordCollection_G2(FileContent fileContent)
            : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                InnerList.Add(new VUEventRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
    }

    public struct VUEventRecord_G2
    {
        public byte eventType;

        public byte eventRecordPurpose;

        public TimeReal eventBeginTime;

        public TimeReal eventEndTime;

        public FullCardNumberAndGeneration driverSlotBeginCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotBeginCardNumberAndGeneration;

        public FullCardNumberAndGeneration driverSlotEndCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotEndCardNumberAndGeneration;

        public int similarEventsNumber;

        public byte manufacturerCode;

        public string manufacturerSpecificErrorCode;

        internal VUEventRecord_G2(byte[] data)
        {
            eventType = data[0];
            eventRecordPurpose = data[1];
            eventBeginTime = ByteArray.ToTimeReal(data, 2);
            eventEndTime = ByteArray.ToTimeReal(data, 6);
            // The cards start at 10, 29, 48 and 67, each 19 bytes long. That puts the count at 67
            // + 19 = 86 and the manufacturer code at 87.
            driverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 10, 19));
            codriverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 29, 19));
            driverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 48, 19));
            codriverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 67, 19));
            similarEventsNumber = ByteArray.ToUInt8(data, 86);
            manufacturerCode = data[87];
            // The three bytes from 88 are turned into a string by ToHexString rather than read as
            // a number, so each slice must reach offset 90.
            manufacturerSpecificErrorCode = ByteArray.ToHexString(data, 88, 3);
        }

    }
}
