// Stand-in for the phone host's Microsoft.Phone assemblies: the frame and page, the application
// service and the web browser task, with only what the project's files call.
using System;
using System.Windows;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Holds the page shown. Navigate records the URI and raises Navigated; whoever starts the app
    /// shows the page for it.
    /// </summary>
    public class PhoneApplicationFrame : FrameworkElement
    {
        public Uri CurrentSource { get; private set; }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool Navigate(Uri source)
        {
            CurrentSource = source;
            var handler = Navigated;
            if (handler != null) handler(this, new NavigationEventArgs(source));
            return true;
        }
    }

    public class PhoneApplicationPage : FrameworkElement
    {
        /// <summary>
        /// Loads no XAML; whoever shows the page sets its DataContext as the XAML would.
        /// </summary>
        public void InitializeComponent()
        {
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum StartupMode
    {
        Launch,
        Activate
    }

    /// <summary>
    /// The app's lifetime. Here the app is always freshly launched and never deactivated.
    /// </summary>
    public class PhoneApplicationService
    {
        private static readonly PhoneApplicationService _current = new PhoneApplicationService();

        public static PhoneApplicationService Current
        {
            get { return _current; }
        }

        public StartupMode StartupMode
        {
            get { return StartupMode.Launch; }
        }

        public event EventHandler<DeactivatedEventArgs> Deactivated;
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>
    /// There is no browser here: Show writes the URL it would open to standard output.
    /// </summary>
    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("[browser] opening " + URL);
        }
    }
}
