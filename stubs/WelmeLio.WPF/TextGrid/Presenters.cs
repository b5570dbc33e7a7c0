// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter
{
    /// <summary>
    /// The place presented and its background (none: the grid's own); the stand-in presents only to show.
    /// </summary>
    public abstract class CellPresenterBase : ICellPresenter
    {
        protected CellPresenterBase(int column, int row)
        {
            Column = column;
            Row = row;
        }

        public int Column { get; }

        public int Row { get; }

        public CellState CellStatus => CellState.Normal;

        public Color? BackgroundColor { get; set; }
    }

    public class CellPresenterCellSimple : CellPresenterBase
    {
        private string _cellText = string.Empty;

        public CellPresenterCellSimple(int column, int row) : base(column, row)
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
    /// A column header; the grid does not show SortImage.
    /// </summary>
    public class CellPresenterColumnHeader : CellPresenterBase
    {
        public CellPresenterColumnHeader(int column) : base(column, -1)
        {
        }

        public string ColumnName { get; set; } = string.Empty;

        public uint ColumnID { get; set; }

        public string SortImage { get; set; }
    }

    /// <summary>
    /// A row header: its text is the row's number (from 1) unless the model says otherwise.
    /// </summary>
    public class CellPresenterRowHeader : CellPresenterBase
    {
        public CellPresenterRowHeader(int row) : base(-1, row)
        {
            RowText = (row + 1).ToString();
        }

        public string RowText { get; set; }

        public ulong RowID { get; set; }
    }

    public class CellPresenterGridHeader : CellPresenterBase
    {
        public CellPresenterGridHeader() : base(-1, -1)
        {
        }
    }
}
