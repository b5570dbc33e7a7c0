// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    /// <summary>
    /// The place presented, why it is presented, and its background (none: the grid's own).
    /// </summary>
    public abstract class CellPresenterBase : ICellPresenter
    {
        protected CellPresenterBase(int column, int row, CellState cellStatus)
        {
            Column = column;
            Row = row;
            CellStatus = cellStatus;
        }

        public int Column { get; }

        public int Row { get; }

        public CellState CellStatus { get; }

        public Color? BackgroundColor { get; set; }
    }

    /// <summary>
    /// A data cell: its text and the IDs of the column and row it shows.
    /// </summary>
    public class CellPresenterCellSimple : CellPresenterBase
    {
        private string _cellText = string.Empty;

        public CellPresenterCellSimple(int column, int row, CellState cellStatus) : base(column, row, cellStatus)
        {
        }

        public string CellText
        {
            get { return _cellText; }
            set { _cellText = value ?? string.Empty; }
        }

        public uint ColumnID { get; set; }

        public ulong RowID { get; set; }
    }

    /// <summary>
    /// A column header: the column's name and ID, and the key of an image resource shown beside the name.
    /// </summary>
    public class CellPresenterColumnHeader : CellPresenterBase
    {
        private string _columnName = string.Empty;

        public CellPresenterColumnHeader(int column, CellState cellStatus) : base(column, -1, cellStatus)
        {
        }

        public string ColumnName
        {
            get { return _columnName; }
            set { _columnName = value ?? string.Empty; }
        }

        public uint ColumnID { get; set; }

        public string SortImage { get; set; }
    }

    /// <summary>
    /// A row header: the row's text (its number, counted from 1, unless the model says otherwise) and ID.
    /// </summary>
    public class CellPresenterRowHeader : CellPresenterBase
    {
        private string _rowText;

        public CellPresenterRowHeader(int row, CellState cellStatus) : base(-1, row, cellStatus)
        {
            _rowText = (row + 1).ToString();
        }

        public string RowText
        {
            get { return _rowText; }
            set { _rowText = value ?? string.Empty; }
        }

        public ulong RowID { get; set; }
    }

    /// <summary>
    /// The corner above the row headers and left of the column headers.
    /// </summary>
    public class CellPresenterGridHeader : CellPresenterBase
    {
        public CellPresenterGridHeader(CellState cellStatus) : base(-1, -1, cellStatus)
        {
        }
    }
}
