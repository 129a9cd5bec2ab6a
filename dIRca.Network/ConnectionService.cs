#region Header

using System;
using System.Net.NetworkInformation;
using dIRca.Data.Settings;
using Homebrew.Net.Sockets;
using NLog;

#endregion

namespace dIRca.Network
{
    internal class ConnectionService : IDisposable
    {
        #region Logger

        static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        public ConnectionService(Server server, int defaultPort)
        {
            _server = server;
            _defaultPort = defaultPort;
        }
        #endregion
        
        #region Properties

        public NetworkStream Stream { get; private set; }
        public bool IsConnected { get; private set; }
        
        /// <summary>
        /// The buffer that the connection needs to send.
        /// </summary>
        public string SendBuffer { get; set; }
        /// <summary>
        /// The buffer that is received.
        /// </summary>
        public string ReceiveBuffer { get; set; }
        
        #endregion

        #region Events

        public event EventHandler Connecting;
        public event EventHandler Connected;
        public event EventHandler Disconnected;
        #endregion

        #region Event Triggers

        public void OnConnecting()
        {
            // The handler is copied to a local so one removed between the null check and the call
            // is not invoked as null. The other triggers do the same.
            var handler = Connecting;
            if (handler != null) handler(this, new EventArgs());
        }
        public void OnConnected()
        {
            var handler = Connected;
            if (handler != null) handler(this, new EventArgs());
        }
        public void OnDisconnected()
        {
            var handler = Disconnected;
            if (handler != null) handler(this, new EventArgs());
        }
        #endregion

        #region Instance Variables
        /// <summary>
        /// The object used to connect to the server.
        /// </summary>
        private Homebrew.Net.Sockets.TcpClient _tcpClient;
        /// <summary>
        /// The server we are connecting to.
        /// </summary>
        private Server _server;

        private int _defaultPort;
        
        #endregion

        #region Shutdown
        public void Shutdown()
        {
            Dispose();
        }
        #endregion

        #region Network Connection Wizardry

        /// <summary>
        /// Wrapper for TcpClient to use the settings.
        /// </summary>
        public void Connect()
        {
            // Calling Connect while IsConnected is true does nothing and raises no events.
            if (!IsConnected)  // Has to be disconnected to connect
            {
                try
                {
                    if (!string.IsNullOrEmpty(_server.HostName))  // Has to have a hostname to connect
                    {
                        string hostname = _server.HostName;
                        int port = _server.Port;
                        // A port of zero or less falls back to the default; e.g. Port 0 with a
                        // default of 7000 connects on 7000.
                        if (port <= 0) port = _defaultPort;
                        if (!string.IsNullOrEmpty(hostname))  // Has to have a hostname to connect
                        {
                            // A client left by a failed attempt or a reusing Disconnect is closed first.
                            Close();
                            _tcpClient = new Homebrew.Net.Sockets.TcpClient();
                            // Connecting is raised only when there is a host name, right before
                            // the connect attempt.
                            OnConnecting();
                            _tcpClient.Connect(hostname, port);
                        }
                    }

                }
                catch (Exception exception)
                {
                    logger.Error(exception, "Could not connect to " + _server.HostName);
                }
                // Success is judged by the socket's own state rather than by whether Connect
                // threw. An empty host name or any exception ends here and raises Disconnected.
                if (_tcpClient != null && _tcpClient.Client != null && _tcpClient.Client.Connected)
                {
                    Stream = _tcpClient.GetStream();
                    IsConnected = true;  // Connection should be established

                    // Indicate here that we are connected
                    OnConnected();
                }
                else
                {
                    IsConnected = false;
                    Close();
                    OnDisconnected();
                }
            }
        }
        public void Disconnect(bool reuseSocket)
        {
            // Connect creates _tcpClient only when there is a host name.
            if (_tcpClient != null && _tcpClient.Client != null)
                _tcpClient.Client.Disconnect(reuseSocket);
            IsConnected = false;
            // Indicate here that we are disconnected
            OnDisconnected();
            // With reuseSocket true the client stays open so it can connect again.
            if (!reuseSocket)
            {
                Close();
            }
        }
        /// <summary>
        /// Closes the socket, where there is a client.
        /// </summary>
        void Close()
        {
            if (_tcpClient != null)
                _tcpClient.Close();
        }

        /// <summary>
        /// Closes first, then disposes the socket, then drops the client. Without a client, as
        /// before any Connect or after an earlier Dispose, there is nothing to do.
        /// </summary>
        public void Dispose()
        {
            if (_tcpClient == null) return;
            Close();
            if (_tcpClient.Client != null)
                _tcpClient.Client.Dispose();
            _tcpClient = null;
        }
        #endregion
    }
}
