// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// What the grid is about to show in one place (a cell or a header), filled in by the grid's model and its effects.
    /// Headers have -1 for the index they lack (a column header's row, a row header's column).
    /// </summary>
    public interface ICellPresenter
    {
        int Column { get; }

        int Row { get; }
    }

    /// <summary>
    /// A change made to what the grid shows after the model presented it, e.g. a highlight or an overlaid text.
    /// </summary>
    public interface ICellPresentEffect
    {
        void Apply(ICellPresenter cellPresenter);
    }
}
