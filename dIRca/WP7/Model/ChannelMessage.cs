/*
 * Messenger payload that carries one chat Message, with an optional sender, through MVVM Light's
 * generic message type.
 */
using GalaSoft.MvvmLight.Messaging;

namespace dIRca.WP7.Model
{
    public class ChannelMessage : GenericMessage<dIRca.Data.Message>
    {
        public ChannelMessage(Data.Message content) : base(content)
        {

        }

        public ChannelMessage(object sender, Data.Message content) : base(sender, content)
        {

        }
    }
}
