using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace dIRca.WP7.Views {
    public partial class ConnectionsView : PhoneApplicationPage {
        
        // Constructor
        public ConnectionsView() {
            InitializeComponent(); 
        }

        private void ItemsSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Removals alone (no added item) skip scrolling.
            if(sender != null && e.AddedItems.Count != 0) {
                var list = (ListBox)sender;
                // Layout runs first so the new selection has a container to scroll to.
                UpdateLayout();
                list.ScrollIntoView(list.SelectedItem);
            }
        }
    }
}
