/*
 * Carries the Message record that MessageService's received and sent events hand to their
 * handlers.
 */
using System;

namespace dIRca.Data
{
    public class MessageEventArgs : EventArgs
    {
        public Message Message { get; set; }
    }
}
