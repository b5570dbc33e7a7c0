// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid
{
    /// <summary>
    /// One row of a TextGrid as its DataGrid shows it: the cells and the header are presented by the grid's model the
    /// first time they are shown, and again after Invalidate.
    /// </summary>
    public class TextGridRow : INotifyPropertyChanged
    {
        private readonly TextGrid _owner;
        private TextGridCell[] _cells;
        private TextGridCell _header;
        private bool _shown;

        internal TextGridRow(TextGrid owner, int index)
        {
            _owner = owner;
            Index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; }

        public TextGridCell[] Cells
        {
            get
            {
                _shown = true;
                if (_cells == null)
                {
                    _cells = _owner.PresentCells(Index);
                }

                return _cells;
            }
        }

        public TextGridCell Header
        {
            get
            {
                _shown = true;
                if (_header == null)
                {
                    _header = _owner.PresentRowHeader(Index);
                }

                return _header;
            }
        }

        public double Height
        {
            get
            {
                _shown = true;
                return _owner.GetRowHeight(Index);
            }
        }

        /// <summary>
        /// drops what was presented; a row being shown is presented again
        /// </summary>
        internal void Invalidate()
        {
            _cells = null;
            _header = null;
            if (_shown)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
            }
        }
    }

    /// <summary>
    /// A presented cell or header: its text and background (null: the grid's own).
    /// </summary>
    public class TextGridCell
    {
        public TextGridCell(string text, Brush background)
        {
            Text = text;
            Background = background;
        }

        public string Text { get; }

        public Brush Background { get; }
    }

    /// <summary>
    /// A column of a TextGrid: a text block bound to the row's cell at the column's index, laid out for the row
    /// height mode the column was made for.
    /// </summary>
    internal class TextGridColumn : DataGridColumn
    {
        private readonly LineSizeMode _mode;

        public TextGridColumn(int index, LineSizeMode mode)
        {
            Index = index;
            _mode = mode;
            IsReadOnly = true;
            CanUserSort = false;
        }

        public int Index { get; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            TextBlock block = new TextBlock
            {
                Padding = new Thickness(TextGridModelSimple.CellPaddingWidth / 2, 1, TextGridModelSimple.CellPaddingWidth / 2, 1),
                TextWrapping = _mode == LineSizeMode.Wrap ? TextWrapping.Wrap : TextWrapping.NoWrap,
                TextTrimming = _mode == LineSizeMode.Single ? TextTrimming.CharacterEllipsis : TextTrimming.None
            };
            string path = "Cells[" + Index + "].";
            block.SetBinding(TextBlock.TextProperty, new Binding(path + nameof(TextGridCell.Text)));
            block.SetBinding(TextBlock.BackgroundProperty, new Binding(path + nameof(TextGridCell.Background)));
            return block;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
