using System.Collections.Generic;

namespace dIRca.Data
{
    /// <summary>
    /// A joined channel. Both lists exist from the start, since RecipientService adds to them as
    /// soon as the channel is being built.
    /// </summary>
    public class Channel : IMessagesView
    {
        public Channel()
        {
            Messages = new List<Message>();
            NickNames = new List<string>();
        }

        public List<Message> Messages { get; set; }

        public string Name { get; set; }

        public string Topic { get; set; }

        public List<string> NickNames { get; set; }
    }
}
