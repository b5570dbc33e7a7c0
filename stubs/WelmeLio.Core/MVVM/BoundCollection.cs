// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace WelmeLio.Core.MVVM.ViewModel
{
    /// <summary>
    /// A list a view binds to: announces each change, and keeps its items in SortComparer order when one is set.
    /// </summary>
    public class BoundCollection<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        #region Fields

        private readonly List<T> _items = new List<T>();

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// when set, Add puts each item after the items that sort before or equal to it
        /// </summary>
        public IComparer<T> SortComparer { get; set; }

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        #endregion

        #region Methods

        public void Add(T item)
        {
            int index = SortComparer == null ? -1 : _items.FindIndex(entry => SortComparer.Compare(entry, item) > 0);
            if (index < 0)
                index = _items.Count;

            _items.Insert(index, item);
            OnItemAdded(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
                return false;

            OnItemRemoving(item);
            _items.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void Clear()
        {
            OnListClearing();
            _items.Clear();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// the first item that matches, else the default value
        /// </summary>
        public T Find(Func<T, bool> match)
        {
            foreach (T item in _items)
            {
                if (match(item))
                    return item;
            }
            return default(T);
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        /// <summary>
        /// called once the item is in the list
        /// </summary>
        protected virtual void OnItemAdded(T item)
        {
        }

        /// <summary>
        /// called while the item is still in the list
        /// </summary>
        protected virtual void OnItemRemoving(T item)
        {
        }

        /// <summary>
        /// called while the items are still in the list
        /// </summary>
        protected virtual void OnListClearing()
        {
        }

        #endregion
    }
}
