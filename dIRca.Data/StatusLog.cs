/*
 * Implements IMessagesView plus a Motd string list; each list stays null until assigned.
 */
using System.Collections.Generic;

namespace dIRca.Data
{
    public class StatusLog : IMessagesView
    {
        public List<string> Motd { get; set; }

        public List<Message> Messages { get; set; }

        public string Name { get; set; }

        public string Topic { get; set; }
    }
}
