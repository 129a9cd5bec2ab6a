using System;

namespace dIRca.Data.Settings
{
    /// <summary>
    /// One ended session, as the recent connections list shows it.
    /// </summary>
    public class LastConnection
    {
        public string HostName { get; set; }

        public int Port { get; set; }

        public string NickName { get; set; }

        public DateTime Date { get; set; }
    }
}
