/*
 * Holds the connection state that the parts of the partial SocketService class share: the receive
 * buffer, the connected socket, the time of the last receive, and two manual-reset handles. Send
 * and Receive reset these handles, and their callbacks set them. Connected and Disconnected are
 * backed by private delegate fields. Connect and Disconnect read those fields and pass the current
 * subscriber list to the ThreadSafeClass raise helper through the two protected wrappers.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace SYTAREX
{
    public abstract partial class SocketService : ThreadSafeClass
    {
        #region /*--Name (public string Name)*/
        //--------------------------------------
        /// <summary>
        /// The name of the service, which prefixes its Debug lines.
        /// </summary>
        public string Name
        {
            get { return this.GetType().Name; }
        }
        #endregion
        #region /*--Fields*/
        //--------------------------------------
        private byte[] _Buffer;
        private Socket _SelectedSocket;
        private DateTime _LastMessageReceived;
        /// <summary>
        /// Manual-reset, so once a callback or Disconnect sets a handle it stays signalled for
        /// every waiter until the next Send or Receive resets it.
        /// </summary>
        private EventWaitHandle _SendWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        private EventWaitHandle _ReadWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
        #endregion
        #region /*--Events (Connected, Disconnected)*/
        //--------------------------------------
        private EventHandler _ConnectEvent;
        private EventHandler _DisconnectEvent;

        public event EventHandler Connected
        {
            add { this._ConnectEvent += value; }
            remove { this._ConnectEvent -= value; }
        }

        public event EventHandler Disconnected
        {
            add { this._DisconnectEvent += value; }
            remove { this._DisconnectEvent -= value; }
        }

        protected void SafeRaiseConnectedEvent(EventHandler Event, EventArgs Args)
        {
            SafeRaiseEvent(Event, Args);
        }

        protected void SafeRaiseDisconnectedEvent(EventHandler Event, EventArgs Args)
        {
            SafeRaiseEvent(Event, Args);
        }
        #endregion
    }
}
