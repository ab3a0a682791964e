/*
 * Decodes one 105-byte calibration record into public fields, each read at a fixed offset through
 * ByteArray helpers. CalibrationRecordCollection cuts its buffer into 105-byte slots and builds
 * one record from each slot whose first byte is not zero.
 */
#pragma warning disable 1591


using Valnenix.System;

namespace Valnenix.Files {
    public struct CalibrationRecord {
        public CalibrationPurpose calibrationPurpose;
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

        public string vuPartNumber;

        public ExtendedSerialNumber vuSerialNumber;
        public ExtendedSerialNumber sensorSerialNumber;

        /// <summary>
        /// Offsets are absolute within the record, and each field starts where the previous one
        /// ends: the 14-character registration number at 19 ends at 33, where
        /// wVehicleCharacteristicConstant begins, and the serial number at 97 plus 8 bytes closes
        /// the record at 105.
        /// </summary>
        internal CalibrationRecord(byte[] data) {
            calibrationPurpose = (CalibrationPurpose)ByteArray.ToUInt8(data, 0); ;
            vehicleIdentificationNumber = ByteArray.ToIA5String(data, 1, 17);
            vehicleRegistrationNation = ByteArray.ToUInt8(data, 18);
            vehicleRegistrationNumber = ByteArray.ToString(data, 19, 14);
            wVehicleCharacteristicConstant = ByteArray.ToUInt16(data, 33);
            kConstantOfRecordingEquipment = ByteArray.ToUInt16(data, 35);
            lTyreCircumference = ByteArray.ToUInt16(data, 37);
            tyreSize = ByteArray.ToIA5String(data, 39, 15);
            authorisedSpeed = ByteArray.ToUInt8(data, 54);
            // The odometer values take three bytes each, 55 to 57 and 58 to 60.
            oldOdometerValue = ByteArray.ToUInt24(data, 55);
            newOdometerValue = ByteArray.ToUInt24(data, 58);
            // The three time values take four bytes each, from 61 up to 72, so vuPartNumber starts
            // at 73.
            oldTimeValue = ByteArray.ToTimeReal(data, 61);
            newTimeValue = ByteArray.ToTimeReal(data, 65);
            nextCalibrationDate = ByteArray.ToTimeReal(data, 69);
            vuPartNumber = ByteArray.ToIA5String(data, 73, 16);
            vuSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 89, 8));
            sensorSerialNumber = new ExtendedSerialNumber(ByteArray.Subbyte(data, 97, 8));
        }
    }
}
