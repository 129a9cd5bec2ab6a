// Replacement for the Homebrew.Net.Sockets library that the phone build used: only the members
// that ConnectionService and MessageService call, handing on to System.Net.Sockets.
using System.Net.Sockets;

namespace Homebrew.Net.Sockets
{
    public class TcpClient
    {
        /// <summary>
        /// The socket; it stays readable after Close, so a caller can still check or dispose it.
        /// </summary>
        public Socket Client { get; private set; }

        public void Connect(string hostname, int port)
        {
            Client = new Socket(SocketType.Stream, ProtocolType.Tcp);
            Client.Connect(hostname, port);
        }

        public NetworkStream GetStream()
        {
            return new NetworkStream(Client);
        }

        public void Close()
        {
            if (Client != null)
                Client.Close();
        }
    }

    public class NetworkStream : System.Net.Sockets.NetworkStream
    {
        public NetworkStream(Socket socket) : base(socket)
        {
        }
    }
}
