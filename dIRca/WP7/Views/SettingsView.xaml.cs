/*
 * Settings page whose application bar clicks run the matching SettingsViewModel commands, reached
 * by casting the page's DataContext, with a null parameter.
 */
using System;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using dIRca.WP7.ViewModels;

namespace dIRca.WP7.Views
{
    public partial class SettingsView : PhoneApplicationPage
    {
        public SettingsView()
        {
            // Loads the page's XAML, including the named handlers below.
            InitializeComponent();
        }

        // Application bar items take no Command, so each click runs the view model's command.
        private void SaveClick(object sender, EventArgs e) { ((SettingsViewModel)DataContext).SaveCommand.Execute(null); }

        /// <summary>
        /// DataContext must hold a SettingsViewModel before any click, or the cast throws.
        /// </summary>
        private void RestoreDefaultClick(object sender, EventArgs e) { ((SettingsViewModel)DataContext).RestoreDefaultCommand.Execute(null); }

        private void ScreenshotClick(object sender, EventArgs e) { ((SettingsViewModel)DataContext).ScreenshotCommand.Execute(null); }
    }
}
