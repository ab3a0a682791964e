/*
 * Decodes VU download sections into typed records. Each collection class passes the whole
 * FileContent contents to the DataModelCollection base. It then cuts those contents into
 * noOfRecords consecutive slices of fileLength bytes and builds one record struct per slice, in
 * file order. Each struct constructor reads its fields at fixed offsets within its slice, so a
 * slice must reach the last offset read. The three calibration record versions share one layout up
 * to offset 167 and differ only after it.
 */
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// Reads a 138-byte layout, offsets 0–137: two 36-byte text fields, then IA5 and serial fields,
    /// two dates at 100 and 104, and trailing flags and version text.
    /// </summary>
    public class VUIdentification_G2v2 : DataModel
    {
        public string vuManufacturerName;
        public string vuManufacturerAddress;
        public string vuPartNumber;
        public ExtendedSerialNumber vuSerialNumber;
        public string vuSoftwareVersion;
        public TimeReal vuSoftInstallationDate;
        public TimeReal vuManufacturingDate;
        public string vuApprovalNumber;
        public Generation generation;
        public VUAbility vuAbility;
        public string vuDigitalMapVersion;

        internal VUIdentification_G2v2(byte[] data) : base(data)
        {
            vuManufacturerName = ByteArray.ToString(data, 0, 36);
            vuManufacturerAddress = ByteArray.ToString(data, 36, 36);
            vuPartNumber = ByteArray.ToIA5String(data, 72, 16);
            vuSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 88, 8));
            vuSoftwareVersion = ByteArray.ToIA5String(data, 96, 4);
            vuSoftInstallationDate = ByteArray.ToTimeReal(data, 100);
            vuManufacturingDate = ByteArray.ToTimeReal(data, 104);
            vuApprovalNumber = ByteArray.ToIA5String(data, 108, 16);
            // Bytes 124 and 125 are cast straight to Generation and VUAbility, so an undefined
            // byte value still becomes an enum value rather than raising an error.
            generation = (Generation)data[124];
            vuAbility = (VUAbility)data[125];
            vuDigitalMapVersion = ByteArray.ToIA5String(data, 126, 12);
        }
    }

    /// <summary>
    /// Reads 20 bytes: an 8-byte serial, an 8-byte IA5 approval number at 8 and a date at 16. The
    /// approval field is half the 16 bytes that SensorPairedRecord_G2 uses.
    /// </summary>
    public class SensorPaired : DataModel
    {
        public ExtendedSerialNumber sensorSerialNumber;
        public string sensorApprovalNumber;
        public TimeReal sensorPairingDateFirst;

        internal SensorPaired(byte[] data) : base(data)
        {
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 0, 8));
            sensorApprovalNumber = ByteArray.ToIA5String(data, 8, 8);
            sensorPairingDateFirst = ByteArray.ToTimeReal(data, 16);
        }
    }

    /// <summary>
    /// Record i is the slice starting at i * fileLength, so fileLength acts as the record size and
    /// stride. Example: noOfRecords 3 and fileLength 28 give slices at 0, 28 and 56. With
    /// noOfRecords 0 the collection stays empty.
    /// </summary>
    public class SensorPairedRecordCollection_G2 : DataModelCollection<SensorPairedRecord_G2>
    {
        internal SensorPairedRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new SensorPairedRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 28-byte layout: an 8-byte serial at 0, a 16-byte IA5 approval number at 8 and the pairing
    /// date at 24–27.
    /// </summary>
    public struct SensorPairedRecord_G2
    {
        public ExtendedSerialNumber sensorSerialNumber;
        public string sensorApprovalNumber;
        public TimeReal sensorPairingDate;

        internal SensorPairedRecord_G2(byte[] data)
        {
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 0, 8));
            sensorApprovalNumber = ByteArray.ToIA5String(data, 8, 16);
            sensorPairingDate = ByteArray.ToTimeReal(data, 24);
        }
    }

    /// <summary>
    /// Uses the same slicing; its record layout matches SensorPairedRecord_G2 with a coupling date
    /// in place of the pairing date.
    /// </summary>
    public class SensorExternalGNSSCoupledRecordCollection_G2 : DataModelCollection<SensorExternalGNSSCoupledRecord_G2>
    {
        internal SensorExternalGNSSCoupledRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new SensorExternalGNSSCoupledRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    public struct SensorExternalGNSSCoupledRecord_G2
    {
        public ExtendedSerialNumber sensorSerialNumber;
        public string sensorApprovalNumber;
        public TimeReal sensorCouplingDate;

        internal SensorExternalGNSSCoupledRecord_G2(byte[] data)
        {
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 0, 8));
            sensorApprovalNumber = ByteArray.ToIA5String(data, 8, 16);
            sensorCouplingDate = ByteArray.ToTimeReal(data, 24);
        }
    }

    public class VUCalibrationRecordCollection_G1 : DataModelCollection<VUCalibrationRecord_G1>
    {
        internal VUCalibrationRecordCollection_G1(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUCalibrationRecord_G1(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 167-byte layout (offsets 0–166): purpose, workshop data, vehicle data, vehicle constants,
    /// tyre data, odometer readings and three dates. The G2 and G2v2 records repeat it exactly up
    /// to offset 167.
    /// </summary>
    public struct VUCalibrationRecord_G1
    {
        public CalibrationPurpose calibrationPurpose;
        public string workshopName;
        public string workshopAddress;
        public FullCardNumber workshopCardNumber;
        public TimeReal workshopCardExpiryDate;
        public string vehicleIdentificationNumber;
        public byte vehicleRegistrationNation;
        public string vehicleRegistrationNumber;
        public ushort wVehicleCharacteristicConstant;
        public ushort kConstantOfRecordingEquipment;
        public ushort lTyreCircumference;
        public string tyreSize;
        public byte authorisedSpeed;
        public uint oldOdometerValue;
        public uint newOdometerValue;
        public TimeReal oldTimeValue;
        public TimeReal newTimeValue;
        public TimeReal nextCalibrationDate;

        internal VUCalibrationRecord_G1(byte[] data)
        {
            // The purpose byte is cast without checking, so an undefined value is kept as a raw
            // enum value.
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0);
            workshopName = ByteArray.ToString(data, 1, 36);
            workshopAddress = ByteArray.ToString(data, 37, 36);
            // The workshop card number takes 18 bytes at 73–90, so the expiry date starts at 91.
            workshopCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 73, 18));
            workshopCardExpiryDate = ByteArray.ToTimeReal(data, 91);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 95, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 112);
            vehicleRegistrationNumber = ByteArray.ToString(data, 113, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 127);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 129);
            // Scales the raw 16-bit value by 0.125, and the cast to ushort drops the fraction.
            // Example: raw 25000 gives 3125, and raw 25003 gives 3125.375, stored as 3125.
            lTyreCircumference = (ushort)(ByteArray.ToUInt16(data, 131) * 0.125);
            tyreSize = ByteArray.ToIA5String(data, 133, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 148);
            // Both odometer values are 3-byte integers (149–151 and 152–154), so neither can
            // exceed 16,777,215.
            oldOdometerValue = ByteArray.ToUInt24(data, 149);
            newOdometerValue = ByteArray.ToUInt24(data, 152);
            oldTimeValue = ByteArray.ToTimeReal(data, 155);
            newTimeValue = ByteArray.ToTimeReal(data, 159);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 163);
        }
    }

    /// <summary>
    /// Slices contents the same way as the G1 collection; the per-record layout is longer, as
    /// VUCalibrationRecord_G2 shows.
    /// </summary>
    public class VUCalibrationRecordCollection_G2 : DataModelCollection<VUCalibrationRecord_G2>
    {
        internal VUCalibrationRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUCalibrationRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// Same layout as VUCalibrationRecord_G1 for offsets 0–166, plus 55 bytes of seal data at
    /// 167–221, for 222 bytes in all.
    /// </summary>
    public struct VUCalibrationRecord_G2
    {
        public CalibrationPurpose calibrationPurpose;
        public string workshopName;
        public string workshopAddress;
        public FullCardNumber workshopCardNumber;
        public TimeReal workshopCardExpiryDate;
        public string vehicleIdentificationNumber;
        public byte vehicleRegistrationNation;
        public string vehicleRegistrationNumber;
        public ushort wVehicleCharacteristicConstant;
        public ushort kConstantOfRecordingEquipment;
        public ushort lTyreCircumference;
        public string tyreSize;
        public byte authorisedSpeed;
        public uint oldOdometerValue;
        public uint newOdometerValue;
        public TimeReal oldTimeValue;
        public TimeReal newTimeValue;
        public TimeReal nextCalibrationDate;
        public SealDataVu sealDataVu;

        internal VUCalibrationRecord_G2(byte[] data)
        {
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0);
            workshopName = ByteArray.ToString(data, 1, 36);
            workshopAddress = ByteArray.ToString(data, 37, 36);
            workshopCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 73, 18));
            workshopCardExpiryDate = ByteArray.ToTimeReal(data, 91);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 95, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 112);
            vehicleRegistrationNumber = ByteArray.ToString(data, 113, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 127);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 129);
            lTyreCircumference = (ushort)(ByteArray.ToUInt16(data, 131) * 0.125);
            tyreSize = ByteArray.ToIA5String(data, 133, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 148);
            oldOdometerValue = ByteArray.ToUInt24(data, 149);
            newOdometerValue = ByteArray.ToUInt24(data, 152);
            oldTimeValue = ByteArray.ToTimeReal(data, 155);
            newTimeValue = ByteArray.ToTimeReal(data, 159);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 163);
            // The seal data starts exactly where nextCalibrationDate ends (163 + 4).
            sealDataVu = new SealDataVu(ByteArray.Subbyte(data, 167, 55));
        }
    }

    /// <summary>
    /// Same slicing as the other calibration collections, with each slice decoded by
    /// VUCalibrationRecord_G2v2.
    /// </summary>
    public class VUCalibrationRecordCollection_G2v2 : DataModelCollection<VUCalibrationRecord_G2v2>
    {
        internal VUCalibrationRecordCollection_G2v2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUCalibrationRecord_G2v2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// Shares the G1 layout up to offset 167, then adds three serial numbers, seal data, load type
    /// and calibration country fields, ending at byte 251 for 252 bytes in all.
    /// </summary>
    public struct VUCalibrationRecord_G2v2
    {
        public CalibrationPurpose calibrationPurpose;
        public string workshopName;
        public string workshopAddress;
        public FullCardNumber workshopCardNumber;
        public TimeReal workshopCardExpiryDate;
        public string vehicleIdentificationNumber;
        public byte vehicleRegistrationNation;
        public string vehicleRegistrationNumber;
        public ushort wVehicleCharacteristicConstant;
        public ushort kConstantOfRecordingEquipment;
        public ushort lTyreCircumference;
        public string tyreSize;
        public byte authorisedSpeed;
        public uint oldOdometerValue;
        public uint newOdometerValue;
        public TimeReal oldTimeValue;
        public TimeReal newTimeValue;
        public TimeReal nextCalibrationDate;
        public ExtendedSerialNumber sensorSerialNumber;
        public ExtendedSerialNumber sensorGNSSSerialNumber;
        public ExtendedSerialNumber rcmSerialNumber;
        public SealDataVu sealDataVu;
        public LoadType byDefaultLoadType;
        public byte calibrationCountry;
        public TimeReal calibrationCountryTimestamp;

        internal VUCalibrationRecord_G2v2(byte[] data)
        {
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0);
            workshopName = ByteArray.ToString(data, 1, 36);
            workshopAddress = ByteArray.ToString(data, 37, 36);
            workshopCardNumber = new FullCardNumber(ByteArray.Subbyte(data, 73, 18));
            workshopCardExpiryDate = ByteArray.ToTimeReal(data, 91);
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 95, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 112);
            vehicleRegistrationNumber = ByteArray.ToString(data, 113, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 127);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 129);
            lTyreCircumference = (ushort)(ByteArray.ToUInt16(data, 131) * 0.125);
            tyreSize = ByteArray.ToIA5String(data, 133, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 148);
            oldOdometerValue = ByteArray.ToUInt24(data, 149);
            newOdometerValue = ByteArray.ToUInt24(data, 152);
            oldTimeValue = ByteArray.ToTimeReal(data, 155);
            newTimeValue = ByteArray.ToTimeReal(data, 159);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 163);
            // Three 8-byte serial numbers fill 167–190, so seal data here starts at 191, not at
            // 167 as in VUCalibrationRecord_G2.
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 167, 8));
            sensorGNSSSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 175, 8));
            rcmSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 183, 8));
            sealDataVu = new SealDataVu(ByteArray.Subbyte(data, 191, 55));
            // The load type byte is cast to LoadType without range checking, like the purpose
            // byte.
            byDefaultLoadType = (LoadType)ByteArray.ToUInt8(data, 246);
            calibrationCountry = ByteArray.ToUInt8(data, 247);
            // The calibration country byte at 247 is kept raw, followed by a 4-byte timestamp at
            // 248–251.
            calibrationCountryTimestamp = ByteArray.ToTimeReal(data, 248);
        }
    }

    public class VUCardRecordCollection_G2 : DataModelCollection<VUCardRecord_G2>
    {
        internal VUCardRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUCardRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 45-byte layout: a 19-byte card number and generation at 0, an 8-byte serial at 19, a 2-byte
    /// structure version as hex at 27 and a 16-byte card number at 29.
    /// </summary>
    public struct VUCardRecord_G2
    {
        public FullCardNumberAndGeneration informationCardNumberAndGeneration;
        public ExtendedSerialNumber cardSerialNumber;
        public string cardStructureVersion;
        public CardNumber cardNumber;

        internal VUCardRecord_G2(byte[] data)
        {
            informationCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 0, 19));
            cardSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 19, 8));
            cardStructureVersion = ByteArray.ToHexString(data, 27, 2);
            cardNumber = new CardNumber(ByteArray.Subbyte(data, 29, 16));
        }
    }

    public class VUITSConsentRecordCollection_G2 : DataModelCollection<VUITSConsentRecord_G2>
    {
        internal VUITSConsentRecordCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUITSConsentRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 20-byte layout: a 19-byte card number and generation, then one consent byte at 19, cast
    /// directly to Bit without checking.
    /// </summary>
    public struct VUITSConsentRecord_G2
    {
        public FullCardNumberAndGeneration fullCardNumberAndGeneration;
        public Bit consent;

        internal VUITSConsentRecord_G2(byte[] data)
        {
            fullCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 0, 19));
            consent = (Bit)data[19];
        }
    }

    public class VUPowerSupplyInterruptionCollection_G2 : DataModelCollection<VUPowerSupplyInterruptionRecord_G2>
    {
        internal VUPowerSupplyInterruptionCollection_G2(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUPowerSupplyInterruptionRecord_G2(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 87-byte layout: two single type bytes, begin and end times at 2 and 6, four 19-byte card
    /// blocks at 10, 29, 48 and 67, and a count byte at 86.
    /// </summary>
    public struct VUPowerSupplyInterruptionRecord_G2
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

        internal VUPowerSupplyInterruptionRecord_G2(byte[] data)
        {
            eventType = data[0];
            eventRecordPurpose = data[1];
            eventBeginTime = ByteArray.ToTimeReal(data, 2);
            eventEndTime = ByteArray.ToTimeReal(data, 6);
            driverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 10, 19));
            codriverSlotBeginCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 29, 19));
            driverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 48, 19));
            codriverSlotEndCardNumberAndGeneration = new FullCardNumberAndGeneration(ByteArray.Subbyte(data, 67, 19));
            // The count is read from a single byte, so it ranges from 0 to 255 even though the
            // field is an int.
            similarEventsNumber = ByteArray.ToUInt8(data, 86);
        }
    }

    public class VDOBrakingEvents : DataModelCollection<VDOBrakingEvent>
    {
        internal VDOBrakingEvents(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VDOBrakingEvent(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }

    /// <summary>
    /// 485-byte layout: a record type byte at 0, a date at 1–4 and 480 speed bytes at 5–484.
    /// </summary>
    public struct VDOBrakingEvent
    {
        public VDOBrakingEventRecordType recordType;
        public TimeReal speedBlockDate;
        public byte[] speedsRecorded;

        internal VDOBrakingEvent(byte[] data)
        {
            recordType = (VDOBrakingEventRecordType)ByteArray.ToUInt8(data, 0);
            speedBlockDate = ByteArray.ToTimeReal(data, 1);
            // The 480 speed bytes are not decoded here and are kept as a raw byte array for
            // callers to interpret.
            speedsRecorded = ByteArray.Subbyte(data, 5, 480);
        }
    }

    /// <summary>
    /// Same slicing as the other collections, with each slice passed to the VUSpeedRecord
    /// constructor.
    /// </summary>
    public class VDOExtendedSpeedRecordCollection : DataModelCollection<VUSpeedRecord>
    {
        internal VDOExtendedSpeedRecordCollection(FileContent fileContent) : base(fileContent.contents)
        {
            for (int i = 0; i < fileContent.noOfRecords; i++)
            {
                base.InnerList.Add(new VUSpeedRecord(ByteArray.Subbyte(fileContent.contents, i * fileContent.fileLength, fileContent.fileLength)));
            }
        }
    }
}
