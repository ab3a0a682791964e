/*
 * Decodes first-generation time adjustment records, one per fileLength-byte slice of
 * fileContent.contents, into InnerList. Each holds the old and new time, the workshop name and
 * address, and the workshop card number.
 */
using Valnenix.System;


namespace Valnenix.Files
{
    public class VUTimeAdjustmentRecordCollection_G1 : DataModelCollection<VUTimeAdjustmentRecord_G1>
    {
        
		 /// <summary>
		 /// The base receives the whole contents buffer, and the records are appended in file
		 /// order.
		 /// </summary>
		 internal VUTimeAdjustmentRecordCollection_G1(FileContent fileContent)
            : base(fileContent.contents)
        {
			for (int i = 0; i < fileContent.noOfRecords; i++)
				InnerList.Add(new VUTimeAdjustmentRecord_G1(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }
       
    }

    public struct VUTimeAdjustmentRecord_G1
    {
        public TimeReal oldTimeValue;

        public TimeReal newTimeValue;

        public string workshopName;

        public string workshopAddress;

        public FullCardNumber workshopCardNumber;

        internal VUTimeAdjustmentRecord_G1(byte[] data)
        {
            oldTimeValue = ByteArray.ToTimeReal(data, 0);
            newTimeValue = ByteArray.ToTimeReal(data, 4);
            // The name and address are 36-byte text fields at 8 and 44, read with
            // ByteArray.ToString, which places the 18-byte card at 80.
            workshopName = ByteArray.ToString(data, 8, 36);
            workshopAddress = ByteArray.ToString(data, 44, 36);
            workshopCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 80, 18));
        }

    }
}
