/*
 * Keeps the live set of card readers, keyed by connection path, and raises events as readers
 * appear and disappear. DetectConnections is the single rescan: it runs once, one second after
 * construction, on a timer thread, and again on every added or removed connection reported by the
 * static Connections events. Each rescan lists HID and PC/SC readers, reuses known CardReader
 * objects by path, opens new ones through AddCardReader, closes the ones that vanished, then swaps
 * in the new dictionary. Enumeration, the indexer and FindReader all read whichever dictionary is
 * current.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace Valnenix.digiDevice
{
    public class CardReaders : IEnumerable
    {
        #region Events

        /// <summary>
        /// Static, so the guard is shared by every CardReaders instance, not just this one.
        /// </summary>
        private static bool inDetectConnections = false;
        private static readonly object detecting = new object();
        
        #endregion

        public event CardReaderConnectionEventHandler CardReaderConnected;
        public event CardReaderConnectionEventHandler CardReaderDisconnected;

        protected virtual void OnCardReaderConnected(CardReaderConnectionEventArgs e)
        {
            if (CardReaderConnected != null)
                CardReaderConnected(this, e);
        }

        protected virtual void OnCardReaderDisconnected(CardReaderConnectionEventArgs e)
        {
            if (CardReaderDisconnected != null)
                CardReaderDisconnected(this, e);
        }               

        #region Members

        /// <summary>
        /// Maps connection path to CardReader; each rescan replaces it as a whole rather than
        /// editing it, so an Enumerator built earlier keeps walking the old set.
        /// </summary>
        private HybridDictionary cardReaders = new HybridDictionary();

        #endregion

        #region CTOR/DTOR

        internal CardReaders()
        {
            Connections.ConnectionAdded += new EventHandler(Connections_ConnectionAdded);
            Connections.ConnectionRemoved += new EventHandler(Connections_ConnectionRemoved);

            // Assigned before the callback can fire: the timer is created unarmed and Change arms
            // it for a single run after 1000 ms, after which the callback disposes it.
            global::System.Threading.Timer tmDetectConnections = null;
            tmDetectConnections = new global::System.Threading.Timer(delegate(object state)
            {
                tmDetectConnections.Dispose();
                DetectConnections();
            });
            tmDetectConnections.Change(1000, global::System.Threading.Timeout.Infinite);
        }

        ~CardReaders()
        {
            Close(); 
        }

        /// <summary>
        /// Detaches from the static Connections events; open readers are not closed here.
        /// </summary>
        internal void Close()
        {
            Connections.ConnectionAdded -= new EventHandler(Connections_ConnectionAdded);
            Connections.ConnectionRemoved -= new EventHandler(Connections_ConnectionRemoved);
        }

        #endregion

        #region Properties

        public int Count
        {
            get { return cardReaders.Count; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Linear scan by Name; returns the first match, or null when none has that name.
        /// </summary>
        public CardReader FindReader(string name)
        {
            foreach (CardReader reader in cardReaders.Values)
            {
                if (reader.Name == name)
                    return reader;
            }
            return null;
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(cardReaders);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(cardReaders);
        }

        /// <summary>
        /// Returns null rather than throwing for an unknown path.
        /// </summary>
        public CardReader this[string connectionPath]
        {
            get
            {
                if (cardReaders.Contains(connectionPath))
                    return (CardReader)cardReaders[connectionPath];
                else
                    return null;
            }
        }

        private void Connections_ConnectionAdded(object sender, EventArgs e)
        {
            DetectConnections();
        }

        private void Connections_ConnectionRemoved(object sender, EventArgs e)
        {
            DetectConnections();
        }

        /// <summary>
        /// Opens a connection for the given reader type and returns a ready CardReader, or null on
        /// failure.
        /// </summary>
        private CardReader AddCardReader(CardReaderType cardReaderType, string connectionPath)
        {
            ConnectionBase connection = null;

            if (cardReaderType == CardReaderType.digicard)
            {
                connection = new HIDConnection(connectionPath);
            }
            else if (cardReaderType == CardReaderType.PCSC)
            {
                connection = new SmartCardConnection(connectionPath);
            }

            // Retries every 100 ms, with no limit, while ProtocolMismatchException is thrown; any
            // other exception ends the attempt.
            while (true)
            {
                // wait for the digicard to be ready after insertion
                try
                {
                    connection.Connect();

                    // make sure the connection is in the correct state
                    connection.ExecuteCommand(Protocol.Acknowledge());

                    // The Identity read below sits inside the try, so any exception it throws is
                    // handled by the catches here.
                    CardReader cardReader = new CardReader(connection);

                    // read the identity
                    CardReaderIdentity identity = cardReader.Identity;

                    return cardReader;
                }
                catch (ProtocolMismatchException)
                {
                    Thread.Sleep(100);
                    continue;
                }
                catch (Exception Ex)
                {
                    // Other failures close the connection, show the message to the user and yield
                    // null, so the caller leaves this path out and the next rescan tries it again.
                    connection.Disconnect();
                    MessageBox.Show(Ex.Message);
                    return null;
                }
            }
        }

        private void DetectConnections()
        {
            // Rescans run on the timer thread or on whichever thread raised a connection event, so
            // the UI culture is set from the settings language each time.
            Thread.CurrentThread.CurrentUICulture = DeviceManager.Settings.Language;

            // The timer and the connection events may both get here: one detection at a time.
            lock (detecting)
            {
                // A caller arriving while a rescan runs returns at once instead of waiting, so it
                // does not scan again itself.
                if (inDetectConnections)
                    return;
                inDetectConnections = true;
            }

            try
            {
                // Built fresh, so any path missing from both device lists ends up absent and is
                // treated as disconnected.
                HybridDictionary updated = new HybridDictionary();
                global::System.Collections.ArrayList connectionEvents = new global::System.Collections.ArrayList();

                // HID paths are gathered first, then PC/SC reader names; a path found in both
                // lists is handled only once, by the HID pass.
                string[] hidDevices = ObveRix.Utilities.Hid.GetDevices(0x264B, (ushort)0x0C00, (ushort)0x0c02, (ushort)0x0F00);
                foreach (string connectionPath in hidDevices)
                {
                    // Known paths keep their existing CardReader object; only new paths are
                    // opened.
                    if (!updated.Contains(connectionPath))
                    {
                        if (cardReaders.Contains(connectionPath))
                        {
                            updated.Add(connectionPath, cardReaders[connectionPath]);
                        }
                        else
                        {
                            MethodInvoker connectionEvent = null;

                            CardReader cardReader = AddCardReader(CardReaderType.digicard, connectionPath);
                            // A reader that failed to open is left out, so the next rescan tries
                            // that path again.
                            if (cardReader != null)
                            {
                                updated.Add(connectionPath, cardReader);
                                // The connected event is deferred until the new dictionary is in
                                // place, so handlers can already find the reader through the
                                // indexer or FindReader.
                                connectionEvents.Add(connectionEvent = delegate()
                                {
                                    OnCardReaderConnected(new CardReaderConnectionEventArgs(cardReader));
                                });
                            }
                        }
                    }
                }

                string[] SCDevices = SmartCard.GetReaders();
                foreach (string connectionPath in SCDevices)
                {
                    if (!updated.Contains(connectionPath))
                    {
                        if (cardReaders.Contains(connectionPath))
                        {
                            updated.Add(connectionPath, cardReaders[connectionPath]);
                        }
                        else
                        {
                            MethodInvoker connectionEvent = null;

                            CardReader cardReader = AddCardReader(CardReaderType.PCSC, connectionPath);
                            if (cardReader != null)
                            {
                                updated.Add(connectionPath, cardReader);
                                connectionEvents.Add(connectionEvent = delegate()
                                {
                                    OnCardReaderConnected(new CardReaderConnectionEventArgs(cardReader));
                                });
                            }
                        }
                    }
                }
                
                // Vanished readers get the disconnected event before Close and before the swap, so
                // during the handler they are still listed and not yet closed.
                foreach (CardReader cardReader in cardReaders.Values)
                {
                    if (!updated.Contains(cardReader.ConnectionPath))
                    {
                        OnCardReaderDisconnected(new CardReaderConnectionEventArgs(cardReader));
                        cardReader.Close();
                    }
                }

                cardReaders = updated;

                foreach (MethodInvoker method in connectionEvents)
                {
                    method();
                }
            }
            finally
            {
                // Clearing the flag in finally lets later rescans run even when this one throws.
                inDetectConnections = false;
            }
        }

        #region Enumerator

        /// <summary>
        /// Walks a snapshot of the keys taken at construction, looking each value up in the
        /// dictionary it was given.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private CardReader current;
            private HybridDictionary collection;
            private string[] keys;

            internal Enumerator(HybridDictionary collection)
            {
                index = -1;
                this.collection = collection;

                keys = new string[collection.Keys.Count];
                collection.Keys.CopyTo(keys, 0);
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public CardReader Current
            {
                get
                {
                    // Throws before the first MoveNext and after Reset.
                    if (index == -1 || index > collection.Count)
                        throw new IndexOutOfRangeException("Enumerator not started.");

                    return current;
                }
            }

            public bool MoveNext()
            {
                // At the end the index is parked at Count, and MoveNext keeps returning false
                // until Reset.
                if (index < collection.Count - 1)
                {
                    index++;
                    current = (CardReader)collection[keys[index]];
                    return true;
                }
                index = collection.Count;
                return false;
            }

            public void Reset()
            {
                index = -1;
                current = null;
            }
        }

        #endregion

        #endregion
    }


}
