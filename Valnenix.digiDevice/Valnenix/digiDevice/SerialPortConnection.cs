/*
 * Talks to a device over a serial port at 115200 baud, writing each command whole and reading the
 * reply by polling BytesToRead. ExecuteCommand, under commandLock, discards stale input, writes
 * the command and calls WaitForResponse, which waits for the first byte. ReadResponse then skips
 * to the header, reads until the length field is in, and reads the rest before ProcessReceived in
 * the base class checks and trims it. Every phase shares the one deadline set in WaitForResponse
 * and throws AcknowledgeTimeoutException once it passes.
 */
using System;
using Valnenix.System;
using System.IO.Ports;
using System.Threading;

namespace Valnenix.digiDevice
{
    internal class SerialPortConnection : ConnectionBase
    {
        SerialPort serialPort;

        public SerialPortConnection(string connectionPath)
            : base(connectionPath)
        {
            this.serialPort = new SerialPort();
        }

        public override int DefaultRequestTimeout { get { return DeviceManager.Settings.SerialPortDefaultRequestTimeout; } }

        #region Public

        public override bool Connect()
        {
            // Disconnect runs first so a port left open by an earlier connection is closed before
            // the settings are applied; any failure in setup or Open is rethrown as
            // ConnectFailureException.
            Disconnect();

            try
            {
                serialPort.PortName = ConnectionPath;
                serialPort.BaudRate = 115200;
                serialPort.DataBits = 8;
                serialPort.StopBits = StopBits.One;
                serialPort.Parity = Parity.None;
                serialPort.DtrEnable = true;
                serialPort.RtsEnable = false;
                serialPort.WriteTimeout = 500;

                serialPort.Open();

                return true; 
            }
            catch (Exception exception)
            {
                throw new ConnectFailureException(exception);
            }
        }

        public override void Disconnect()
        {
            base.Disconnect();
            try
            {
                serialPort.Close();
                serialPort.Dispose();
            }
            catch { }
        }

        public override byte[] ExecuteCommand(byte[] data)
        {
            lock (commandLock)
            {
                LastCommandTime = DateTime.Now;
                OnDataSent(new DataEventArgs(data));
                try
                {
                    // Input left over from an earlier command is dropped so it is not taken as
                    // this reply.
                    serialPort.DiscardInBuffer();
                    serialPort.Write(data, 0, data.Length);
                }
                catch (Exception e)
                {
                    throw new SendFailureException(e);
                }
                WaitForResponse();
                return received;
            }
        }

        #endregion Public

        #region Response handling
        /// <summary>
        /// Bytes are read one at a time and any before the header are discarded. The header is
        /// stored at position 0 and the method returns at once, leaving the rest of the batch in
        /// the port for LocateLength. It returns true or throws.
        /// </summary>
        private bool LocateHeader()
        {
            while (true)
            {
                int bytesToRead = serialPort.BytesToRead;
                if (bytesToRead > 0)
                {
                    for (int i = 1; i <= bytesToRead; i++)
                    {
                        byte b = (byte)serialPort.ReadByte();
                        
                        if (b == Protocol.Packet.Header)
                        {
                            received[insertPos] = Protocol.Packet.Header;
                            insertPos++;
                            return true;
                        }
                    }
                }

                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Reads whatever is waiting, possibly past byte 4, until the header and both length bytes
        /// are in.
        /// </summary>
        private bool LocateLength()
        {
            while (true)
            {
                int bytesToRead = serialPort.BytesToRead;
                if (bytesToRead > 0)
                {
                    insertPos += serialPort.Read(received, insertPos, bytesToRead);
                }

                if (insertPos >= 4)
                    return true;


                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
        }

        private void ReadResponse()
        {
            // Continue reading until 'Acknowledge' response header found.
            if (!LocateHeader())
                return;

            if (!LocateLength())
                return;

            // Example: a length field of 10 gives 4 + 10 + 1 = 15 bytes, header through checksum;
            // reading continues until 15 are in, and any extra bytes are cut off by the resize.
            int totalLength = 4 + ByteArray.ToInt16(received, 2) + 1;
            while (true)
            {
                int bytesToRead = serialPort.BytesToRead;
                if (bytesToRead > 0)
                {
                    insertPos += serialPort.Read(received, insertPos, bytesToRead);
                }

                if (insertPos >= totalLength)
                {
                    Array.Resize<byte>(ref received, totalLength);
                    break;
                }

                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }
            ProcessReceived();
        }

        private void WaitForResponse()
        {
            insertPos = 0;
            received = new byte[1024];
            // The deadline is RequestTimeout seconds from now and covers the wait for the first
            // byte and every reading phase after it.
            timeout = DateTime.Now.AddSeconds(RequestTimeout);
            int bytesInPeriod;
            while (true)
            {
                try
                {
                    // A failure reading BytesToRead, such as on a port that is not open, is
                    // reported as a send failure.
                    bytesInPeriod = serialPort.BytesToRead;
                    if (bytesInPeriod > 0)
                        break;
                }
                catch (Exception e)
                {
                    throw new SendFailureException(e);
                }
                if (DateTime.Now > timeout)
                {
                    throw new AcknowledgeTimeoutException();
                }
                Thread.Sleep(1);
            }           
            ReadResponse();
        }

        #endregion Response handling
    }
} //namespace.
