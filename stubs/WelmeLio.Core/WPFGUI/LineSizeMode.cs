// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant
{
    /// <summary>
    /// How tall the grid's rows are: one line, several lines, or wrapped text.
    /// </summary>
    public enum LineSizeMode
    {
        Single,
        Multi,
        Wrap
    }
}
