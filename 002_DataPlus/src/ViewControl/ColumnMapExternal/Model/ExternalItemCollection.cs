/*
 * Holds external items in selection wrappers, sets each item's Owner while it is held, and counts
 * changes until ResetChanged, with the same action checks as the column map collection.
 */
using System.Collections.Specialized;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;

public class ExternalItemCollection() : BoundItemCollectionSelect<ExternalItem, ItemSelect<ExternalItem>>(col => new(col))
{
    #region Properties

    public void ResetChanged()
    {
        ChangeCount = 0;
    }

    internal bool HasChanged()
    {
        // True once ChangeCount has been raised, for example by _IncChangeCount, after the last
        // reset.
        return ChangeCount > 0;
    }
    #endregion

    #region Overrides

    protected override void OnItemAdded(ItemSelect<ExternalItem> tModelView)
    {
        // Owner points at this collection only while the item is in it.
        tModelView.Model.Owner = this;
        base.OnItemAdded(tModelView);
    }

    protected override void OnItemRemoving(ItemSelect<ExternalItem> tModelView)
    {
        tModelView.Model.Owner = null;
        base.OnItemRemoving(tModelView);
    }

    protected override void OnListClearing()
    {
        // Clears Owner on every item before the base clears the list.
        for (int intIndex = 0; intIndex < Count; intIndex++)
            this[intIndex].Model.Owner = null;

        base.OnListClearing();
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction)
    {
        // Only a reset is allowed through this overload; other actions throw.
        if (changeAction != NotifyCollectionChangedAction.Reset)
            throw new AccessViolationException();

        base.OnCollectionChanged(changeAction);
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ExternalItem> value, int intIndex)
    {
        // Single-index notifications must be an add or remove.
        if ((changeAction != NotifyCollectionChangedAction.Add)
            && (changeAction != NotifyCollectionChangedAction.Remove))
            throw new AccessViolationException();

        base.OnCollectionChanged(changeAction, value, intIndex);
    }

    protected override void OnCollectionChanged(NotifyCollectionChangedAction changeAction, ItemSelect<ExternalItem> value, int intIndex, int oldIndex)
    {
        // Two-index notifications must be a move.
        if (changeAction != NotifyCollectionChangedAction.Move)
            throw new AccessViolationException();

        base.OnCollectionChanged(changeAction, value, intIndex, oldIndex);
    }

    internal void _IncChangeCount()
    {
        // Raises ChangeCount so HasChanged turns true until ResetChanged.
        ChangeCount++;
    }
    #endregion
}
