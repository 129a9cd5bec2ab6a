using System.IO;
using System.Net;
using System.Net.Sockets;

namespace dIRca.Tests
{
    /// <summary>
    /// A listener on this machine's loopback that plays the few IRC server lines a test needs.
    /// </summary>
    public sealed class Loopback : System.IDisposable
    {
        private readonly TcpListener _listener;
        private TcpClient _peer;

        public Loopback()
        {
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public StreamReader Reader { get; private set; }

        public StreamWriter Writer { get; private set; }

        /// <summary>
        /// Waits for the client under test to connect.
        /// </summary>
        public void Accept()
        {
            _peer = _listener.AcceptTcpClient();
            _peer.ReceiveTimeout = 10000;
            Reader = new StreamReader(_peer.GetStream());
            Writer = new StreamWriter(_peer.GetStream()) { NewLine = "\r\n", AutoFlush = true };
        }

        public void Dispose()
        {
            if (_peer != null) _peer.Close();
            _listener.Stop();
        }
    }
}
