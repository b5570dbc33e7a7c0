using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataPlus.WPFGUI.Model;

/// <summary>
/// The columns of a table as list items, rebuilt whenever the columns are replaced by others.
/// </summary>
public class ColumnSourceCollection : BoundItemCollection<IDataColumn, ColumnSource>
{
    private readonly bool _sort;
    private IDataColumnCollection? _sourceColumns;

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

            var columns = _sourceColumns == null
                ? Enumerable.Empty<IDataColumn>()
                : Enumerable.Range(0, _sourceColumns.Count).Select(index => _sourceColumns[index]);
            if (_sort)
                columns = columns.OrderBy(column => column.Name, System.StringComparer.CurrentCultureIgnoreCase);
            var columnList = columns.ToList();

            // The same names keep their items: a list that selected one (a column name combo) keeps its selection
            if (columnList.Select(column => column.DisplayName()).SequenceEqual(this.Select(item => item.DisplayName)))
                return;

            Clear();
            foreach (var column in columnList)
                Add(column);
        }
    }
}
