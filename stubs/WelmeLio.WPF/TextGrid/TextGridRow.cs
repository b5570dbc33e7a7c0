// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.ComponentModel;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid
{
    /// <summary>
    /// A row of a TextGrid: the model presents its cells and header when first shown, and again after Invalidate.
    /// </summary>
    public class TextGridRow : INotifyPropertyChanged
    {
        private readonly TextGridModelSimple _model;
        private TextGridCell[] _cells;
        private string _header;

        internal TextGridRow(TextGridModelSimple model, int index)
        {
            _model = model;
            Index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; }

        public TextGridCell[] Cells
        {
            get
            {
                if (_cells == null)
                {
                    _cells = new TextGridCell[_model.ColumnCount];
                    for (int column = 0; column < _cells.Length; column++)
                    {
                        CellPresenterCellSimple presenter = _model.FetchCell(column, Index);
                        _cells[column] = new TextGridCell(presenter.CellText, presenter.BackgroundColor);
                    }
                }

                return _cells;
            }
        }

        public string Header => _header ?? (_header = _model.FetchRowHeader(Index).RowText);

        internal void Invalidate()
        {
            _cells = null;
            _header = null;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// A presented cell: its text and background (null: the grid's own).
    /// </summary>
    public class TextGridCell
    {
        public TextGridCell(string text, Color? background)
        {
            Text = text;
            Background = background.HasValue ? new SolidColorBrush(background.Value) : null;
        }

        public string Text { get; }

        public Brush Background { get; }
    }
}
