/*
 * Exposes one vehicle unit's decoded file contents: a DataController built over the contents
 * answers record lookups by file ID, record type and occurrence. The vehicle properties try file
 * IDs in a fixed order ("7631", then "7621", then "7601") and return the first record found, with
 * an empty value or MinValue when none exists. The nation code can also be recovered from
 * calibration records. GetFilename combines these properties with a download time into one of
 * three naming conventions, and IsSpecial chooses the prefix or extension.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnenix.Files
{
    public class VehicleUnit
    {
        private readonly DataController dataController;

        /// <summary>
        /// Builds the DataController and the TREPs view from the same contents, so the lookups and
        /// TREPs always describe one file.
        /// </summary>
        internal VehicleUnit(FileContents contents, bool isSpecial)
        {
            this.dataController = new DataController(Types.VehicleUnit, contents);
            this.TREPs = contents.TREPs;
            this.IsSpecial = isSpecial;
        }

        public TREPDictionary TREPs { get; private set; }

        public Valnenix.System.TimeReal CurrentDateTime
        {
            get
            {
                // The ?? chain stops at the first non-null lookup, so a "7631" record hides any
                // "7621" or "7601" record. The direct cast then throws if the model found is not a
                // CurrentDateTime.
                CurrentDateTime dm = (CurrentDateTime)(GetDataModel("7631", RecordType.CurrentDateTime, 0) ??
                    GetDataModel("7621", RecordType.CurrentDateTime, 0) ??
                    GetDataModel("7601", "CurrentDateTime", 0));

                if (dm != null)
                {
                    return dm.currentDateTime;
                }
                else
                {
                    // MinValue tells callers that no file held a date record.
                    return Valnenix.System.TimeReal.MinValue;
                }
            }
        }

        public string VehicleIdentificationNumber
        {
            get
            {
                // Occurrence 0 is the only one read here and in the sibling properties.
                VehicleIdentificationNumber g2v2 = (VehicleIdentificationNumber)GetDataModel("7631", RecordType.VehicleIdentificationNumber, 0);
                if (g2v2 != null)
                {
                    return g2v2.vehicleIdentificationNumber;
                }

                VehicleIdentificationNumber g2 = (VehicleIdentificationNumber)GetDataModel("7621", RecordType.VehicleIdentificationNumber, 0);
                if (g2 != null)
                {
                    return g2.vehicleIdentificationNumber;
                }

                VehicleIdentification g1 = (VehicleIdentification)GetDataModel("7601", "VehicleIdentification", 0);
                if (g1 != null)
                {
                    return g1.vehicleIdentificationNumber;
                }

                // Returns an empty string rather than null, so the Trim calls in GetFilename do
                // not throw when no record exists.
                return "";
            }
        }

        public string VehicleRegistrationNumber
        {
            get
            {
                VehicleRegistrationIdentification g2v2 = (VehicleRegistrationIdentification)GetDataModel("7631", RecordType.VehicleRegistrationIdentification, 0);
                if (g2v2 != null)
                {
                    return g2v2.vehicleRegistrationNumber;
                }

                VehicleRegistrationNumber g2 = (VehicleRegistrationNumber)GetDataModel("7621", RecordType.VehicleRegistrationNumber, 0);
                if (g2 != null)
                {
                    return g2.vehicleRegistrationNumber;
                }

                // The "7601" lookup uses the string record-type overload, and one
                // VehicleIdentification record supplies both the number and the nation.
                VehicleIdentification g1 = (VehicleIdentification)GetDataModel("7601", "VehicleIdentification", 0);
                if (g1 != null)
                {
                    return g1.vehicleRegistrationNumber;
                }

                return "";
            }
        }

        public string VehicleRegistrationNationAlpha
        {
            get
            {
                // Unlike the other properties, this one has no "7621" step and goes straight from
                // "7631" to "7601".
                VehicleRegistrationIdentification g2v2 = (VehicleRegistrationIdentification)GetDataModel("7631", RecordType.VehicleRegistrationIdentification, 0);
                if (g2v2 != null)
                {
                    return NationAlpha.GetNationAlpha(g2v2.vehicleRegistrationNation);
                }

                VehicleIdentification g1 = (VehicleIdentification)GetDataModel("7601", "VehicleIdentification", 0);
                if (g1 != null)
                {
                    return NationAlpha.GetNationAlpha(g1.vehicleRegistrationNation);
                }

                // try to find one from VU Calibration Record.
                VUCalibrationRecordCollection_G2 coll = (VUCalibrationRecordCollection_G2)GetDataModel("7625", RecordType.VuCalibrationRecord, 0);
                if (coll != null)
                {
                    // Each of these calls runs its own lookup chain again. If both resolve to "",
                    // calibration records with empty fields can still match.
                    string vin = VehicleIdentificationNumber;
                    string vrn = VehicleRegistrationNumber;

                    // Walks from the last record to the first, so the highest-indexed match wins.
                    // Its purpose must be one of the five listed, and its VIN and VRN must equal
                    // the resolved values exactly, without trimming.
                    for (int i = coll.Count - 1; i >= 0; i--)
                    {
                        VUCalibrationRecord_G2 rec = coll[i];
                        if ( (vin == rec.vehicleIdentificationNumber) &&
                            (vrn == rec.vehicleRegistrationNumber) &&
                            
                            (Array.IndexOf(new CalibrationPurpose[] {
                                CalibrationPurpose.Activation,
                                CalibrationPurpose.FirstInstallation,
                                CalibrationPurpose.Installation,
                                CalibrationPurpose.PeriodicInspection,
                                CalibrationPurpose.VRNEntryByCompany }, rec.calibrationPurpose)) >= 0)
                        {
                            return NationAlpha.GetNationAlpha(rec.vehicleRegistrationNation);
                        }
                    }
                }
                return "";
            }
        }

        public bool IsSpecial { get; private set; }

        /// <summary>
        /// The three GetDataModel overloads only forward to the DataController. They are public so
        /// callers can reach records that no property covers.
        /// </summary>
        public DataModel GetDataModel(string fileID, string recordType, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, recordType, fileOccurrence);
        }

        public DataModel GetDataModel(string fileID, RecordType recordType, int fileOccurrence)
        {
            return dataController.GetDataModel(fileID, recordType, fileOccurrence);
        }

        public DataModel GetDataModel(string fileID)
        {
            return dataController.GetDataModel(fileID);
        }

        public string GetFilename(DateTime downloadDate, int namingConvention)
        {
            List<string> fileNameParts = new List<string>();

            switch (namingConvention)
            {
                // Missing numbers become empty parts, and Join then leaves adjacent underscores,
                // for example "M_date_time__" before ".ddd".
                case 0: // As prescribed for original naming convention (see Annex 8: File names Appendix 3.pdf).
                    if (IsSpecial)
                    {
                        fileNameParts.Add("S");
                    }
                    else
                    {
                        fileNameParts.Add("M");
                    }
                    fileNameParts.Add(downloadDate.ToString("yyyyMMdd"));
                    fileNameParts.Add(downloadDate.ToString("HHmm"));
                    fileNameParts.Add(this.VehicleRegistrationNumber.Trim());
                    fileNameParts.Add(this.VehicleIdentificationNumber.Trim());
                    return string.Join("_", fileNameParts.ToArray()) + ".ddd";

                case 1:  // As prescribed by the regulation 68F.027 in §5, §2, b.
                    // PadRight fills the nation to at least 3 characters and the number to 13 but
                    // never truncates, so longer values make the name longer. For example, "B"
                    // becomes "B__", and "AB 123" becomes "AB_123" and is then padded to
                    // "AB_123_______".
                    fileNameParts.Add(VehicleRegistrationNationAlpha.PadRight(3, '_'));
                    fileNameParts.Add(this.VehicleRegistrationNumber.Trim().Replace(' ', '_').PadRight(13, '_'));
                    // Parts are joined with no separator, so the padding alone keeps the fixed
                    // field widths.
                    fileNameParts.Add(downloadDate.ToString("yyMMddHHmm"));
                    return string.Join("", fileNameParts.ToArray()) + (IsSpecial ? ".s1b" : ".v1b");

                case 2: // As prescribed by Luxembourg's METL.
                    if (IsSpecial)
                    {
                        fileNameParts.Add("S");
                    }
                    else
                    {
                        fileNameParts.Add("V");
                    }
                    fileNameParts.Add(this.VehicleRegistrationNumber.Trim());
                    fileNameParts.Add(VehicleRegistrationNationAlpha);
                    fileNameParts.Add(downloadDate.ToString("yyyyMMdd_HHmm"));
                    return string.Join("_", fileNameParts.ToArray()) + ".tgd";

                default:
                    // An unknown convention yields null rather than an exception, so callers must
                    // check the result.
                    return null;
            }
        }
    }
}
