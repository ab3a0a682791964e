/*
 * Holds the state and reply decoding that every connection type shares. A subclass opens its port
 * in Connect. In ExecuteCommand it locks commandLock, sends the request and collects the reply
 * into received, using insertPos and the timeout deadline, then calls ProcessReceived.
 * ProcessReceived raises DataReceived, checks the checksum and passes acknowledge replies to
 * ReceiveAcknowledge. That step strips the heading and checksum so that received holds only the
 * payload ExecuteCommand returns, or it throws for failure and error replies.
 */
using System;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    internal abstract class ConnectionBase
    {
        #region Public
        public ConnectionBase(string connectionPath)
        {
            this.ConnectionPath = connectionPath;

            // this doesn't need to be using the Dlx setting as this class is extended for each port type
            this.RequestTimeout = DefaultRequestTimeout;
        }

        /// <summary>
        /// Finalization also disconnects, so an undisposed subclass releases its port through its
        /// Disconnect override.
        /// </summary>
        ~ConnectionBase()
        {
            Disconnect();
        }

        /// <summary>
        /// Seconds, not milliseconds: each subclass's WaitForResponse adds it with AddSeconds.
        /// </summary>
        public int RequestTimeout { get; set; }

        public string ConnectionPath { get; private set; }

        public DateTime LastCommandTime { get; protected set; }

        public virtual void Disconnect()
        {
            // MinValue makes the keep-alive check in Devices see the connection as idle, so an
            // Acknowledge goes out on the first poll after a reconnect.
            this.LastCommandTime = DateTime.MinValue;
        }

        public abstract bool Connect();

        public abstract int DefaultRequestTimeout { get; }

        #endregion Public

        #region Response handling

        protected object commandLock = new object();

        public abstract byte[] ExecuteCommand(byte[] data);

        /// <summary>
        /// Listeners get a copy taken before the checksum test, so they also see replies that are
        /// then rejected, and the trimming below cannot alter what they were given.
        /// </summary>
        protected void ProcessReceived()
        {
            // Fire event.
            DataEventArgs e = new DataEventArgs((byte[])received.Clone());
            OnDataReceived(e);

            // Throw exceptions as required.
            if (!Protocol.Packet.CheckChecksum(received)) throw new ChecksumFailureException();
            // The high nibble of byte 1 selects the reply group, e.g. 0x23 / 16 = 2; any group
            // other than Acknowledge is refused.
            int responseType = received[1] / 16;
            if (responseType == Protocol.Instructions.Groups.Acknowledge) ReceiveAcknowledge();
            else throw new CommandReplyNotRecognisedException();
        }

        protected void ReceiveAcknowledge()
        {
            // BatteryLow jumps on to OK so its payload is unpacked the same way, while
            // ReceiveError throws on every path.
            switch (received[1])
            {
                case Protocol.Instructions.Acknowledge.BatteryLow:
                    OnBatteryLow(new EventArgs()); // Acknowledge, plus 'Battery Low' notification.
                    goto case Protocol.Instructions.Acknowledge.OK;
                case Protocol.Instructions.Acknowledge.Error: ReceiveError();        // Acknowledge with 'Error' code.
                    goto case Protocol.Instructions.Acknowledge.OK;
                default: throw new CommandReplyNotRecognisedException();
                case Protocol.Instructions.Acknowledge.OK:
                    // Example: a length field of 3 moves bytes 4..6 to 0..2 and resizes to 3
                    // bytes, dropping the 4-byte heading and trailing checksum; zero or a negative
                    // value gives an empty array.
                    int length = ByteArray.ToInt16(received, 2);
                    if (length > 0)
                    {
                        // Remove acknowledge heading.
                        Array.Copy(received, 4, received, 0, length);
                        Array.Resize<byte>(ref received, length);
                    }
                    else received = new byte[0];
                    return;
                case Protocol.Instructions.Acknowledge.Failure:        // Acknowledge with 'Not Recognised' code.
                    throw new CommandNotRecognisedException();
            }
        }

        protected void ReceiveError()
        {
            // Bytes 4 and 5 hold the error code; the listed pairs map to specific exceptions and
            // any other pair is shown as hex in a general error.
            if ((received[4] == 0xFC) && (received[5] == 0x10)) throw new MemoryFullException();
            if ((received[4] == 0x9C) && (received[5] == 0x10)) throw new MemoryFullException();
            if ((received[4] == 0x52) && (received[5] == 0xF0)) throw new WifiScanTimeoutException();
            throw new DigiDeviceException(string.Format(digiDevice.Properties.Resources.GeneralError, ByteArray.ToHexString(received, 4, 2)));
        }

        #endregion Response handling

        #region Events

        /// <summary>
        /// insertPos counts bytes stored in received so far and timeout is the absolute deadline
        /// for the current reply; each subclass's WaitForResponse resets both.
        /// </summary>
        protected int insertPos;
        protected byte[] received;
        protected DateTime timeout;

        public event EventHandler BatteryLow;
        public event DataEventHandler DataReceived;
        public event DataEventHandler DataSent;

        protected void OnBatteryLow(EventArgs e)
        {
            if (BatteryLow != null)
                BatteryLow(this, e);
        }

        protected void OnDataReceived(DataEventArgs e)
        {
            if (DataReceived != null)
                DataReceived(this, e);
        }

        protected void OnDataSent(DataEventArgs e)
        {
            if (DataSent != null)
                DataSent(this, e);
        }

        #endregion Events
    }
}// namespace
