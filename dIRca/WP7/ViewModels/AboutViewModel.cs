/*
 * View model for the about page, exposing fixed display text and two commands that open the
 * project site and the social profile in the phone's web browser. Each bindable property raises a
 * change notification only when its value really changes, passing old and new values with the
 * broadcast flag set. The two Can flags feed the commands' CanExecute checks, and their setters
 * tell the commands to re-query so bound buttons enable or disable. The constructor fills every
 * value, and a launch through GoToUrl turns both flags off.
 */
using System;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Tasks;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels
{
    public class AboutViewModel : ViewModelBaseWp7
    {
        bool _canGoToProjectUrl;
        public bool CanGoToProjectUrl {
            get { return _canGoToProjectUrl; }
            set
            {
                // Returning early on an equal value keeps the command and bindings from being
                // re-notified for no change.
                if(_canGoToProjectUrl == value) return;
                bool oldValue = _canGoToProjectUrl;
                _canGoToProjectUrl = value;
                // Reading the command property here creates the command on first use, so setting
                // this flag in the constructor already builds it.
                GoToProjectUrlCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanGoToProjectUrl", oldValue, CanGoToProjectUrl, true);
            }
        }

        RelayCommand _goToProjectUrlCommand;
        public RelayCommand GoToProjectUrlCommand
        {
            get
            {
                // Created once and cached; the lambda reads ProjectUrl when it runs, so a later
                // change to that property is honoured.
                return _goToProjectUrlCommand
                   ?? (_goToProjectUrlCommand = new RelayCommand(
                                         () =>
                                         {
                                             GoToUrl(ProjectUrl);
                                         },
                                         () => CanGoToProjectUrl));
            }
        }

        bool _canGoToTwitterUrl;
        public bool CanGoToTwitterUrl {
            get { return _canGoToTwitterUrl; }
            set
            {
                if(_canGoToTwitterUrl == value) return;
                bool oldValue = _canGoToTwitterUrl;
                _canGoToTwitterUrl = value;
                GoToTwitterUrlCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanGoToTwitterUrl", oldValue, CanGoToTwitterUrl, true);
            }
        }

        RelayCommand _goToTwitterUrlCommand;
        public RelayCommand GoToTwitterUrlCommand
        {
            get
            {
                // Same lazy pattern as the project command, but bound to TwitterUrl and its own
                // flag.
                return _goToTwitterUrlCommand
                   ?? (_goToTwitterUrlCommand = new RelayCommand(
                                         () =>
                                         {
                                             GoToUrl(TwitterUrl);
                                         },
                                         () => CanGoToTwitterUrl));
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

        string _author;
        public string Author {
            get { return _author; }
            set
            {
                if(_author == value) return;
                string oldValue = _author;
                _author = value;
                RaisePropertyChanged("Author", oldValue, Author, true);
            }
        }

        string _version;
        public string Version {
            get { return _version; }
            set
            {
                if(_version == value) return;
                string oldValue = _version;
                _version = value;
                RaisePropertyChanged("Version", oldValue, Version, true);
            }
        }

        Uri _projectUrl;
        public Uri ProjectUrl {
            get { return _projectUrl; }
            set
            {
                if(_projectUrl == value) return;
                Uri oldValue = _projectUrl;
                _projectUrl = value;
                RaisePropertyChanged("ProjectUrl", oldValue, ProjectUrl, true);
            }
        }

        Uri _twitterUrl;
        public Uri TwitterUrl {
            get { return _twitterUrl; }
            set
            {
                if(_twitterUrl == value) return;
                Uri oldValue = _twitterUrl;
                _twitterUrl = value;
                RaisePropertyChanged("TwitterUrl", oldValue, TwitterUrl, true);
            }
        }

        string _twitterUrlName;
        public string TwitterUrlName {
            get { return _twitterUrlName; }
            set
            {
                if(_twitterUrlName == value) return;
                string oldValue = _twitterUrlName;
                _twitterUrlName = value;
                RaisePropertyChanged("TwitterUrlName", oldValue, TwitterUrlName, true);
            }
        }

        /// <summary>
        /// Values are set before the Can flags, so the commands exist and have their targets by the
        /// time they first report as runnable.
        /// </summary>
        public AboutViewModel(INavigationService navigationService, ILog log)
            : base(navigationService, log) {

            PageTitle = "About " + dIRca.WP7.App.Title;
            Author = "Sam Example";
            Version = "0.1.0.0 Alpha Prime";
            // The host name is built from the application title, so a title with characters
            // invalid in a host makes the Uri constructor throw here.
            ProjectUrl = new Uri("http://" + dIRca.WP7.App.Title + ".codeplex.com");
            TwitterUrl = new Uri("http://twitter.com/#!/example_dev");
            TwitterUrlName = "@example_dev";

            CanGoToProjectUrl = true;
            CanGoToTwitterUrl = true;
        }

        /// <summary>
        /// Both flags are cleared whichever link was chosen, and nothing in this class sets them
        /// back to true, so after one launch both commands stay disabled for this view model's
        /// lifetime.
        /// </summary>
        private void GoToUrl(Uri url) {
            CanGoToProjectUrl = false;
            CanGoToTwitterUrl = false;
            WebBrowserTask task = new WebBrowserTask();
            // The task takes the address as a string, so the Uri is converted with ToString before
            // the browser is opened.
            task.URL = url.ToString();
            task.Show();
        }

        public override void Cleanup() {
            // Clean own resources if needed

            base.Cleanup();
        }

        /// <summary>
        /// Nothing is saved or restored for this page when the application is deactivated and
        /// reactivated.
        /// </summary>
        protected override void IsBeingActivated(IStorage storage)
        {

        }

        protected override void IsBeingDeactivated(IStorage storage)
        {

        }
    }
}
