using System.Net;
using System.Net.Sockets;

namespace SYTAREX
{
    /// <summary>
    /// The server side of SocketService: listens on IP and Port and serves the first client that connects.
    /// </summary>
    public class ServerService : SocketService
    {
        private Socket _Listener;

        public ServerService(string IP, int port)
            : base(IP, port)
        {
        }

        public override void Open(bool reuse = true)
        {
            this._Listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this._Listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, reuse);
            this._Listener.Bind(new IPEndPoint(IPAddress.Parse(this.IP), this.Port));
            this.BeginListening(this._Listener);
            this.BeginAccept(this._Listener);
        }

        public override void Close()
        {
            base.Close();
            if (this._Listener != null)
                this._Listener.Close();
        }
    }
}
