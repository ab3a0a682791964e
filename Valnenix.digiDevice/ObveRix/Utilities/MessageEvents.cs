/*
 * Gives the library a hidden window of its own, on its own thread, whose handle Windows can send
 * device notifications to. Messages asked for with WatchMessage are raised as MessageReceived on
 * that thread, while the message's parameters are still valid.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal static class MessageEvents
    {
        /// <summary>
        /// Lock taken by EnsureWindow so that callers racing on first use create only one window
        /// and one thread.
        /// </summary>
        private static readonly object syncRoot = new object();
        /// <summary>
        /// Message numbers that WndProc forwards. WatchMessage writes it on callers' threads while
        /// WndProc reads it on the window thread, so both lock the list itself. Adding a number
        /// twice stores it twice, which changes nothing about forwarding.
        /// </summary>
        private static readonly List<int> messages = new List<int>();
        private static MessageWindow window;
        private static IntPtr windowHandle;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Getting this property creates the window if needed. By the time it returns, the window
        /// thread has already stored the handle.
        /// </summary>
        public static IntPtr WindowHandle
        {
            get
            {
                EnsureWindow();
                return windowHandle;
            }
        }

        public static void WatchMessage(int message)
        {
            EnsureWindow();
            lock (messages)
            {
                messages.Add(message);
            }
        }

        /// <summary>
        /// Starts a background STA thread that creates the window, stores its handle, signals the
        /// event and then runs a message loop. The caller blocks until the signal, so neither
        /// WindowHandle nor WatchMessage can return before the window exists. Being a background
        /// thread, it does not keep the process alive.
        /// </summary>
        private static void EnsureWindow()
        {
            lock (syncRoot)
            {
                if (window != null) return;
                using (ManualResetEvent created = new ManualResetEvent(false))
                {
                    Thread thread = new Thread(() =>
                    {
                        window = new MessageWindow();
                        windowHandle = window.Handle;
                        created.Set();
                        Application.Run();
                    });
                    thread.Name = "MessageEvents";
                    thread.IsBackground = true;
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                    created.WaitOne();
                }
            }
        }

        private sealed class MessageWindow : Form
        {
            /// <summary>
            /// Handlers run synchronously on the window thread before base processing, so pointer
            /// parameters such as LParam can still be read inside them.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                bool watched;
                lock (messages)
                {
                    watched = messages.Contains(m.Msg);
                }
                if (watched && MessageReceived != null)
                {
                    MessageReceived(null, new MessageReceivedEventArgs(m));
                }
                base.WndProc(ref m);
            }
        }
    }
}
