/*
 * Decodes second-generation fault records into VUFaultRecord_G2 values in InnerList, one per
 * fileLength-byte slice of fileContent.contents. The record uses 19-byte card fields and ends with
 * manufacturer data. It has no similar-events count.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUFaultRecordCollection_G2 : DataModelCollection<VUFaultRecord_G2>
    {
        
        internal VUFaultRecordCollection_G2(FileContent fileContent)
            : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                InnerList.Add(new VUFaultRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));            
        }        
        
    }

    public struct VUFaultRecord_G2
    {
        public byte faultType;

        public byte faultRecordPurpose;

        public TimeReal faultBeginTime;

        public TimeReal faultEndTime;

        public FullCardNumberAndGeneration driverSlotBeginCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotBeginCardNumberAndGeneration;

        public FullCardNumberAndGeneration driverSlotEndCardNumberAndGeneration;

        public FullCardNumberAndGeneration codriverSlotEndCardNumberAndGeneration;

        public byte manufacturerCode;

        public string manufacturerSpecificErrorCode;

        internal VUFaultRecord_G2(byte[] data)
        {
            faultType = data[0];
            faultRecordPurpose = data[1];
            faultBeginTime = ByteArray.ToTimeReal(data, 2);
            faultEndTime = ByteArray.ToTimeReal(data, 6);
            // The cards start at 10, 29, 48 and 67. With no count byte, the manufacturer code
            // follows directly at 67 + 19 = 86, one byte earlier than in the second-generation
            // event record.
            driverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 10, 19));
            codriverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 29, 19));
            driverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 48, 19));
            codriverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 67, 19));
            manufacturerCode = data[86];
            // Bytes 87 to 89 are turned into a string by ToHexString, so each slice must reach
            // offset 89.
            manufacturerSpecificErrorCode = ByteArray.ToHexString(data, 87, 3);
        }

    }    
}
