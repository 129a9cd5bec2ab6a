using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using dIRca.Data;
using dIRca.Data.Services;
using dIRca.Data.Settings;
using dIRca.WP7;
using dIRca.WP7.Converters;
using dIRca.WP7.ViewModels;
using Xunit;
using static dIRca.Tests.ConnectionManagerTests;

namespace dIRca.Tests
{
    /// <summary>
    /// Tests in this collection share the store and run one at a time, since Start clears it.
    /// </summary>
    [Collection("Store")]
    public class AppTests
    {
        /// <summary>
        /// What the phone does at start, from an empty store: it creates App, then App.xaml's
        /// Locator resource.
        /// </summary>
        private static ViewModelLocator Start()
        {
            // Cleared first so no test sees what another saved. App is created before the locator,
            // as on the phone.
            StoreCollection.Clear();
            new App();
            return new ViewModelLocator();
        }

        /// <summary>
        /// Waits until the UI thread has run all that was handed to it.
        /// </summary>
        private static void Drain()
        {
            var done = new ManualResetEventSlim();
            Deployment.Current.Dispatcher.BeginInvoke(done.Set);
            Assert.True(done.Wait(10000));
        }

        [Fact]
        public void StartShowsTheStatusPageAndNavigatesToTheOtherPages()
        {
            var locator = Start();
            var app = (App)Application.Current;
            app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            // Navigating makes the frame the root visual.
            Assert.Same(app.RootFrame, app.RootVisual);

            var main = locator.MainViewModel;
            // Status is the page selected at start.
            Assert.Equal("Status", main.SelectedPage.Model.Name);
            main.ConnectionsListCommand.Execute(null);
            Assert.Equal("/Views/ConnectionsView.xaml", app.RootFrame.CurrentSource.OriginalString);
            main.SettingsCommand.Execute(null);
            Assert.Equal("/Views/SettingsView.xaml", app.RootFrame.CurrentSource.OriginalString);
            main.AboutCommand.Execute(null);
            Assert.Equal("/Views/AboutView.xaml", app.RootFrame.CurrentSource.OriginalString);
        }

        [Fact]
        public void MainPageRunsASession()
        {
            using (var server = new Loopback())
            {
                var locator = Start();
                // Points the first server at the loopback listener before connecting.
                locator.SettingsViewModel.Client.Servers[0] = new Server { HostName = "127.0.0.1", Port = server.Port };
                var main = locator.MainViewModel;
                var flags = new List<string>();
                main.PropertyChanged += (sender, e) =>
                {
                    // Records each Can flag change and marks any raised off the UI thread, which
                    // the expected list below would then fail to match.
                    if (e.PropertyName.StartsWith("Can")) lock (flags) flags.Add(e.PropertyName + "=" + (e.PropertyName == "CanConnect" ? main.CanConnect : main.CanDisconnect) +
                                                                   (Thread.CurrentThread.Name == "UI" ? "" : " off the UI thread"));
                };

                // Tapped on the UI thread, where the bound buttons follow the flags.
                Deployment.Current.Dispatcher.BeginInvoke(() => main.ConnectCommand.Execute(null));
                server.Accept();
                // Reads the NICK and USER lines the client sends first.
                server.Reader.ReadLine();
                server.Reader.ReadLine();
                // Three changes are expected, in the order asserted below.
                WaitFor(() => { lock (flags) return flags.Count == 3; });
                Assert.True(main.DisconnectCommand.CanExecute(null));
                lock (flags) Assert.Equal(new[] { "CanConnect=False", "CanConnect=True", "CanDisconnect=True" }, flags);

                // Appends to the send box's current text; together they must send JOIN #test.
                main.SendBuffer += "#test";
                main.SendCommand.Execute(null);
                Assert.Equal("JOIN #test", server.Reader.ReadLine());
                Assert.Equal(new[] { "JOIN #test" }, main.CommandHistory);
                server.Writer.WriteLine(":tester!t@host JOIN :#test");
                // 353 lists the channel's names and 366 ends the list.
                server.Writer.WriteLine(":irc.example.net 353 tester = #test :tester op");
                server.Writer.WriteLine(":irc.example.net 366 tester #test :End of NAMES list");
                server.Writer.WriteLine(":op!o@host PRIVMSG #test :hi tester");
                WaitFor(() => main.SelectedPage.Model.Name == "#test");
                var page = main.SelectedPage;
                WaitFor(() => page.Messages.View.Cast<Message>().Any(m => m.MessageData == "hi tester"));

                // Sending again must not add to the history.
                main.SendCommand.Execute(null);
                Assert.Single(main.CommandHistory);
                // The same arguments the Pivot's EventToCommand passes, selecting Status again.
                main.SelectionChangedCommand.Execute(new SelectionChangedEventArgs(new object[0], new object[] { main.Pages[0] }));
                Assert.Equal("Status", main.SelectedPage.Model.Name);

                main.DisconnectCommand.Execute(null);
                Assert.StartsWith("QUIT :", server.Reader.ReadLine());
                // The store was cleared at start, so this is the only recent connection.
                var recent = locator.ConnectionsViewModel.Items.View.Cast<LastConnection>().Single();
                Assert.Equal(server.Port, recent.Port);
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedConnectionButKeepsTheLast()
        {
            StoreCollection.Clear();
            // Stored before App and the locator are created, so the view model loads both.
            var stored = new LastConnectionService(new DatabaseService(), 25);
            stored.Add(new LastConnection { HostName = "first" });
            stored.Add(new LastConnection { HostName = "second" });
            new App();
            var connections = new ViewModelLocator().ConnectionsViewModel;
            // The first stored item is selected at start.
            Assert.Equal("first", connections.SelectedItem.HostName);

            connections.DeleteCommand.Execute(null);
            Assert.Equal("second", connections.Items.View.Cast<LastConnection>().Single().HostName);
            Assert.Equal("second", connections.SelectedItem.HostName);

            // The last item stays, and delete turns off once only one is left.
            connections.DeleteCommand.Execute(null);
            Assert.Single(connections.Items.View.Cast<LastConnection>());
            Assert.False(connections.DeleteCommand.CanExecute(null));
        }

        [Fact]
        public void SettingsAreSavedForTheNextStartAndRestored()
        {
            var settings = Start().SettingsViewModel;
            settings.Client.NickName = "saved";
            settings.SaveCommand.Execute(null);

            // A new locator reads the store, so this proves the save persisted.
            var restarted = new ViewModelLocator().SettingsViewModel;
            Assert.Equal("saved", restarted.Client.NickName);

            restarted.RestoreDefaultCommand.Execute(null);
            Assert.Equal(Factory.Create().NickName, restarted.Client.NickName);
            Assert.Equal("localhost", restarted.Servers.View.Cast<Server>().Single().HostName);
            Assert.False(restarted.RestoreDefaultCommand.CanExecute(null));
        }

        [Fact]
        public void OpeningALinkTurnsBothLinksOff()
        {
            var about = Start().AboutViewModel;

            about.GoToTwitterUrlCommand.Execute(null);

            Assert.False(about.GoToProjectUrlCommand.CanExecute(null));
            Assert.False(about.GoToTwitterUrlCommand.CanExecute(null));
        }

        [Fact]
        public void ScreenshotIsNamedAfterThePage()
        {
            var file = Path.Combine("Pictures", "dIRca Settings.jpg");
            // Deleted first so a picture from an earlier run cannot pass the test.
            if (File.Exists(file)) File.Delete(file);
            var settings = Start().SettingsViewModel;
            // The screenshot needs the element handed over as the layout root.
            settings.LayoutRootCommand.Execute(new FrameworkElement());

            settings.ScreenshotCommand.Execute(null);

            var bytes = File.ReadAllBytes(file);
            // A JPEG starts with the FF D8 marker and ends with FF D9.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            Assert.Equal(new byte[] { 0xFF, 0xD9 }, bytes.Skip(bytes.Length - 2));
        }

        [Fact]
        public void DateTimeToStringTakesAFormatOrTheCulturesDefault()
        {
            var converter = new DateTimeToString();
            var date = new DateTime(2026, 12, 14, 9, 5, 0);

            Assert.Equal("2026-12-14", converter.Convert(date, typeof(string), "yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The invariant culture's default gives month/day/year and 24-hour time: 9:05 becomes
            // 09:05:00.
            Assert.Equal("12/14/2026 09:05:00", converter.Convert(date, typeof(string), null, CultureInfo.InvariantCulture));
        }
    }
}
