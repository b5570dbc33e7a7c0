/*
 * Wraps a data column as a bindable list item, offering a one-based ordinal and a display name,
 * with -1 and "New Column" shown when no column is held.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataPlus.WPFGUI.Model;

public class ColumnSource : ItemList<IDataColumn>
{
    public ColumnSource(IDataColumn columnView)
        : base(columnView)
    {
    }

    public IDataColumn? Column => Model;

    public int Ordinal
    {
        get
        {
            if (Model == null)
                return -1;

            // Adds one to the column's ordinal, so ordinal 0 shows as 1.
            return Model.Ordinal + 1;
        }
    }

    public string DisplayName
    {
        get
        {
            if (Model == null)
                return "New Column";

            return Model.DisplayName();
        }
    }

    internal void FireChanged()
    {
        RaisePropertyChanged(nameof(DisplayName));
    }
}
