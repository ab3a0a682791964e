/*
 * Links a company card in a local card reader to the digiCentral server and relays the server's
 * card requests to it. The constructor schedules the first AttemptConnect five seconds later.
 * AttemptConnect retries until digiCentralConnect succeeds, then starts a one-second inactivity
 * check and an asynchronous receive chain. The chain runs LocateHeader, LocateLength and
 * ReceiveData over one shared buffer and insertPos; ProcessReceived then answers the frame and the
 * chain restarts at LocateHeader. Any receive exception or zero-byte read sends control back to
 * AttemptConnect, and the card reader and card type are looked up lazily and dropped after
 * failures.
 */
using Valnenix.digiDevice;
using Valnenix.System;
using System;
using System.Net.Sockets;
using digiCentral;
using System.Threading;
using DataEventArgs = digiCentral.DataEventArgs;
using DataEventHandler = digiCentral.DataEventHandler;

namespace digiCentralAuthenticate
{
    /// <summary>
    /// A CompanyCard object represents a connection between the digiCentral website
    /// and the digiCard device.
    /// </summary>
    public class CompanyCard
    {
        /// <summary>
        /// Turns off the card reader's LED.
        /// </summary>
        public void Close()
        {
            if (cardReader != null)
            {
                cardReader.LEDColor(LEDColor.None);
            }
        }

        #region CompanyCard

        private readonly digiCentral.Client client = new Client();
        private readonly digiCentralAuthenticate.Properties.CompanyCardSetting setting;
        private readonly Timer disconnectTimer;
        /// <summary>
        /// Period, in milliseconds, of the inactivity check once connected.
        /// </summary>
        private readonly int disconnectInterval = 1000;
        private Valnenix.digiDevice.CardReader cardReader = null;
        /// <summary>
        /// Cached result of GetTachographCardType; null makes the next IsCardAvailable ask the card
        /// again.
        /// </summary>
        private EquipmentType? cardType = null;
        /// <summary>
        /// AttemptConnect does not call digiCentralConnect before this time. Failures push it
        /// forward by 60 seconds or by Pause.
        /// </summary>
        private DateTime NextAttempt = DateTime.Now.AddSeconds(2);
        /// <summary>
        /// Set on connect and on each successful Send; the inactivity check measures from it.
        /// </summary>
        private DateTime LastActivity = DateTime.MinValue;

        /// <summary>
        /// Creates a new CompanyCard object, which represents the connection between the
        /// digiCentral website and a digiCard device.
        /// </summary>
        /// <param name="setting">The user settings that determine how to connect to the
        /// digiCentral website.</param>
        public CompanyCard(Properties.CompanyCardSetting setting)
        {
            this.setting = setting;
            client.DataReceived += new DataEventHandler(client_DataReceived);
            client.DataSent += new DataEventHandler(client_DataSent);

            // A one-shot timer: it fires once after five seconds, and the Timeout.Infinite period
            // keeps it from repeating.
            timer = new Timer(delegate(object state)
            {
                timer.Dispose();
                AttemptConnect();
            }, null, 5 * 1000, Timeout.Infinite);

            // Created stopped; AttemptConnect starts it after each successful connect.
            this.disconnectTimer = new Timer(this.disconnectTimer_Callback);
        }

        void client_DataReceived(object sender, DataEventArgs e)
        {
            Log.WriteSocketDataReceived(e.Data);
        }

        void client_DataSent(object sender, DataEventArgs e)
        {
            Log.WriteSocketDataSent(e.Data);
        }

        #endregion CompanyCard

        #region Connect and Disconnect

        private const int maxPause = 60; // Seconds
        private int pause;
        private int Pause
        {
            get
            {
                return pause;
            }
            set
            {
                // Caps the backoff at 60 seconds. From 30, failures give 45, then 67, which is
                // capped to 60. Before the first successful connect pause is 0, and 0 × 1.5 stays
                // 0.
                pause = Math.Min(value, maxPause);
            }
        }
        private System.Threading.Timer timer;
        private Exception lastException = null;

        private void AttemptConnect()
        {
            // Disposes the startup timer on the first call; later calls find it null.
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            // Set the thread's language - make it the same as the application
            Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

            Log.WriteLine("AttemptConnect");
            client.Disconnect();
            bool connected = false;
            // Blocks the calling thread, whether the startup timer or a receive callback, until a
            // connect succeeds, checking once a second.
            do
            {
                // Attempts are skipped until NextAttempt, which digiCentralConnect moves forward
                // after a failure.
                if (DateTime.Now > this.NextAttempt)
                {
                    connected = this.digiCentralConnect();
                    if (connected)
                    {
                        this.LastActivity = DateTime.Now;
                        // Starts the inactivity check, which stops itself when it disconnects.
                        this.disconnectTimer.Change(this.disconnectInterval, this.disconnectInterval);
                        // Clear must run before BeginReceive: it allocates the 5 KB buffer and
                        // resets insertPos to 0 for the first header byte.
                        Clear();
                        this.BeginReceive(0, 1, this.LocateHeader);
                        Log.WriteLine("Listening...");
                    }
                    else
                    {
                        Thread.Sleep(1 * 1000); // Wait one second before trying again
                    }
                }
                else
                {
                    Thread.Sleep(1 * 1000); // Wait one second before trying again
                }
            }
            while (!connected);
        }

        private bool digiCentralConnect()
        {
            try
            {
                client.SetProxyServer(
                    Properties.ApplicationSettings.Default.UseProxy,
                    Properties.ApplicationSettings.Default.ProxyServer,
                    Properties.ApplicationSettings.Default.ProxyPortNumber,
                    Properties.ApplicationSettings.Default.ProxyUsername,
                    Properties.ApplicationSettings.Default.ProxyPassword);

                client.Connect(Properties.ApplicationSettings.Default.HostName,
                    Properties.ApplicationSettings.Default.PortNumber);

                Log.WriteLine(Properties.Resources.digiCentralConnected);

                // IsCardAvailable never returns false; it throws instead. So a missing reader, a
                // removed card or a wrong card type lands in the catch below, after the socket has
                // already connected.
                if (IsCardAvailable())
                {
                    lastException = null;

                    ByteArray payload = new ByteArray(0);
                    // The payload is AccountID, Key and "Title Major.Minor" as IA5 strings, each
                    // followed by a zero byte; version 2.5 is sent as "2.05".
                    payload.Append(ByteArray.FromIA5String(setting.AccountID));
                    payload.Append(new byte[1]);
                    payload.Append(ByteArray.FromIA5String(setting.Key));
                    payload.Append(new byte[1]);
                    payload.Append(ByteArray.FromIA5String(
                        string.Format("{0} {1}.{2:00}",
                        ObveRix.Utilities.ApplicationInfo.Title,
                        ObveRix.Utilities.ApplicationInfo.Version.Major,
                        ObveRix.Utilities.ApplicationInfo.Version.Minor)));
                    payload.Append(new byte[1]);
                    client.SetCardHost(payload.ToBytes());
                }
                // The backoff restarts at 30 seconds after each successful connect.
                Pause = 30; // Reset it once connected
                return true;
            }
            catch (Exception ex)
            {
                if (ex is SmartCardException)
                {
                    // SendException reports card problems to the server and sets a 60-second
                    // retry.
                    SendException(ex);
                }
                else if (ex is ConnectionFailureException || ex is CompanyCardDetailsIncorrectException)
                {
                    Log.WriteLine(ex.Message);
                    // Connection and account errors retry after a fixed 60 seconds and leave Pause
                    // unchanged.
                    NextAttempt = DateTime.Now.AddSeconds(60);
                }
                else
                {
                    // Other errors grow the backoff and drop the reader, so IsCardAvailable looks
                    // it up again on the next attempt.
                    Pause = (int)(Pause * 1.5);
                    Log.WriteLine(ex.Message);
                    NextAttempt = DateTime.Now.AddSeconds(pause);
                    cardReader = null;
                }
            }
            return false;
        }
        private void disconnectTimer_Callback(object state)
        {
            // Set the thread's language - make it the same as the application
            Thread.CurrentThread.CurrentUICulture = Properties.Settings.Default.Language;

            // There is nothing to time out while no socket is connected.
            if (this.client == null || this.client.Socket == null || !this.client.Socket.Connected)
            {
                return;
            }

            // InactivityTimeout is in seconds. With 300, a connection with no activity for 300
            // seconds is dropped on the next one-second tick.
            if (DateTime.Now > this.LastActivity.AddSeconds(Properties.ApplicationSettings.Default.InactivityTimeout))
            {
                // An inactivity timeout has been reached
                this.disconnectTimer.Change(Timeout.Infinite, Timeout.Infinite);
                // If this ends the pending receive, EndReceive returns 0 for the unconnected
                // socket and the receive chain calls AttemptConnect.
                this.client.Disconnect();

                Log.WriteLine(Properties.Resources.InactivityTimeoutReached);
            }
        }

        #endregion Connect and Disconnect

        #region Receive

        /// <summary>
        /// LocateLength discards frames that don't fit in this 5 KB buffer.
        /// </summary>
        private const int bufferSize=5*1024;
        private byte[] buffer;
        /// <summary>
        /// Index in buffer where the next received byte goes, which equals the number of frame
        /// bytes received so far.
        /// </summary>
        private int insertPos;

        private void BeginReceive(int offset, int length, AsyncCallback callback)
        {
            this.client.Socket.BeginReceive(this.buffer, offset,
                length, SocketFlags.None, callback, null);
        }

        private int EndReceive(IAsyncResult asyncResult)
        {
            // Returns 0 for a closed or dropped socket, which callers treat the same as the server
            // closing the connection.
            if (this.client.Socket == null || !this.client.Socket.Connected)
            {
                return 0;
            }
            return this.client.Socket.EndReceive(asyncResult);
        }

        private void LocateHeader(IAsyncResult ar)
        {
            try
            {
                // Reads one byte at a time until the header marker appears, then asks for three
                // more bytes to complete the frame's first four.
                if (EndReceive(ar) > 0)
                {
                    if (buffer[PacketBytePosition.Header] == Packet.Header)
                    {
                        // Found the message marker
                        insertPos += 1;
                        BeginReceive(insertPos, 3, LocateLength);
                    }
                    else
                    {
                        // Didn't find the message marker.
                        Clear();
                        // Clear resets insertPos to 0, so the next byte overwrites the rejected
                        // one at the start of the buffer.
                        BeginReceive(0, 1, LocateHeader);
                    }
                }
                else
                {
                    Log.WriteLine(Properties.Resources.digiCentralDisconnected);
                    AttemptConnect();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                AttemptConnect();
            }
        }

        private void LocateLength(IAsyncResult ar)
        {
            try
            {
                int received = EndReceive(ar);
                if (received > 0)
                {
                    insertPos += received;
                    // A read may return fewer bytes than asked for, so the length is decoded only
                    // once four bytes have arrived.
                    if (insertPos >= 4)
                    {
                        // Found the message length
                        Int16 contentLength = ByteArray.ToInt16(buffer, PacketBytePosition.Length);
                        // A frame is four start bytes, the content and one checksum byte. With
                        // content length 10 it is 15 bytes, and content over 5115 bytes cannot fit
                        // in 5120.
                        if (contentLength < 0 || 4 + contentLength + 1 > buffer.Length)
                        {
                            // The message length cannot be held in the buffer.
                            Clear();
                            BeginReceive(0, 1, LocateHeader);
                            return;
                        }
                        // Asks only for the bytes still missing: with content length 10 and
                        // insertPos 4, that is 11.
                        BeginReceive(insertPos, 4 + contentLength + 1 - insertPos, ReceiveData);
                    }
                    else
                    {
                        // Didn't find the message length. Need more
                        // data to locate the message length.
                        BeginReceive(insertPos, 3, LocateLength);
                    }
                }
                else
                {
                    Log.WriteLine(Properties.Resources.digiCentralDisconnected);
                    AttemptConnect();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                AttemptConnect();
            }
        }

        private void ReceiveData(IAsyncResult ar)
        {
            // don't work out the total byte count until you've received enough bytes so you
            // know what the content length is.
            int receiveTotalByteCount = 4 + ByteArray.ToInt16(buffer, PacketBytePosition.Length) + 1;

            try
            {
                int received = EndReceive(ar);
                if (received > 0)
                {
                    insertPos += received;
                    if (insertPos >= receiveTotalByteCount)
                    {
                        // Trimming the buffer to the frame length lets the checksum check and the
                        // log see exactly one frame. Clear replaces it with a fresh 5 KB buffer
                        // afterwards.
                        Array.Resize(ref buffer, receiveTotalByteCount);
                        Log.WriteSocketDataReceived(buffer);
                        // When ProcessReceived returns false, AttemptConnect has already started a
                        // new receive chain, so none is started here.
                        if (ProcessReceived())
                        {
                            Clear();
                            BeginReceive(0, 1, LocateHeader);
                        }
                    }
                    else
                    {
                        // After a partial read, asks for the rest and runs ReceiveData again.
                        BeginReceive(insertPos, receiveTotalByteCount - insertPos, ReceiveData);
                    }
                }
                else
                {
                    Log.WriteLine(Properties.Resources.digiCentralDisconnected);
                    AttemptConnect();
                }
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                AttemptConnect();
            }
        }

        // False when it connected again, which listens on the new connection.
        private bool ProcessReceived()
        {
            // The last byte is the checksum over all earlier bytes. On a mismatch the reply
            // carries the checksum computed here, and the frame is otherwise ignored.
            if (!Packet.CheckChecksum(buffer))
            {
                Send(new Instruction(Instructions.Acknowledge.ChecksumFailure, new byte[] { Packet.GetChecksum(ByteArray.Subbyte(buffer, 0, buffer.Length - 1)) }).ToBytes());
                return true;
            }

            try
            {
                // Only ever receive these instructions
                switch (buffer[PacketBytePosition.Instruction])
                {
                    case Instructions.Acknowledge.Ask: // Smart Card Initiated
                        // When no card is available IsCardAvailable throws, so the server gets an
                        // Error reply from the catch below instead of OK.
                        if (IsCardAvailable())
                        {
                            Send(new Instruction(Instructions.Acknowledge.OK).ToBytes());
                        }
                        break;
                    case Instructions.Card.Open: // ATR
                    case Instructions.Card.Command: // Data Query
                    case Instructions.Card.Close: // Read Only Data Query
                        Send(QuerySmartCard());
                        break;
                    case Instructions.Acknowledge.Failure: // NAK
                        // A Failure message from the server makes this connection start over.
                        AttemptConnect();
                        return false;
                    default:
                        Send(new Instruction(Instructions.Acknowledge.Failure).ToBytes());
                        break;
                }
            }
            catch (Exception ex)
            {
                if (ex is DigiDeviceException)
                {
                    Log.WriteLine(ex.Message);
                }
                else
                {
                    Log.WriteException(ex);
                }

                // Error payload: byte 0 is the failing instruction, byte 1 stays as created, and
                // at most 250 characters of the message follow.
                ByteArray errorData = new ByteArray(2);
                errorData[0] = buffer[PacketBytePosition.Instruction];
                errorData.Append(ByteArray.FromIA5String(ex.Message.Substring(0, Math.Min(250, ex.Message.Length))));
                Send(new Instruction(Instructions.Acknowledge.Error, errorData.ToBytes()).ToBytes());
                // Drops the reader so the next IsCardAvailable looks it up again.
                cardReader = null;
            }
            return true;
        }

        private bool IsCardAvailable()
        {
            // The card type is cleared together with a new reader lookup, since it came from the
            // old reader.
            if (cardReader == null)
            {
                cardType = null;
                cardReader = DeviceManager.CardReaders.FindReader(setting.CardReader);
            }
            if (cardReader == null)
            {
                throw new ReaderNotFoundException();
            }
            // Red while a card is checked or idle; QuerySmartCard switches to amber and
            // amber-green while serving requests.
            cardReader.LEDColor(LEDColor.Red);
            if (!cardReader.IsCardInserted())
            {
                throw new CardRemovedException();
            }
            // Only a card already known to be a company card skips the type query. Any other
            // cached type is queried again, so a swapped card is noticed.
            if ((cardType == null) || (cardType != EquipmentType.CompanyCard))
            {
                cardType = cardReader.GetTachographCardType();
            }

            if (cardType != EquipmentType.CompanyCard)
            {
                throw new SmartCardException(Properties.Resources.InsertedCardNotCompanyCard);
            }

            return true;
        }

        private byte[] QuerySmartCard()
        {
            switch (buffer[PacketBytePosition.Instruction])
            {
                case Instructions.Card.Open: // ATR
                    cardReader.LEDColor(LEDColor.Amber);
                    return new Instruction(Instructions.Acknowledge.OK, cardReader.GetATR()).ToBytes();
                case Instructions.Card.Command: // Data Query
                    cardReader.LEDColor(LEDColor.Amber_Green);
                    try
                    {
                        // The content of a Command frame is the APDU for the card, starting at
                        // PacketBytePosition.Data and as long as the frame's content length.
                        byte[] apdu = ByteArray.Subbyte(buffer, PacketBytePosition.Data, ByteArray.ToInt16(buffer, PacketBytePosition.Length));
                        // For these three APDU kinds, byte 4 gives the data length after the
                        // five-byte header, and if the total differs from that, the last byte is
                        // dropped. For example, 13 bytes declaring 7 data bytes become 12.
                        if (apdu[0] == 0x00 && apdu[1] == 0x88)
                        {
                            if ((apdu[4] + 5) != apdu.Length)
                            {
                                apdu = ByteArray.Subbyte(apdu, 0, apdu.Length - 1);
                            }
                        }
                        else if (apdu[0] == 0x00 && apdu[1] == 0x86)
                        {
                            if ((apdu[4] + 5) != apdu.Length)
                            {
                                apdu = ByteArray.Subbyte(apdu, 0, apdu.Length - 1);
                            }
                        }
                        else if (apdu[0] == 0x0C && apdu[1] == 0xB0)
                        {
                            if ((apdu[4] + 5) != apdu.Length)
                            {
                                apdu = ByteArray.Subbyte(apdu, 0, apdu.Length - 1);
                            }
                        }
                        Log.WriteReaderDataSent(apdu);
                        byte[] readerResponse = cardReader.Transmit(apdu);
                        Log.WriteReaderDataReceived(readerResponse);
                        // A two-byte reply is only a status word; two status values get one
                        // follow-up command.
                        if (readerResponse.Length == 2)
                        {
                            if (readerResponse[0] == 0x6C)
                            {
                                // Status 0x6C carries the length the card expects, so the same
                                // APDU is resent with its last byte set to that length.
                                apdu[apdu.Length - 1] = readerResponse[1];
                                Log.WriteReaderDataSent(apdu);
                                readerResponse = cardReader.Transmit(apdu);
                                Log.WriteReaderDataReceived(readerResponse);
                            }
                            else if (readerResponse[0] == 0x61)
                            {
                                // Status 0x61 carries how many response bytes are waiting. They
                                // are fetched with a GET RESPONSE command: 00 C0 00 00 followed by
                                // that count.
                                byte[] rApdu = new byte[5];
                                rApdu[1] = 0xC0;
                                rApdu[4] = readerResponse[1];
                                Log.WriteReaderDataSent(rApdu);
                                readerResponse = cardReader.Transmit(rApdu);
                                Log.WriteReaderDataReceived(readerResponse);
                            }
                        }
                        return new Instruction(Instructions.Acknowledge.OK, readerResponse).ToBytes();
                    }
                    finally
                    {
                        // The LED goes back to amber whether the transmit succeeded or threw.
                        cardReader.LEDColor(LEDColor.Amber);
                    }
                case Instructions.Card.Close: // Read Only Data Query
                    // Forgetting the card type makes the next IsCardAvailable read it again.
                    cardType = null;
                    cardReader.LEDColor(LEDColor.Red);
                    return new Instruction(Instructions.Acknowledge.OK).ToBytes();
            }
            return new Instruction(Instructions.Acknowledge.Failure).ToBytes();
        }

        #endregion Receive

        #region Send

        private void Clear()
        {
            insertPos = 0;
            buffer = new byte[bufferSize];
        }

        private void Send(byte[] data)
        {
            try
            {
                // Errors are logged and swallowed. LastActivity moves only when the send succeeds,
                // so failed sends don't postpone the inactivity timeout.
                client.Socket.Send(data);
                Log.WriteSocketDataSent(data);
                this.LastActivity = DateTime.Now;
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
            }
        }

        private void SendException(Exception ex)
        {
            // The same message is reported to the server only once in a row; digiCentralConnect
            // resets lastException once a card is available again.
            if (lastException == null || ex.Message != lastException.Message)
            {
                try
                {
                    lastException = ex;
                    ByteArray payload = new ByteArray(0);
                    payload.Append(ByteArray.FromIA5String(setting.AccountID));
                    payload.Append(new byte[1]);
                    payload.Append(ByteArray.FromIA5String(setting.Key));
                    payload.Append(new byte[1]);
                    payload.Append(ByteArray.FromIA5String(ex.Message.Substring(0, Math.Min(250, ex.Message.Length))));
                    payload.Append(new byte[1]);
                    payload.Append(ByteArray.FromIA5String(
                        string.Format("{0} {1}.{2:00}",
                        ObveRix.Utilities.ApplicationInfo.Title,
                        ObveRix.Utilities.ApplicationInfo.Version.Major,
                        ObveRix.Utilities.ApplicationInfo.Version.Minor)));
                    payload.Append(new byte[1]);
                    client.SetCardHostError(payload.ToBytes());
                }
                catch 
                {
                    // A failed report clears lastException, so the same message is sent again next
                    // time.
                    lastException = null;
                }
            }
            Log.WriteLine(ex.Message);
            // Whether or not the error was reported, the next connect attempt waits 60 seconds.
            NextAttempt = DateTime.Now.AddSeconds(60);
        }

        #endregion Send
    }
}
