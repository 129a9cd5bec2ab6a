using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dIRca.WP7.Models;
using dIRca.WP7.Settings;
using dIRca.WP7.Utils;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using dIRca.WP7.SettingsModels;
using WP7Contrib.View.Controls;
using System.Windows.Controls;

namespace dIRca.WP7.Views
{
    public partial class SettingsView : PhoneApplicationPage
    {
        public SettingsView()
        {
            // Loads the XAML and assigns the named controls, which stay null until this returns;
            // app bar items stay null even afterwards.
            InitializeComponent();
        }
    }
}
