/*
 * Wraps the file contents in a DataController of type vTachDriverKey and passes every GetDataModel
 * lookup straight to it, keeping no other state.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    public class DriverKey
    {
        private readonly DataController dataController;

        internal DriverKey(FileContents contents)
        {
            dataController = new DataController(Types.vTachDriverKey, contents);
        }

        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, fileOccurrence);
        }
    }
}
