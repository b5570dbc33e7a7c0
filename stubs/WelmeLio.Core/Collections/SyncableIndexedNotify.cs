// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Collections.Interfaces
{
    /// <summary>
    /// An indexed collection that announces each change once.
    /// </summary>
    public interface IObservableCollectionIndexed<T> : IEnumerable<T>
    {
        event Action<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;
    }
}

namespace WelmeLio.Core.Collections.Events
{
    /// <summary>
    /// One change: its first name, the index and, for a move, the other index.
    /// </summary>
    public class CollectionChangeEventIndexedEventArgs<T> : EventArgs
    {
        public CollectionChangeEventIndexedEventArgs(CollectionChangeAction action, int index, int otherIndex)
        {
            Action = action;
            Index = index;
            OtherIndex = otherIndex;
        }

        public CollectionChangeAction Action { get; }

        public int Index { get; }

        public int OtherIndex { get; }
    }
}

namespace WelmeLio.Core.Collections
{
    /// <summary>
    /// Indexed collection that counts its changes, its items' property changes among them, and announces each
    /// change of the collection, by index, to its subclass.
    /// Each change raises every name that stands for it: removing names while the item is still at its index,
    /// the others once the change is done.
    /// </summary>
    public class SyncableIndexedNotify<T> : ICollection<T>, IObservableCollectionIndexed<T>
    {
        #region Fields

        private static readonly CollectionChangeAction[] AddNames = { CollectionChangeAction.Add, CollectionChangeAction.Insert, CollectionChangeAction.Added };
        private static readonly CollectionChangeAction[] RemovingNames = { CollectionChangeAction.Remove, CollectionChangeAction.Removing, CollectionChangeAction.SetItem, CollectionChangeAction.ItemRemoved };
        private static readonly CollectionChangeAction[] RemovedNames = { CollectionChangeAction.Removed, CollectionChangeAction.Update, CollectionChangeAction.Edit };
        private static readonly CollectionChangeAction[] MoveNames = { CollectionChangeAction.Move, CollectionChangeAction.Moved, CollectionChangeAction.Replace, CollectionChangeAction.Swap };
        private static readonly CollectionChangeAction[] ClearingNames = { CollectionChangeAction.Clear, CollectionChangeAction.ClearAll };
        private static readonly CollectionChangeAction[] ClearedNames = { CollectionChangeAction.Reset, CollectionChangeAction.ResetAll };
        private static readonly CollectionChangeAction[] LoadNames = { CollectionChangeAction.Load, CollectionChangeAction.Reset, CollectionChangeAction.ResetAll, CollectionChangeAction.Restored, CollectionChangeAction.Copy, CollectionChangeAction.AddRange };

        private readonly List<T> _items = new List<T>();
        private int _changeCount;

        #endregion

        #region Events

        public event Action<IObservableCollectionIndexed<T>, CollectionChangeEventIndexedEventArgs<T>> CollectionChanged;

        #endregion

        #region Properties

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public int ChangeCount => _changeCount;

        bool ICollection<T>.IsReadOnly => false;

        #endregion

        #region Methods

        public void Add(T item)
        {
            Insert(_items.Count, item);
        }

        public void Insert(int index, T item)
        {
            _items.Insert(index, item);
            Watch(item, true);
            Changed(AddNames, index);
        }

        public bool Remove(T item)
        {
            int index = _items.IndexOf(item);
            if (index < 0)
                return false;

            RemoveAt(index);
            return true;
        }

        public int Remove(Predicate<T> match)
        {
            int removed = 0;
            for (int index = _items.Count - 1; index >= 0; index--)
            {
                if (match(_items[index]))
                {
                    RemoveAt(index);
                    removed++;
                }
            }
            return removed;
        }

        public void RemoveAt(int index)
        {
            Raise(RemovingNames, index);
            Watch(_items[index], false);
            _items.RemoveAt(index);
            Changed(RemovedNames, index);
        }

        public void Clear()
        {
            Raise(ClearingNames, 0);
            _items.ForEach(item => Watch(item, false));
            _items.Clear();
            Changed(ClearedNames, 0);
        }

        public void Load(IEnumerable<T> items)
        {
            Raise(ClearingNames, 0);
            _items.ForEach(item => Watch(item, false));
            _items.Clear();
            _items.AddRange(items);
            _items.ForEach(item => Watch(item, true));
            Changed(LoadNames, 0);
        }

        public void MoveItem(int index, int offset)
        {
            T item = _items[index];
            _items.RemoveAt(index);
            _items.Insert(index + offset, item);

            _changeCount++;
            foreach (CollectionChangeAction name in MoveNames)
                OnCollectionChanged(name, index, index + offset);
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(MoveNames[0], index, index + offset));
        }

        public int IndexOf(T item) => _items.IndexOf(item);

        public int IndexOf(Predicate<T> match) => _items.FindIndex(match);

        public bool Contains(T item) => _items.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        /// <summary>
        /// clears the change count, returning the count it cleared
        /// </summary>
        protected int ChangeCountReset()
        {
            int changeCount = _changeCount;
            _changeCount = 0;
            return changeCount;
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
        }

        protected virtual void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
        }

        private void Changed(CollectionChangeAction[] names, int index)
        {
            _changeCount++;
            Raise(names, index);
            CollectionChanged?.Invoke(this, new CollectionChangeEventIndexedEventArgs<T>(names[0], index, -1));
        }

        /// <summary>
        /// an item's property change counts as a change of the collection
        /// </summary>
        private void Watch(T item, bool watch)
        {
            if (item is System.ComponentModel.INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= Item_PropertyChanged;
                if (watch)
                    notifying.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _changeCount++;
        }

        private void Raise(CollectionChangeAction[] names, int index)
        {
            foreach (CollectionChangeAction name in names)
                OnCollectionChanged(name, index);
        }

        #endregion
    }
}
