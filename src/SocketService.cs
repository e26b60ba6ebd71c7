/*
 * Wraps a TCP socket to a fixed loopback endpoint, with separate asynchronous send and receive
 * operations that each report completion through an optional parameterless callback. Send stores
 * the text and callback and starts BeginSend. Receive clears the shared text buffer, then chains
 * BeginReceive calls while the socket still has bytes available, appending ASCII text to
 * _currentData. When nothing more is pending, the callback runs and the wait handle is set, after
 * which GetCurrentData returns the whole reply. Callers must connect first, because sending and
 * receiving do nothing on an unconnected socket.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using System.ComponentModel;

namespace SYTAREX.Services
{
    public class SocketService
    {
        private const string DEFAULT_IP = "127.0.0.1";
        private const int DEFAULT_PORT = 750;
        private const int BUFFER_SIZE = 8192;
        /// <summary>
        /// In milliseconds, so Wait gives up after two seconds.
        /// </summary>
        private const int TIMEOUT = 2000;

        /// <summary>
        /// Holds the buffer for one asynchronous operation; a send replaces it with the encoded
        /// text.
        /// </summary>
        private class SocketPacket
        {
            public byte[] Buffer = new byte[BUFFER_SIZE];
            public SocketPacket() { }
        }

        public delegate void DataReceivedCallback();
        public delegate void DataSentCallback();

        private StringBuilder _currentData;
        private DataSentCallback _sentCallback;
        private DataReceivedCallback _receivedCallback;

        private Socket _socket;
        protected EventWaitHandle _waitHandle;
        private string _strLastSend;
        private TcpClient client;

        protected void SafeRaiseEvent(EventHandler Event, EventArgs Args)
        {
            if (Event != null)
            {
                EventHandler tempDelegate;
                ISynchronizeInvoke objTarget;
                foreach (Delegate tempdelegate in Event.GetInvocationList())
                {
                    tempDelegate = (EventHandler)tempdelegate;
                    objTarget = tempDelegate.Target as ISynchronizeInvoke;

                    try
                    {
                        if (objTarget != null && objTarget.InvokeRequired)
                        {
                            objTarget.Invoke(tempDelegate, new object[] { this, Args });
                        }
                        else
                        {
                            tempDelegate.Invoke(this, Args);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        // constructor
        public SocketService()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.ReceiveBufferSize = BUFFER_SIZE;
            _socket.SendBufferSize = BUFFER_SIZE;
            _waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset);
            _currentData = new StringBuilder();
        }


        // connects to the IW model
        public bool Connect()
        {
            try
            {
                if (IsConnected())
                    return true;

                // Reuses the socket made by the constructor or by Disconnect; failures show a
                // message box and return false.
                _socket.Connect(IPAddress.Parse(DEFAULT_IP), DEFAULT_PORT);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Connect Error: " + ex.Message, "Error");
                return false;
            }

            return true;
        }

        // disconnects the socket
        public bool Disconnect()
        {
            if (!_socket.Connected)
                return true;

            try
            {
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
                // A closed socket can't reconnect, so a fresh one replaces it for the next
                // Connect.
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Disconnect Error: " + ex.Message, "Error");
                return false;
            }

            return true;
        }

        //returns true if socket is connected
        public bool IsConnected()
        {
            return _socket.Connected;
        }

        // sends a string
        public void Send(DataSentCallback callback, string data)
        {
            // Both values are kept in fields for SendData and OnSendCallback, so a second Send
            // before the first completes replaces the callback.
            _strLastSend = data;
            _sentCallback = callback;
            SendData();
        }

        // send raw data
        private void SendData()
        {
            if (!_socket.Connected)
                return;

            try
            {
                // Only a completed receive sets the handle again; send completion never does.
                _waitHandle.Reset();

                SocketPacket theSocPkt = new SocketPacket();
                theSocPkt.Buffer = Encoding.ASCII.GetBytes(_strLastSend);

                _socket.BeginSend(theSocPkt.Buffer, 0, theSocPkt.Buffer.Length, SocketFlags.None, new AsyncCallback(OnSendCallback), theSocPkt);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Send Error: " + ex.Message, "Error");
            }
        }

        // called when data is sent
        private void OnSendCallback(IAsyncResult ar)
        {
            if (!_socket.Connected)
                return;

            try
            {
                int iRx = _socket.EndSend(ar);
                // The callback runs only when at least one byte was sent.
                if( iRx > 0 && _sentCallback != null )
                {
                    _sentCallback();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Send Callback Error: " + ex.Message, "Error");
            }
        }

        // receive some text
        public void Receive( DataReceivedCallback callback = null)
        {
            _receivedCallback = callback;
            // Clearing first makes GetCurrentData return only this reply.
            _currentData.Clear();
            ReceiveData();
        }

        // receive raw data
        private void ReceiveData()
        {
            if (!_socket.Connected)
                return;

            try
            {
                _waitHandle.Reset();

                SocketPacket theSocPkt = new SocketPacket();
                _socket.BeginReceive(theSocPkt.Buffer, 0, theSocPkt.Buffer.Length, SocketFlags.None, new AsyncCallback(OnReceiveCallback), theSocPkt);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Receive Error: " + ex.Message, "Error");
            }
        }

        // called when data is received
        private void OnReceiveCallback(IAsyncResult ar)
        {
            if (!_socket.Connected)
                return;

            try
            {
                SocketPacket theSockId = (SocketPacket)ar.AsyncState;
                int iRx = _socket.EndReceive(ar);
                // A zero-byte read (peer closed) runs no callback and leaves the handle unset, so
                // Wait times out.
                if (iRx > 0)
                {
                    string theText = Encoding.ASCII.GetString(theSockId.Buffer, 0, iRx);
                    _currentData.Append(theText);

                    // Completion is judged only by whether bytes are already waiting, so text
                    // arriving after this check is read by the next Receive.
                    if (_socket.Available > 0)
                    {
                        ReceiveData();
                    }
                    else
                    {
                        if (_receivedCallback != null)
                        {
                            _receivedCallback();
                        }
                        // Set after the callback, so Wait returns only once the callback has run.
                        _waitHandle.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Receive Callback Error: " + ex.Message, "Error");
            }
        }

        // returns the current read data
        public string GetCurrentData()
        {
            return _currentData.ToString();
        }

        // wait for the last transaction to finish
        public void Wait()
        {
            // Returns after the signal or two seconds, without reporting which.
            _waitHandle.WaitOne( TIMEOUT );
        }
    }
}
