// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface
{
    /// <summary>
    /// What the grid shows in a cell or header, filled in by the model and its effects; headers have -1 for the
    /// index they lack.
    /// </summary>
    public interface ICellPresenter
    {
        int Column { get; }

        int Row { get; }
    }

    /// <summary>
    /// A change made to what the model presented, e.g. a highlight or an overlaid text.
    /// </summary>
    public interface ICellPresentEffect
    {
        void Apply(ICellPresenter cellPresenter);
    }
}
