/*
 * Builds a collection of SpecificConditionRecord values, one per fileLength-byte slice of
 * fileContent.contents, added through Collection.Add. Each slice is parsed by the
 * SpecificConditionRecord constructor.
 */
using System.Collections.ObjectModel;
using Valnenix.System;

namespace Valnenix.Files
{
    public class VUSpecificConditionRecordCollection : Collection<SpecificConditionRecord>
    {
        internal VUSpecificConditionRecordCollection(FileContent fileContent)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
                Add(new SpecificConditionRecord(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
        }        
    }
}
