/*
 * Mirrors a column collection as ColumnSource items, optionally sorted by name in the current
 * culture ignoring case. Setting SourceColumns rebuilds the items only when the resulting display
 * names differ from the current items.
 */
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataPlus.WPFGUI.Model;

public class ColumnSourceCollection : BoundItemCollection<IDataColumn, ColumnSource>
{
    private readonly bool _sort;
    private IDataColumnCollection? _sourceColumns;

    /// <summary>
    /// The factory creates one ColumnSource per column handed to Add.
    /// </summary>
    public ColumnSourceCollection(bool sort) : base(column => new ColumnSource(column))
    {
        _sort = sort;
    }

    public IDataColumnCollection? SourceColumns
    {
        get => _sourceColumns;
        set
        {
            _sourceColumns = value;

            // A null source yields no columns, which clears the items unless the list is already
            // empty.
            var columns = _sourceColumns == null
                ? Enumerable.Empty<IDataColumn>()
                : Enumerable.Range(0, _sourceColumns.Count).Select(index => _sourceColumns[index]);
            // OrderBy is stable, so columns whose names compare equal keep their source order.
            if (_sort)
                columns = columns.OrderBy(column => column.Name, System.StringComparer.CurrentCultureIgnoreCase);
            // Materialised once because the comparison and the rebuild below both enumerate it.
            var columnList = columns.ToList();

            // The same names keep their items, and a list its selection
            if (columnList.Select(column => column.DisplayName()).SequenceEqual(this.Select(item => item.DisplayName)))
                return;

            Clear();
            foreach (var column in columnList)
                Add(column);
        }
    }
}
