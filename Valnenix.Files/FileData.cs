/*
 * Turns stored card and vehicle-unit file contents into typed DataModel objects. Each
 * DataController is fixed at construction to one source type. Every lookup goes through the
 * FileContents indexer and then through getDataModel, which dispatches on that type to a private
 * switch. That switch chooses a class by file ID and occurrence, or for vehicle units by file ID
 * and record type. Lookups with no stored content or no matching case return null. Vehicle-unit
 * day-of-activity files are instead assembled by GetDataModel(string), which merges several record
 * types per occurrence into one collection.
 */
using System;
using System.Linq;
using Valnenix.System;

namespace Valnenix.Files
{
    internal class DataController
    {
        /// <summary>
        /// Selects which per-type switch getDataModel uses; being readonly, one controller never
        /// mixes card and vehicle-unit mappings.
        /// </summary>
        private readonly Types type;
        private readonly FileContents fileContents;

        public DataController(Types type, FileContents fileContents)
        {
            this.type = type;
            this.fileContents = fileContents;
        }

        #region Card Data

        /// <summary>
        /// The occurrence is passed to the indexer and checked again by the card switches, where
        /// only 0 and 2 match (0 only for driver keys); the vehicle-unit mapping ignores it.
        /// </summary>
        public DataModel GetDataModel(string fileID, int fileOccurrence)
        {
            return getDataModel(fileContents[fileID, fileOccurrence]);
        }

		/// <summary>
		/// Record type given as text; getVehicleUnitDataModel compares the first vehicle-unit group
		/// and the VDO types as text and parses the others into RecordType.
		/// </summary>
		public DataModel GetDataModel(string fileID, string recordType, int fileOccurrence)
		{
			return getDataModel(fileContents[fileID, recordType, fileOccurrence]);
		}

		/// <summary>
		/// Same lookup with the record type as a RecordType value, resolved by the matching
		/// FileContents indexer.
		/// </summary>
		public DataModel GetDataModel(string fileID, RecordType recordType, int fileOccurrence)
		{
			return getDataModel(fileContents[fileID, recordType, fileOccurrence]);
		}

		#endregion

        #region VU Data

        /// <summary>
        /// Builds collections for the vehicle-unit daily activity files, which are stored as
        /// several record types per day. Returns null when the controller is not for a vehicle
        /// unit, when the file ID is not one of the three handled here, or when fileContents.TREPs
        /// lacks the value paired with that ID (2 for "7602", 34 for "7622", 50 for "7632").
        /// </summary>
        public DataModel GetDataModel(string fileID)
        {
            if (type == Types.VehicleUnit)
            { 
                switch (fileID)
                {
                    case "7602":
                        if (fileContents.TREPs.Contains(2))
                        {
							var collection = new DayOfActivityRecordCollection_G1();

							// Each record combines the i-th occurrence of every record type, so
							// parts are paired by index alone. Occurrences sets the record count:
							// with 3, indices 0, 1 and 2 give three DayOfActivityRecord_G1
							// objects.
							for (int i = 0; i < fileContents.TREPs[2].Occurrences; i++)
								collection.Add(
									new DayOfActivityRecord_G1(
										fileContents["7602", "DayOfActivity", i],
										fileContents["7602", "VuCardIWData", i],
										fileContents["7602", "VuActivityDailyData", i],
										fileContents["7602", "VuPlaceDailyWorkPeriodData", i],
										fileContents["7602", "VuSpecificConditionData", i]));

							return collection;
						}
                        // No matching TREPs entry: leave the switch and reach the null at the end.
                        break;

                    case "7622":
						if (fileContents.TREPs.Contains(34))
						{ 
							var collection = new DayOfActivityRecordCollection_G2();

							// Same pattern as "7602", but keyed by RecordType values with seven
							// parts per record instead of five string-named ones.
							for (int i = 0; i < fileContents.TREPs[34].Occurrences; i++)
								collection.Add(
									new DayOfActivityRecord_G2(
										fileContents["7622", RecordType.DateOfDayDownloaded, i],
										fileContents["7622", RecordType.OdometerValueMidnight, i],
										fileContents["7622", RecordType.VuCardIWRecord, i],
										fileContents["7622", RecordType.ActivityChangeInfo, i],
										fileContents["7622", RecordType.VuPlaceDailyWorkPeriodRecord, i],
										fileContents["7622", RecordType.VuGNSSADRecord, i],
										fileContents["7622", RecordType.SpecificConditionRecord, i]));

							return collection;
						}
                    break;

                    case "7632":
						if (fileContents.TREPs.Contains(50))
						{
							var collection = new DayOfActivityRecordCollection_G2v2();

							// Adds border-crossing and load/unload records to the seven parts used
							// for "7622", giving nine per record.
							for (int i = 0; i < fileContents.TREPs[50].Occurrences; i++)
								collection.Add(
									new DayOfActivityRecord_G2v2(
										fileContents["7632", RecordType.DateOfDayDownloaded, i],
										fileContents["7632", RecordType.OdometerValueMidnight, i],
										fileContents["7632", RecordType.VuCardIWRecord, i],
										fileContents["7632", RecordType.ActivityChangeInfo, i],
										fileContents["7632", RecordType.VuPlaceDailyWorkPeriodRecord, i],
										fileContents["7632", RecordType.VuGNSSADRecord, i],
										fileContents["7632", RecordType.SpecificConditionRecord, i],
										fileContents["7632", RecordType.VuBorderCrossingRecord, i],
										fileContents["7632", RecordType.VuLoadUnloadRecord, i]));

							return collection;
						}
					break;
                }
            }

            // Reached for non-vehicle-unit controllers, unhandled file IDs and missing TREPs
            // entries.
            return null;
        }

        #endregion

        /// <summary>
        /// A missing entry yields null before any type switch is entered; a type not listed here
        /// also yields null.
        /// </summary>
        private DataModel getDataModel(FileContent fileContent)
        {
			if (fileContent == null)
				return null;

            switch (type)
            {
                case Types.DriverCard:
                    return getDriverCardDataModel(fileContent);
                case Types.WorkshopCard:
                    return getWorkshopCardDataModel(fileContent);
                case Types.ControlCard:
                    return getControlCardDataModel(fileContent);
                case Types.CompanyCard:
                    return getCompanyCardDataModel(fileContent);
                case Types.VehicleUnit:
                    return getVehicleUnitDataModel(fileContent);
                case Types.vTachDriverKey:
                    return getDriverKeyDataModel(fileContent);
            }

            return null;
        }

		#region DriverCard
		/// <summary>
		/// Occurrence 0 selects the _G1 classes and occurrence 2 the _G2 ones; any other
		/// occurrence, or a file ID not listed under it, returns null. For example "0505" gives
		/// VehiclesUsedRecordCollection_G1 at occurrence 0 and VehiclesUsedRecordCollection_G2 at
		/// occurrence 2, while "0523" is recognised only at occurrence 2.
		/// </summary>
		private DataModel getDriverCardDataModel(FileContent fileContent)
		{
			if (fileContent.fileOccurrence == 0)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new DriverCardApplicationIdentification_G1(fileContent.contents);
					case "0520": return new DriverCardIdentification(fileContent.contents);
					case "050E": return new DriverCardDownload(fileContent.contents);
					case "0521": return new DrivingLicenceInfo(fileContent.contents);
					case "0502": return new EventRecordCollection(fileContent.contents);
					case "0503": return new FaultRecordCollection(fileContent.contents);
					case "0504": return new ActivityDailyRecordCollection(fileContent.contents);
					case "0505": return new VehiclesUsedRecordCollection_G1(fileContent.contents);
					case "0506": return new PlacesRecordCollection_G1(fileContent.contents);
					case "0507": return new CurrentUsage(fileContent.contents);
					case "0508": return new CardControlActivityData(fileContent.contents);
					case "0522": return new SpecificConditionRecordCollection_G1(fileContent.contents);
					default: break;
				}
			else if (fileContent.fileOccurrence == 2)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new DriverCardApplicationIdentification_G2(fileContent.contents);
					case "0520": return new DriverCardIdentification(fileContent.contents);
					case "050E": return new DriverCardDownload(fileContent.contents);
					case "0521": return new DrivingLicenceInfo(fileContent.contents);
					case "0502": return new EventRecordCollection(fileContent.contents);
					case "0503": return new FaultRecordCollection(fileContent.contents);
					case "0504": return new ActivityDailyRecordCollection(fileContent.contents);
					case "0505": return new VehiclesUsedRecordCollection_G2(fileContent.contents);
					case "0506": return new PlacesRecordCollection_G2(fileContent.contents);
					case "0507": return new CurrentUsage(fileContent.contents);
					case "0508": return new CardControlActivityData(fileContent.contents);
					case "0522": return new SpecificConditionRecordCollection_G2(fileContent.contents);
					case "0523": return new VehicleUnitsUsedRecordCollection_G2(fileContent.contents);
					case "0524": return new GNSSAccumulatedDrivingRecordCollection_G2(fileContent.contents);
					// A separate file ID, "0525", carries the _G2v2 application identification
					// next to "0501".
					case "0525": return new DriverCardApplicationIdentification_G2v2(fileContent.contents);
					case "0526": return new PlacesAuthenticationRecordCollection(fileContent.contents);
					case "0527": return new GNSSPlacesAuthenticationRecordCollection(fileContent.contents);
					case "0528": return new CardBorderCrossingsRecordCollection(fileContent.contents);
					case "0529": return new CardLoadUnloadRecordCollection(fileContent.contents);
					case "0530": return new CardLoadTypeEntriesRecordCollection(fileContent.contents);
					default: break;
				}

			return null;
		}
		#endregion
		#region WorkshopCard
		/// <summary>
		/// Follows the driver card pattern, with "0509" and "050A" in place of "050E" and "0521";
		/// occurrence 2 also accepts "0531".
		/// </summary>
		private DataModel getWorkshopCardDataModel(FileContent fileContent)
		{
			if (fileContent.fileOccurrence == 0)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new WorkshopCardApplicationIdentification_G1(fileContent.contents);
					case "0520": return new WorkshopCardIdentification(fileContent.contents);
					case "0509": return new WorkshopCardDownload(fileContent.contents);
					case "050A": return new CalibrationRecordCollection_G1(fileContent.contents);
					case "0502": return new EventRecordCollection(fileContent.contents);
					case "0503": return new FaultRecordCollection(fileContent.contents);
					case "0504": return new ActivityDailyRecordCollection(fileContent.contents);
					case "0505": return new VehiclesUsedRecordCollection_G1(fileContent.contents);
					case "0506": return new PlacesRecordCollection_G1(fileContent.contents);
					case "0507": return new CurrentUsage(fileContent.contents);
					case "0508": return new CardControlActivityData(fileContent.contents);
					case "0522": return new SpecificConditionRecordCollection_G1(fileContent.contents);
					default: break;
				}
			else if (fileContent.fileOccurrence == 2)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new WorkshopCardApplicationIdentification_G2(fileContent.contents);
					case "0520": return new WorkshopCardIdentification(fileContent.contents);
					case "0509": return new WorkshopCardDownload(fileContent.contents);
					case "050A": return new CalibrationRecordCollection_G2(fileContent.contents);
					case "0502": return new EventRecordCollection(fileContent.contents);
					case "0503": return new FaultRecordCollection(fileContent.contents);
					case "0504": return new ActivityDailyRecordCollection(fileContent.contents);
					case "0505": return new VehiclesUsedRecordCollection_G2(fileContent.contents);
					case "0506": return new PlacesRecordCollection_G2(fileContent.contents);
					case "0507": return new CurrentUsage(fileContent.contents);
					case "0508": return new CardControlActivityData(fileContent.contents);
					case "0522": return new SpecificConditionRecordCollection_G2(fileContent.contents);
					case "0523": return new VehicleUnitsUsedRecordCollection_G2(fileContent.contents);
					case "0524": return new GNSSAccumulatedDrivingRecordCollection_G2(fileContent.contents);
					case "0525": return new WorkshopCardApplicationIdentification_G2v2(fileContent.contents);
					case "0526": return new PlacesAuthenticationRecordCollection(fileContent.contents);
					case "0527": return new GNSSPlacesAuthenticationRecordCollection(fileContent.contents);
					case "0528": return new CardBorderCrossingsRecordCollection(fileContent.contents);
					case "0529": return new CardLoadUnloadRecordCollection(fileContent.contents);
					case "0530": return new CardLoadTypeEntriesRecordCollection(fileContent.contents);
					case "0531": return new CalibrationAdditionalDataRecordCollection(fileContent.contents);
					default: break;
				}

			return null;
		}
		#endregion
		#region ControlCard
		/// <summary>
		/// Both occurrences map the same five file IDs to the same classes, so the occurrence only
		/// decides which stored contents are read; ControlCard depends on this when it tries
		/// occurrence 2 and then 0 for "0520".
		/// </summary>
		private DataModel getControlCardDataModel(FileContent fileContent)
		{
			if (fileContent.fileOccurrence == 0)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new ControlCardApplicationIdentification(fileContent.contents);
					case "0520": return new ControlCardIdentification(fileContent.contents);
					case "050C": return new ControlActivityRecordCollection(fileContent.contents);
					default: break;
				}
			else if (fileContent.fileOccurrence == 2)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new ControlCardApplicationIdentification(fileContent.contents);
					case "0520": return new ControlCardIdentification(fileContent.contents);
					case "050C": return new ControlActivityRecordCollection(fileContent.contents);
					default: break;
				}

			return null;
			}
			#endregion
		#region CompanyCard
		/// <summary>
		/// Same shape as the control card mapping, with "050D" as the activity file.
		/// </summary>
		private DataModel getCompanyCardDataModel(FileContent fileContent)
		{
			if (fileContent.fileOccurrence == 0)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new CompanyCardApplicationIdentification(fileContent.contents);
					case "0520": return new CompanyCardIdentification(fileContent.contents);
					case "050D": return new CompanyActivityRecordCollection(fileContent.contents);
					default: break;
				}
			else if (fileContent.fileOccurrence == 2)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0005": return new CardChipIdentification(fileContent.contents);
					case "0501": return new CompanyCardApplicationIdentification(fileContent.contents);
					case "0520": return new CompanyCardIdentification(fileContent.contents);
					case "050D": return new CompanyActivityRecordCollection(fileContent.contents);
					default: break;
				}

			return null;
			}
            #endregion
		#region VehicleUnit
		/// <summary>
		/// Ignores the occurrence and chooses by file ID group and record type; a record type that
		/// does not belong to its group falls through to the null at the end.
		/// </summary>
		private DataModel getVehicleUnitDataModel(FileContent fileContent)
		{
			#region VU G1
			switch (fileContent.fileID)
			{
				case "7600":
				case "7601":
				case "7603":
				case "7604":
				case "7605":
					// Record types are matched as text, so a record type yields the same class
					// whichever of these file IDs holds it. "7602" is not matched here;
					// GetDataModel(string) assembles it from its record types.
					switch (fileContent.recordType)
					{
						case "DownloadInterfaceVersion": return new DownloadInterfaceVersion(fileContent.contents);
						case "VehicleIdentification": return new VehicleIdentification(fileContent.contents);
						case "CurrentDateTime": return new CurrentDateTime(fileContent.contents);

						case "VuDownloadablePeriod": return new VUDownloadablePeriod(fileContent.contents);
						case "CardSlotsStatus": return new CardSlotsStatus(fileContent.contents);
						case "VuDownloadActivityData": return new VUDownloadActivityData_G1(fileContent.contents);

						case "VuCompanyLocksData": return new VUCompanyLocksRecordCollection_G1(fileContent);
						case "VuControlActivityData": return new VUControlActivityRecordCollection_G1(fileContent);

						case "VuFaultData": return new VUFaultRecordCollection_G1(fileContent);
						case "VuEventData": return new VUEventRecordCollection_G1(fileContent);
						case "VuOverSpeedingControlData": return new VUOverspeedingControlData(fileContent.contents);
						case "VuOverSpeedingEventData": return new VUOverspeedingEventRecordCollection_G1(fileContent);
						case "VuTimeAdjustmentData": return new VUTimeAdjustmentRecordCollection_G1(fileContent);

						case "VuDetailedSpeedData": return new VUDetailedSpeedRecordCollection(fileContent);

						case "VuIdentification": return new VUIdentification_G1(fileContent.contents);
						case "SensorPaired": return new SensorPaired(fileContent.contents);
						case "VuCalibrationData": return new VUCalibrationRecordCollection_G1(fileContent);
					}
					break;
			#endregion
			#region VU G2
				case "7621":
				case "7631":

				case "7623":
				case "7633":

				case "7624":
				case "7634":
				case "7625":
				case "7635":
					// Enum.Parse throws ArgumentException when recordType is not a RecordType
					// name, so in this group an unknown record type raises an exception rather
					// than returning null.
					switch ((RecordType)Enum.Parse(typeof(RecordType), fileContent.recordType))
					{
						case RecordType.VehicleIdentificationNumber: return new VehicleIdentificationNumber(fileContent.contents);
						case RecordType.VehicleRegistrationNumber:   return new VehicleRegistrationNumber(fileContent.contents);
						case RecordType.VehicleRegistrationIdentification: return new VehicleRegistrationIdentification(fileContent.contents);
						case RecordType.CurrentDateTime: return new CurrentDateTime(fileContent.contents);

						case RecordType.VuDownloadablePeriod:    return new VUDownloadablePeriod(fileContent.contents);
						case RecordType.CardSlotsStatus:         return new CardSlotsStatus(fileContent.contents);
						case RecordType.VuDownloadActivityData:  return new VUDownloadActivityData_G2(fileContent.contents);
						
						case RecordType.VuCompanyLocksRecord:        return new VUCompanyLocksRecordCollection_G2(fileContent);
						case RecordType.VuControlActivityRecord:     return new VUControlActivityRecordCollection_G2(fileContent);
						
						case RecordType.VuFaultRecord:               return new VUFaultRecordCollection_G2(fileContent);
						case RecordType.VuEventRecord:               return new VUEventRecordCollection_G2(fileContent);
						case RecordType.VuOverSpeedingControlData:   return new VUOverspeedingControlData(fileContent.contents);
						case RecordType.VuOverSpeedingEventRecord:   return new VUOverspeedingEventRecordCollection_G2(fileContent);
						case RecordType.VuTimeAdjustmentRecord:      return new VUTimeAdjustmentRecordCollection_G2(fileContent);
						
						case RecordType.VuDetailedSpeedBlock: return new VUDetailedSpeedRecordCollection(fileContent);
						
						// The class depends on the file ID: "7625" gives the _G2 class and "7635"
						// the _G2v2 class; any other file ID in this group breaks out to null.
						// VuCalibrationRecord below follows the same rule.
						case RecordType.VuIdentification: 
							if (fileContent.fileID == "7625") return new VUIdentification_G2(fileContent.contents);
							if (fileContent.fileID == "7635") return new VUIdentification_G2v2(fileContent.contents);
							break;

						case RecordType.SensorPairedRecord:          return new SensorPairedRecordCollection_G2(fileContent);
						case RecordType.SensorExternalGNSSCoupledRecord: return new SensorExternalGNSSCoupledRecordCollection_G2(fileContent);
						case RecordType.VuCalibrationRecord:    
							if (fileContent.fileID == "7625") return new VUCalibrationRecordCollection_G2(fileContent);
							if (fileContent.fileID == "7635") return new VUCalibrationRecordCollection_G2v2(fileContent);
							break;

						case RecordType.VuCardRecord:                return new VUCardRecordCollection_G2(fileContent);
						case RecordType.VuITSConsentRecord:          return new VUITSConsentRecordCollection_G2(fileContent);
						case RecordType.VuPowerSupplyInterruptionRecord: return new VUPowerSupplyInterruptionCollection_G2(fileContent);
						
					}
				break;
					#endregion
			#region VDO Files
				// Two more file IDs resolved by record type text, again without regard to
				// occurrence.
				case "7612":
				case "7619":
					switch (fileContent.recordType)
					{

						case "VuVDOBrakingEvents": return new VDOBrakingEvents(fileContent);
						case "VuVDOExtendedSpeedData": return new VDOExtendedSpeedRecordCollection(fileContent);
					}
					break;
				}
				#endregion

			return null;
		}
        #endregion
        #region DriverKey
		/// <summary>
		/// Recognises occurrence 0 only; occurrence 2 or any other value returns null.
		/// </summary>
		private DataModel getDriverKeyDataModel(FileContent fileContent)
		{
			if (fileContent.fileOccurrence == 0)
				switch (fileContent.fileID)
				{
					case "0002": return new CardIccIdentification(fileContent.contents);
					case "0501": return new DriverKeyApplicationIdentification(fileContent.contents);
					case "0520": return new DriverKeyIdentification(fileContent.contents);
					case "0521": return new DrivingLicenceInfo(fileContent.contents);
					case "0504": return new ActivityDailyRecordCollection(fileContent.contents);
					default: break;
				}

			return null;
		}
		#endregion
	}

	/// <summary>
	/// Base of every model returned above; the private parameterless constructor makes subclasses
	/// outside this class chain to DataModel(byte[]).
	/// </summary>
	public abstract class DataModel
    {
        private byte[] data;

        private DataModel() { }

        public DataModel(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so a change made through either reference
        /// is seen through both.
        /// </summary>
        public byte[] GetBytes()
        {
            return data;
        }
    }
}
