/*
 * Holds a selectable list of ColumnItem wrappers, one built per MergeColumn and matched by
 * ColumnEqualityComparer. The list is sorted by ColumnComparer only when sort is true.
 */
using DataPlus.Engine.Exchange.Merge;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model
{
    public class ColumnItemCollection : BoundItemCollectionSelect<MergeColumn, ColumnItem>
    {
        public ColumnItemCollection(bool sort) : base(col => new ColumnItem(col), new ColumnEqualityComparer())
        {
            if (sort) SortComparer = new ColumnComparer( );
        }
    }
}
