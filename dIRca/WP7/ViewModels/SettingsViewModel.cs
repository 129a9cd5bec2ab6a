/*
 * View model for the settings page, exposing the client settings object plus its server and
 * network collections as CollectionViewSources for editing. Outside the designer the settings come
 * from the setting service; in the designer a sample client from the settings factory is used.
 * SaveCommand writes the current client through the service, and RestoreDefaultCommand makes the
 * service reset its settings, then re-reads them and re-points both views. CanRestoreDefault is
 * cleared after a restore and set again by the next save, while CanSave is only ever set to true.
 */
using System.Windows;
using System.Windows.Data;
using dIRca.Data.Services;
using dIRca.Data.Settings;
using dIRca.WP7.Extras.Services;
using GalaSoft.MvvmLight.Command;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels {
    public class SettingsViewModel : ViewModelBaseWp7 {
        readonly ISettingService _settingService;

        bool _canSave;
        public bool CanSave {
            get { return _canSave; }
            set
            {
                if(_canSave == value) return;
                bool oldValue = _canSave;
                _canSave = value;
                // Reading SaveCommand here creates the command on first use, so assigning CanSave
                // in the constructor builds it.
                SaveCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanSave", oldValue, CanSave, true);
            }
        }

        RelayCommand _saveCommand;
        public RelayCommand SaveCommand {
            get
            {
                return _saveCommand
                   ?? (_saveCommand = new RelayCommand(
                                         () =>
                                         {
                                             Save();
                                         },
                                         () => CanSave));
            }
        }

        bool _canRestoreDefault;
        public bool CanRestoreDefault {
            get { return _canRestoreDefault; }
            set
            {
                if(_canRestoreDefault == value) return;
                bool oldValue = _canRestoreDefault;
                _canRestoreDefault = value;
                RestoreDefaultCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanRestoreDefault", oldValue, CanRestoreDefault, true);
            }
        }

        RelayCommand _restoreDefaultCommand;
        public RelayCommand RestoreDefaultCommand
        {
            get
            {
                return _restoreDefaultCommand
                   ?? (_restoreDefaultCommand = new RelayCommand(
                                         () =>
                                         {
                                             RestoreDefault();
                                         },
                                         () => CanRestoreDefault));
            }
        }

        RelayCommand _screenshotCommand;
        public RelayCommand ScreenshotCommand
        {
            get
            {
                return _screenshotCommand
                   ?? (_screenshotCommand = new RelayCommand(
                                         () =>
                                         {
                                             TakeScreenshot();
                                         }));
            }
        }

        RelayCommand<FrameworkElement> _layoutRootCommand;
        public RelayCommand<FrameworkElement> LayoutRootCommand
        {
            get
            {
                // Stores the element supplied by the view; TakeScreenshot captures whatever was
                // stored last.
                return _layoutRootCommand
                   ?? (_layoutRootCommand = new RelayCommand<FrameworkElement>(sender => LayoutRoot = sender));
            }
        }

        string _pageTitle;
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if(_pageTitle == value) return;
                string oldValue = _pageTitle;
                _pageTitle = value;
                RaisePropertyChanged("PageTitle", oldValue, PageTitle, true);
            }
        }

        Client _client;
        public Client Client {
            get { return _client; }
            set
            {
                if(_client == value) return;
                Client oldValue = _client;
                _client = value;
                RaisePropertyChanged("Client", oldValue, Client, true);
            }
        }
        public CollectionViewSource Networks { get; set; }
        public CollectionViewSource Servers { get; set; }

        public FrameworkElement LayoutRoot { get; private set; }

        public SettingsViewModel(INavigationService navigationService, IStorageService storageService, ILog log, ISettingService settingsService)
            : base(navigationService, storageService, log) {
            PageTitle = "Settings";

            if(IsInDesignMode) {
                // The designer gets a freshly built sample client, so the page previews with data
                // without a settings service.
                Client = Data.Settings.Factory.Create();
            } else {
                _settingService = settingsService;
                Client = _settingService.Settings;
            }
            // The views are built after Client is set because they wrap that client's own Servers
            // and Networks collections.
            Servers = new CollectionViewSource { Source = Client.Servers };
            Networks = new CollectionViewSource { Source = Client.Networks };
            CanSave = true;
            CanRestoreDefault = true;
        }

        void Save() {
            _settingService.Save(Client);
            // A save re-enables restoring defaults after an earlier restore has disabled it.
            CanRestoreDefault = true;
        }

        void RestoreDefault() {
            _settingService.RestoreDefault();
            
            // Settings is read again after the reset, so Client reflects the defaults that the
            // service now holds.
            Client = _settingService.Settings;
            // Both views still point at the previous client's collections, so their sources are
            // replaced and refreshed to show the default servers and networks.
            Servers.Source = Client.Servers;
            Networks.Source = Client.Networks;
            Servers.View.Refresh();
            Networks.View.Refresh();

            // Restoring again is disabled until the next save, so defaults cannot be re-applied
            // twice in a row.
            CanRestoreDefault = false;
        }

        void TakeScreenshot()
        {
            // The file name joins the application title with this page's title.
            var screenshots = new Screenshots(LayoutRoot, dIRca.WP7.App.Title + " " + PageTitle);
            screenshots.Save();
        }

        public override void Cleanup() {
            // Clean own resources if needed

            base.Cleanup();
        }

        protected override void IsBeingActivated(IStorage storage) {

        }

        protected override void IsBeingDeactivated(IStorage storage) {

        }
    }
}
