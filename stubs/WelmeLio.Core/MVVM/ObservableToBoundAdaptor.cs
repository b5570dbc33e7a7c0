// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace WelmeLio.Core.MVVM.ListSync
{
    /// <summary>
    /// Keeps a bound list the copy of an observable source: loads it from the source, then repeats each change of the
    /// source in it, by index, until disposed.
    /// </summary>
    public class ObservableToBoundAdaptor<TModel, TItem> : IDisposable
        where TItem : ItemSelect<TModel>
    {
        #region Fields

        private SyncableIndexedNotify<TModel> _source;
        private readonly BoundItemCollectionSelect<TModel, TItem> _bound;
        private readonly bool _keepSelection;

        #endregion

        #region Constructor

        /// <summary>
        /// keepSelection: when the source is cleared or loaded, the models still in it stay selected
        /// </summary>
        public ObservableToBoundAdaptor(SyncableIndexedNotify<TModel> source, BoundItemCollectionSelect<TModel, TItem> bound, bool keepSelection)
        {
            _source = source;
            _bound = bound;
            _keepSelection = keepSelection;

            Reload();
            _source.CollectionChanged += Source_CollectionChanged;
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            if (_source == null)
                return;

            _source.CollectionChanged -= Source_CollectionChanged;
            _source = null;
        }

        private void Source_CollectionChanged(IObservableCollectionIndexed<TModel> sender, CollectionChangeEventIndexedEventArgs<TModel> args)
        {
            // the source names each change by the first of its names
            switch (args.Action)
            {
                case CollectionChangeAction.Add:
                    _bound.Insert(args.Index, _source[args.Index]);
                    break;

                case CollectionChangeAction.Removed:
                    _bound.RemoveAt(args.Index);
                    break;

                case CollectionChangeAction.Move:
                    _bound.MoveItem(args.Index, args.OtherIndex);
                    break;

                default:
                    // clear, load and any other change: copy the whole source
                    Reload();
                    break;
            }
        }

        private void Reload()
        {
            IEnumerable<TModel> selected = _bound.GetSelectedItems();

            _bound.Load(_source);
            if (_keepSelection)
                _bound.SetSelectedItems(model => selected.Contains(model));
        }

        #endregion
    }
}
