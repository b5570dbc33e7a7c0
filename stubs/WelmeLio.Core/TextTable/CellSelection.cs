// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// The current cell of a table, by row and column index; a new selection is the first cell.
    /// </summary>
    public class CellSelection
    {
        public CellSelection() : this(0, 0)
        {
        }

        public CellSelection(int row, int column)
        {
            Bounds = new CellBounds(row, column);
        }

        public CellBounds Bounds { get; }
    }

    /// <summary>
    /// The row and column a selection starts at.
    /// </summary>
    public class CellBounds
    {
        public CellBounds(int topRow, int leftColumn)
        {
            TopRow = topRow;
            LeftColumn = leftColumn;
        }

        public int TopRow { get; }

        public int LeftColumn { get; }
    }
}
