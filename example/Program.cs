// The phone's part, for this machine: starts App as the phone does, shows the page that the frame
// navigates to with the view model that page's XAML binds, and turns each typed line into what a
// person does on that page. Start it with: dotnet run --project example
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using dIRca.Data;
using dIRca.Data.Settings;
using dIRca.WP7;
using dIRca.WP7.Converters;
using dIRca.WP7.ViewModels;
using dIRca.WP7.Views;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;

namespace dIRca.Example
{
    /// <summary>
    /// Drives the app from the console: Main starts App and the locator, each navigation builds and
    /// prints the new page, and each typed line runs on the UI thread as a tap, a send or a
    /// settings edit. The shown page and the printed counts are static state shared by every
    /// handler, so input goes through OnUIThread one line at a time.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Show compares the frame's Navigated URI with this text, and !back navigates to it.
        /// </summary>
        private const string MainPageUri = "/MainPage.xaml";

        // App.xaml's resources.
        private static ViewModelLocator _locator;
        /// <summary>
        /// Formats each connection's Date the way the list's binding would, for the printout.
        /// </summary>
        private static readonly DateTimeToString _dateTimeToString = new DateTimeToString();

        private static App _app;
        /// <summary>
        /// The page shown now; Show replaces it on every navigation, and Handle, Buttons and Print
        /// read its DataContext to know which view model to act on.
        /// </summary>
        private static PhoneApplicationPage _page;

        /// <summary>
        /// How many of each page's messages have been printed.
        /// </summary>
        private static readonly Dictionary<ChannelViewModel, int> _printed = new Dictionary<ChannelViewModel, int>();

        /// <summary>
        /// App and the locator must exist before anything navigates, because the Navigated handler
        /// reads the locator.
        /// </summary>
        public static void Main()
        {
            _app = new App();
            _locator = new ViewModelLocator();
            // Subscribed before the first Navigate, so the main page is built and printed too.
            _app.RootFrame.Navigated += (sender, e) => Show(e.Uri.OriginalString);
            // Watch must put each page into _printed before Show prints the main page, since
            // PrintMessages reads that entry by key.
            OnUIThread(() =>
            {
                Watch(_locator.MainViewModel);
                _app.RootFrame.Navigate(new Uri(MainPageUri, UriKind.Relative));
            });

            string line;
            // Reading stops at the end of input; each line waits for the UI thread to finish
            // before the next is read.
            while ((line = Console.ReadLine()) != null)
            {
                // A variable of its own per line, so the queued lambda keeps this line's text.
                var typed = line;
                OnUIThread(() => Handle(typed));
            }
        }

        /// <summary>
        /// Runs the action on the UI thread, where the phone runs input and bindings, and waits.
        /// </summary>
        private static void OnUIThread(Action action)
        {
            // Blocks the caller until the dispatcher has run the action, so it must not be called
            // from the UI thread itself, which would wait forever.
            var done = new ManualResetEventSlim();
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                action();
                done.Set();
            });
            done.Wait();
        }

        #region Pages

        /// <summary>
        /// Creates the page for the URI with its XAML's DataContext, and hands the page to the view
        /// model's LayoutRootCommand as the page's Loaded trigger does.
        /// </summary>
        private static void Show(string uri)
        {
            // Each case builds a new page object for the URI; an unknown URI leaves the previous
            // page current and prints nothing.
            switch (uri)
            {
                case MainPageUri:
                    var main = _locator.MainViewModel;
                    _page = new MainPage { DataContext = main };
                    // Executed by hand, as the page's Loaded trigger would be, so the view model
                    // gets its page.
                    main.LayoutRootCommand.Execute(_page);
                    break;
                case "/Views/ConnectionsView.xaml":
                    _page = new ConnectionsView { DataContext = _locator.ConnectionsViewModel };
                    _locator.ConnectionsViewModel.LayoutRootCommand.Execute(_page);
                    break;
                case "/Views/SettingsView.xaml":
                    _page = new SettingsView { DataContext = _locator.SettingsViewModel };
                    _locator.SettingsViewModel.LayoutRootCommand.Execute(_page);
                    break;
                case "/Views/AboutView.xaml":
                    // Unlike the other pages, the about page gets no LayoutRootCommand call.
                    _page = new AboutView { DataContext = _locator.AboutViewModel };
                    break;
                default:
                    Console.WriteLine("no page for " + uri);
                    return;
            }
            Print();
        }

        /// <summary>
        /// Follows the main page's pages as its Pivot would: each new page, the selected one, and
        /// each page's messages as its view is refreshed.
        /// </summary>
        private static void Watch(MainViewModel main)
        {
            // Starts a page's count at zero and prints its new messages whenever that page's view
            // changes.
            Action<ChannelViewModel> follow = page =>
            {
                _printed[page] = 0;
                page.Messages.View.CollectionChanged += (sender, e) => PrintMessages(page);
            };
            foreach (var page in main.Pages) follow(page);
            // Pages added later are followed as they appear.
            main.Pages.CollectionChanged += (sender, e) =>
            {
                foreach (ChannelViewModel page in e.NewItems) follow(page);
            };
            main.PropertyChanged += (sender, e) =>
            {
                // Reprints the page list with its star only while the main page is shown.
                if (e.PropertyName == "SelectedPage" && _page is MainPage) PrintPages(main);
            };
        }

        /// <summary>
        /// Prints whichever view model is the shown page's DataContext; each page Show builds
        /// matches exactly one of the four branches.
        /// </summary>
        private static void Print()
        {
            var main = _page.DataContext as MainViewModel;
            if (main != null)
            {
                Console.WriteLine("== " + main.PageTitle + " ==");
                PrintPages(main);
                Console.WriteLine("send box: " + main.SendBuffer);
                // Prints only messages not yet printed, through the _printed counts.
                foreach (var page in main.Pages) PrintMessages(page);
            }
            var connections = _page.DataContext as ConnectionsViewModel;
            if (connections != null)
            {
                Console.WriteLine("== " + connections.PageTitle + " ==");
                var index = 0;
                // The selected entry gets a star, and index is the number that !select takes.
                foreach (LastConnection item in connections.Items.View)
                    Console.WriteLine((item == connections.SelectedItem ? " *" : "  ") + "[" + index++ + "] " + item.HostName + ":" + item.Port + " " + item.NickName + " " +
                                      _dateTimeToString.Convert(item.Date, typeof(string), null, CultureInfo.CurrentCulture));
            }
            var settings = _page.DataContext as SettingsViewModel;
            if (settings != null)
            {
                Console.WriteLine("== " + settings.PageTitle + " ==");
                // Reads each listed Client property by reflection, so every name in SettingsFields
                // must be a real property.
                foreach (var field in SettingsFields)
                    Console.WriteLine("  " + field + ": " + typeof(Client).GetProperty(field).GetValue(settings.Client));
                foreach (Server server in settings.Servers.View)
                    Console.WriteLine("  server: " + server.HostName + ":" + server.Port);
                foreach (dIRca.Data.Settings.Network network in settings.Networks.View)
                    Console.WriteLine("  network: " + network.Name);
            }
            var about = _page.DataContext as AboutViewModel;
            if (about != null)
            {
                Console.WriteLine("== " + about.PageTitle + " ==");
                Console.WriteLine("  Author: " + about.Author);
                Console.WriteLine("  Version: " + about.Version);
                // "(off)" marks a link whose command can't execute now.
                Console.WriteLine("  Project: " + about.ProjectUrl + (about.CanGoToProjectUrl ? "" : " (off)"));
                Console.WriteLine("  Twitter: " + about.TwitterUrlName + (about.CanGoToTwitterUrl ? "" : " (off)"));
            }
        }

        private static void PrintPages(MainViewModel main)
        {
            // Shows each page's index as !page takes it, its name, and a star on the selected one.
            Console.WriteLine("pages: " + string.Join("  ", main.Pages.Select((page, index) =>
                "[" + index + "] " + page.Model.Name + (page == main.SelectedPage ? "*" : ""))));
        }

        /// <summary>
        /// Prints from the saved count to the end and then stores the new count, so each message
        /// appears once: with a count of 3 and 5 messages it prints items 3 and 4 and stores 5.
        /// While another page is shown nothing is printed and the count stays, so the missed
        /// messages appear when Print runs on return.
        /// </summary>
        private static void PrintMessages(ChannelViewModel page)
        {
            if (!(_page is MainPage)) return;
            var messages = page.Messages.View.Cast<Message>().ToList();
            for (var i = _printed[page]; i < messages.Count; i++)
                Console.WriteLine("[" + page.Model.Name + "] " + messages[i].NickName + ": " + (messages[i].MessageData ?? messages[i].RawMessageData));
            _printed[page] = messages.Count;
        }

        #endregion

        #region Input

        /// <summary>
        /// The Client properties that !set accepts; Set and Print reach them by name, so each must
        /// be a public Client property.
        /// </summary>
        private static readonly string[] SettingsFields =
            {
                "NickName", "NickNameAlternates", "Name", "Email", "Quit", "DefaultPort", "WindowBuffer",
                "ConnectOnStartup", "ReconnectOnDisconnect", "AutoScroll"
            };

        /// <summary>
        /// The application bar's buttons and the links of the page shown: label, the Click handler
        /// that its XAML names (none for a link, whose Command is bound) and the command.
        /// </summary>
        private static List<Tuple<string, string, RelayCommand>> Buttons()
        {
            // Built fresh from the shown page's DataContext on every call, so the list follows
            // navigation.
            var buttons = new List<Tuple<string, string, RelayCommand>>();
            Action<string, string, RelayCommand> add = (label, handler, command) => buttons.Add(Tuple.Create(label, handler, command));
            var main = _page.DataContext as MainViewModel;
            if (main != null)
            {
                add("connect", "ConnectClick", main.ConnectCommand);
                add("disconnect", "DisconnectClick", main.DisconnectCommand);
                add("connections", "ConnectionsListClick", main.ConnectionsListCommand);
                add("settings", "SettingsClick", main.SettingsCommand);
                add("about", "AboutClick", main.AboutCommand);
                add("screenshot", "ScreenshotClick", main.ScreenshotCommand);
            }
            var connections = _page.DataContext as ConnectionsViewModel;
            if (connections != null)
            {
                add("delete", "DeleteClick", connections.DeleteCommand);
                add("screenshot", "ScreenshotClick", connections.ScreenshotCommand);
            }
            var settings = _page.DataContext as SettingsViewModel;
            if (settings != null)
            {
                add("save", "SaveClick", settings.SaveCommand);
                add("defaults", "RestoreDefaultClick", settings.RestoreDefaultCommand);
                add("screenshot", "ScreenshotClick", settings.ScreenshotCommand);
            }
            var about = _page.DataContext as AboutViewModel;
            if (about != null)
            {
                // Links have no handler name, so Handle executes their commands directly.
                add("project", null, about.GoToProjectUrlCommand);
                add("twitter", null, about.GoToTwitterUrlCommand);
            }
            return buttons;
        }

        /// <summary>
        /// Calls a handler that the page's XAML names, as the XAML loader wires it up by name.
        /// </summary>
        private static void Raise(string handler, object sender, EventArgs e)
        {
            // Finds the page's non-public instance handler by name and calls it with the sender
            // and event args.
            _page.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_page, new[] { sender, e });
        }

        private static void Handle(string line)
        {
            // A line without "!" is chat text for the send box.
            if (!line.StartsWith("!"))
            {
                var main = _page.DataContext as MainViewModel;
                if (main == null)
                {
                    Console.WriteLine("(the send box is on the main page: !back)");
                    return;
                }
                // The TextBox's TwoWay binding, then Enter in its KeyDown handler.
                main.SendBuffer = line;
                // The page's handler is called rather than the view model, so the page's own send
                // logic runs.
                Raise("textBoxSendMessage_KeyDown", new TextBox(), new KeyEventArgs { Key = Key.Enter });
                return;
            }

            // Splits into at most three parts, so a set value keeps its spaces: "!set Quit bye
            // all" gives set, Quit and "bye all".
            var words = line.Substring(1).Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // Lowercased so "!Connect" matches the connect label; a bare "!" gives an empty word
            // that matches nothing and prints the help.
            var word = words.Length > 0 ? words[0].ToLowerInvariant() : "";
            // Kept to tell afterwards whether the command navigated away.
            var page = _page;
            var button = Buttons().FirstOrDefault(b => b.Item1 == word);
            // Shared by !page and !select; each checks the index against its list's count first,
            // so a number out of range falls through to the help.
            int index;
            if (button != null)
            {
                // A disabled command is reported and nothing runs; otherwise a link's command is
                // executed and a button raises its Click handler with the page as sender.
                if (!button.Item3.CanExecute(null))
                    Console.WriteLine(word + " is off now");
                else if (button.Item2 == null)
                    button.Item3.Execute(null);
                else
                    Raise(button.Item2, _page, EventArgs.Empty);
            }
            else if (word == "back")
                _app.RootFrame.Navigate(new Uri(MainPageUri, UriKind.Relative));
            else if (word == "page" && _page is MainPage && words.Length > 1 && int.TryParse(words[1], out index) && index >= 0 && index < _locator.MainViewModel.Pages.Count)
                // The Pivot's SelectionChanged, through its EventToCommand.
                _locator.MainViewModel.SelectionChangedCommand.Execute(new SelectionChangedEventArgs(new object[0], new object[] { _locator.MainViewModel.Pages[index] }));
            else if (word == "select" && _page is ConnectionsView && words.Length > 1 && int.TryParse(words[1], out index) && index >= 0 && index < _locator.ConnectionsViewModel.Items.View.Cast<object>().Count())
                // The list's TwoWay SelectedItem binding.
                _locator.ConnectionsViewModel.SelectedItem = _locator.ConnectionsViewModel.Items.View.Cast<LastConnection>().ElementAt(index);
            else if (word == "set" && _page is SettingsView && words.Length > 1 && SettingsFields.Contains(words[1]))
                Set(words[1], words.Length > 2 ? words[2] : "");
            else
            {
                // Any unknown word or failed argument check ends here and lists what the shown
                // page accepts.
                var labels = Buttons().Select(b => b.Item1).ToList();
                if (_page is MainPage) labels.Add("page N");
                if (_page is ConnectionsView) labels.Add("select N");
                if (_page is SettingsView) labels.Add("set FIELD VALUE (" + string.Join(", ", SettingsFields) + ")");
                labels.Add("back");
                Console.WriteLine("buttons: !" + string.Join(", !", labels));
                // Returns before the reprint, since nothing changed.
                return;
            }
            // Reprints a page other than the main page that is still shown after the command; a
            // navigation already printed its new page through Show, and the main page prints its
            // own changes through Watch.
            if (_page == page && !(_page is MainPage)) Print();
        }

        /// <summary>
        /// Types the value into the settings field bound TwoWay to that Client property; a value that
        /// doesn't convert leaves the property as it was, as a failed binding does.
        /// </summary>
        private static void Set(string field, string value)
        {
            // Handle has checked the field against SettingsFields, so the property exists.
            var property = typeof(Client).GetProperty(field);
            try
            {
                // ChangeType turns the text into the property's type with the current culture,
                // e.g. "6697" for DefaultPort becomes 6697, while "yes" for AutoScroll throws
                // FormatException.
                property.SetValue(_locator.SettingsViewModel.Client, Convert.ChangeType(value, property.PropertyType, CultureInfo.CurrentCulture));
            }
            catch (FormatException)
            {
                // Names the expected type, such as Int32 or Boolean; the property keeps its old
                // value.
                Console.WriteLine(field + " takes a " + property.PropertyType.Name);
            }
        }

        #endregion
    }
}
