/*
 * Holds the settings as one object with public setters and a parameterless constructor, so
 * XmlSerializer in DatabaseService can store and reload it whole.
 */
using System.Collections.Generic;

namespace dIRca.Data.Settings
{
    /// <summary>
    /// The client settings that the settings page edits and the setting service stores.
    /// </summary>
    public class Client : IClient
    {
        /// <summary>
        /// Both lists are created here, so Factory.Create can add to them and a new object's lists
        /// are never null.
        /// </summary>
        public Client()
        {
            Servers = new List<Server>();
            Networks = new List<Network>();
        }

        public List<Server> Servers { get; set; }

        public List<Network> Networks { get; set; }

        public bool ConnectOnStartup { get; set; }

        public bool ReconnectOnDisconnect { get; set; }

        /// <summary>
        /// Used for any server whose own port is zero or less.
        /// </summary>
        public int DefaultPort { get; set; }

        public int WindowBuffer { get; set; }

        public bool AutoScroll { get; set; }

        public string NickName { get; set; }

        public string NickNameAlternates { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string Quit { get; set; }
    }
}
