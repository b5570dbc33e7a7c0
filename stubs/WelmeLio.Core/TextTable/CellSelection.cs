// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation
{
    /// <summary>
    /// A block of cells of a table, by row and column index; a new selection is the first cell.
    /// </summary>
    public class CellSelection
    {
        public CellSelection() : this(0, 0)
        {
        }

        public CellSelection(int row, int column)
        {
            Bounds = new CellBounds(row, column, row, column);
        }

        public CellBounds Bounds { get; }
    }

    /// <summary>
    /// The rows and columns a block of cells spans, both ends included; the ends are put in order.
    /// </summary>
    public class CellBounds
    {
        public CellBounds(int topRow, int leftColumn, int bottomRow, int rightColumn)
        {
            TopRow = Math.Min(topRow, bottomRow);
            BottomRow = Math.Max(topRow, bottomRow);
            LeftColumn = Math.Min(leftColumn, rightColumn);
            RightColumn = Math.Max(leftColumn, rightColumn);
        }

        public int TopRow { get; }

        public int LeftColumn { get; }

        public int BottomRow { get; }

        public int RightColumn { get; }
    }
}
