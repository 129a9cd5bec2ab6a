/*
 * Builds and owns a Funq container that maps service interfaces and view models to factory
 * lambdas. A factory runs only when its type is resolved, so lambdas that read App state, such as
 * the root frame, see that state at resolve time. DatabaseService is the dependency of both the
 * last-connection and the settings service. Each view model factory resolves the services it needs
 * from the same container. Dispose disposes the container and sets Container to null, so nothing
 * can be resolved afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Funq;
using WP7Contrib.Common;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;
using dIRca.Data.Services;
using dIRca.WP7.ViewModels;

namespace dIRca.WP7
{
    public class BootStrapper : IDisposable
    {
        private bool disposed;

        public BootStrapper()
        {
            Container = new Container();
            ConfigureContainer();
        }

        public Container Container { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the container is disposed at most once.
            if (disposed == true)
                return;

            if (disposing)
            {
                Container.Dispose();
                // After disposal Container is null. Any later Resolve through this BootStrapper
                // fails with a null reference.
                Container = null;
            }

            disposed = true;
        }

        void ConfigureContainer()
        {
            // The logging service is created with the name "dIRca" and enabled before it is
            // returned to callers.
            Container.Register<ILogManager>(c => new LoggingService("dIRca").Enable());
            // ILog has no implementation of its own. Resolving it resolves ILogManager, so both
            // names lead to the logging service.
            Container.Register<ILog>(c => Container.Resolve<ILogManager>());

            // The storage service is given this assembly and the one that holds BaseModel, so it
            // works with types from both.
            var assemblies = new List<Assembly>
                {
                    GetType().Assembly, 
                    typeof (BaseModel).Assembly
                };

            Container.Register<IStorageService>(
                c => new StorageService(assemblies, c.Resolve<ILog>()));

            // The lambda reads App.RootFrame when the navigation service is first resolved. That
            // frame is created in the App constructor.
            Container.Register<INavigationService>(
                c => new ApplicationFrameNavigationService(((App)Application.Current).RootFrame));

            Container.Register(c => new DatabaseService());
            // LastConnectionService receives the database service and the value 25 as constructor
            // arguments.
            Container.Register<ILastConnectionService>(
                c => new LastConnectionService(c.Resolve<DatabaseService>(), 25));

            Container.Register<ISettingService>(
                c => new SettingService(c.Resolve<DatabaseService>()));

            Container.Register(
                c => new MainViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), 
                    c.Resolve<ILog>(), c.Resolve<ISettingService>(), c.Resolve<ILastConnectionService>()));
            Container.Register(
                c => new ConnectionsViewModel(c.Resolve<INavigationService>(), c.Resolve<ILog>(), 
                    c.Resolve<ILastConnectionService>()));
            Container.Register(
                c => new SettingsViewModel(c.Resolve<INavigationService>(), 
                    c.Resolve<IStorageService>(), c.Resolve<ILog>(), 
                    c.Resolve<ISettingService>()));            
            Container.Register(
                c => new AboutViewModel(c.Resolve<INavigationService>(), c.Resolve<ILog>()));
        }
        
    }
}
