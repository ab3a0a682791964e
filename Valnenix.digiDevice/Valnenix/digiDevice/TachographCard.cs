using System;
using ObveRix.Utilities;
using Valnenix.System;
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// This class represents a Tachograph Card.
    /// It provides all the basic functionalities to handle a Tachograph card (ATR, card reading, writing...).
    /// This class is common to all cards (Driver and Workshop)
    /// </summary>
    class TachographCard
    {
        public event DataEventHandler DataReceived;
        protected void OnDataReceived(DataEventArgs e)
        {
            DataEventHandler handler = DataReceived;
            if (handler != null)
                handler(this, e);
        }

        public TachographCard(ConnectionBase connection)
        {
            Connection = connection;
        }

        public ConnectionBase Connection
        {
            get;
            private set;
        }

        /// <summary>
        /// ATR operation on the Tachograph card.
        /// Can throws 3 different exception, depending on the card status.
        /// </summary>
        public byte[] ATR()
        {
            try
            {
                Connection.ExecuteCommand(Protocol.CardRequestTimeout((ushort)DeviceManager.Settings.SmartCardRequestTimeout));

                return Connection.ExecuteCommand(Protocol.CardReset());
            }
            catch (DigiDeviceException)
            {
                byte[] isCardInserted = new byte[0];

                try
                {
                    // Check if the card is still inserted
                    isCardInserted = Connection.ExecuteCommand(Protocol.IsCardInserted());
                }
                catch
                {
                    throw new ReaderNotFoundException();
                }

                if (isCardInserted.Length > 0 && isCardInserted[0] == 1)
                {
                    throw new UnresponsiveCardException();
                }
                else
                {
                    throw new CardRemovedException();
                }
            }
        }

        /// <summary>
        /// Reads EF_ICC
        /// </summary>
        /// <returns></returns>
        public byte[] GetICC()
        {
            return TransmitWithResults(new byte[] { 0x00, 0x02 }, 25);
        }

        /// <summary>
        /// Reads EF_IC
        /// </summary>
        /// <returns></returns>
        public byte[] GetIC()
        {
            return TransmitWithResults(new byte[] { 0x00, 0x05 }, 8);
        }

        /// <summary>
        /// Sends a DF Tachograph to the card, and control the response.
        /// </summary>
        public void SelectDFTachograph()
        {
            APDUCommand command = new APDUCommand(Prototypes.SelectDF);
            // Select DF Tachograph
            command.Data = new byte[] { 0xff, 0x54, 0x41, 0x43, 0x48, 0x4F }; // DF Tachograph

            APDUResponse response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(Resources.NotTachographCard);
            }
        }

        public EquipmentType GetTachographCardType()
        {
            byte[] data = TransmitWithResults(new byte[] { 0x05, 0x01 }, 1);

            return (EquipmentType)data[5];
        }

        /// <summary>
        /// Select the specified file, and returns the result
        /// </summary>
        /// <param name="commandData">2 bytes file identifier</param>
        /// <param name="responseLength">length of the data that will is expected to be returned</param>
        /// <returns>a copy of the reading command, the length of the response, and the response</returns>
        public byte[] TransmitWithResults(byte[] commandData, byte responseLength)
        {
            ByteArray toReturn = new ByteArray(0);

            // Select the file
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;

            APDUResponse response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardSelectError, command.Data[0], command.Data[1]));
            }

            toReturn.Append(commandData);

            command = new APDUCommand(Prototypes.ReadBinary);
            command.ResponseLength = responseLength;

            response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardReadError, commandData[0], commandData[1]));
            }

            byte[] datalength = new byte[1] { 0 };
            toReturn.Append(datalength);
            toReturn.Append(ByteArray.FromUInt16((UInt16)response.Data.Length));
            toReturn.Append(response.Data);

            return toReturn.ToBytes();
        }

        /// <summary>
        /// Select the specified file, computes a hash of it, retrieves the signature,
        /// and returns the result
        /// Card signature is done on public files (AND fileOffset = 0)
        /// </summary>
        /// <param name="commandData">2 bytes file identifier</param>
        /// <param name="responseLength">length of the data that will is expected to be returned</param>
        /// <returns>a copy of the reading command, the length of the response, the response, and the Signature</returns>
        public byte[] TransmitWithSignature(byte[] commandData, Int32 responseLength)
        {
            ByteArray toReturn = new ByteArray(0);

            // Select the file
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;

            APDUResponse response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardSelectError, commandData[0], commandData[1]));
            }

            toReturn.Append(commandData);

            Int32 index;
            byte[] datalength = new byte[1] { 0 };
            toReturn.Append(datalength);
            toReturn.Append(ByteArray.FromUInt16((UInt16)responseLength));

            for (index = 0; index < responseLength; index += byte.MaxValue)
            {
                // We read the whole file by chunks, using offset and length.
                command = new APDUCommand(Prototypes.ReadBinary);
                command.Parameter1 = (byte)(index / 256);
                command.Parameter2 = (byte)(index % 256);
                command.ResponseLength = (byte)Math.Min(byte.MaxValue, responseLength - index);

                response = Transmit(command);

                if (response.Status != SmartCard.SC_OK)
                {
                    throw new CardReadingException(String.Format(Resources.CardReadError, commandData[0], commandData[1]));
                }

                toReturn.Append(response.Data);
            }

            // Select the file to hash
            command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;

            response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardSelectError, commandData[0], commandData[1]));
            }

            // Compute hash
            toReturn.Append(command.Data);

            response = Transmit(Prototypes.PerformHash);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardPerformHashError, commandData[0], commandData[1]));
            }

            // Retrieve signature
            response = Transmit(Prototypes.GetSignature);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardGetSignatureError, commandData[0], commandData[1]));
            }

            byte[] signaturelength = new byte[] { 1 };
            toReturn.Append(signaturelength);
            toReturn.Append(ByteArray.FromUInt16((UInt16)response.Data.Length));
            toReturn.Append(response.Data);

            return toReturn.ToBytes();
        }

        /// <summary>
        /// Write specified bytes to the specified file
        /// </summary>
        /// <param name="commandData">2 bytes file identifier</param>
        /// <param name="offset">offset in the file where data should be written</param>
        /// <param name="data">bytes to write</param>
        public void TransmitWrite(byte[] commandData, ushort offset, byte[] data)
        {
            // Select the file
            APDUCommand command = new APDUCommand(Prototypes.SelectEF);
            command.Data = commandData;

            APDUResponse response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardSelectError, command.Data[0], command.Data[1]));
            }

            command = new APDUCommand(Prototypes.UpdateBinary);
            command.Parameter1 = (byte)(offset / 256);
            command.Parameter2 = (byte)(offset % 256);
            command.Data = data;

            response = Transmit(command);

            if (response.Status != SmartCard.SC_OK)
            {
                throw new CardReadingException(String.Format(Resources.CardUpdateBinaryError, commandData[0], commandData[1]));
            }
        }

        /// <summary>
        /// Transmit the specified command using the digiDevice protocol.
        /// Catches errors generated by the connection, and manage the types of errors.
        /// Fires the DataReceived event, in order to log the communication on the card.
        /// </summary>
        /// <param name="command">command</param>
        /// <returns>response</returns>
        private APDUResponse Transmit(APDUCommand command)
        {
            try
            {
                APDUResponse response = new APDUResponse(Connection.ExecuteCommand(Protocol.CardCommand(command.ToBytes())));
                OnDataReceived(new DataEventArgs(response.Data));

                return response;
            }
            catch (DigiDeviceException)
            {
                byte[] isCardInserted = new byte[0];

                try
                {
                    // Check if the card is still inserted
                    isCardInserted = Connection.ExecuteCommand(Protocol.IsCardInserted());
                }
                catch
                {
                    throw new ReaderNotFoundException();
                }

                if (isCardInserted.Length > 0 && isCardInserted[0] == 1)
                {
                    byte[] data = new byte[2];
                    return new APDUResponse(data);
                }
                else
                {
                    throw new CardRemovedException();
                }
            }
        }
    }
}
