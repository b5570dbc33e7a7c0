// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList.Embellisher
{
    /// <summary>
    /// Models shown in a view through selectable items made for them. Each change counts once in ChangeCount and is
    /// announced through OnCollectionChanged: Reset with the action only, Add and Remove with the item and its index,
    /// Move with the item, its new index and its old index. While events are held the announcements wait, and the
    /// release raises them once as a Reset.
    /// </summary>
    public class BoundItemCollectionSelect<TModel, TItem> : IEnumerable<TItem>, INotifyCollectionChanged
        where TItem : ItemSelect<TModel>
    {
        #region Fields

        private readonly Func<TModel, TItem> _funcCreateItem;
        private readonly IEqualityComparer<TModel> _modelComparer;
        private readonly List<TItem> _items = new List<TItem>();
        private int _holdCount;
        private bool _heldChanges;

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// the comparer finds the item of a model (indexer, Remove, SetSelectedItem)
        /// </summary>
        public BoundItemCollectionSelect(Func<TModel, TItem> funcCreateItem, IEqualityComparer<TModel> modelComparer = null)
        {
            _funcCreateItem = funcCreateItem;
            _modelComparer = modelComparer ?? EqualityComparer<TModel>.Default;
        }

        #endregion

        #region Properties

        /// <summary>
        /// when set, Add and Insert put each item after the items that sort before or equal to it,
        /// and the selection cannot be moved
        /// </summary>
        public IComparer<TModel> SortComparer { get; set; }

        public int ChangeCount { get; protected set; }

        public int Count => _items.Count;

        public int SelectedCount => _items.Count(item => item.IsSelected);

        public TItem this[int index] => _items[index];

        /// <summary>
        /// the item of the model, else null
        /// </summary>
        public TItem this[TModel model] => FindEntry(entry => _modelComparer.Equals(entry, model));

        #endregion

        #region Methods

        public void Add(TModel model)
        {
            Insert(_items.Count, model);
        }

        public void Insert(int index, TModel model)
        {
            // after the items whose models sort before or equal to the model
            if (SortComparer != null)
            {
                index = _items.FindIndex(entry => SortComparer.Compare(entry.Model, model) > 0);
                if (index < 0)
                    index = _items.Count;
            }

            TItem item = _funcCreateItem(model);
            _items.Insert(index, item);
            OnItemAdded(item);
            ChangeCount++;
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        /// <summary>
        /// removes the item of the model, when it has one
        /// </summary>
        public void Remove(TModel model)
        {
            int index = IndexOf(entry => _modelComparer.Equals(entry, model));
            if (index >= 0)
                RemoveAt(index);
        }

        /// <summary>
        /// removes the items of the models that match
        /// </summary>
        public void RemoveAll(Func<TModel, bool> match)
        {
            for (int index = _items.Count - 1; index >= 0; index--)
            {
                if (match(_items[index].Model))
                    RemoveAt(index);
            }
        }

        /// <summary>
        /// the index of the first model that matches, else -1
        /// </summary>
        public int IndexOf(Func<TModel, bool> match)
        {
            return _items.FindIndex(item => match(item.Model));
        }

        /// <summary>
        /// the item of the first model that matches, else null
        /// </summary>
        public TItem FindEntry(Func<TModel, bool> match)
        {
            int index = IndexOf(match);
            return index < 0 ? default(TItem) : _items[index];
        }

        public void Clear()
        {
            if (_items.Count == 0)
                return;

            OnListClearing();
            _items.Clear();
            ChangeCount++;
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        /// <summary>
        /// replaces the items with new ones for the models, as one change
        /// </summary>
        public void Load(IEnumerable<TModel> models)
        {
            List<TModel> modelList = new List<TModel>(models);

            OnListClearing();
            _items.Clear();
            foreach (TModel model in modelList)
            {
                TItem item = _funcCreateItem(model);
                _items.Add(item);
                OnItemAdded(item);
            }

            ChangeCount++;
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        public TModel ItemAt(int index)
        {
            return _items[index].Model;
        }

        /// <summary>
        /// the models in list order, as a copy
        /// </summary>
        public IEnumerable<TModel> GetAllItems()
        {
            return _items.ConvertAll(item => item.Model);
        }

        /// <summary>
        /// the models of the selected items in list order, as a copy
        /// </summary>
        public IEnumerable<TModel> GetSelectedItems()
        {
            return _items.Where(item => item.IsSelected).Select(item => item.Model).ToList();
        }

        /// <summary>
        /// the indexes of the selected items, ascending or, when reverse, descending
        /// </summary>
        public List<int> GetSelectedIndexes(bool reverse)
        {
            List<int> indexes = Enumerable.Range(0, _items.Count).Where(index => _items[index].IsSelected).ToList();
            if (reverse)
                indexes.Reverse();
            return indexes;
        }

        /// <summary>
        /// selects the item of the model alone
        /// </summary>
        public void SetSelectedItem(TModel model)
        {
            foreach (TItem item in _items)
                item.IsSelected = _modelComparer.Equals(item.Model, model);
        }

        /// <summary>
        /// selects the items whose models match and unselects the others
        /// </summary>
        public void SetSelectedItems(Func<TModel, bool> match)
        {
            foreach (TItem item in _items)
                item.IsSelected = match(item.Model);
        }

        public bool SelectionCanMoveUp()
        {
            List<int> indexes = GetSelectedIndexes(false);
            return SortComparer == null && indexes.Count > 0 && indexes[0] > 0;
        }

        public bool SelectionCanMoveDown()
        {
            List<int> indexes = GetSelectedIndexes(true);
            return SortComparer == null && indexes.Count > 0 && indexes[0] < _items.Count - 1;
        }

        /// <summary>
        /// moves each selected item up one place
        /// </summary>
        public void SelectionMoveUp()
        {
            if (!SelectionCanMoveUp())
                return;

            foreach (int index in GetSelectedIndexes(false))
                MoveItem(index, index - 1);
        }

        /// <summary>
        /// moves each selected item down one place
        /// </summary>
        public void SelectionMoveDown()
        {
            if (!SelectionCanMoveDown())
                return;

            foreach (int index in GetSelectedIndexes(true))
                MoveItem(index, index + 1);
        }

        /// <summary>
        /// holds the change announcements until the matching ReleaseEvents
        /// </summary>
        public void HoldEvents()
        {
            _holdCount++;
        }

        /// <summary>
        /// ends a hold; the last release announces the held changes once, as a Reset
        /// </summary>
        public void ReleaseEvents()
        {
            if (_holdCount == 0)
                return;

            _holdCount--;
            if (_holdCount == 0 && _heldChanges)
            {
                _heldChanges = false;
                OnCollectionChanged(NotifyCollectionChangedAction.Reset);
            }
        }

        /// <summary>
        /// brings the selection of the items in from a view that shows only some of them (a virtualised list)
        /// </summary>
        public void UpdateVirtualisedViewItems(IEnumerable<TItem> selectedItems, IEnumerable<TItem> unselectedItems)
        {
            foreach (TItem item in unselectedItems)
                item.IsSelected = false;
            foreach (TItem item in selectedItems)
                item.IsSelected = true;
        }

        /// <summary>
        /// sets the selection of every item that is not one of the given items
        /// </summary>
        public void UpdateViewItemsNotIn(IEnumerable<TItem> items, bool isSelected)
        {
            HashSet<TItem> keep = new HashSet<TItem>(items);
            foreach (TItem item in _items)
            {
                if (!keep.Contains(item))
                    item.IsSelected = isSelected;
            }
        }

        public IEnumerator<TItem> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();

        internal void RemoveAt(int index)
        {
            TItem item = _items[index];
            OnItemRemoving(item);
            _items.RemoveAt(index);
            ChangeCount++;
            OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
        }

        internal void MoveItem(int oldIndex, int newIndex)
        {
            TItem item = _items[oldIndex];
            _items.RemoveAt(oldIndex);
            _items.Insert(newIndex, item);
            ChangeCount++;
            OnCollectionChanged(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex);
        }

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

        /// <summary>
        /// announces a Reset
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
        {
            Raise(new NotifyCollectionChangedEventArgs(changeAction));
        }

        /// <summary>
        /// announces an Add or a Remove of the item at the index
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TItem value, int intIndex)
        {
            Raise(new NotifyCollectionChangedEventArgs(changeAction, value, intIndex));
        }

        /// <summary>
        /// announces a Move of the item from the old index to the index
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction changeAction, TItem value, int intIndex, int oldIndex)
        {
            Raise(new NotifyCollectionChangedEventArgs(changeAction, value, intIndex, oldIndex));
        }

        private void Raise(NotifyCollectionChangedEventArgs args)
        {
            if (_holdCount > 0)
            {
                _heldChanges = true;
                return;
            }

            CollectionChanged?.Invoke(this, args);
        }

        #endregion
    }
}
