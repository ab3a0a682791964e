/*
 * Talks to smart-card readers through the PC/SC functions in winscard.dll. The static GetReaders
 * opens a temporary user-scope context, lists the reader names and releases the context. An
 * instance is bound to one reader name. Connect opens a context, then connects to the card in
 * shared mode with T0 and stores the context, card handle and active protocol in fields. Status
 * and Transmit use that handle and protocol, so Connect must come first, and Disconnect powers the
 * card down and releases the context. GetException turns every non-zero result into an exception
 * type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Valnenix.System;
using System.Reflection;

namespace Valnenix.digiDevice
{
    internal class SmartCard
    {
        [DllImport("winscard.dll", EntryPoint = "SCardConnectW", CharSet = CharSet.Unicode)]
        private static extern int SCardConnect(IntPtr hContext, string szReader, uint dwSharedMode, uint PreferredProtocols, out IntPtr phCard, out IntPtr pdwActiveProtocol);
        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);
        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersW", CharSet = CharSet.Unicode)]
        private static extern int SCardListReaders(IntPtr hContext, string mszGroups, string mszReaders, ref uint pcchReaders);
        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);
        [DllImport("winscard.dll", EntryPoint = "SCardStatusW", CharSet = CharSet.Unicode)]
        private static extern int SCardStatus(IntPtr hCard, string szReaderName, ref uint pcchReaderLen, out IntPtr pdwState, out IntPtr pdwProtocol, byte[] pbAtr, ref uint pcbAtrLen);
        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, uint cbSendLength, ref SCARD_IO_REQUEST pioRecvPci, byte[] pbRecvBuffer, ref uint pcbRecvLength);

        /// <summary>
        /// ISO 7816 status word 90 00, which a card appends to a successful response; callers
        /// compare it with the last two bytes that Transmit returns.
        /// </summary>
        public const int SC_OK = 0x9000;
        private enum Action: int
        {
            /// <summary>
            /// Passed to SCardDisconnect so that the card is powered down when the connection ends.
            /// </summary>
            Unpower = 0x02,
        }
        /// <summary>
        /// Only these codes get their own exception; every other result falls to the generic
        /// message in GetException.
        /// </summary>
        private enum ErrorCodes : uint
        {
            SCARD_E_UNKNOWN_READER = 0x80100009,        // The specified reader name is not recognized
            SCARD_E_PROTO_MISMATCH = 0x8010000F,        // The requested protocols are incompatible with the protocol currently in use with the card.
            SCARD_W_UNRESPONSIVE_CARD = 0x80100066,     // The smart card did not respond to a reset.
            SCARD_W_REMOVED_CARD = 0x80100069,          // The smart card has been removed, so further communication is not possible.
            SCARD_E_COMM_DATA_LOST = 0x8010002F,        // An error occurred while communicating with the smart card.
        }
        private enum Protocol : int
        {
            /// <summary>
            /// The only protocol Connect asks for, and the value Transmit puts into both request
            /// headers.
            /// </summary>
            T0 = 0x01,
        }
        private enum Scope: int
        {
            User = 0,
        }

        private enum Share : int
        {
            Shared = 0x02,
        }

        /// <summary>
        /// Mirrors the PC/SC request header of two 32-bit values, so cbPciLength comes to 8 bytes.
        /// </summary>
        private struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        public static string[] GetReaders()
        {
            IntPtr hContext = IntPtr.Zero;

            try
            {
                hContext = EstablishContext(Scope.User);

                List<string> readers = new List<string>();
                string szReaders = "";
                uint pcchReaders = 0;

                // This first call is made only for the length it writes to pcchReaders; the names
                // themselves come from the second call, into a buffer of that many characters.
                int result = SCardListReaders(hContext, "", szReaders, ref pcchReaders);
                if(result == 0)
                {
                    szReaders = new string(' ', (int)pcchReaders);
                    result = SCardListReaders(hContext, "", szReaders, ref pcchReaders);
                    if (result == 0)
                    {
                        // The names arrive as a multi-string: for example "A\0B\0\0" splits into
                        // "A", "B", "" and "". The length test drops the empty pieces, and because
                        // TrimEnd with an empty array trims whitespace, it also drops a piece made
                        // only of spaces, while the kept name is stored untrimmed.
                        foreach (string s in szReaders.Split(new char[] { '\0' }))
                        {
                            if (s.TrimEnd(new char[] { }).Length > 0)
                            {
                                readers.Add(s);
                            }
                        }
                    }
                }

                // Empty when either call returns an error, including when no readers are present.
                return readers.ToArray();
            }
            catch
            {
                // A failure to establish the context also ends as an empty list; the finally block
                // still runs, and ReleaseContext does nothing for a zero handle.
                return new string[] { };
            }
            finally
            {
                ReleaseContext(hContext);
            }
        }

        private string connectionPath;
        /// <summary>
        /// Both handles are zero while no connection is open; IsConnected and Disconnect depend on
        /// that.
        /// </summary>
        private IntPtr hContext;
        private IntPtr hCard;
        /// <summary>
        /// Receives the protocol the card agreed to, which Transmit reads back as a number.
        /// </summary>
        private IntPtr pProtocol;

        public SmartCard(string connectionPath)
        {
            this.connectionPath = connectionPath;
        }

        public void Connect()
        {
            // Replaces any context already held, which is why IsCardInserted calls Disconnect
            // before Connect. When SCardConnect fails, the new context stays in the field until
            // Disconnect releases it.
            hContext = EstablishContext(Scope.User);

            int result = SCardConnect(hContext, connectionPath, (uint)Share.Shared, (uint)Protocol.T0, out hCard, out pProtocol);
            if (result != 0) throw GetException(result);
        }

        public void Disconnect()
        {
            if(hCard != IntPtr.Zero)
            {
                // hCard is cleared before the result is checked, so a failed disconnect still
                // leaves IsConnected false.
                int result = SCardDisconnect(hCard, (uint)SmartCard.Action.Unpower);
                hCard = IntPtr.Zero;
                if (result != 0) throw GetException(result);
            }
            
            if(hContext != IntPtr.Zero)
            {
                ReleaseContext(hContext);
                hContext = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Compares names exactly and case-sensitively; errors are treated as the reader being
        /// absent.
        /// </summary>
        public bool IsAvailable()
        {
            try
            {
                string[] readers = SmartCard.GetReaders();

                foreach (string reader in readers)
                {
                    if (reader == connectionPath) return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Leaves the card connected when it returns true. A ReaderNotFoundException or any other
        /// unmapped failure is rethrown instead of being read as an empty slot.
        /// </summary>
        public bool IsCardInserted()
        {
            Disconnect();
            try
            {
                Connect();
                return true;
            }
            catch (CardRemovedException)
            {
                return false;
            }
            catch (ProtocolMismatchException)
            {
                // On T0 mode IsCardInserted throws a ProtocolMismatchException
                // even if there is no card inserted.
                return false;
            }            
            catch 
            {
                throw;
            }
        }

        public bool IsConnected()
        {
            // Checks only the stored handle; it does not ask the reader, so a card pulled out
            // after Connect still counts as connected.
            return (hCard != IntPtr.Zero);
        }

        public byte[] Status()
        {
            // The reader name buffer is filled in by the call but never read. pcbAtrLen goes in as
            // the 32-byte capacity and comes back as the ATR length: a 13-byte ATR returns the
            // first 13 bytes of pbAtr.
            string szReaderName = new string('\0', 256);
            uint pcchReaderLen = (uint)szReaderName.Length;
            byte[] pbAtr = new byte[32];
            uint pcbAtrLen = (uint)pbAtr.Length;

            IntPtr pdwState;
            IntPtr pdwProtocol;

            int result = SCardStatus(hCard, szReaderName, ref pcchReaderLen, out pdwState, out pdwProtocol, pbAtr, ref pcbAtrLen);
            if (result != 0) throw GetException(result);

            return ByteArray.Subbyte(pbAtr, 0, (int)pcbAtrLen);
        }

        public byte[] Transmit(byte[] data)
        {
            SCARD_IO_REQUEST pioSendPci;
            // The protocol number passes through unchanged; for T0 both headers carry 1.
            pioSendPci.dwProtocol = (uint)((Protocol)pProtocol.ToInt32());
            pioSendPci.cbPciLength = (uint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));

            SCARD_IO_REQUEST pioRecvPci;
            pioRecvPci.dwProtocol = (uint)((Protocol)pProtocol.ToInt32());
            pioRecvPci.cbPciLength = (uint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST));

            // pcbRecvLength goes in as the 512-byte capacity and comes back as the received count.
            // A 10-byte reply returns 10 bytes, the last two being the status word.
            uint pcbRecvLength = 0x200;
            byte[] pbRecvBuffer = new byte[pcbRecvLength];

            int result = SCardTransmit(hCard, ref pioSendPci, data, (uint)data.Length, ref pioRecvPci, pbRecvBuffer, ref pcbRecvLength);
            if (result != 0) throw GetException(result);

            return ByteArray.Subbyte(pbRecvBuffer, 0, (int)pcbRecvLength);
        }

        private static IntPtr EstablishContext(Scope scope)
        {
            IntPtr hContext;
            // Scope.User is 0, the user scope; the handle is valid only when the result is 0.
            int result = SCardEstablishContext((uint)scope, IntPtr.Zero, IntPtr.Zero, out hContext);
            if (result != 0) throw GetException(result);

            return hContext;
        }

        private static void ReleaseContext(IntPtr hContext)
        {
            if (hContext != IntPtr.Zero)
            {
                int result = SCardReleaseContext(hContext);
                // Clears only this method's copy; Disconnect clears its own field separately.
                hContext = IntPtr.Zero;
                if (result != 0) throw GetException(result);
            }
        }

        private static SmartCardException GetException(int lastError)
        {
            // The unchecked cast keeps the bit pattern: a result of -2146434967 becomes
            // 0x80100069, SCARD_W_REMOVED_CARD.
            ErrorCodes code = (ErrorCodes)(uint)lastError;
            switch (code)
            {
                case ErrorCodes.SCARD_E_UNKNOWN_READER:
                    return new ReaderNotFoundException();

                case ErrorCodes.SCARD_E_COMM_DATA_LOST:
                // Lost communication is treated the same as a removed card, so IsCardInserted
                // reports false for both.
                case ErrorCodes.SCARD_W_REMOVED_CARD:
                    return new CardRemovedException();

                case ErrorCodes.SCARD_E_PROTO_MISMATCH:
                    return new ProtocolMismatchException();

                case ErrorCodes.SCARD_W_UNRESPONSIVE_CARD:
                    return new UnresponsiveCardException();

                default:
                    // Frame 1 is the method that called GetException, so the message names, for
                    // example, "Valnenix.digiDevice.SmartCard: Transmit" together with the error
                    // number.
                    global::System.Diagnostics.StackTrace st = new global::System.Diagnostics.StackTrace();
                    MethodBase method = st.GetFrame(1).GetMethod();
                    string className = method.ReflectedType.FullName;
                    string methodName = className + ": " + method.Name;
                    string message = string.Format(Properties.Resources.ErrorMessage, lastError, methodName);
                    return new SmartCardException(message);
            }
        }
    }
}
