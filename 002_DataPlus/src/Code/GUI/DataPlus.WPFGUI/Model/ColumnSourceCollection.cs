using System.Linq;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataPlus.WPFGUI.Model;

/// <summary>
/// The columns of a table as list items, rebuilt whenever the columns are replaced.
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

            Clear();
            if (_sourceColumns == null)
                return;

            var columns = Enumerable.Range(0, _sourceColumns.Count).Select(index => _sourceColumns[index]);
            if (_sort)
                columns = columns.OrderBy(column => column.Name, System.StringComparer.CurrentCultureIgnoreCase);

            foreach (var column in columns)
                Add(column);
        }
    }
}
