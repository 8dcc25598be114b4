using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;

namespace Allania.BodyCam.Sync
{
    /// <summary>
    /// A list that several threads change: each change swaps in a new immutable list, so an
    /// enumeration walks the snapshot it started on, and the change is announced through
    /// CollectionChanged.
    /// </summary>
    public class ObservableImmutableList<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly object _gate = new object();
        private ImmutableList<T> _items = ImmutableList<T>.Empty;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count => _items.Count;

        public void Add(T item)
        {
            int index;
            lock (_gate)
            {
                index = _items.Count;
                _items = _items.Add(item);
            }
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public int RemoveAll(Predicate<T> match)
        {
            int removed;
            lock (_gate)
            {
                var remaining = _items.RemoveAll(match);
                removed = _items.Count - remaining.Count;
                _items = remaining;
            }
            if (removed > 0)
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            return removed;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
