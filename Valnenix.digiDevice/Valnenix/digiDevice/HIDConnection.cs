/*
 * Talks to a device through a HID path opened for overlapped I/O, sending each command as 65-byte
 * reports and assembling the reply from reports read asynchronously. ExecuteCommand, under
 * commandLock, writes the chunks and calls WaitForResponse. That arms a BeginRead whose callback,
 * ReadResponse, re-arms itself until the reply is complete. The calling thread polls
 * receiveCompleted and receiveError, which the callback sets, until one is set or the deadline
 * passes; ProcessReceived in the base class then trims the reply to its payload.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Valnenix.System;
using ObveRix.Utilities;
using Microsoft.Win32.SafeHandles;

namespace Valnenix.digiDevice
{
    internal class HIDConnection : ConnectionBase
    {
        public HIDConnection(string connectionPath)
            : base(connectionPath)
        {
        }

        public override int DefaultRequestTimeout { get { return DeviceManager.Settings.HIDDefaultRequestTimeout; } }

        FileStream fileStream;
        SafeFileHandle handle;

        #region Public

        public override bool Connect()
        {
            Disconnect();

            try
            {
                handle = UnmanagedFileIO.CreateFile(
                    ConnectionPath,
                    UnmanagedFileIO.FileAccess.GenericRead | UnmanagedFileIO.FileAccess.GenericWrite,
                    UnmanagedFileIO.FileShare.Read | UnmanagedFileIO.FileShare.Write,
                    UnmanagedFileIO.FileMode.OpenExisting,
                    UnmanagedFileIO.FileFlags.Overlapped);

                // The 65-byte buffer matches the report size used for writes and reads; the final
                // true opens the stream for asynchronous I/O to match the overlapped handle.
                fileStream = new FileStream(handle, FileAccess.ReadWrite, 65, true);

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
            // A handle that is closed or was never opened returns here after the base has reset
            // LastCommandTime; otherwise pending I/O is cancelled before the stream closes.
            if (handle == null || handle.IsClosed)
                return;
            try
            {
                if (fileStream != null)
                {
                    UnmanagedFileIO.CancelIo(handle);
                    fileStream.Close();
                }
            }
            catch { }
            try
            {
                if (handle != null)
                    handle.Close();
            }
            catch { }
        }

        public override byte[] ExecuteCommand(byte[] data)
        {
            if (handle.IsClosed)
                throw new SendFailureException(new IOException());

            lock (commandLock)
            {
                LastCommandTime = DateTime.Now;
                OnDataSent(new DataEventArgs(data));

                try
                {
                    Hid.FlushQueue(handle);

                    // Send the request in one or more chunks.
                    for (int i = 0; i < data.Length; i += 63)
                    {
                        byte[] chunk = new byte[65];
                        int length = Math.Min(63, data.Length - i);
                        chunk[0] = 0x00; // Report ID
                        chunk[1] = (byte)length; // Chunk length

                        Array.Copy(data, i, chunk, 2, length);
                        fileStream.Write(chunk, 0, chunk.Length);
                    }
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

        #region Overlapped I/O

        private void ReadResponse(IAsyncResult ar)
        {
            try
            {
                byte[] inBuffer = (byte[])ar.AsyncState;
                fileStream.EndRead(ar);
                // readBuffer marks the current command's read, so completions of reads armed for
                // an earlier command are ignored.
                if (inBuffer != readBuffer)
                    return; // a read of an earlier, timed-out command

                int chunkLength = inBuffer[1];
                Array.Copy(inBuffer, 2, received, insertPos, chunkLength);
                // Continue reading until 'Acknowledge' response header found.
                if (received[0] == Protocol.Packet.Header)
                {
                    // insertPos advances only once received[0] holds the header, so each report
                    // that arrives before it is overwritten by the next.
                    insertPos += chunkLength;
                    if (insertPos >= 4)
                    {
                        // Total is the 4-byte heading plus the payload length from bytes 2-3 plus
                        // one checksum byte; e.g. length 10 gives 15, and the buffer is trimmed
                        // once 15 bytes are in.
                        int totalLength = 4 + ByteArray.ToUInt16(received, 2) + 1;
                        if (insertPos >= totalLength)
                        {
                            Array.Resize<byte>(ref received, totalLength);
                            receiveCompleted = true;
                            return;
                        }
                    }
                }
                if (fileStream.CanRead)
                    fileStream.BeginRead(inBuffer, 0, inBuffer.Length, ReadResponse, inBuffer);
            }
            catch (Exception e)
            {
                // Failures of stale reads are dropped; only the current read passes an error to
                // WaitForResponse.
                if (ar.AsyncState == readBuffer)
                    receiveError = new SendFailureException(e);
            }
        }

        private bool receiveCompleted;
        private Exception receiveError;
        private byte[] readBuffer;

        private void WaitForResponse()
        {
            insertPos = 0;
            received = new byte[1024];
            receiveCompleted = false;
            receiveError = null;
            timeout = DateTime.Now.AddSeconds(RequestTimeout);
            byte[] inBuffer = new byte[65];
            // A fresh buffer per command changes readBuffer, which is how ReadResponse tells this
            // read from earlier ones.
            readBuffer = inBuffer;
            fileStream.BeginRead(inBuffer, 0, inBuffer.Length, ReadResponse, inBuffer);

            while (true)
            {
                if (receiveError != null)
                    throw receiveError;

                if (receiveCompleted)
                    break;

                if (DateTime.Now > timeout)
                {
                    // Cancel the read operation, also one re-armed on a pool thread. (AcknowledgeTimeoutException)
                    UnmanagedFileIO.CancelIoEx(handle, IntPtr.Zero);
                    throw new AcknowledgeTimeoutException();
                }

                Thread.Sleep(1);
            }

            ProcessReceived();
        }

        #endregion Overlapped I/O
    }
}// namespace
