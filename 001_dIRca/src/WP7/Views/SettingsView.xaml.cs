using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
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
