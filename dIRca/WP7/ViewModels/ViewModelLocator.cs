/*
 * Hands view models to XAML through properties. Each type is created on its first request through
 * a BootStrapper's Funq container, then cached. Later requests for that type return the cached
 * instance, so each property gives one shared view model for the locator's lifetime. Every cached
 * view model is wrapped in a ViewModelInstance. The wrapper activates it on a fresh launch and
 * deactivates it whenever the phone app is deactivated. Dispose clears the cache and disposes the
 * bootstrapper, and with it the container.
 */
using System;
using System.Collections.Generic;
using Funq;

namespace dIRca.WP7.ViewModels
{
    public class ViewModelLocator : IDisposable
    {
        private bool disposed;
        readonly BootStrapper bootStrapper;
        /// <summary>
        /// The cache is keyed by view model type, and each value holds the instance together with
        /// its activation wiring.
        /// </summary>
        IDictionary<Type, ViewModelInstance> resolvedInstances = new Dictionary<Type, ViewModelInstance>();

        public ViewModelLocator()
        {
            if (bootStrapper == null)
            {
                bootStrapper = new BootStrapper();
            }
        }

        public MainViewModel MainViewModel  
        {
            get 
            {
                return ResolveInstance<MainViewModel>();
            }
        }

        public ChannelViewModel ChannelViewModel
        {
            get 
            {
                return ResolveInstance<ChannelViewModel>();
            }
        }

        public ConnectionsViewModel ConnectionsViewModel
        {
            get 
            {
                return ResolveInstance<ConnectionsViewModel>();
            }
        }

        public SettingsViewModel SettingsViewModel
        {
            get
            {
                return ResolveInstance<SettingsViewModel>();
            }
        }

        public AboutViewModel AboutViewModel
        {
            get
            {
                return ResolveInstance<AboutViewModel>();
            }
        }

        T ResolveInstance<T>() where T : ViewModelBaseWp7
        {
            // Cache hits skip the container completely, so a view model's constructor runs only on
            // the first request for its type.
            if(resolvedInstances.ContainsKey(typeof(T)))
                return (T)resolvedInstances[typeof(T)].ViewModel;

            var instance = bootStrapper.Container.Resolve<T>();
            
            // The instance is stored under its runtime type, and the wrapper is built before the
            // first caller receives the view model.
            resolvedInstances.Add(instance.GetType(), new ViewModelInstance(instance));

            return instance;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed == true)
                return;

            if (disposing)
            {
                // The cache is emptied before the container is disposed, and then dropped along
                // with it.
                resolvedInstances.Clear();
                resolvedInstances = null;
                bootStrapper.Dispose();
            } 

            disposed = true;
        }

        internal class ViewModelInstance
        {
            public ViewModelInstance(ViewModelBaseWp7 viewModel)
            {
                ViewModel = viewModel;

                // Activate runs only when the app started with Launch. On any other start mode the
                // view model is created without being activated here.
                if (Microsoft.Phone.Shell.PhoneApplicationService.Current.StartupMode == Microsoft.Phone.Shell.StartupMode.Launch)
                    ViewModel.Activate();

                // Each wrapper subscribes to the application's Deactivated event, so every cached
                // view model is told to deactivate when the app is.
                Microsoft.Phone.Shell.PhoneApplicationService.Current.Deactivated += HandleDeactivation;
            }

            public ViewModelBaseWp7 ViewModel { get; private set; }

            void HandleDeactivation(object s, Microsoft.Phone.Shell.DeactivatedEventArgs e)
            {
                ViewModel.Deactivate();
            }
        }
    }
}
