// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised
{
    /// <summary>
    /// The model behind a grid: derived models say how many rows and columns there are and present each cell and
    /// header; the effects then change what was presented. The model keeps the layout (font size, row height mode,
    /// column widths, measured row heights), tells its grids to refresh through RefreshNeeded, and hears back from
    /// them which rows are visible. Sizes are in device independent units (1/96 inch); texts are measured with a
    /// plain per-character estimate.
    /// </summary>
    public class TextGridModelSimple
    {
        #region Constants

        internal const double CellPaddingWidth = 8;
        internal const double CellPaddingHeight = 4;

        private const double PointsToUnits = 96.0 / 72.0;
        private const double CharWidthFactor = 0.6;
        private const double LineHeightFactor = 1.33;
        private const double FontSizePointsDefault = 11;
        private const double FontSizePointsMin = 4;
        private const double FontSizePointsMax = 72;
        private const int ColumnWidthCharsDefault = 10;
        private const double ColumnWidthMin = 24;
        private const double ColumnWidthMax = 480;
        private const double ColumnWidthMaxWrap = 240;
        private const int MeasureRows = 50;
        private const int MeasureRowsMax = 200;
        private const int LinesMaxMulti = 10;
        private const int LinesMaxWrap = 20;

        #endregion

        #region Fields

        private readonly PresentEffectCollection _gridHeaderEffects = new PresentEffectCollection();
        private readonly PresentEffectCollection _columnHeaderEffects = new PresentEffectCollection();
        private readonly PresentEffectCollection _rowHeaderEffects = new PresentEffectCollection();
        private readonly PresentEffectCollection _cellEffects = new PresentEffectCollection();
        private readonly Dictionary<int, double> _columnWidths = new Dictionary<int, double>();
        private readonly Dictionary<int, double> _rowHeights = new Dictionary<int, double>();
        private double _fontSizePoints = FontSizePointsDefault;
        private LineSizeMode _rowHeightMode = LineSizeMode.Single;
        private int? _topRowVisible;
        private int? _bottomRowVisible;

        #endregion

        public TextGridModelSimple()
        {
            _gridHeaderEffects.Changed += Effects_Changed;
            _columnHeaderEffects.Changed += Effects_Changed;
            _rowHeaderEffects.Changed += Effects_Changed;
            _cellEffects.Changed += Effects_Changed;
        }

        /// <summary>
        /// raised when the grids showing this model should present it again
        /// </summary>
        public event EventHandler RefreshNeeded;

        #region Content

        public virtual int ColumnCount => 0;

        public virtual int RowCount => 0;

        public PresentEffectCollection GridHeaderEffects => _gridHeaderEffects;

        public PresentEffectCollection ColumnHeaderEffects => _columnHeaderEffects;

        public PresentEffectCollection RowHeaderEffects => _rowHeaderEffects;

        public PresentEffectCollection CellEffects => _cellEffects;

        /// <summary>
        /// the corner shows no text unless a derived model gives one
        /// </summary>
        public virtual void PresentGridHeader(CellPresenterGridHeader presenter)
        {
            presenter.HeaderText = string.Empty;
        }

        /// <summary>
        /// names the column by letters: A to Z, then AA, AB...
        /// </summary>
        public virtual void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            string name = string.Empty;
            int number = presenter.Column + 1;
            while (number > 0)
            {
                int letter = (number - 1) % 26;
                name = (char)('A' + letter) + name;
                number = (number - 1) / 26;
            }

            presenter.ColumnName = name;
        }

        /// <summary>
        /// numbers the row, counted from 1
        /// </summary>
        public virtual void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            presenter.RowText = (presenter.Row + 1).ToString();
        }

        /// <summary>
        /// a model with no data shows empty cells
        /// </summary>
        public virtual void PresentCell(CellPresenterCellSimple presenter)
        {
            presenter.CellText = string.Empty;
        }

        /// <summary>
        /// the corner as presented, after the grid header effects
        /// </summary>
        public CellPresenterGridHeader FetchGridHeader(CellState cellStatus)
        {
            CellPresenterGridHeader presenter = new CellPresenterGridHeader(cellStatus);
            PresentGridHeader(presenter);
            _gridHeaderEffects.Apply(presenter);
            return presenter;
        }

        /// <summary>
        /// a column header as presented, after the column header effects
        /// </summary>
        public CellPresenterColumnHeader FetchColumnHeader(int column, CellState cellStatus)
        {
            CellPresenterColumnHeader presenter = new CellPresenterColumnHeader(column, cellStatus);
            PresentColumnHeader(presenter);
            _columnHeaderEffects.Apply(presenter);
            return presenter;
        }

        /// <summary>
        /// a row header as presented, after the row header effects
        /// </summary>
        public CellPresenterRowHeader FetchRowHeader(int row, CellState cellStatus)
        {
            CellPresenterRowHeader presenter = new CellPresenterRowHeader(row, cellStatus);
            PresentRowHeader(presenter);
            _rowHeaderEffects.Apply(presenter);
            return presenter;
        }

        /// <summary>
        /// a cell as presented, after the cell effects
        /// </summary>
        public CellPresenterCellSimple FetchCell(int column, int row, CellState cellStatus)
        {
            CellPresenterCellSimple presenter = new CellPresenterCellSimple(column, row, cellStatus);
            PresentCell(presenter);
            _cellEffects.Apply(presenter);
            return presenter;
        }

        #endregion

        #region Refresh

        /// <summary>
        /// the data changed: row heights measured before are dropped and the grids present everything again
        /// </summary>
        public void NotifyRefresh()
        {
            _rowHeights.Clear();
            RaiseRefreshNeeded();
        }

        /// <summary>
        /// the grids present everything again (e.g. after an effect changed what it shows)
        /// </summary>
        public void InvalidateAll()
        {
            RaiseRefreshNeeded();
        }

        private void RaiseRefreshNeeded()
        {
            RefreshNeeded?.Invoke(this, EventArgs.Empty);
        }

        private void Effects_Changed(object sender, EventArgs e)
        {
            RaiseRefreshNeeded();
        }

        #endregion

        #region Visible rows

        public int? GetTopRowVisible()
        {
            return _topRowVisible;
        }

        public int? GetBottomRowVisible()
        {
            return _bottomRowVisible;
        }

        /// <summary>
        /// the grid reports the first and last rows it shows (null: none, or not known yet)
        /// </summary>
        public void SetRowsVisible(int? topRow, int? bottomRow)
        {
            _topRowVisible = topRow;
            _bottomRowVisible = bottomRow;
        }

        #endregion

        #region Font size and row height mode

        public double GetFontSizePoints()
        {
            return _fontSizePoints;
        }

        /// <summary>
        /// sets the font size in points (kept between 4 and 72); column widths scale with it, row heights are measured
        /// again; true when the size changed
        /// </summary>
        public bool SetFontSizePoints(double newFontSize)
        {
            double points = Math.Max(FontSizePointsMin, Math.Min(FontSizePointsMax, newFontSize));
            if (points == _fontSizePoints)
            {
                return false;
            }

            double scale = points / _fontSizePoints;
            foreach (int column in _columnWidths.Keys.ToList())
            {
                _columnWidths[column] = Math.Max(ColumnWidthMin, Math.Min(ColumnWidthMax, _columnWidths[column] * scale));
            }

            _fontSizePoints = points;
            _rowHeights.Clear();
            RaiseRefreshNeeded();
            return true;
        }

        /// <summary>
        /// the font size in device independent units
        /// </summary>
        public double GetFontSize()
        {
            return _fontSizePoints * PointsToUnits;
        }

        public bool SetFontSize(double newFontSize)
        {
            return SetFontSizePoints(newFontSize / PointsToUnits);
        }

        public LineSizeMode GetRowHeightMode()
        {
            return _rowHeightMode;
        }

        /// <summary>
        /// Single: one line per row; Multi: every line of a cell (up to 10); Wrap: lines wrapped to the column width
        /// (up to 20); true when the mode changed
        /// </summary>
        public bool SetRowHeightMode(LineSizeMode lineSizeMode)
        {
            if (lineSizeMode == _rowHeightMode)
            {
                return false;
            }

            _rowHeightMode = lineSizeMode;
            _rowHeights.Clear();
            RaiseRefreshNeeded();
            return true;
        }

        #endregion

        #region Layout

        public double GetLineHeight()
        {
            return GetFontSize() * LineHeightFactor;
        }

        /// <summary>
        /// the measured or default width of the column; narrower in Wrap mode, where long texts wrap
        /// </summary>
        public double GetColumnWidth(int column)
        {
            double width;
            if (!_columnWidths.TryGetValue(column, out width))
            {
                width = ColumnWidthCharsDefault * GetCharWidth() + CellPaddingWidth;
            }

            if (_rowHeightMode == LineSizeMode.Wrap)
            {
                width = Math.Min(width, ColumnWidthMaxWrap);
            }

            return width;
        }

        /// <summary>
        /// one line in Single mode; otherwise the height AutoSizeRows measured, or NaN (the grid sizes the row to its
        /// content)
        /// </summary>
        public double GetRowHeight(int row)
        {
            if (_rowHeightMode == LineSizeMode.Single)
            {
                return GetLineHeight() + CellPaddingHeight;
            }

            double height;
            return _rowHeights.TryGetValue(row, out height) ? height : double.NaN;
        }

        /// <summary>
        /// the tallest a row may grow in the current mode
        /// </summary>
        public double GetRowHeightMax()
        {
            int lines = 1;
            if (_rowHeightMode == LineSizeMode.Multi)
            {
                lines = LinesMaxMulti;
            }
            else if (_rowHeightMode == LineSizeMode.Wrap)
            {
                lines = LinesMaxWrap;
            }

            return lines * GetLineHeight() + CellPaddingHeight;
        }

        /// <summary>
        /// wide enough for the header of the last row (measured as presented)
        /// </summary>
        public double GetRowHeaderWidth()
        {
            int rowCount = RowCount;
            string text = rowCount > 0 ? FetchRowHeader(rowCount - 1, CellState.Measurement).RowText : string.Empty;
            return Math.Max(3, MeasureLineChars(text, false)) * GetCharWidth() + CellPaddingWidth;
        }

        /// <summary>
        /// sets the widths of the columns from their presented header and cell texts, over the visible rows (or the
        /// first rows); allColumns false sizes only the columns that have no width yet
        /// </summary>
        public void AutoSizeColumns(bool allColumns)
        {
            int columnCount = ColumnCount;
            int firstRow;
            int lastRow;
            GetMeasureRows(out firstRow, out lastRow);

            foreach (int column in _columnWidths.Keys.Where(key => key >= columnCount).ToList())
            {
                _columnWidths.Remove(column);
            }

            double charWidth = GetCharWidth();
            bool firstLineOnly = _rowHeightMode == LineSizeMode.Single;
            for (int column = 0; column < columnCount; column++)
            {
                if (!allColumns && _columnWidths.ContainsKey(column))
                {
                    continue;
                }

                CellPresenterColumnHeader header = FetchColumnHeader(column, CellState.Measurement);
                double width = MeasureLineChars(header.ColumnName, false) * charWidth;
                if (!string.IsNullOrEmpty(header.SortImage))
                {
                    width += GetLineHeight();
                }

                for (int row = firstRow; row <= lastRow; row++)
                {
                    CellPresenterCellSimple cell = FetchCell(column, row, CellState.Measurement);
                    width = Math.Max(width, MeasureLineChars(cell.CellText, firstLineOnly) * charWidth);
                }

                _columnWidths[column] = Math.Max(ColumnWidthMin, Math.Min(ColumnWidthMax, width + CellPaddingWidth));
            }

            RaiseRefreshNeeded();
        }

        /// <summary>
        /// measures the heights of the visible rows (or the first rows) from their presented cell texts: in Multi
        /// mode by their lines, in Wrap mode by their lines wrapped to the column widths; Single mode rows are one line
        /// </summary>
        public void AutoSizeRows()
        {
            _rowHeights.Clear();
            if (_rowHeightMode != LineSizeMode.Single)
            {
                int columnCount = ColumnCount;
                int firstRow;
                int lastRow;
                GetMeasureRows(out firstRow, out lastRow);
                double lineHeight = GetLineHeight();

                for (int row = firstRow; row <= lastRow; row++)
                {
                    int lines = 1;
                    for (int column = 0; column < columnCount; column++)
                    {
                        CellPresenterCellSimple cell = FetchCell(column, row, CellState.Measurement);
                        lines = Math.Max(lines, CountLines(cell.CellText, column));
                    }

                    _rowHeights[row] = lines * lineHeight + CellPaddingHeight;
                }
            }

            RaiseRefreshNeeded();
        }

        private double GetCharWidth()
        {
            return GetFontSize() * CharWidthFactor;
        }

        /// <summary>
        /// the rows auto sizing measures: from the top visible row, as many as are visible but at least 50 and at most
        /// 200, moved up when they would pass the last row
        /// </summary>
        private void GetMeasureRows(out int firstRow, out int lastRow)
        {
            int top = _topRowVisible ?? 0;
            int visible = (_bottomRowVisible ?? top) - top + 1;
            int count = Math.Min(MeasureRowsMax, Math.Max(MeasureRows, visible));
            lastRow = Math.Min(RowCount, top + count) - 1;
            firstRow = Math.Max(0, lastRow - count + 1);
        }

        /// <summary>
        /// the length of the longest line (or of the first line only)
        /// </summary>
        private static int MeasureLineChars(string text, bool firstLineOnly)
        {
            int longest = 0;
            foreach (string line in SplitLines(text))
            {
                longest = Math.Max(longest, line.Length);
                if (firstLineOnly)
                {
                    break;
                }
            }

            return longest;
        }

        private int CountLines(string text, int column)
        {
            string[] lines = SplitLines(text);
            if (_rowHeightMode != LineSizeMode.Wrap)
            {
                return Math.Min(LinesMaxMulti, lines.Length);
            }

            double charsPerLine = Math.Max(1, Math.Floor((GetColumnWidth(column) - CellPaddingWidth) / GetCharWidth()));
            int count = 0;
            foreach (string line in lines)
            {
                count += Math.Max(1, (int)Math.Ceiling(line.Length / charsPerLine));
            }

            return Math.Min(LinesMaxWrap, count);
        }

        private static string[] SplitLines(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Split('\n', '\r');
        }

        #endregion
    }
}
