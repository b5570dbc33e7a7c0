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
    /// column widths), tells its grids to refresh through RefreshNeeded, and hears back from them which rows are
    /// visible. Sizes are in device independent units (1/96 inch); texts are measured with a plain per-character
    /// estimate.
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
        /// the corner above the row headers: the grid shows nothing there
        /// </summary>
        public virtual void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }

        /// <summary>
        /// a column header keeps the empty name it starts with unless a derived model gives one
        /// </summary>
        public virtual void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
        }

        /// <summary>
        /// a row header keeps the row's number it starts with unless a derived model gives a text
        /// </summary>
        public virtual void PresentRowHeader(CellPresenterRowHeader presenter)
        {
        }

        /// <summary>
        /// a cell keeps the empty text it starts with unless a derived model gives one
        /// </summary>
        public virtual void PresentCell(CellPresenterCellSimple presenter)
        {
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
        /// the data changed: the grids present everything again
        /// </summary>
        public void NotifyRefresh()
        {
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
        /// sets the font size in points (kept between 4 and 72); column widths scale with it; true when the size changed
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
        /// (up to 20); rows of the last two are as tall as their cells; true when the mode changed
        /// </summary>
        public bool SetRowHeightMode(LineSizeMode lineSizeMode)
        {
            if (lineSizeMode == _rowHeightMode)
            {
                return false;
            }

            _rowHeightMode = lineSizeMode;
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
        /// one line in Single mode; otherwise NaN (the grid sizes the row to its content, up to GetRowHeightMax)
        /// </summary>
        public double GetRowHeight(int row)
        {
            return _rowHeightMode == LineSizeMode.Single ? GetLineHeight() + CellPaddingHeight : double.NaN;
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
        /// rows are sized by the grid to their cells (see GetRowHeight): the grids present them again
        /// </summary>
        public void AutoSizeRows()
        {
            RaiseRefreshNeeded();
        }

        private double GetCharWidth()
        {
            return GetFontSize() * CharWidthFactor;
        }

        /// <summary>
        /// the rows AutoSizeColumns measures: from the top visible row, as many as are visible but at least 50 and at
        /// most 200, moved up when they would pass the last row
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

        private static string[] SplitLines(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Split('\n', '\r');
        }

        #endregion
    }
}
