// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList
{
    /// <summary>
    /// Models shown in a view through the items made for them, in the order they were added; announces each change.
    /// </summary>
    public class BoundItemCollection<TModel, TItem> : IEnumerable<TItem>, INotifyCollectionChanged
        where TItem : ItemList<TModel>
    {
        #region Fields

        private readonly Func<TModel, TItem> _funcCreateItem;
        private readonly List<TItem> _items = new List<TItem>();

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Constructor

        public BoundItemCollection(Func<TModel, TItem> funcCreateItem)
        {
            _funcCreateItem = funcCreateItem;
        }

        #endregion

        #region Methods

        /// <summary>
        /// makes an item for the model and appends it
        /// </summary>
        public void Add(TModel model)
        {
            TItem item = _funcCreateItem(model);
            _items.Add(item);
            OnItemAdded(item);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, _items.Count - 1));
        }

        /// <summary>
        /// removes the item of the model; false when the model has none
        /// </summary>
        public bool Remove(TModel model)
        {
            int index = _items.FindIndex(item => EqualityComparer<TModel>.Default.Equals(item.Model, model));
            if (index < 0)
                return false;

            TItem removed = _items[index];
            OnItemRemoving(removed);
            _items.RemoveAt(index);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, index));
            return true;
        }

        public void Clear()
        {
            OnListClearing();
            _items.Clear();
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        /// <summary>
        /// called once the item is in the list
        /// </summary>
        protected virtual void OnItemAdded(TItem item)
        {
        }

        /// <summary>
        /// called while the item is still in the list
        /// </summary>
        protected virtual void OnItemRemoving(TItem item)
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
