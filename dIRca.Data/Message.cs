namespace dIRca.Data
{
    /// <summary>
    /// One parsed IRC line, received or sent. MessageService fills it; RecipientService routes it
    /// by WindowName.
    /// </summary>
    public class Message
    {
        public int Count { get; set; }

        public string Sender { get; set; }

        public string NickName { get; set; }

        public string Ident { get; set; }

        public string HostName { get; set; }

        public string ChannelName { get; set; }

        public string MessageData { get; set; }

        public string RawMessageData { get; set; }

        public ReceiveType ReceiveType { get; set; }

        public ReplyCode ReplyCode { get; set; }

        /// <summary>
        /// The view the record belongs to: the status log ("Status") when it names no channel,
        /// else its channel.
        /// </summary>
        public string WindowName
        {
            get { return string.IsNullOrEmpty(ChannelName) ? "Status" : ChannelName; }
        }
    }
}
