using System.Collections.Generic;

namespace dIRca.Data.Settings
{
    /// <summary>
    /// What a connection reads from the client settings. It lives beside Client because the data
    /// part can't reference the network part; ConnectionManager takes it.
    /// </summary>
    public interface IClient
    {
        List<Server> Servers { get; }

        int DefaultPort { get; }

        string NickName { get; }

        string Name { get; }

        string Email { get; }

        string Quit { get; }
    }
}
