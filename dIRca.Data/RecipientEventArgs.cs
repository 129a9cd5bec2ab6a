/*
 * Event data carrying the message view that an event concerns.
 */
using System;

namespace dIRca.Data
{
    public class RecipientEventArgs : EventArgs
    {
        public IMessagesView Recipient { get; set; }
    }
}
