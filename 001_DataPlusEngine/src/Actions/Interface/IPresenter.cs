/*
 * Operations that commands need from the grid view: row height mode, current and base font size,
 * column and row auto-sizing, and a full redraw.
 */
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;

namespace DataPlus.Engine.Actions.Interface
{
    public interface IPresenter
    {
        bool SetRowHeightMode( LineSizeMode lineSizeMode );

        LineSizeMode GetRowHeightMode();

        double GetBaseFontSizePoints();

        bool SetFontSizePoints( double newFontSize );

        double GetFontSizePoints();

        bool SetFontSize( double newFontSize );

        double GetFontSize();


        void AutoSizeColumns( bool allColumns );

        void AutoSizeRows();


        void RedrawAll();
    }
}
