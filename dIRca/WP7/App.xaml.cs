/*
 * Application object that sets up the phone frame. The constructor does these steps in order: it
 * hooks unhandled exceptions, shows the frame rate counter when a debugger is attached, loads the
 * XAML and builds the root frame. The root frame is a FadeOrientationChangesFrame that fades
 * orientation changes over 0.8 seconds with a sine ease. It becomes the visual root only once its
 * first navigation completes. The static Title is set before any instance exists, and view models
 * read it for page titles and screenshots.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WP7Contrib.View.Controls.Orientation;

namespace dIRca.WP7
{
    public partial class App : Application
    {
        public static string Title { get; set; }
        /// <summary>
        /// Guards InitializePhoneApplication so the frame and its handlers are created and hooked
        /// only once.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        public App()
        {
            UnhandledException += Application_UnhandledException;

            if (Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
            }

            InitializeComponent();
            InitializePhoneApplication();
        }

        static App()
        {
            // The static constructor runs before any code reads App.Title, so the title is already
            // set when MainViewModel builds its PageTitle.
            Title = "dIRca";
        }

        public PhoneApplicationFrame RootFrame { get; private set; }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        /// <summary>
        /// This handler only breaks into an attached debugger. It does not set e.Handled.
        /// </summary>
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The frame becomes RootVisual only after its first navigation has finished. The
            // handler then unhooks itself, so later navigations skip this step.
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;
            
            RootFrame = new FadeOrientationChangesFrame 
            {
                Duration = TimeSpan.FromSeconds(0.8),
                EasingFunction = new SineEase()
            };
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }
}
