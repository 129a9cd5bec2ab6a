/*
 * Event data that identifies a message view only by its name.
 */
using System;

namespace dIRca.Data
{
    public class RefreshMessagesEventArgs : EventArgs
    {
        public string Name { get; set; }        
    }
}
