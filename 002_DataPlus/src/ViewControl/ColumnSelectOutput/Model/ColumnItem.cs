/*
 * Wraps a merge column as a selectable list item, exposing the column, a one-based ordinal for
 * display (stored 0 shows as 1) and its display name.
 */
using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model;

public class ColumnItem : ItemSelect<MergeColumn>
{
    public ColumnItem(MergeColumn columnView) : base(columnView)
    {
    }

    public MergeColumn Column => Model;

    public int Ordinal => Model.Ordinal + 1;

    public string DisplayName => Model.DisplayName();

    /// <summary>
    /// Re-raises DisplayName so bindings read it again after the underlying column changes.
    /// </summary>
    internal void FireChanged()
    {
        RaisePropertyChanged(nameof(DisplayName));
    }
}
