// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Shared;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised
{
    /// <summary>
    /// The model behind a grid: derived models give the row and column counts and present the cells and headers,
    /// then the effects change them. It keeps the font size and row height mode, has its grid present it again
    /// through RefreshNeeded, and hears back which rows are visible.
    /// </summary>
    public class TextGridModelSimple
    {
        private const double PointsToUnits = 96.0 / 72.0;

        private double _fontSizePoints = 11;
        private LineSizeMode _rowHeightMode = LineSizeMode.Single;
        private bool _autoSizeColumns;
        private int? _topRowVisible;
        private int? _bottomRowVisible;

        public TextGridModelSimple()
        {
            foreach (PresentEffectCollection effects in new[] { GridHeaderEffects, ColumnHeaderEffects, RowHeaderEffects, CellEffects })
            {
                effects.Changed += (sender, e) => NotifyRefresh();
            }
        }

        public event EventHandler RefreshNeeded;

        #region Content

        public virtual int ColumnCount => 0;

        public virtual int RowCount => 0;

        public PresentEffectCollection GridHeaderEffects { get; } = new PresentEffectCollection();

        public PresentEffectCollection ColumnHeaderEffects { get; } = new PresentEffectCollection();

        public PresentEffectCollection RowHeaderEffects { get; } = new PresentEffectCollection();

        public PresentEffectCollection CellEffects { get; } = new PresentEffectCollection();

        public virtual void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }

        public virtual void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
        }

        public virtual void PresentRowHeader(CellPresenterRowHeader presenter)
        {
        }

        public virtual void PresentCell(CellPresenterCellSimple presenter)
        {
        }

        public CellPresenterColumnHeader FetchColumnHeader(int column) => Fetch(new CellPresenterColumnHeader(column), PresentColumnHeader, ColumnHeaderEffects);

        public CellPresenterRowHeader FetchRowHeader(int row) => Fetch(new CellPresenterRowHeader(row), PresentRowHeader, RowHeaderEffects);

        public CellPresenterCellSimple FetchCell(int column, int row) => Fetch(new CellPresenterCellSimple(column, row), PresentCell, CellEffects);

        public void NotifyRefresh() => RefreshNeeded?.Invoke(this, EventArgs.Empty);

        public void InvalidateAll() => NotifyRefresh();

        public int? GetTopRowVisible() => _topRowVisible;

        public int? GetBottomRowVisible() => _bottomRowVisible;

        internal void SetRowsVisible(int? topRow, int? bottomRow)
        {
            _topRowVisible = topRow;
            _bottomRowVisible = bottomRow;
        }

        private static T Fetch<T>(T presenter, Action<T> present, PresentEffectCollection effects) where T : ICellPresenter
        {
            present(presenter);
            effects.Apply(presenter);
            return presenter;
        }

        #endregion

        #region Layout

        public double GetFontSizePoints() => _fontSizePoints;

        public bool SetFontSizePoints(double newFontSize)
        {
            if (newFontSize == _fontSizePoints)
            {
                return false;
            }

            _fontSizePoints = newFontSize;
            NotifyRefresh();
            return true;
        }

        /// <summary>
        /// in device independent units (1/96 inch)
        /// </summary>
        public double GetFontSize() => _fontSizePoints * PointsToUnits;

        public bool SetFontSize(double newFontSize) => SetFontSizePoints(newFontSize / PointsToUnits);

        public LineSizeMode GetRowHeightMode() => _rowHeightMode;

        public bool SetRowHeightMode(LineSizeMode lineSizeMode)
        {
            if (lineSizeMode == _rowHeightMode)
            {
                return false;
            }

            _rowHeightMode = lineSizeMode;
            NotifyRefresh();
            return true;
        }

        /// <summary>
        /// with allColumns, the grid sizes every column to its cells again at the next refresh
        /// </summary>
        public void AutoSizeColumns(bool allColumns)
        {
            _autoSizeColumns |= allColumns;
            NotifyRefresh();
        }

        /// <summary>
        /// the grid sizes its rows to their cells when it presents them again
        /// </summary>
        public void AutoSizeRows() => NotifyRefresh();

        /// <summary>
        /// whether the grid is to size the columns to their shown cells again, once per ask
        /// </summary>
        internal bool TakeAutoSizeColumns()
        {
            bool asked = _autoSizeColumns;
            _autoSizeColumns = false;
            return asked;
        }

        #endregion
    }
}
