// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.ViewModelList
{
    /// <summary>
    /// Models shown in a view through the items made for them, in the order they were added; announces each change.
    /// </summary>
    public class BoundItemCollection<TModel, TItem> : BoundCollection<TItem>
        where TItem : ItemList<TModel>
    {
        #region Fields

        private readonly Func<TModel, TItem> _funcCreateItem;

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
            Add(_funcCreateItem(model));
        }

        /// <summary>
        /// removes the item of the model; false when the model has none
        /// </summary>
        public bool Remove(TModel model)
        {
            TItem item = Find(entry => EqualityComparer<TModel>.Default.Equals(entry.Model, model));
            return item != null && Remove(item);
        }

        #endregion
    }
}
