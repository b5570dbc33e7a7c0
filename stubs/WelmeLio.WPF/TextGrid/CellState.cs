// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant
{
    /// <summary>
    /// Why a cell is presented: to be shown, or only to be measured (the stand-in only shows).
    /// </summary>
    public enum CellState
    {
        Normal,
        Measurement
    }
}

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    public static class CellStateHelper
    {
        public static bool IsMeasurement(CellState status)
        {
            return status == CellState.Measurement;
        }
    }
}
