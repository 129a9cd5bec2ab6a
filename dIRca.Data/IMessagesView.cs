/*
 * Contract for a named view that holds a message list and a topic.
 */
using System.Collections.Generic;

namespace dIRca.Data
{
    public interface IMessagesView
    {
        List<Message> Messages { get; set; }

        string Name { get; set; }

        string Topic { get; set; }
    }
}
