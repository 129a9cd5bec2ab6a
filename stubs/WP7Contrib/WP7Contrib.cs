// Small working replacement for the parts of the WP7Contrib library that the app uses: logging,
// storage, navigation over the frame, the observable collection, BaseModel and the orientation
// frame. Written from the app's calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace WP7Contrib.Logging
{
    public interface ILog
    {
    }

    public interface ILogManager : ILog
    {
    }

    /// <summary>
    /// Nothing in the app writes to the log, so it keeps nothing.
    /// </summary>
    public class LoggingService : ILogManager
    {
        public LoggingService(string name)
        {
        }

        public ILogManager Enable()
        {
            return this;
        }
    }
}

namespace WP7Contrib.Services.Storage
{
    /// <summary>
    /// The state a view model keeps across deactivation; the app's hooks keep none.
    /// </summary>
    public interface IStorage
    {
    }

    public interface IStorageService
    {
        IStorage Storage { get; }
    }

    public class StorageService : IStorageService, IStorage
    {
        public StorageService(IEnumerable<Assembly> assemblies, WP7Contrib.Logging.ILog log)
        {
        }

        public IStorage Storage
        {
            get { return this; }
        }
    }
}

namespace WP7Contrib.Services.Navigation
{
    public interface INavigationService
    {
        void Navigate(Uri uri);
    }

    public class ApplicationFrameNavigationService : INavigationService
    {
        private readonly PhoneApplicationFrame _frame;

        public ApplicationFrameNavigationService(PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public void Navigate(Uri uri)
        {
            _frame.Navigate(uri);
        }
    }
}

namespace WP7Contrib.Collections
{
    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }
}

namespace WP7Contrib.Common
{
    public abstract class BaseModel
    {
    }
}

namespace WP7Contrib.View.Controls.Orientation
{
    /// <summary>
    /// A frame that fades between orientations; here there is no screen to fade.
    /// </summary>
    public class FadeOrientationChangesFrame : PhoneApplicationFrame
    {
        public TimeSpan Duration { get; set; }

        public IEasingFunction EasingFunction { get; set; }
    }
}
