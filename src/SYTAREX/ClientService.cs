using System.Net.Sockets;

namespace SYTAREX
{
    /// <summary>
    /// The client side of SocketService: connects to the server at IP and Port.
    /// </summary>
    public class ClientService : SocketService
    {
        public ClientService(string IP, int port)
            : base(IP, port)
        {
        }

        public override void Open(bool reuse = true)
        {
            this.BeginConnect(new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp));
        }
    }
}
