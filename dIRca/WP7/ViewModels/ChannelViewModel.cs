/*
 * View model for one channel's message list, wrapping the model's Messages collection in a
 * CollectionViewSource so the page binds to a sortable, filterable view with a current item.
 * SelectedMessage and SelectedIndex are plain bindable selection values that notify only on real
 * change. Refresh is meant to be called after the underlying list changes, re-reading it and
 * moving the view's current item to the last entry.
 */
using System.Windows.Data;
using System.Windows.Threading;
using dIRca.Data;
using dIRca.WP7.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WP7Contrib.Collections;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels {
    public class ChannelViewModel : ViewModelBaseWp7 {

        public IMessagesView Model { get; private set; }
        public CollectionViewSource Messages { get; set; }

        Message _selectedMessage;
        public Message SelectedMessage {
            get { return _selectedMessage; }
            set
            {
                if(_selectedMessage == value) return;
                Message oldValue = _selectedMessage;
                _selectedMessage = value;
                RaisePropertyChanged("SelectedMessage", oldValue, SelectedMessage, true);
            }
        }

        int _selectedIndex;
        public int SelectedIndex {
            get { return _selectedIndex; }
            set
            {
                if(_selectedIndex == value) return;
                int oldValue = _selectedIndex;
                _selectedIndex = value;
                RaisePropertyChanged("SelectedIndex", oldValue, SelectedIndex, true);
            }
        }

        public ChannelViewModel(IMessagesView model) {
            Model = model;
            // The view source holds the model's collection itself, so later additions to
            // model.Messages appear after a Refresh without rebuilding the source.
            Messages = new CollectionViewSource { Source = model.Messages };
        }

        public void Refresh() {
            Messages.View.Refresh();
            // Moving to the last item after re-evaluation keeps the current position on the newest
            // appended message rather than wherever the old view stood.
            Messages.View.MoveCurrentToLast();
        }

        public override void Cleanup() {
            // Clean own resources if needed

            base.Cleanup();
        }

        protected override void IsBeingActivated(IStorage storage) {

        }

        protected override void IsBeingDeactivated(IStorage storage) {

        }
    }
}
