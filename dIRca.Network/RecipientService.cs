/*
 * Sorts parsed Messages into the status log or the channel views by their WindowName, and builds a
 * channel from the JOIN, topic and names lines that arrive before that channel exists. Add sends
 * 'status' records to the status log and records for a known channel to that channel. All other
 * records go to ParseMessage, which fills the single pending Channel until an end-of-names reply
 * after a JOIN adds it to Channels and raises ChannelAdded. RefreshMessages is raised with the
 * view's name after a record is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using dIRca.Data;

namespace dIRca.Network
{
    public class RecipientService
    {
        public IMessagesView StatusLog { get; set; }
        public List<IMessagesView> Channels { get; set; }
        public string ServerName { get; set; }

        /// <summary>
        /// Set by a JOIN. While it is set, topic and names replies no longer rename the pending
        /// channel, and only then does the end of names add the channel.
        /// </summary>
        private bool _isProperlyNamed;

        private Channel _pendingChannel;

        public event EventHandler<RecipientEventArgs> ChannelAdded;

        public event EventHandler<RefreshMessagesEventArgs> RefreshMessages;

        public RecipientService()
        {
            StatusLog = new StatusLog { Name = "Status", Messages = new List<Message>() };
            Channels = new List<IMessagesView>();
            _pendingChannel = new Channel();
        }

        public void Add(Message record)
        {
            var channelName = record.WindowName;
            // Matched case-insensitively; a status record with no nick is shown under ServerName.
            if (channelName.ToLower() == "status")
            {
                if (string.IsNullOrEmpty(record.NickName))
                {
                    record.NickName = ServerName;
                }
                StatusLog.Messages.Add(record);
                OnRefreshMessages(channelName);
                return;
            }

            // Names compare case-insensitively, so '#C' and '#c' reach the same view, and the
            // first match is used.
            var channel = Channels
                              .Where(c => c.Name.ToLower() == channelName.ToLower())
                              .FirstOrDefault();
            if (channel == null)
            {
                // Records for a channel not yet in the list are not stored; they only feed the
                // pending channel, and no RefreshMessages is raised.
                ParseMessage(ref _pendingChannel, record);
            }
            else
            {
                channel.Messages.Add(record);
                OnRefreshMessages(channel.Name);
            }
        }

        public void RemoveChannel(string channelName)
        {
            var channel = Channels
                .Where(c => c.Name.ToLower() == channelName.ToLower())
                .FirstOrDefault();
            if (channel != null)
            {
                // Only the first match is removed and no event is raised; an unknown name does
                // nothing.
                Channels.Remove(channel);
            }
        }

        /// <summary>
        /// Parses the raw channel information. If there's enough information, it'll add the
        /// parsed channelname, topic and usernames, and add it to the Channel list.
        /// </summary>
        /// <param name="recipient">The channel being built.</param>
        /// <param name="record">The record.</param>
        private void ParseMessage(ref Channel recipient, Message record)
        {
            if (record.ReceiveType == ReceiveType.JoinReceived)
            {
                recipient.Name = record.WindowName;
                _isProperlyNamed = true;
            }
            if (record.ReceiveType == ReceiveType.TopicChangeReceived || record.ReceiveType == ReceiveType.TopicReceived)
            {
                recipient.Name = _isProperlyNamed
                                     ? recipient.Name
                                     : record.WindowName;
                recipient.Topic = record.MessageData;
            }
            if (record.ReceiveType == ReceiveType.UserListReceived && record.ReplyCode == ReplyCode.NameReply)
            {
                recipient.Name = _isProperlyNamed
                                     ? recipient.Name
                                     : record.WindowName;
                // Nicks add up across several names replies; 'a @b c' adds 'a', '@b' and 'c', with
                // any mode sign kept.
                recipient.NickNames.AddRange(ParseNickNames(record.MessageData));
            }
            if (record.ReceiveType == ReceiveType.UserListReceived && record.ReplyCode == ReplyCode.EndOfNames && _isProperlyNamed)
            {
                // For example, JOIN #c names the channel, 332 sets its topic, 353 adds its nicks,
                // and 366 adds it here. An end of names without a prior JOIN adds nothing, and the
                // pending channel keeps gathering.
                Channels.Add(recipient);
                OnChannelAdded(recipient);
                _isProperlyNamed = false;
                // The ref parameter is the _pendingChannel field, so this replaces the field with
                // a fresh Channel for the next join.
                recipient = new Channel();
            }
        }

        private IEnumerable<string> ParseNickNames(string message)
        {
            // Empty entries from double or trailing spaces are dropped.
            return message.Split(' ').Where(x => !string.IsNullOrEmpty(x));
        }

        private void OnChannelAdded(IMessagesView recipient)
        {
            var eh = ChannelAdded;

            if (eh != null)
            {
                eh(this, new RecipientEventArgs() { Recipient = recipient });
            }
        }

        private void OnRefreshMessages(string name)
        {
            var eh = RefreshMessages;

            if (eh != null)
            {
                eh(this, new RefreshMessagesEventArgs() { Name = name });
            }
        }
    }
}
