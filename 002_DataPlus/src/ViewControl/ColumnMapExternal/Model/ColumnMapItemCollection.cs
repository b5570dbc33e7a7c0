/*
 * Keeps column map items keyed by external path, each wrapped for selection, and counts item
 * property changes until reset. Items get this collection as Owner while they belong to it.
 * Structural changes and item changes clear a cached flag telling whether any item is mapped, and
 * item changes also raise MapItemChanged.
 */
using System.Collections.Specialized;
using System.Linq;
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Events;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using TextStoreEditable = WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using static System.Linq.Enumerable;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;

public class ColumnMapItemCollection() : BoundItemCollectionSelect<ColumnMapItem, ItemSelect<ColumnMapItem>>(col => new(col))
{
    /// <summary>
    /// Null means stale; recomputed on the next HaveValidMappings read.
    /// </summary>
    private                                 bool?      _haveValidMappings;

    private event MapItemChangedEventDelegate? _evntMapItemChanged;

    public bool HaveValidMappings
    {
        get
        {
            // True when at least one item has a non-empty column name or a mapped column; an empty
            // collection gives false.
            if (_haveValidMappings is null)
                _haveValidMappings = (this.Count(item => !string.IsNullOrEmpty(item.Model.ColumnName)
                                                         || item.Model.MapColumn is not null)) > 0;

            return (bool)_haveValidMappings!;
        }
    }

    public void ResetChanged()
    {
        this.ChangeCount = 0;
    }

    /// <summary>
    /// True when ChangeCount has risen above zero since the last ResetChanged.
    /// </summary>
    internal bool HasChanged()
    {
        return this.ChangeCount > 0;
    }

    public new ItemSelect<ColumnMapItem> this[ExternalItem externalItem]
    {
        get
        {
            // Matches ExternalPath with ordinal, case-sensitive comparison.
            return FindEntry(item => string.Equals(item.ExternalPath, externalItem.ExternalPath))!;
        }
    }

    public void Add(ExternalItem externalItem)
    {
        // Adds only when no item has the same path, so a path appears at most once through this
        // method.
        if (IndexOf(item => string.Equals(item.ExternalPath, externalItem.ExternalPath))
            == -1)
            Add(new ColumnMapItem(externalItem));
    }

    public void Remove(ExternalItem externalItem)
    {
        RemoveAll(item => string.Equals(item.ExternalPath, externalItem.ExternalPath));
    }

    internal ColumnMapItem? FindEntry(TextStoreEditable.Column column)
    {
        // Matches on column ID; items with no mapped column never match.
        return FindEntry(item => item.MapColumn?.ID == column.ID)?.Model;
    }

    internal void Remove(TextStoreEditable.Column column)
    {
        // Removes every item mapped to that column ID.
        RemoveAll(item => item.MapColumn?.ID == column.ID);
    }

    #region Event handling

    public event MapItemChangedEventDelegate? MapItemChanged
    {
        add => _evntMapItemChanged += value;
        remove => _evntMapItemChanged -= value;
    }

    protected virtual void OnMapItemChanged(ColumnMapItem item)
    {
        _evntMapItemChanged?.Invoke(this, new(item));
    }

    #endregion

    #region Overrides

    protected override void OnItemAdded(ItemSelect<ColumnMapItem> tModelView)
    {
        // Owner is set on add and cleared on removal or clear, so an item refers only to the
        // collection holding it.
        tModelView.Model.Owner = this;
        base.OnItemAdded(tModelView);
    }

    protected override void OnItemRemoving(ItemSelect<ColumnMapItem> tModelView)
    {
        tModelView.Model.Owner = null;
        base.OnItemRemoving(tModelView);
    }

    protected override void OnListClearing()
    {
        for (int intIndex = 0; intIndex < this.Count; intIndex++)
            this[intIndex].Model.Owner = null;

        base.OnListClearing();
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
    {
        // Each overload accepts only the actions its arguments fit: reset here, add or remove with
        // an index, move with two indexes; anything else throws.
        if (changeAction != NotifyCollectionChangedAction.Reset)
            throw new AccessViolationException();

        // Any structural change can alter the mapped state, so the cache is cleared.
        _haveValidMappings = null;

        base.OnCollectionChanged(changeAction);
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnMapItem> value, int intIndex)
    {
        if ((changeAction != NotifyCollectionChangedAction.Add)
            && (changeAction != NotifyCollectionChangedAction.Remove))
            throw new AccessViolationException();

        _haveValidMappings = null;
        
        base.OnCollectionChanged(changeAction, value, intIndex);
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ColumnMapItem> value, int intIndex, int oldIndex)
    {
        if (changeAction != NotifyCollectionChangedAction.Move)
            throw new AccessViolationException();

        _haveValidMappings = null;

        base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
    }

    internal void _ItemPropertyChanged(ColumnMapItem item)
    {
        _haveValidMappings = null;
        // Item changes count towards HasChanged and raise MapItemChanged after the cache is
        // cleared.
        this.ChangeCount++;
        OnMapItemChanged(item);
    }

    #endregion
}
