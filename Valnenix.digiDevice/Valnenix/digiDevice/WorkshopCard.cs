/*
 * Reads the elementary files of a workshop card through a shared TachographCard, returning the
 * blocks built by TransmitWithResults or TransmitWithSignature. GetEFApplicationIdentification has
 * to run first, because it stores the counts that size calibration, events, faults, activity,
 * vehicles, places and CardSize. GetEFIdentification also keeps its parsed result.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Specialization that represents a Workshop Card.
    /// </summary>
    class WorkshopCard
    {
        public WorkshopCard(TachographCard tachoCard)
        {
            this.TachographCard = tachoCard;
        }

        public TachographCard TachographCard
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps its default value, with every count zero, until GetEFApplicationIdentification
        /// runs, so earlier variable reads ask for too few bytes.
        /// </summary>
        public WorkshopCardApplicationIdentification ApplicationIdentification
        {
            get;
            private set;
        }

        public WorkshopCardIdentification Identification
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads EF_Application_Identification
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFApplicationIdentification()
        {
            // Reads 11 bytes, one more than the driver card holds, because of the calibration
            // count. The payload starts at offset 5 of the signed block, and its length is taken
            // from offset 3.
            byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x01 }, 11);

            ApplicationIdentification = new WorkshopCardApplicationIdentification(ByteArray.Subbyte(data, 5, ByteArray.ToUInt16(data, 3)));

            return data;
        }

        /// <summary>
        /// Reads EF_Card_Certificate
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFCardCertificate()
        {
            // Certificates are read unsigned in a single ReadBinary of 194 bytes.
            return TachographCard.TransmitWithResults(new byte[] { 0xc1, 0x00 }, 0xc2);
        }

        /// <summary>
        /// Reads EF_CA_Certificate
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFCACertificate()
        {
            return TachographCard.TransmitWithResults(new byte[] { 0xc1, 0x08 }, 0xc2);
        }

        /// <summary>
        /// Reads EF_Identification
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFIdentification()
        {
            // The 211-byte payload is cut out of the signed block and parsed as the workshop
            // identification.
            byte[] data = TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x20 }, 211);

            Identification = new WorkshopCardIdentification(ByteArray.Subbyte(data, 5, ByteArray.ToUInt16(data, 3)));

            return data;
        }

        /// <summary>
        /// Reads EF_Card_Download
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFCardDownload()
        {
            // Uses file 05 09 and reads 2 bytes unsigned.
            return TachographCard.TransmitWithResults(new byte[] { 0x05, 0x09 }, 2);
        }

        /// <summary>
        /// Writes EF_Card_Download
        /// </summary>
        /// <param name="data"></param>
        public void WriteEFCardDownload(byte[] data)
        {
            // Writes from offset 0 to file 05 09, and a failed select or update throws
            // CardReadingException.
            TachographCard.TransmitWrite(new byte[] { 0x05, 0x09 }, 0, data);
        }

        /// <summary>
        /// Reads EF_Calibration
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFCalibration()
        {
            // 105 bytes per calibration record plus 3; for example, 88 records give 9243 bytes,
            // which are read as 37 chunks of up to 255.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x0A }, 105 * ApplicationIdentification.noOfCalibrationRecords + 3);
        }

        /// <summary>
        /// Reads EF_Events_Data
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFEventsData()
        {
            // Six event types of 24-byte records each; for example, 3 per type gives 432 bytes.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x02 }, 24 * 6 * ApplicationIdentification.noOfEventsPerType);
        }

        /// <summary>
        /// Reads EF_Faults_Data
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFFaultsData()
        {
            // Two fault types of 24-byte records each; for example, 6 per type gives 288 bytes,
            // which are read as chunks of 255 and 33.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x03 }, 2 * 24 * ApplicationIdentification.noOfFaultsPerType);
        }

        /// <summary>
        /// Reads EF_Driver_Activity_Data
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFDriverActivityData()
        {
            // The activity area length plus 4 bytes; for example, 198 gives 202.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x04 }, ApplicationIdentification.activityStructureLength + 4);
        }

        /// <summary>
        /// Reads EF_Vehicles_Used
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFVehiclesUsed()
        {
            // 31 bytes per vehicle record plus 2; for example, 4 records give 126 bytes.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x05 }, 31 * ApplicationIdentification.noOfCardVehicleRecords + 2);
        }

        /// <summary>
        /// Reads EF_Places
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFPlaces()
        {
            // 10 bytes per place record plus 1; for example, 6 records give 61 bytes.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x06 }, 10 * ApplicationIdentification.noOfCardPlaceRecords + 1);
        }

        /// <summary>
        /// Reads EF_Current_Usage
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFCurrentUsage()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x07 }, 19);
        }

        /// <summary>
        /// Reads EF_Control_Activity_Data
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFControlActivityData()
        {
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x08 }, 46);
        }

        /// <summary>
        /// Reads EF_Specific_Conditions
        /// </summary>
        /// <returns></returns>
        public byte[] GetEFSpecificConditions()
        {
            // Only 10 bytes here, compared with 280 on the driver card.
            return TachographCard.TransmitWithSignature(new byte[] { 0x05, 0x22 }, 10);
        }

        /// <summary>
        /// Adds 2263 fixed bytes to the variable sizes, using the same formulas as the reads above;
        /// with all counts zero, it gives 2263+3+4+2+1 = 2273.
        /// </summary>
        public Int32 CardSize
        {
            get
            {
                // Offset and total size of all the Files
                Int32 cardsize = 2263; // fixed size Files
                cardsize += 105 * ApplicationIdentification.noOfCalibrationRecords + 3; // EF_Calibration
                cardsize += 24 * 6 * ApplicationIdentification.noOfEventsPerType; // EF_Events_Data
                cardsize += 2 * 24 * ApplicationIdentification.noOfFaultsPerType; // EF_Faults_Data
                cardsize += ApplicationIdentification.activityStructureLength + 4; // EF_Driver_Activity_Data
                cardsize += 31 * ApplicationIdentification.noOfCardVehicleRecords + 2; // EF_Vehicles_Used
                cardsize += 10 * ApplicationIdentification.noOfCardPlaceRecords + 1; // EF_Places

                return cardsize;
            }
        }
    }
}
