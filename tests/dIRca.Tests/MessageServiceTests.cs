/*
 * Drives MessageService over a real loopback socket. The Receive helper writes raw IRC lines from
 * a Loopback server and collects the Message objects raised through MessageReceived. The tests
 * check the parsed fields of those messages, and then feed them into RecipientService to check
 * when a channel is created and what a status record holds. The last test runs ConnectionService
 * once against a loopback port and once with an empty host name.
 */
using System.Collections.Generic;
using dIRca.Data;
using dIRca.Data.Settings;
using dIRca.Network;
using Xunit;

namespace dIRca.Tests
{
    public class MessageServiceTests
    {
        /// <summary>
        /// Sends the lines from a loopback server and returns what MessageService parsed of them.
        /// </summary>
        internal static List<Message> Receive(params string[] lines)
        {
            var received = new List<Message>();
            using (var server = new Loopback())
            {
                // The client connects before Accept is called, so the listener already has a
                // pending connection to take; Accept then sets the server's Reader and Writer that
                // the loop below uses.
                var client = new Homebrew.Net.Sockets.TcpClient();
                client.Connect("127.0.0.1", server.Port);
                server.Accept();
                var service = new MessageService(client.GetStream(), "irc.example.net", "me", "me@example.net");
                service.MessageReceived += (sender, e) => received.Add(e.Message);
                // One ReceiveMessage call is made after each written line, and the handler appends
                // to received in the order the events fire.
                foreach (var line in lines)
                {
                    server.Writer.WriteLine(line);
                    service.ReceiveMessage();
                }
                client.Close();
            }
            return received;
        }

        /// <summary>
        /// Each row gives a raw line and the expected type, nick, text and window. Lines sent by
        /// the server expect a null nick. The 001 welcome, the private message to me and the
        /// unknown 999 expect the window Status, while 366 takes its window from the channel
        /// parameter.
        /// </summary>
        [Theory]
        [InlineData(":irc.example.net 001 me :Welcome", ReceiveType.LoginComplete, null, "Welcome", "Status")]
        [InlineData(":bob!b@host PRIVMSG #test :hi there", ReceiveType.GroupMessageReceived, "bob", "hi there", "#test")]
        [InlineData(":bob!b@host PRIVMSG me :psst", ReceiveType.MessageReceived, "bob", "psst", "Status")]
        [InlineData(":bob!b@host JOIN :#test", ReceiveType.JoinReceived, "bob", "#test", "#test")]
        [InlineData(":irc.example.net 366 me #test :End of NAMES list", ReceiveType.UserListReceived, null, "End of NAMES list", "#test")]
        [InlineData(":irc.example.net 999 me :odd", ReceiveType.Unknown, null, "odd", "Status")]
        public void ParsesTypeNickTextAndWindow(string line, ReceiveType type, string nick, string text, string window)
        {
            // Only the first parsed message is checked, so each line must raise at least one.
            var message = Receive(line)[0];

            Assert.Equal(type, message.ReceiveType);
            Assert.Equal(nick, message.NickName);
            Assert.Equal(text, message.MessageData);
            Assert.Equal(window, message.WindowName);
        }

        [Fact]
        public void ChannelIsAddedOnlyAfterJoinAndEndOfNames()
        {
            var recipients = new RecipientService { ServerName = "irc.example.net" };
            var added = new List<IMessagesView>();
            recipients.ChannelAdded += (sender, e) => added.Add(e.Recipient);

            // Names for #lurk arrive without a JOIN from this nick, so no channel may be
            // announced.
            foreach (var message in Receive(
                ":irc.example.net 353 me = #lurk :ann",
                ":irc.example.net 366 me #lurk :End of NAMES list"))
                recipients.Add(message);
            Assert.Empty(added);

            // JOIN by me, then topic 332, names 353 and end 366; after this exactly one channel is
            // added, and it already carries the topic and names that came before 366.
            foreach (var message in Receive(
                ":me!me@example.net JOIN :#test",
                ":irc.example.net 332 me #test :the topic",
                ":irc.example.net 353 me = #test :me @bob",
                ":irc.example.net 366 me #test :End of NAMES list"))
                recipients.Add(message);

            var channel = Assert.IsType<Channel>(Assert.Single(added));
            Assert.Equal("#test", channel.Name);
            Assert.Equal("the topic", channel.Topic);
            // The mode prefix is kept on the nick, so the list holds @bob and not bob.
            Assert.Contains("@bob", channel.NickNames);
            // Single also proves that #lurk never entered Channels.
            Assert.Same(channel, Assert.Single(recipients.Channels));
        }

        [Fact]
        public void StatusRecordWithoutNickTakesServerName()
        {
            var recipients = new RecipientService { ServerName = "irc.example.net" };

            // The 001 line has no nick, so the status log record is expected to take the
            // ServerName set on RecipientService.
            recipients.Add(Receive(":irc.example.net 001 me :Welcome")[0]);

            Assert.Equal("irc.example.net", recipients.StatusLog.Messages[0].NickName);
        }

        [Fact]
        public void ConnectionUsesDefaultPortAndNeedsHostName()
        {
            using (var server = new Loopback())
            {
                // Port 0 on the Server leads the connection to use the second argument, here the
                // loopback's port, as its default.
                var connection = new ConnectionService(new Server { HostName = "127.0.0.1", Port = 0 }, server.Port);
                connection.Connect();
                server.Accept();
                Assert.True(connection.IsConnected);
                connection.Disconnect(false);
                // A second Shutdown must not throw.
                connection.Shutdown();
                connection.Shutdown();
            }

            var raised = new List<string>();
            // With an empty host name, Connect raises only Disconnected, never Connecting, and the
            // later Disconnect and Dispose calls must not throw.
            var none = new ConnectionService(new Server { HostName = "" }, 6667);
            none.Connecting += (sender, e) => raised.Add("Connecting");
            none.Disconnected += (sender, e) => raised.Add("Disconnected");
            none.Connect();
            Assert.Equal(new[] { "Disconnected" }, raised);
            none.Disconnect(false);
            none.Dispose();
        }
    }
}
