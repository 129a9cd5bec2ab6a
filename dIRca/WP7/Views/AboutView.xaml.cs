/*
 * Code-behind for the about page; it only loads its XAML-defined content.
 */
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace dIRca.WP7.Views
{
    public partial class AboutView : PhoneApplicationPage
    {
        // Constructor
        public AboutView()
        {
            InitializeComponent();
        }

    }
}
