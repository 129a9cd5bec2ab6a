/*
 * Reads and writes IRC protocol lines over a network stream and turns each line, received or sent,
 * into a Message that is raised through MessageReceived or MessageSent. Outgoing text goes through
 * SendMessage, Privmsg or Notice into WriteLine and WriteBase. WriteBase writes and flushes, then
 * gives the line this client's nick and email as its prefix so ParseMessage can treat it like a
 * line from the server. ReceiveMessage reads one incoming line per call. ParseMessage splits off
 * the prefix, reads a numeric reply code, asks GetMessageType to classify the raw line with an
 * ordered series of regex tests, and takes the channel from a token position that depends on that
 * type. A stream must be set through Stream before any read or write, and parsing both reads and
 * changes the shared _count and _nickName.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using dIRca.Data;
using Homebrew.Net.Sockets;
using NLog;

namespace dIRca.Network
{
    internal class MessageService : IDisposable
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The reader and the writer are created together by the Stream setter over the same
        /// stream, and ReceiveMessage and WriteBase use them directly.
        /// </summary>
        private StreamReader _streamReader;
        private StreamWriter _streamWriter;
        private string _serverName;
        /// <summary>
        /// Starts as the nick given to the constructor. ParseMessage renames it whenever a NICK
        /// line comes from this nick, whether received or sent. ParseSentMessage and the MODE test
        /// in GetMessageType read its current value.
        /// </summary>
        private string _nickName;
        /// <summary>
        /// Placed after '!' in the prefix of each sent line; if it holds '@', ParseMessage splits
        /// it into Ident and HostName.
        /// </summary>
        private string _email;
        /// <summary>
        /// Every value declared in ReplyCode, filled once in the constructor; GetMessageType types
        /// a three-digit code that is not in this array as Unknown.
        /// </summary>
        private ReplyCode[] _replyCodes;
        private NetworkStream _stream;
        /// <summary>
        /// Counts the lines parsed since the last stream was set, sent and received together. Each
        /// Message carries the value after its own increment, so the first one gets 1.
        /// </summary>
        private int _count;

        //These fields are used to parse a line
        private static Regex _replyCodeRegex = new Regex("^:[^ ]+? ([0-9]{3}) .+$", RegexOptions.Compiled);
        private static Regex _pingRegex = new Regex("^PING :.*", RegexOptions.Compiled);
        private static Regex _errorRegex = new Regex("^ERROR :.*", RegexOptions.Compiled);
        /// <summary>
        /// The CTCP marker character 0x01 surrounds the text. Group 1 is the first character of the
        /// target, which GetMessageType uses to tell a channel from a nick.
        /// </summary>
        private static Regex _actionRegex = new Regex("^:.*? PRIVMSG (.).* :\u0001ACTION .*\x01$", RegexOptions.Compiled);
        private static Regex _ctcpRequestRegex = new Regex("^:.*? PRIVMSG .* :\x01.*\x01$", RegexOptions.Compiled);
        private static Regex _messageRegex = new Regex("^:.*? PRIVMSG (.).* :.*$", RegexOptions.Compiled);
        private static Regex _ctcpReplyRegex = new Regex("^:.*? NOTICE .* :\x01.*\x01$", RegexOptions.Compiled);
        private static Regex _noticeRegex = new Regex("^:.*? NOTICE (.).* :.*$", RegexOptions.Compiled);
        private static Regex _inviteRegex = new Regex("^:.*? INVITE .* .*$", RegexOptions.Compiled);
        private static Regex _joinRegex = new Regex("^:.*? JOIN .*$", RegexOptions.Compiled);
        private static Regex _topicRegex = new Regex("^:.*? TOPIC .* :.*$", RegexOptions.Compiled);
        private static Regex _nickNameRegex = new Regex("^:.*? NICK .*$", RegexOptions.Compiled);
        private static Regex _kickRegex = new Regex("^:.*? KICK .* .*$", RegexOptions.Compiled);
        private static Regex _partRegex = new Regex("^:.*? PART .*$", RegexOptions.Compiled);
        /// <summary>
        /// Group 1 is greedy, so it takes everything up to the last space. For ':s MODE me :+i' it
        /// is 'me', but for ':s MODE #c +o x' it is '#c +o'.
        /// </summary>
        private static Regex _modeRegex = new Regex("^:.*? MODE (.*) .*$", RegexOptions.Compiled);
        private static Regex _quitRegex = new Regex("^:.*? QUIT :.*$", RegexOptions.Compiled);

        public NetworkStream Stream
        {
            get { return _stream; }
            set
            {
                // Setting the same stream again keeps the current reader, writer and count.
                if (_stream == value) return;
                _stream = value;
                // A null value is stored as the stream without creating a new reader or writer and
                // without resetting the count.
                if (_stream == null) return;
                // A new stream restarts numbering, so the next parsed line gets Count 1.
                _count = 0;
                _streamReader = new StreamReader(_stream);
                _streamWriter = new StreamWriter(_stream);
            }
        }

        public int Count
        {
            get { return _count; }
        }

        public event EventHandler<MessageEventArgs> MessageReceived;

        public event EventHandler<MessageEventArgs> MessageSent;

        public MessageService(NetworkStream networkStream, string serverName, string nickName, string email)
        {
            // Set through the property, so a stream given here gets its reader and writer.
            Stream = networkStream;
            _serverName = serverName;
            _nickName = nickName;
            _email = email;
            // Taken once here, so GetMessageType can check each received code against the enum
            // without reflection on every line.
            _replyCodes = GetValues(typeof(ReplyCode));
        }

        /// <summary>
        /// Reads the public static fields of the type, which for an enum are its declared members,
        /// and casts each value to ReplyCode. A type whose base type is not Enum gives an empty
        /// array.
        /// </summary>
        public ReplyCode[] GetValues(Type typeOfEnum)
        {
            var result = new ReplyCode[] { };
            if (typeOfEnum.BaseType == typeof(Enum))
            {
                var fields = typeOfEnum.GetFields(BindingFlags.Public | BindingFlags.Static);
                result = new ReplyCode[fields.Length];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = (ReplyCode)fields[i].GetValue(null);
                }
            }
            return result;
        }

        public void SendMessage(string message)
        {
            // Same as WriteLine: the text is sent as one line ended by CR LF.
            WriteLine(message);
        }
        public void WriteLine(string message)
        {
            // IRC lines end with CR LF; Write sends text without it.
            WriteBase(message + "\r\n");
        }
        public void Write(string message)
        {
            WriteBase(message);
        }
        /// <summary>
        /// A failed send is logged and not raised as MessageSent; the caller gets no signal.
        /// </summary>
        private void WriteBase(string message)
        {
            // Stays false when the write or the flush throws, so nothing after the try logs,
            // parses or raises the line.
            bool succeed = false;
            try
            {
                _streamWriter.Write(message);
                _streamWriter.Flush();
                succeed = true;
            }
            catch (Exception exception)
            {
                logger.Error(exception, "RAW: NOT SENT " + message);
            }

            if (succeed)
            {
                logger.Info("RAW: SENT " + message);

                // The trailing CR and LF characters are trimmed, ParseSentMessage adds this
                // client's prefix, and the line is then parsed like a received one. For example,
                // 'PRIVMSG #c :hi' becomes ':me!mail PRIVMSG #c :hi', with NickName 'me' and type
                // GroupMessageReceived. This also increments Count, and a sent NICK line renames
                // _nickName.
                var data = ParseMessage(ParseSentMessage(message.TrimEnd("\r\n".ToCharArray())));

                if (data != null)
                {
                    // MessageSent handlers run here, outside the try, so an exception thrown by a
                    // handler reaches the caller of the send.
                    OnMessageSent(data);
                }
            }
        }

        /// <summary>
        /// Builds the IRC command for the send type; a type with no case here sends nothing.
        /// </summary>
        public void SendMessage(SendType type, string destination, string message)
        {
            switch (type)
            {
                default:
                    return;
                case SendType.Normal:
                    Privmsg(destination, message);
                    break;
                case SendType.Action:
                    // An action is a CTCP ACTION inside a PRIVMSG, which GetMessageType classes as
                    // ActionReceived or GroupActionReceived.
                    Privmsg(destination, "\x0001ACTION " + message + "\x0001");
                    break;
                case SendType.Notice:
                    Notice(destination, message);
                    break;
                case SendType.Version:
                    // A CTCP request goes in a PRIVMSG and its reply goes in a NOTICE, so that
                    // when the sent line is parsed they match the CTCP request and CTCP reply
                    // regexes.
                    Privmsg(destination, "\x0001" + message + "\x0001");
                    break;
                case SendType.VersionResult:
                    Notice(destination, "\x0001" + message + "\x0001");
                    break;
            }
        }
        private void Privmsg(string destination, string message)
        {
            // Sent as 'PRIVMSG dest :text'; the colon marks the trailing parameter, so the text
            // may hold spaces.
            var data = "PRIVMSG " + destination + " :" + message;
            WriteLine(data);
        }
        private void Notice(string destination, string message)
        {
            var data = "NOTICE " + destination + " :" + message;
            WriteLine(data);
        }

        /// <summary>
        /// Answers where the message came from: a channel message goes to its channel, a private
        /// message goes to the sender's nick, and a notice goes back to the sender as a notice.
        /// Actions and every other type send nothing.
        /// </summary>
        public void SendReply(Message data, string message)
        {
            switch (data.ReceiveType)
            {
                case ReceiveType.GroupMessageReceived:
                    SendMessage(SendType.Normal, data.ChannelName, message);
                    break;
                case ReceiveType.MessageReceived:
                    SendMessage(SendType.Normal, data.NickName, message);
                    break;
                case ReceiveType.NoticeReceived:
                    SendMessage(SendType.Notice, data.NickName, message);
                    break;
                case ReceiveType.ActionReceived:
                    break;
            }
        }

        public string ReceiveMessage()
        {
            var result = string.Empty;
            try
            {
                // ReadLine blocks until it has a whole line or reaches the end of the stream, and
                // returns the line without its CR or LF.
                result = _streamReader.ReadLine();
            }
            catch (Exception exception)
            {
                logger.Error(exception, "RAW: READ FAILED");
                result = null;
            }

            if (result == "\r\n")
                result = string.Empty;

            // A read failure and the end of the stream both give null; it is neither parsed nor
            // raised, and the caller sees the null.
            if (!string.IsNullOrEmpty(result))
            {
                logger.Info("RAW: READ " + result);

                // MessageReceived is raised on the reading thread before this method returns; an
                // empty line is returned but neither parsed nor raised.
                var data = ParseMessage(result);
                if (data != null)
                {
                    OnMessageReceived(data);
                }
            }

            // The raw line is returned whether or not it parsed into a Message.
            return result;
        }

        /// <summary>
        /// Throws on null or empty input, so callers check first: ReceiveMessage skips empty lines,
        /// and sent lines always carry a prefix. For example, ':nick!ident@host PRIVMSG #chan
        /// :hello world' gives Sender 'nick!ident@host', NickName 'nick', Ident 'ident', HostName
        /// 'host', ChannelName '#chan', MessageData 'hello world' and ReplyCode Null, since
        /// 'PRIVMSG' is not a number.
        /// </summary>
        private Message ParseMessage(string rawline)
        {
            if (rawline == null)
            {
                throw new ArgumentNullException("rawline");
            }
            if (rawline.Length == 0)
            {
                throw new ArgumentException("Value must not be empty.", "rawline");
            }

            // The line without its leading ':'.
            string line;
            // The ':' is dropped only for splitting; rawline is still passed whole to
            // GetMessageType, whose regexes expect the ':'.
            if (rawline[0] == ':')
            {
                line = rawline.Substring(1);
            }
            else
            {
                line = rawline;
            }
            // Split the raw message by spaces.
            string[] lineSplit = line.Split(' ');

            // Let's extract information from the prefix.
            string prefix = lineSplit[0];

            // The second token is the command or the three-digit numeric. For a line with no
            // prefix, such as 'PING :x', it is the first parameter instead, which fails to parse
            // and leaves ReplyCode Null.
            string replyCodeStr = lineSplit[1];

            string nick = null;
            string ident = null;
            string host = null;
            string channel = null;
            string message = null;

            // Calculate indexes that we use to identify different
            // parts of the prefix.. OR, the entire raw message.
            int nickIdx = prefix.IndexOf("!");
            int identIdx = prefix.IndexOf("@");
            // Finds the space of the first ' :', which starts the trailing parameter; the
            // increment moves the index to the colon, and the text starts one past it. In the
            // example above ' :' is at 29, so messageIdx becomes 30 and the message starts at 31.
            int messageIdx = line.IndexOf(" :");
            if (messageIdx != -1) messageIdx++;

            // Start assigning things.
            if (nickIdx != -1)
            {
                nick = prefix.Substring(0, nickIdx);
            }
            else
            {
                if (identIdx != -1)
                {
                    nick = prefix.Substring(0, identIdx);
                }
                else
                {
                    // A prefix with neither '!' nor '@' is a bare nick unless it holds a dot,
                    // which marks a server name; a server prefix leaves NickName null.
                    if (!prefix.Contains("."))
                    {
                        nick = prefix;
                    }
                }
            }

            if (identIdx != -1 && nickIdx != -1)
            {
                // Ident is the text between '!' and '@'. With '!' at 4 and '@' at 10, it is the 5
                // characters starting at 5.
                ident = prefix.Substring(nickIdx + 1, identIdx - nickIdx - 1);
            }
            if (identIdx != -1)
            {
                // The host is everything after '@'. It is also set when there is no '!', and in
                // that case the nick is the text before '@'.
                host = prefix.Substring(identIdx + 1);
            }

            // Act according to the poorly formatted raw line :).
            ReplyCode replyCode;
            try
            {
                // Any integer casts to ReplyCode, even one the enum does not declare; a
                // non-numeric token throws FormatException, which gives ReplyCode.Null.
                replyCode = (ReplyCode)int.Parse(replyCodeStr);
            }
            catch (FormatException)
            {
                replyCode = ReplyCode.Null;
            }

            ReceiveType type = GetMessageType(rawline);

            // Extract the message.. The message exists after a space and a colon.
            if (messageIdx != -1)
            {
                // Without ' :' the message stays null, as for 'JOIN #c' written without a colon.
                message = line.Substring(messageIdx + 1);
            }

            switch (type)
            {
                case ReceiveType.JoinReceived:
                case ReceiveType.KickReceived:
                case ReceiveType.PartReceived:
                case ReceiveType.TopicChangeReceived:
                case ReceiveType.GroupModeReceived:
                case ReceiveType.GroupMessageReceived:
                case ReceiveType.GroupActionReceived:
                case ReceiveType.GroupNoticeReceived:
                    // These types carry the channel as their first parameter, as in 'JOIN #c' or
                    // 'PRIVMSG #c :hi'.
                    channel = lineSplit[2];
                    break;
                case ReceiveType.InviteReceived:
                case ReceiveType.WhoEntryReceived:
                case ReceiveType.TopicReceived:
                case ReceiveType.BanlistReceived:
                case ReceiveType.ChannelModeReceived:
                    // Numeric replies put this client's nick first, so the channel is the next
                    // token, as in '332 me #c :topic'. An INVITE has the invited nick in that
                    // first position instead.
                    channel = lineSplit[3];
                    break;
                case ReceiveType.UserListReceived:
                    // The names reply has a channel type word after the nick, as in '353 me = #c
                    // :a b', so its channel is token 4.
                    channel = lineSplit[4];
                    break;
                case ReceiveType.NickChangeReceived:
                    // A NICK line from this client's own nick renames it, and the leading ':' of
                    // the new nick, where it has one, is removed. This also changes the prefix used
                    // for later sent lines and the ModeReceived test.
                    if (nick == _nickName)
                        _nickName = lineSplit[2].TrimStart(':');
                    break;
            }
            // Runs after the type switch and overrides its channel for these numerics, which
            // GetMessageType maps to UserListReceived, ChannelListReceived or Unknown. The end of
            // names, unlike the names reply, has no channel type word before its channel.
            switch (replyCode)
            {
                case ReplyCode.EndOfNames:
                case ReplyCode.List:
                case ReplyCode.ErrorNoChannelModes:
                    channel = lineSplit[3];
                    break;
                case ReplyCode.ListEnd:
                    // The end of the list names no channel.
                    break;
            }

            // Strips one leading ':' that a server may put before a channel, as in 'JOIN :#c'.
            if (!string.IsNullOrEmpty(channel))
                if (channel[0] == ':')
                    channel = channel.Substring(1);

            _count++;

            return new Message()
                         {
                             Count = _count,
                             Sender = prefix,
                             NickName = nick,
                             Ident = ident,
                             HostName = host,
                             ChannelName = channel,
                             MessageData = message,
                             RawMessageData = rawline,
                             ReceiveType = type,
                             ReplyCode = replyCode,
                         };
        }

        /// <summary>
        /// Parses the type of the message received.
        /// </summary>
        /// <returns>The type of message.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="rawline"/> is null.</exception>
        private ReceiveType GetMessageType(string rawline)
        {
            // Numeric replies are checked first. The other tests run in a fixed order in which the
            // ACTION and CTCP patterns must come before the plain PRIVMSG and NOTICE patterns,
            // because those would also match CTCP lines.
            var match = _replyCodeRegex.Match(rawline);
            if (match.Success)
            {
                string replyCodeStr = match.Groups[1].Value;
                var replyCode = (ReplyCode)int.Parse(replyCodeStr);
                // A three-digit code not declared in ReplyCode is logged and typed Unknown before
                // the switch is reached.
                if (Array.IndexOf(_replyCodes, replyCode) == -1)
                {
                    logger.Warn("This IRC server (" + _serverName + ") doesn't conform to the RFC 2812! ignoring unrecognized replycode '" + replyCode + "'");
                    return ReceiveType.Unknown;
                }

                switch (replyCode)
                {
                    case ReplyCode.Welcome:
                    case ReplyCode.YourHost:
                    case ReplyCode.Created:
                    case ReplyCode.MyInfo:
                    case ReplyCode.Bounce:
                        return ReceiveType.LoginComplete;
                    case ReplyCode.UserMode:
                        return ReceiveType.UserModeReceived;
                    case ReplyCode.LuserClient:
                    case ReplyCode.LuserOp:
                    case ReplyCode.LuserUnknown:
                    case ReplyCode.LuserChannels:
                    case ReplyCode.LuserMe:
                        return ReceiveType.InfoReceived;
                    case ReplyCode.EndOfMotd:
                    case ReplyCode.MotdStart:
                    case ReplyCode.Motd:
                        return ReceiveType.MotdReceived;
                    case ReplyCode.NameReply:
                    case ReplyCode.EndOfNames:
                        return ReceiveType.UserListReceived;
                    case ReplyCode.EndOfWho:
                    case ReplyCode.WhoReply:
                        return ReceiveType.WhoEntryReceived;
                    case ReplyCode.List:
                    case ReplyCode.ListStart:
                    case ReplyCode.ListEnd:
                        return ReceiveType.ChannelListReceived;
                    case ReplyCode.EndOfBanList:
                    case ReplyCode.BanList:
                        return ReceiveType.BanlistReceived;
                    case ReplyCode.Topic:
                    case ReplyCode.NoTopic:
                        return ReceiveType.TopicReceived;
                    case ReplyCode.WhoIsUser:
                    case ReplyCode.WhoIsIdle:
                    case ReplyCode.WhoIsOperator:
                    case ReplyCode.WhoIsChannels:
                    case ReplyCode.WhoIsServer:
                    case ReplyCode.EndOfWhoIs:
                        return ReceiveType.WhoisReceived;
                    case ReplyCode.WhoWasUser:
                    case ReplyCode.EndOfWhoWas:
                        return ReceiveType.WhowasReceived;
                    case ReplyCode.ChannelModeIs:
                        return ReceiveType.ChannelModeReceived;
                }
                // Codes from 400 through 599 that are not named above are error replies; any other
                // declared code falls through to Unknown.
                if ((int)replyCode >= 400 && (int)replyCode <= 599)
                {
                    return ReceiveType.ErrorMessageReceived;
                }
                logger.Warn("replycode unknown (" + replyCodeStr + "): \"" + rawline + "\"");
                return ReceiveType.Unknown;
            }
            // PING
            match = _pingRegex.Match(rawline);
            if (match.Success)
            {
                // PING lines get no type of their own.
                return ReceiveType.Unknown;
            }
            // ERROR
            match = _errorRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.ServerErrorMessageReceived;
            }
            // ACTION
            match = _actionRegex.Match(rawline);
            if (match.Success)
            {
                // The first character of the target tells a channel ('#', '!', '&', '+') from a
                // nick.
                switch (match.Groups[1].Value)
                {
                    case "#":
                    case "!":
                    case "&":
                    case "+":
                        return ReceiveType.GroupActionReceived;
                    default:
                        return ReceiveType.ActionReceived;
                }
            }
            // CTCP REQUEST
            match = _ctcpRequestRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.CtcpRequestReceived;
            }
            // MESSAGE
            match = _messageRegex.Match(rawline);
            if (match.Success)
            {
                switch (match.Groups[1].Value)
                {
                    case "#":
                    case "!":
                    case "&":
                    case "+":
                        return ReceiveType.GroupMessageReceived;
                    default:
                        return ReceiveType.MessageReceived;
                }
            }
            // CTCP REPLY
            match = _ctcpReplyRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.CtcpReplyReceived;
            }
            // NOTICE
            match = _noticeRegex.Match(rawline);
            if (match.Success)
            {
                switch (match.Groups[1].Value)
                {
                    case "#":
                    case "!":
                    case "&":
                    case "+":
                        return ReceiveType.GroupNoticeReceived;
                    default:
                        return ReceiveType.NoticeReceived;
                }
            }
            // INVITE
            match = _inviteRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.InviteReceived;
            }
            // JOIN
            match = _joinRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.JoinReceived;
            }
            // TOPIC
            match = _topicRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.TopicChangeReceived;
            }
            // NICK
            match = _nickNameRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.NickChangeReceived;
            }
            // KICK
            match = _kickRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.KickReceived;
            }
            // PART
            match = _partRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.PartReceived;
            }
            // MODE
            match = _modeRegex.Match(rawline);
            if (match.Success)
            {
                // Because of the greedy group, a user mode line such as ':me MODE me :+i' matches
                // the current nick, while a line with more tokens, such as a channel mode line,
                // does not.
                if (match.Groups[1].Value == _nickName)
                {
                    return ReceiveType.ModeReceived;
                }
                else
                {
                    return ReceiveType.GroupModeReceived;
                }
            }
            // QUIT
            match = _quitRegex.Match(rawline);
            if (match.Success)
            {
                return ReceiveType.QuitReceived;
            }
            logger.Warn("messagetype unknown: \"" + rawline + "\"");
            return ReceiveType.Unknown;
        }

        private string ParseSentMessage(string rawline)
        {
            if (rawline == null)
            {
                throw new ArgumentNullException("rawline");
            }
            // With _email 'user@host' the prefix is ':me!user@host', so ParseMessage fills Ident
            // 'user' and HostName 'host'; without '@', both stay null.
            var prefix = ":" + _nickName + "!" + _email;
            return prefix + " " + rawline;
        }

        private void OnMessageReceived(Message message)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var eh = MessageReceived;

            if (eh != null)
            {
                eh(this, new MessageEventArgs() { Message = message });
            }
        }

        private void OnMessageSent(Message message)
        {
            var eh = MessageSent;

            if (eh != null)
            {
                eh(this, new MessageEventArgs() { Message = message });
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
        }
        #endregion
    }
}
