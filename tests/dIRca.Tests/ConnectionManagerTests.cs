using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using dIRca.Data;
using dIRca.Data.Settings;
using dIRca.Network;
using Xunit;

namespace dIRca.Tests
{
    public class ConnectionManagerTests
    {
        /// <summary>
        /// Polls every 10 ms and fails the test after 10 seconds.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "timed out");
                Thread.Sleep(10);
            }
        }

        internal static Client Settings(int port)
        {
            var client = Factory.Create();
            // Servers[0] is replaced, so the defaults must hold one server.
            client.Servers[0] = new Server { HostName = "127.0.0.1", Port = port };
            client.NickName = "tester";
            client.Email = "tester@example.net";
            client.Quit = "bye now";
            return client;
        }

        [Fact]
        public void RunsASession()
        {
            using (var server = new Loopback())
            {
                var manager = new ConnectionManager(Settings(server.Port));
                Channel channel = null;
                manager.ChannelAdded += (sender, e) => channel = (Channel)e.Recipient;

                manager.Connect();
                server.Accept();
                Assert.Equal("NICK tester", server.Reader.ReadLine());
                // Name is left at its default, which the USER line carries.
                Assert.Equal("USER tester 0 * :dIRca User", server.Reader.ReadLine());

                server.Writer.WriteLine(":irc.example.net 001 tester :Welcome to the test net");
                WaitFor(() => manager.StatusLog.Messages.Exists(m => m.MessageData == "Welcome to the test net"));

                manager.SendMessage("Status", "JOIN #test");
                Assert.Equal("JOIN #test", server.Reader.ReadLine());
                server.Writer.WriteLine(":tester!tester@host JOIN :#test");
                server.Writer.WriteLine(":irc.example.net 353 tester = #test :tester @op");
                server.Writer.WriteLine(":irc.example.net 366 tester #test :End of NAMES list");
                WaitFor(() => channel != null);
                Assert.Equal("#test", channel.Name);
                Assert.Equal(new[] { "tester", "@op" }, channel.NickNames);

                // Another user's new nick is not this client's.
                server.Writer.WriteLine(":op!o@host NICK :opnew");
                // The PONG must be the next line read, so the NICK above made the client send
                // nothing.
                server.Writer.WriteLine("PING :irc.example.net");
                Assert.Equal("PONG :irc.example.net", server.Reader.ReadLine());

                manager.SendMessage("#test", "hello all");
                Assert.Equal("PRIVMSG #test :hello all", server.Reader.ReadLine());
                // The client's own messages are logged in the channel under its own nick.
                Assert.Contains(channel.Messages, m => m.MessageData == "hello all" && m.NickName == "tester");

                manager.Disconnect();
                Assert.Equal("QUIT :bye now", server.Reader.ReadLine());
                Assert.Equal("127.0.0.1", manager.LastConnection.HostName);
                Assert.Equal(server.Port, manager.LastConnection.Port);
                Assert.Equal("tester", manager.LastConnection.NickName);
            }
        }

        [Fact]
        public void ServerThatDoesNotAnswerShowsInStatusLog()
        {
            // Finds a free port and stops listening on it, so the connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var manager = new ConnectionManager(Settings(port));
            var refreshed = 0;
            manager.RefreshMessages += (sender, e) => Interlocked.Increment(ref refreshed);

            manager.Connect();

            WaitFor(() => manager.StatusLog.Messages.Exists(m => m.MessageData.StartsWith("Disconnected")));
            // A failed connect still raises RefreshMessages at least once.
            Assert.True(refreshed > 0);
        }
    }
}
