/*
 * SettingService uses Create while no settings are stored, and RestoreDefault saves a fresh
 * result. Each call builds a new Client, so edits to one never reach another.
 */
namespace dIRca.Data.Settings
{
    /// <summary>
    /// Builds the default settings: the ones used until others are saved, and in design mode.
    /// </summary>
    public static class Factory
    {
        public static Client Create()
        {
            // The default port and the server entry's port are both 6667.
            var client = new Client
                             {
                                 DefaultPort = 6667,
                                 WindowBuffer = 500,
                                 AutoScroll = true,
                                 NickName = "dIRcaUser",
                                 NickNameAlternates = "dIRcaUser_",
                                 Name = "dIRca User",
                                 Email = "dirca@localhost",
                                 Quit = "dIRca: IRC on Windows Phone 7"
                             };
            client.Networks.Add(new Network { Name = "Local" });
            // ConnectionManager connects to Servers[0], so the defaults need at least this one
            // entry.
            client.Servers.Add(new Server { HostName = "localhost", Port = 6667 });
            return client;
        }
    }
}
