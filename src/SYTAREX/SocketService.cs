/*
 * Shared TCP machinery for both ends of a connection. A subclass's Open builds the socket and
 * calls either BeginConnect, or BeginListening followed by BeginAccept. The callback that
 * completes calls Connect, which allocates the receive buffer, stores the socket and raises
 * Connected. After that, Send and Receive each start one asynchronous operation on the stored
 * socket and return at once; SendCallback and ReceiveCallback finish it, call the caller's
 * delegate and set the matching wait handle. A zero-byte or failed receive leads to Disconnect,
 * which shuts the socket down, sets both handles and raises Disconnected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Diagnostics;

namespace SYTAREX
{
    /// <summary>
    /// A socket-base TCP/IP service, either client or server.
    /// </summary>
    public abstract partial class SocketService
    {
        #region Properties
        /// <summary>
        /// 1024 × 1024 × 75 = 78,643,200 bytes; nothing is allocated until Connect runs, which
        /// sizes the buffer from this field.
        /// </summary>
        private int _BufferSize = 1024 * 1024 * 75;  // 75 MB

        /// <summary>
        /// The size of the byte buffer to use. The default is 75 MB.
        /// </summary>
        public int BufferSize
        {
            get
            {
                return this._BufferSize;
            }
            set
            {
                this._BufferSize = value;
                // Before a connection _Buffer is null and stays null here, since Connect allocates
                // it later; once connected, setting the size replaces the buffer with a new
                // zero-filled array of the new length.
                if (this._Buffer != null)
                    this._Buffer = new byte[this._BufferSize];
            }
        }
        #region /*--Port (public int Port)*/
        //--------------------------------------
        private int _Port = 33000;
        /// <summary>
        /// The port to listen on when used as a server or connect to when as a client. The default is 33000.
        /// </summary>
        public int Port
        {
            get { return this._Port; }
            set { this._Port = value; }
        }
        #endregion
        #region /*--IP (public string IP)*/
        //--------------------------------------
        private string _IP = "127.0.0.1";
        public string IP
        {
            get { return this._IP; }
            set { this._IP = value; }
        }
        #endregion
        #region /*--IsConnected (public bool IsConnected)*/
        //--------------------------------------
        private bool _IsConnected = false;
        /// <summary>
        /// Read-only from outside: only Connect sets it true and only Disconnect sets it false.
        /// </summary>
        public bool IsConnected
        {
            get { return this._IsConnected; }
        }
        #endregion

        /// <summary>
        /// When true, Send and Receive block the calling thread for DelayMS milliseconds (10 by
        /// default) before starting their operation.
        /// </summary>
        private bool _UseDelay = false;
        public bool UseDelay
        {
            get { return this._UseDelay; }
            set { this._UseDelay = value; }
        }
        private int _DelayMS = 10;

        public int DelayMS
        {
            get { return this._DelayMS; }
            set { this._DelayMS = value; }
        }
        #endregion


        /// <summary>
        /// Create a ServerService object to listen for client connections.
        /// </summary>
        /// <param name="IP">The IP address to listen on.</param>
        /// <param name="port">The port to listen on.</param>
        public SocketService(string IP, int port)
        {
            this.IP = IP;
            this.Port = port;
        }

        /// <summary>
        /// An empty contructor; IP and port are specified later
        /// </summary>
        public SocketService()
        {
        }
        #region /*--Public Methods (Open, Close, Send, SendMsg, Receive, ReceiveMsg)*/
        //--------------------------------------
        public void Open(int port, bool reuse)
        {
            // The port is stored before the subclass Open runs, so a client connects to, or a
            // server binds on, the new port.
            this.Port = port;
            Open(reuse);
        }
        #region /*--overrides (Open, Close)*/
        //--------------------------------------
        public abstract void Open(bool reuse = true);
        /// <summary>
        /// The base version only disconnects; ServerService also closes its listener after calling
        /// this.
        /// </summary>
        public virtual void Close()
        {
            this.Disconnect();
        }
        #endregion
        #region /*--Send (public void Send(DataSentCallback callback, string StringData))*/
        //--------------------------------------
        public void Send(DataSentCallback callback, string StringData)
        {
            // ASCII encoding: any character above 127 is sent as '?', one byte per character.
            Byte[] data = StringToBytes(StringData);
            Send(callback, data);
        }
        #endregion
        #region /*--Send (public void Send(DataSentCallback callback, byte[] data))*/
        //--------------------------------------
        public void Send(DataSentCallback callback, byte[] data)
        {
            try
            {
                if (this.UseDelay)
                    Thread.Sleep(this.DelayMS);

                // Reset before the operation starts, so a thread waiting on the send handle blocks
                // until SendCallback or Disconnect sets it for this send.
                this.ResetSendHandle();

                // The caller's delegate travels as the async state and returns in SendCallback
                // through ar.AsyncState; it may be null, in which case nothing is called.
                if (this._SelectedSocket != null && this._SelectedSocket.Connected)
                    this._SelectedSocket.BeginSend(data, 0, data.Length, SocketFlags.None,
                                                   new AsyncCallback(this.SendCallback),
                                                   callback);
                else
                    throw new SocketException((int)SocketError.NotConnected);
            }
            catch (Exception eInner)
            {
                // The NotConnected exception thrown just above is caught here, so a send on a null
                // or unconnected socket only writes a Debug line, and the send handle stays reset.
                Debug.WriteLine(this.Name + ": " + eInner.Message);
            }
        }
        #endregion
        #region /*--Receive (public void Receive(DataReceivedCallback callback))*/
        //--------------------------------------
        public void Receive(DataReceivedCallback callback)
        {
            try
            {
                if (this.UseDelay)
                    Thread.Sleep(this.DelayMS);

                // Same order as Send: the read handle is cleared first, and ReceiveCallback or
                // Disconnect sets it again.
                this.ResetReadHandle();

                // Every receive starts at offset 0 and may fill the whole buffer, so each one
                // writes over what the previous receive left there.
                if (this._SelectedSocket != null && this._SelectedSocket.Connected)
                    this._SelectedSocket.BeginReceive(this._Buffer, 0, this._Buffer.Length, SocketFlags.None,
                                                      new AsyncCallback(this.ReceiveCallback),
                                                      callback);
                else
                    throw new SocketException((int)SocketError.NotConnected);
            }
            catch (Exception eInner)
            {
                // As in Send, a missing connection ends here with a Debug line and no exception
                // reaches the caller.
                Debug.WriteLine(this.Name + ": " + eInner.Message);
            }
        }
        #endregion

        #region /*--Conversion Functions (StringToBytes, BytesToString...)*/
        //--------------------------------------
        public Byte[] StringToBytes(string stringToConvert) { return Encoding.ASCII.GetBytes(stringToConvert); }
        public string BytesToString(byte[] bytesToConvert) { return _BytesToString(bytesToConvert); }
        private string _BytesToString(byte[] bytesToConvert)
        {
            // Null or empty input gives an empty string rather than an exception from the encoder.
            if (bytesToConvert == null || bytesToConvert.Length == 0)
                return "";
            else
                return Encoding.ASCII.GetString(bytesToConvert);
        }
        #endregion



        #endregion

        #region /*--Private Methods (SendCallback, ReceiveCallback)*/
        #region /*--private void SendCallback(IAsyncResult ar)*/
        private void SendCallback(IAsyncResult ar)
        {
            try
            {
                // EndSend returns the count actually sent; if it throws, the caller's delegate is
                // skipped, but control still reaches SignalSendHandle below.
                int bytesSent = this._SelectedSocket.EndSend(ar);
                Debug.WriteLine("\t" + this.Name + ": Sent " + bytesSent + " bytes");

                if (ar.AsyncState != null)
                    ((DataSentCallback)ar.AsyncState)();
            }
            catch (Exception eInner)
            {
                Debug.WriteLine(this.Name + ": " + eInner.Message);
            }

            // Set whether the send succeeded or failed, so a waiter is never left blocked once
            // this callback has run.
            this.SignalSendHandle();
        }
        #endregion
        #region /*--void ReceiveCallback(IAsyncResult ar)*/
        private void ReceiveCallback(IAsyncResult ar)
        {
            // Stamped on every completion, including the zero-byte one that ends the connection.
            _LastMessageReceived = DateTime.Now;

            Debug.WriteLine("\t" + this.Name + ": Receiving...");
            // Stays 0 if EndReceive throws, so a failed receive takes the same branch as a peer
            // closing the connection and ends in Disconnect.
            int bytesRead = 0;
            try
            {
                bytesRead = this._SelectedSocket.EndReceive(ar);
            }
            catch (Exception eInner)
            {
                Debug.WriteLine(this.Name + ": " + eInner.Message);
            }

            if (bytesRead > 0)
            {
                Debug.WriteLine("\tReceived " + bytesRead + " bytes");

                // Only the bytesRead bytes are copied. For example, a 12-byte message yields a
                // 12-byte array, so the log line shows this message and not older buffer contents.
                byte[] bytes = new byte[bytesRead];
                for (int i = 0; i < bytesRead; i++)
                    bytes[i] = this._Buffer[i];

                Debug.WriteLine("\t" + this.Name + ": " + this.BytesToString(bytes));

                // The delegate receives no data. It runs after the bytes are logged and before the
                // read handle is set, so a waiter wakes only once the delegate has returned.
                if (ar.AsyncState != null)
                    ((DataReceivedCallback)ar.AsyncState)();
            }
            else
                this.Disconnect();

            this.SignalReadHandle();
        }
        #endregion
        #endregion
        #region /*--Functions (Connect, Disconnect, ResetHandles, ResetSendHandle...)*/
        #region /*--void Connect(Socket socket)*/
        //--------------------------------------
        void Connect(Socket socket)
        {
            try
            {
                // A fresh buffer for each connection, sized by BufferSize at that moment.
                this._Buffer = new byte[this._BufferSize];
                this._SelectedSocket = socket;
                this._IsConnected = true;

                // Raised from AcceptCallback or ConnectCallback once the socket is usable, not
                // directly from Open.
                SafeRaiseConnectedEvent(_ConnectEvent, new EventArgs());
            }
            catch (Exception eInner)
            {
                Debug.WriteLine(eInner.Message);
            }
        }
        #endregion
        #region /*--void Disconnect()*/
        //--------------------------------------
        protected void Disconnect()
        {
            // The flag makes a repeat call do nothing, so Disconnected is raised once per
            // connection even if both a failed receive and Close disconnect.
            if (this._IsConnected)
            {
                // Shutdown stops both directions, but the socket object stays stored in
                // _SelectedSocket.
                if (this._SelectedSocket != null)
                    this._SelectedSocket.Shutdown(SocketShutdown.Both);

                this._IsConnected = false;

                // Setting both handles releases any thread waiting on a send or receive that can
                // no longer complete.
                this.SignalReadHandle();
                this.SignalSendHandle();

                SafeRaiseDisconnectedEvent(_DisconnectEvent, new EventArgs());
            }
        }
        #endregion
        #region /*--Reset (SendWaitHandle, ReadWaitHandle, bool Wait)*/
        //--------------------------------------
        public void ResetSendHandle()
        {
            this._SendWaitHandle.Reset();
        }

        public void ResetReadHandle()
        {
            this._ReadWaitHandle.Reset();
        }

        /// <summary>
        /// Resets both handles together; Send and Receive each reset only their own.
        /// </summary>
        public void ResetHandles()
        {
            this._SendWaitHandle.Reset();
            this._ReadWaitHandle.Reset();
        }
        #endregion
        #region /*--Signal (SendWaitHandle, ReadWaitHandle, SignalReadHandle)*/
        //--------------------------------------
        public void SignalSendHandle()
        {
            this._SendWaitHandle.Set();
        }

        public void SignalReadHandle()
        {
            this._ReadWaitHandle.Set();
        }

        /// <summary>
        /// Sets both handles together, as Disconnect does.
        /// </summary>
        public void SignalHandles()
        {
            this._SendWaitHandle.Set();
            this._ReadWaitHandle.Set();
        }
        #endregion
        #region /*--void BeginListening(Socket listener)*/
        //--------------------------------------
        protected void BeginListening(Socket listener)
        {
            // Up to 100 pending connections may queue before they are accepted.
            listener.Listen(100);
        }
        #endregion
        #region /*--void BeginAccept(Socket listener)*/
        //--------------------------------------
        protected void BeginAccept(Socket listener)
        {
            // Only one accept is started, and AcceptCallback does not start another, so a server
            // takes a single client.
            listener.BeginAccept(new AsyncCallback(AcceptCallback), listener);
        }
        #endregion
        #region /*--void AcceptCallback(IAsyncResult ar)*/
        //--------------------------------------
        private void AcceptCallback(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;
            Socket socket;
            try
            {
                socket = listener.EndAccept(ar);
            }
            catch (Exception eInner)
            {
                // When Close has already closed the listener, EndAccept throws; the error is
                // logged and no connection is made.
                Debug.WriteLine(this.Name + ": " + eInner.Message);
                return;
            }
            // The accepted socket, not the listener, becomes the one that Send and Receive use.
            this.Connect(socket);
        }
        #endregion
        #region /*--void BeginConnect(Socket socket)*/
        //--------------------------------------
        protected void BeginConnect(Socket socket)
        {
            // If IP does not parse as an address, the exception reaches Open's caller, since
            // nothing here catches it.
            socket.BeginConnect(new IPEndPoint(IPAddress.Parse(this._IP), this._Port), new AsyncCallback(this.ConnectCallback), socket);
        }
        #endregion
        #region /*--void ConnectCallback(IAsyncResult ar)*/
        //--------------------------------------
        private void ConnectCallback(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            try
            {
                socket.EndConnect(ar);
            }
            catch (Exception eInner)
            {
                // A refused or failed connect is only logged: IsConnected stays false and
                // Connected is not raised.
                Debug.WriteLine(this.Name + ": " + eInner.Message);
                return;
            }
            this.Connect(socket);
        }
        #endregion
        #endregion
    }
}
