/*
 * View model for the recent connections page, listing saved connections from the last-connection
 * service and letting the user delete the selected one or save a screenshot of the page. Items
 * wraps the service's list in a CollectionViewSource; Delete removes through the service,
 * re-points the view and moves the selection to the last entry. CanDelete gates DeleteCommand and
 * is turned off when the list has one entry or fewer. LayoutRoot is only set through
 * LayoutRootCommand, so the view must run that command with its root element before
 * ScreenshotCommand is used.
 */
using System;
using System.Windows;
using System.Windows.Data;
using dIRca.Data.Services;
using dIRca.Data.Settings;
using dIRca.WP7.Extras.Services;
using GalaSoft.MvvmLight.Command;
using WP7Contrib.Logging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Storage;

namespace dIRca.WP7.ViewModels
{
    public class ConnectionsViewModel : ViewModelBaseWp7
    {
        readonly ILastConnectionService _lastConnectionService;

        bool _canDelete;
        public bool CanDelete {
            get { return _canDelete; }
            set
            {
                if(_canDelete == value) return;
                bool oldValue = _canDelete;
                _canDelete = value;
                // Telling the command first lets a bound button refresh its enabled state as soon
                // as the flag flips.
                DeleteCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged("CanDelete", oldValue, CanDelete, true);
            }
        }

        RelayCommand _deleteCommand;
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand
                   ?? (_deleteCommand = new RelayCommand(
                                         () =>
                                         {
                                             Delete();
                                         },
                                         () => CanDelete));
            }
        }

        RelayCommand _screenshotCommand;
        public RelayCommand ScreenshotCommand
        {
            get
            {
                return _screenshotCommand
                   ?? (_screenshotCommand = new RelayCommand(
                                         () =>
                                         {
                                             TakeScreenshot();
                                         }));
            }
        }

        RelayCommand<FrameworkElement> _layoutRootCommand;
        public RelayCommand<FrameworkElement> LayoutRootCommand
        {
            get
            {
                return _layoutRootCommand
                   ?? (_layoutRootCommand = new RelayCommand<FrameworkElement>(sender => LayoutRoot = sender));
            }
        }

        string _pageTitle;
        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if(_pageTitle == value) return;
                string oldValue = _pageTitle;
                _pageTitle = value;
                RaisePropertyChanged("PageTitle", oldValue, PageTitle, true);
            }
        }

        public CollectionViewSource Items { get; set; } // CollectionViewSource

        LastConnection _selectedItem;
        public LastConnection SelectedItem {
            get { return _selectedItem; }
            set
            {
                if(_selectedItem == value) return;
                LastConnection oldValue = _selectedItem;
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem", oldValue, SelectedItem, true);
            }
        }

        public FrameworkElement LayoutRoot { get; private set; }

        public ConnectionsViewModel(INavigationService navigationService, ILog log, ILastConnectionService lastConnectionService)
            : base(navigationService, log) {

            // In the designer the service is not kept, so _lastConnectionService stays null there.
            if(!IsInDesignMode)
            {
                _lastConnectionService = lastConnectionService;
            }
            PageTitle = "Recent Connections";
            // The designer has no service to list.
            if(IsInDesignMode) return;
            Items = new CollectionViewSource { Source = _lastConnectionService.ItemsList };
            if(_lastConnectionService.ItemsList.Count > 0)
            {
                // A newly created view starts with its first entry as current, so that entry
                // becomes the initial selection and deleting is allowed.
                SelectedItem = Items.View.CurrentItem as LastConnection;
                CanDelete = true;
            }
        }

        void Delete() {
            // A selection no longer in the view, such as a placeholder, is ignored.
            if(Items.View.Contains(SelectedItem)) {
                // Deleting is refused while one or fewer entries remain: with three entries a
                // delete leaves two and stays enabled, a delete from two leaves one, and the next
                // click only disables the command.
                if(_lastConnectionService.ItemsList.Count <= 1) {
                    CanDelete = false;
                    return;
                }
                _lastConnectionService.Delete(SelectedItem);
                // The source is reassigned and refreshed so the view rebuilds from the service's
                // current list before choosing a new current item.
                Items.Source = _lastConnectionService.ItemsList;
                Items.View.Refresh();
                if(_lastConnectionService.ItemsList.Count > 0)
                {
                    Items.View.MoveCurrentToLast();
                    SelectedItem = Items.View.CurrentItem as LastConnection;
                }
                else
                {
                    CanDelete = false;
                    // An empty placeholder connection replaces the selection so bound fields clear
                    // instead of showing the removed entry.
                    SelectedItem = new LastConnection();    
                }
                
            }
        }

        void TakeScreenshot()
        {
            // The saved image is named from the application title and this page's title.
            var screenshots = new Screenshots(LayoutRoot, dIRca.WP7.App.Title + " " + PageTitle);
            screenshots.Save();
        }

        public override void Cleanup() {
            // Clean own resources if needed

            base.Cleanup();
        }

        protected override void IsBeingActivated(IStorage storage)
        {

        }

        protected override void IsBeingDeactivated(IStorage storage)
        {

        }
    }
}
