/*
 * View model of the main chat page. Outside design mode it owns a ConnectionManager built from the
 * stored settings. It shows one ChannelViewModel page per channel, starting with the status log
 * page. Connect and Disconnect each clear their own Can flag. The manager's RefreshMessages event
 * turns both flags back on, on the UI thread, and refreshes the matching page. ChannelAdded
 * appends a new page and selects it. Send hands the text buffer to the manager, addressed to the
 * selected page's model name, records it in CommandHistory and empties the buffer. The screenshot
 * command needs LayoutRoot, which LayoutRootCommand sets.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using dIRca.Data.Services;
using dIRca.Network;
using dIRca.WP7.Extras.Services;
using dIRca.WP7.Views;
using GalaSoft.MvvmLight.Command;
using WP7Contrib.Collections;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels 
{
	public class MainViewModel : ViewModelBaseWp7 
	{
        public MainViewModel(INavigationService navigationService, 
            IStorageService storageService, 
            ILog log, 
            ISettingService settingService, 
            ILastConnectionService lastConnectionService) : base(navigationService, storageService, log)
		{
            // In design mode the injected services are not stored and the manager is built without
            // settings. Only the normal path has a settings and last-connection service.
            if (IsInDesignMode)
                _connectionManager = new ConnectionManager();
            else
            {
                _settingService = settingService;
                _lastConnectionService = lastConnectionService;
                _connectionManager = new ConnectionManager(_settingService.Settings);
            } 

            // Start state: Connect is enabled and Disconnect is disabled, because its field
            // defaults to false. The send box starts with "JOIN " already typed.
            CanConnect = true;
            SendBuffer = "JOIN ";
            // The title is App.Title followed by the literal bracketed text. Nothing here fills in
            // the nick or server.
            PageTitle = App.Title + " [NickName]->[server]";

            Pages = new ObservableCollection<ChannelViewModel>();
            // The status log page is always the first page and the first selection, so Send has a
            // target before any channel exists.
            var statusPage = new ChannelViewModel(_connectionManager.StatusLog);
            Pages.Add(statusPage);
            SelectedPage = statusPage;
            CommandHistory = new ObservableCollection<string>();

            // ExecuteOnUIThread marshals the change because bound collections must change on the
            // UI thread. Each new channel's Recipient becomes a page and is selected at once, so
            // the newest channel comes to the front.
            _connectionManager.ChannelAdded += (sender, e) => ExecuteOnUIThread(() =>
            {
                var vm = new ChannelViewModel(e.Recipient);

                Pages.Add(vm);
                SelectedPage = vm;
            });
            
            // The flags, which the commands and bound controls follow, the page lookup and the
            // refresh run on the UI thread, and the first page whose model name matches is refreshed.
            _connectionManager.RefreshMessages += (sender, e) =>
            {
                ExecuteOnUIThread(() =>
                {
                    if(CanConnect == false)
                        CanConnect = true;

                    if(CanDisconnect == false)
                        CanDisconnect = true;

                    var channel = Pages.FirstOrDefault(p => p.Model.Name == e.Name);
                    channel.Refresh();
                });
            };
		}

        private RelayCommand<SelectionChangedEventArgs> _selectionChangedCommand;

        public RelayCommand<SelectionChangedEventArgs> SelectionChangedCommand
        {
            get
            {
                // The command is created on the first get and then reused, so bindings and code
                // share one instance. The other command properties below work the same way.
                return _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand<SelectionChangedEventArgs>(items =>
                {
                    SelectionChanged(items);
                }));
            }
        }

        void SelectionChanged(SelectionChangedEventArgs e)
        {
            // A change that only deselects leaves SelectedPage as it is. An added item that is not
            // a ChannelViewModel sets SelectedPage to null, and Send then does nothing.
            if (e.AddedItems.Count == 0) return;

            SelectedPage = e.AddedItems[0] as ChannelViewModel;
        }

        private bool _canConnect;

        public bool CanConnect
        {
            get
            {
                return _canConnect;
            }

            set
            {
                // Returning early on an equal value means CanExecuteChanged and the property
                // notice are raised only when the flag really flips. RefreshMessages depends on
                // this, because it sets the flag on every event.
                if (_canConnect == value)
                {
                    return;
                }

                var oldValue = _canConnect;
                _canConnect = value;
                // The command is told first so bound buttons query CanExecute again. After that,
                // the property change is raised.
                ConnectCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanConnect", oldValue, _canConnect, true);
            }
        }

        private RelayCommand _connectCommand;

        public RelayCommand ConnectCommand
        {
            get
            {
                // CanExecute reads CanConnect, so the command stays disabled from the moment
                // Connect runs until the next RefreshMessages event.
                return _connectCommand
                    ?? (_connectCommand = new RelayCommand(
                                          () => Connect(),
                                          () => CanConnect));
            }
        }

        private bool _canDisconnect;

        public bool CanDisconnect
        {
            get
            {
                return _canDisconnect;
            }

            set
            {
                if (_canDisconnect == value)
                {
                    return;
                }   

                var oldValue = _canDisconnect;
                _canDisconnect = value;
                DisconnectCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanDisconnect", oldValue, _canDisconnect, true);
            }
        }

        private RelayCommand _disconnectCommand;

        public RelayCommand DisconnectCommand
        {
            get
            {
                // CanDisconnect starts false, so Disconnect is unavailable until the manager
                // raises its first RefreshMessages.
                return _disconnectCommand ??
                       (_disconnectCommand = new RelayCommand(() => Disconnect(), () => CanDisconnect));
            }
        }

        private RelayCommand _connectionsListCommand;

        public RelayCommand ConnectionsListCommand
        {
            get
            {
                return _connectionsListCommand
                    ?? (_connectionsListCommand = new RelayCommand(() => ConnectionsList()));
            }
        }

        private RelayCommand _settingsCommand;

        public RelayCommand SettingsCommand
        {
            get 
            {
                return _settingsCommand ??
                       (_settingsCommand = new RelayCommand(() => Settings()));
            }
        }

        private RelayCommand _aboutCommand;

        public RelayCommand AboutCommand
        {
            get
            {
                return _aboutCommand ??
                       (_aboutCommand = new RelayCommand(() => About()));
            }
        }

        private RelayCommand _screenshotCommand;

        public RelayCommand ScreenshotCommand
        {
            get
            {
                return _screenshotCommand ??
                       (_screenshotCommand = new RelayCommand(() => TakeScreenshot()));
            }
        }

        private RelayCommand _sendCommand;

        public RelayCommand SendCommand
        {
            get
            {
                return _sendCommand ??
                       (_sendCommand = new RelayCommand(() => Send()));
            }
        }

        private bool _canJoin;

        public bool CanJoin
        {
            get
            {
                return _canJoin;
            }

            set
            {
                if (_canJoin == value)
                {
                    return;
                }

                var oldValue = _canJoin;
                _canJoin = value;
                JoinCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanJoin", oldValue, _canJoin, true);
            }
        }

        private RelayCommand _joinCommand;

        public RelayCommand JoinCommand
        {
            get
            {
                return _joinCommand ?? (_joinCommand = new RelayCommand(() => Join(), () => CanJoin));
            }
        }

        /// <summary>
        /// Holds null until LayoutRootCommand runs with the page's root element. TakeScreenshot
        /// passes this value on.
        /// </summary>
        public FrameworkElement LayoutRoot { get; private set; }

        private RelayCommand<FrameworkElement> _layoutRootCommand;

        public RelayCommand<FrameworkElement> LayoutRootCommand
        {
            get
            {
                return _layoutRootCommand ?? (_layoutRootCommand = new RelayCommand<FrameworkElement>(sender => LayoutRoot = sender));
            }
        }

        readonly ILastConnectionService _lastConnectionService;
        readonly ISettingService _settingService;

        private string _pageTitle;

        public string PageTitle
        {
            get
            {
                return _pageTitle;
            }

            set
            {
                if (_pageTitle == value)
                {
                    return;
                }                

                var oldValue = _pageTitle;
                _pageTitle = value;
                
                RaisePropertyChanged("PageTitle", oldValue, _pageTitle, true);
            }
        }

        private ObservableCollection<ChannelViewModel> _pages;

        public ObservableCollection<ChannelViewModel> Pages
        {
            get
            {
                return _pages;
            }

            set
            {
                if (_pages == value)
                {
                    return;
                }                

                var oldValue = _pages;
                _pages = value;
                
                RaisePropertyChanged("Pages", oldValue, _pages, true);
            }
        }

        private ChannelViewModel _selectedPage;

        public ChannelViewModel SelectedPage
        {
            get
            {
                return _selectedPage;
            }

            set
            {
                if (_selectedPage == value)
                {
                    return;
                }                

                var oldValue = _selectedPage;
                _selectedPage = value;
                
                RaisePropertyChanged("SelectedPage", oldValue, _selectedPage, true);
            }
        }

        private string _sendBuffer;

        public string SendBuffer
        {
            get
            {
                return _sendBuffer;
            }

            set
            {
                if (_sendBuffer == value)
                {
                    return;
                }                

                var oldValue = _sendBuffer;
                _sendBuffer = value;

                RaisePropertyChanged("SendBuffer", oldValue, _sendBuffer, true);
            }
        }

        private ObservableCollection<string> _commandHistory;

        public ObservableCollection<string> CommandHistory
        {
            get
            {
                return _commandHistory;
            }

            set
            {
                if (_commandHistory == value)
                {
                    return;
                }                

                var oldValue = _commandHistory;
                _commandHistory = value;
                RaisePropertyChanged("CommandHistory", oldValue, _commandHistory, true);
            }
        }


        /// <summary>
        /// Created once in the constructor. Connect, Disconnect, Send and both event subscriptions
        /// all use this one instance.
        /// </summary>
        private readonly ConnectionManager _connectionManager;

        bool _isFirstMessage;

        void Connect()
        {
            // The flag is cleared before the manager call so Connect cannot run a second time
            // while the first attempt is pending.
            CanConnect = false;
            _isFirstMessage = true;           
            _connectionManager.Connect();
        }

        void Disconnect()
        {
            CanDisconnect = false;
            _isFirstMessage = false;
            // The manager disconnects first, and only then is its LastConnection handed to the
            // last-connection service. CanConnect is not turned on here; the next RefreshMessages
            // does that.
            _connectionManager.Disconnect();
            _lastConnectionService.Add(_connectionManager.LastConnection);
        }

        public void ConnectionsList()
        {
            // The URI is relative to the application root. The injected navigation service does
            // the navigation, so the views are created by the frame.
            NavigationService.Navigate(new System.Uri("/Views/ConnectionsView.xaml", System.UriKind.Relative));
        }

        public void Settings()
        {
            NavigationService.Navigate(new System.Uri("/Views/SettingsView.xaml", System.UriKind.Relative));
        }

        public void About()
        {            
            NavigationService.Navigate(new System.Uri("/Views/AboutView.xaml", System.UriKind.Relative));           
        }

        void Send()
        {
            // If the buffer is empty or no page is selected, nothing is recorded or sent. Example:
            // with the buffer "JOIN " still there and the status page selected, "JOIN " goes into
            // CommandHistory and is sent addressed to the status log's name.
            if (string.IsNullOrEmpty(SendBuffer) || SelectedPage == null) return;
            CommandHistory.Add(SendBuffer);
            _connectionManager.SendMessage(SelectedPage.Model.Name, SendBuffer);
            // Clearing the buffer raises SendBuffer's change, which empties the bound text box for
            // the next line.
            SendBuffer = string.Empty;
        }

        void TakeScreenshot()
        {
            // The screenshot is given the captured LayoutRoot and App.Title. The command has no
            // CanExecute, so it can run before LayoutRoot is set.
            var screenshots = new Screenshots(LayoutRoot, App.Title);
            screenshots.Save();
        }

        void Join()
        {       
        }

        protected override void IsBeingActivated(IStorage storage)
        {
        }

        protected override void IsBeingDeactivated(IStorage storage)
        {
        }
		
	}
}
