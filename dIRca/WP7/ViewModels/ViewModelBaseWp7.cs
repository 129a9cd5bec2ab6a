using System;
using System.Windows;
using GalaSoft.MvvmLight;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels
{
    /// <summary>
    /// Base of every view model: navigation, the activation hooks that ViewModelLocator runs, and
    /// work handed to the UI thread.
    /// </summary>
    public abstract class ViewModelBaseWp7 : ViewModelBase
    {
        private readonly IStorageService _storageService;

        protected ViewModelBaseWp7()
        {
        }

        protected ViewModelBaseWp7(INavigationService navigationService, ILog log)
        {
            NavigationService = navigationService;
        }

        protected ViewModelBaseWp7(INavigationService navigationService, IStorageService storageService, ILog log)
            : this(navigationService, log)
        {
            _storageService = storageService;
        }

        protected INavigationService NavigationService { get; private set; }

        /// <summary>
        /// View models built without a storage service get no storage in their hooks.
        /// </summary>
        private IStorage Storage
        {
            get { return _storageService == null ? null : _storageService.Storage; }
        }

        public void Activate()
        {
            IsBeingActivated(Storage);
        }

        public void Deactivate()
        {
            IsBeingDeactivated(Storage);
        }

        protected abstract void IsBeingActivated(IStorage storage);

        protected abstract void IsBeingDeactivated(IStorage storage);

        /// <summary>
        /// Bound collections may only change on the UI thread.
        /// </summary>
        protected void ExecuteOnUIThread(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }
    }
}
