namespace dIRca.Data.Settings
{
    /// <summary>
    /// An IRC server to connect to. A port of zero or less means the client's default port.
    /// </summary>
    public class Server
    {
        public string HostName { get; set; }

        public int Port { get; set; }
    }
}
