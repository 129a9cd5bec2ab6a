#region Header

using System;
using System.Threading;
using dIRca.Data;
using dIRca.Data.Settings;

#endregion

namespace dIRca.Network
{
    /// <summary>
    /// Runs one IRC session for the main page: connects to the client's first server, logs in,
    /// reads the server's lines on a background thread and routes every received and sent message
    /// to the status log or its channel.
    /// </summary>
    public class ConnectionManager
    {
        #region Instance Variables

        private readonly IClient _client;
        private readonly RecipientService _recipientService;
        private ConnectionService _connectionService;
        private MessageService _messageService;
        private Server _server;

        #endregion

        #region Constructor

        /// <summary>
        /// Design mode: the views get an empty status log and nothing connects.
        /// </summary>
        public ConnectionManager()
        {
            _recipientService = new RecipientService();
        }

        public ConnectionManager(IClient client) : this()
        {
            _client = client;
        }

        #endregion

        #region Properties

        public IMessagesView StatusLog
        {
            get { return _recipientService.StatusLog; }
        }

        /// <summary>
        /// The session that the last Disconnect ended.
        /// </summary>
        public LastConnection LastConnection { get; private set; }

        #endregion

        #region Events

        public event EventHandler<RecipientEventArgs> ChannelAdded
        {
            add { _recipientService.ChannelAdded += value; }
            remove { _recipientService.ChannelAdded -= value; }
        }

        public event EventHandler<RefreshMessagesEventArgs> RefreshMessages
        {
            add { _recipientService.RefreshMessages += value; }
            remove { _recipientService.RefreshMessages -= value; }
        }

        #endregion

        #region Session

        /// <summary>
        /// Returns at once; the session runs on a background thread until the stream ends.
        /// </summary>
        public void Connect()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            // Settings are read now, so a nickname saved since the last session is used.
            _server = _client.Servers[0];
            _recipientService.ServerName = _server.HostName;
            var connectionService = new ConnectionService(_server, _client.DefaultPort);
            connectionService.Connecting += (sender, e) => AddStatus("Connecting to " + _server.HostName + ":" + Port + "...");
            connectionService.Connected += (sender, e) => AddStatus("Connected to " + _server.HostName + ":" + Port);
            connectionService.Disconnected += (sender, e) => AddStatus("Disconnected from " + _server.HostName + ":" + Port);
            _connectionService = connectionService;
            connectionService.Connect();
            if (!connectionService.IsConnected) return;

            var messageService = new MessageService(null, _server.HostName, _client.NickName, _client.Email);
            messageService.MessageReceived += (sender, e) =>
            {
                Add(e.Message);
                // MessageService leaves the PING to its caller.
                if (e.Message.RawMessageData.StartsWith("PING "))
                    messageService.SendMessage("PONG " + e.Message.RawMessageData.Substring(5));
            };
            messageService.MessageSent += (sender, e) => Add(e.Message);
            messageService.Stream = connectionService.Stream;
            _messageService = messageService;

            messageService.SendMessage("NICK " + _client.NickName);
            messageService.SendMessage("USER " + _client.Email.Split('@')[0] + " 0 * :" + _client.Name);
            // A read failure gives null as the end of the stream does, so the loop stops when the
            // connection drops or Disconnect closed it.
            while (connectionService.IsConnected && messageService.ReceiveMessage() != null)
            {
            }
        }

        /// <summary>
        /// From the status log the text goes to the server as typed; from a channel it is a message
        /// to that channel. Nothing is sent before the first connection.
        /// </summary>
        public void SendMessage(string windowName, string text)
        {
            if (_messageService == null) return;
            if (windowName == StatusLog.Name)
                _messageService.SendMessage(text);
            else
                _messageService.SendMessage(SendType.Normal, windowName, text);
        }

        /// <summary>
        /// Quits and closes the connection, and records the session in LastConnection.
        /// </summary>
        public void Disconnect()
        {
            if (_connectionService == null) return;
            if (_connectionService.IsConnected)
            {
                _messageService.SendMessage("QUIT :" + _client.Quit);
                _connectionService.Disconnect(false);
            }
            LastConnection = new LastConnection
                                 {
                                     HostName = _server.HostName,
                                     Port = Port,
                                     NickName = _client.NickName,
                                     Date = DateTime.Now
                                 };
        }

        #endregion

        #region Routing

        private int Port
        {
            get { return _server.Port > 0 ? _server.Port : _client.DefaultPort; }
        }

        private void AddStatus(string text)
        {
            Add(new Message { MessageData = text, ReceiveType = ReceiveType.InfoReceived });
        }

        /// <summary>
        /// Received lines come from the reading thread and sent ones from the caller's, so the
        /// views' lists are changed one record at a time.
        /// </summary>
        private void Add(Message message)
        {
            lock (_recipientService)
            {
                _recipientService.Add(message);
            }
        }

        #endregion
    }
}
