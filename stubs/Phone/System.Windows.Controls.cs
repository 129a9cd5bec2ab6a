// Stand-in for the phone host's controls and input types: only what the project's files call.
using System.Collections;

namespace System.Windows.Controls
{
    public class TextBox : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = new DependencyProperty();
    }

    public class ListBox : FrameworkElement
    {
        public object SelectedItem { get; set; }

        public void ScrollIntoView(object item)
        {
        }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// removedItems is dropped in this stub; the platform's class keeps it as RemovedItems.
        /// </summary>
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            AddedItems = addedItems;
        }

        public IList AddedItems { get; private set; }
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None,
        Enter
    }

    public class KeyEventArgs : EventArgs
    {
        public Key Key { get; set; }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Media.Animation
{
    public interface IEasingFunction
    {
    }

    public class SineEase : IEasingFunction
    {
    }
}
