// Stand-in for the phone host's System.Windows types (Silverlight for Windows Phone 7): only the
// types and members that the project's files call. It renders nothing and loads no XAML.
using System;
using System.Windows.Interop;
using System.Windows.Threading;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; private set; }

        /// <summary>
        /// The element shown on the screen; here only recorded.
        /// </summary>
        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Loads no XAML: App.xaml's resources are made by whoever starts the app.
        /// </summary>
        public void InitializeComponent()
        {
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
    }

    public class UIElement
    {
        public void UpdateLayout()
        {
        }
    }

    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }

        /// <summary>
        /// No XAML is loaded, so no element has a binding.
        /// </summary>
        public Data.BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return null;
        }
    }

    public class DependencyProperty
    {
    }

    /// <summary>
    /// The running application's deployment; it holds the UI thread's dispatcher.
    /// </summary>
    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();

        public static Deployment Current
        {
            get { return _current; }
        }

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
