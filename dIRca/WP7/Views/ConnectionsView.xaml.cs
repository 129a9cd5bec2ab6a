/*
 * Code-behind for the recent connections page, keeping the newly selected list entry in view and
 * routing application bar clicks to the view model's commands.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using dIRca.WP7.ViewModels;

namespace dIRca.WP7.Views {
    public partial class ConnectionsView : PhoneApplicationPage {
        
        // Constructor
        public ConnectionsView() {
            InitializeComponent(); 
        }

        private void ItemsSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // A selection that only removed items, such as a cleared selection, is skipped.
            if(sender != null && e.AddedItems.Count != 0) {
                var list = (ListBox)sender;
                // Layout is updated first so the list has arranged the new selection before it is
                // scrolled into view.
                UpdateLayout();
                list.ScrollIntoView(list.SelectedItem);
            }
        }

        // Application bar items take no Command, so each click runs the view model's command.
        private void DeleteClick(object sender, EventArgs e) { ((ConnectionsViewModel)DataContext).DeleteCommand.Execute(null); }

        /// <summary>
        /// The cast throws if the page's DataContext is not a ConnectionsViewModel.
        /// </summary>
        private void ScreenshotClick(object sender, EventArgs e) { ((ConnectionsViewModel)DataContext).ScreenshotCommand.Execute(null); }
    }
}
