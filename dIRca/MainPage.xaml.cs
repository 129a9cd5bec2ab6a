/*
 * Code-behind for the main page that hands user actions to the MainViewModel found in DataContext.
 * Pressing Enter in the message box sends the current text through SendCommand. A new list
 * selection scrolls the chosen item into view. Each application bar button runs the matching view
 * model command.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using dIRca.WP7.Extensions;
using dIRca.WP7.ViewModels;

namespace dIRca
{
    public partial class MainPage : PhoneApplicationPage
    {      
        public MainPage()
        {
            InitializeComponent();
        }

        private void textBoxSendMessage_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter sends. ForceBinding is called on the sending TextBox before the command
            // runs, because SendCommand reads SendBuffer from the view model and not from the box.
            if (e.Key == Key.Enter)
            {
                ((TextBox)sender).ForceBinding();

                var vm = DataContext as MainViewModel;
                vm.SendCommand.Execute(null);
            }
        }


        private void MessagesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When a change only removes a selection, there is nothing to scroll to.
            if (sender == null || e.AddedItems.Count == 0)
                return;

            var message = (ListBox)sender;
            // Layout is updated first so the list has arranged its items before ScrollIntoView
            // looks for the selected one.
            UpdateLayout();
            message.ScrollIntoView(message.SelectedItem);
        }     

        // Application bar buttons take no Command, so each click runs the view model's command.
        private void ConnectClick(object sender, EventArgs e) { ((MainViewModel)DataContext).ConnectCommand.Execute(null); }

        private void DisconnectClick(object sender, EventArgs e) { ((MainViewModel)DataContext).DisconnectCommand.Execute(null); }

        private void ConnectionsListClick(object sender, EventArgs e) { ((MainViewModel)DataContext).ConnectionsListCommand.Execute(null); }

        private void SettingsClick(object sender, EventArgs e) { ((MainViewModel)DataContext).SettingsCommand.Execute(null); }

        private void AboutClick(object sender, EventArgs e) { ((MainViewModel)DataContext).AboutCommand.Execute(null); }

        private void ScreenshotClick(object sender, EventArgs e) { ((MainViewModel)DataContext).ScreenshotCommand.Execute(null); }
    }
}
