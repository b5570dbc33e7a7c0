// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant
{
    /// <summary>
    /// Why a cell is presented: to be shown, or only to be measured (auto sizing).
    /// </summary>
    public enum CellState
    {
        Normal,
        Measurement
    }
}

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper
{
    /// <summary>
    /// Tests on the state a cell is presented in.
    /// </summary>
    public static class CellStateHelper
    {
        /// <summary>
        /// true when the cell is presented only to measure its text
        /// </summary>
        public static bool IsMeasurement(CellState status)
        {
            return status == CellState.Measurement;
        }
    }
}
