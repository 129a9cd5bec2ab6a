// Stand-in for the phone host's data binding types: a CollectionViewSource whose view is a
// snapshot of its source, taken again on each Refresh, and the converter and binding interfaces.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Data
{
    public class CollectionViewSource
    {
        private object _source;

        /// <summary>
        /// A new source gets a new view; the same source keeps its view.
        /// </summary>
        public object Source
        {
            get { return _source; }
            set
            {
                if (_source == value) return;
                _source = value;
                View = new CollectionView((IEnumerable)value);
            }
        }

        public ICollectionView View { get; private set; }

        private class CollectionView : ICollectionView
        {
            private readonly IEnumerable _source;
            private List<object> _items;

            public CollectionView(IEnumerable source)
            {
                _source = source;
                _items = Snapshot();
                CurrentItem = _items.FirstOrDefault();
            }

            public object CurrentItem { get; private set; }

            public event NotifyCollectionChangedEventHandler CollectionChanged;

            /// <summary>
            /// The source may grow on another thread while it is read; a read that the list's own
            /// check finds changed is taken again.
            /// </summary>
            private List<object> Snapshot()
            {
                while (true)
                {
                    try
                    {
                        return _source.Cast<object>().ToList();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }

            public void Refresh()
            {
                _items = Snapshot();
                if (!_items.Contains(CurrentItem))
                    CurrentItem = _items.FirstOrDefault();
                var handler = CollectionChanged;
                if (handler != null) handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            public bool MoveCurrentToLast()
            {
                CurrentItem = _items.LastOrDefault();
                return CurrentItem != null;
            }

            public bool Contains(object item)
            {
                return _items.Contains(item);
            }

            public IEnumerator GetEnumerator()
            {
                return _items.GetEnumerator();
            }
        }
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class BindingExpression
    {
        public void UpdateSource()
        {
        }
    }
}

namespace System.ComponentModel
{
    /// <summary>
    /// A view over a collection, with a current item; a list bound to it is told of each Refresh.
    /// </summary>
    public interface ICollectionView : IEnumerable, INotifyCollectionChanged
    {
        object CurrentItem { get; }

        void Refresh();

        bool MoveCurrentToLast();

        bool Contains(object item);
    }
}
