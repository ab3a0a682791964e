/*
 * Decodes second-generation time adjustment records, one VUTimeAdjustmentRecord_G2 per
 * fileLength-byte slice of fileContent.contents, into InnerList. The layout matches the
 * first-generation record except for the final card field.
 */
using Valnenix.System;


namespace Valnenix.Files             
{
    public class VUTimeAdjustmentRecordCollection_G2 : DataModelCollection<VUTimeAdjustmentRecord_G2>
    {
        
		internal VUTimeAdjustmentRecordCollection_G2(FileContent fileContent)
            : base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUTimeAdjustmentRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }

    public struct VUTimeAdjustmentRecord_G2
    {
        public TimeReal oldTimeValue;

        public TimeReal newTimeValue;

        public string workshopName;

        public string workshopAddress;

        public FullCardNumberAndGeneration workshopCardNumberAndGeneration;

        internal VUTimeAdjustmentRecord_G2(byte[] data)
        {
            oldTimeValue = ByteArray.ToTimeReal(data, 0);
            newTimeValue = ByteArray.ToTimeReal(data, 4);
            // The two 36-byte text fields at 8 and 44 end at offset 79.
            workshopName = ByteArray.ToString(data, 8, 36);
            workshopAddress = ByteArray.ToString(data, 44, 36);
            // The workshop card field here is 19 bytes from offset 80, one more than the
            // first-generation 18, so each slice must reach offset 98.
            workshopCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 80, 19));
        }        
    }
}
