/*
 * Defines the routed UI commands for the preview grid: three zoom steps with Ctrl gestures, one
 * column-width fit and three row-height modes without gestures. All are created in the static
 * constructor, which runs before first use of any field. The main view model routes the zoom
 * commands to one action and the three row-height commands to another, so the command parameter
 * decides which step or mode applies.
 */
using DataApp.Shared.WPFGUI.Command.Model;

using System.Windows.Input;

namespace DataPlus.WPFGUI.Commands
{
    public static class GridViewCommands
    {
        public static RoutedUICommandEx ZoomIn;
        public static RoutedUICommandEx ZoomOut;
        public static RoutedUICommandEx ZoomReset;
        public static RoutedUICommandEx AutoSizeColumnWidth;
        public static RoutedUICommandEx AutoSizeRowHeightSingle;
        public static RoutedUICommandEx AutoSizeRowHeightMulti;
        public static RoutedUICommandEx AutoSizeRowHeightWrap;

        static GridViewCommands()
        {
            // Key.OemPlus is the main keyboard's plus key, not the numeric keypad's Add key, so
            // Ctrl with numpad plus does not trigger this gesture.
            ZoomIn = new RoutedUICommandEx("Zoom In", nameof(ZoomIn), typeof(GridViewCommands))
            {
                InputGestures = { new KeyGesture(Key.OemPlus, ModifierKeys.Control) },
                ImageResource = "zoom-in",
                HelpText = "Make the grid's text larger",
            };
            // Key.OemMinus is likewise the main keyboard's minus key, not the numpad Subtract key.
            ZoomOut = new RoutedUICommandEx("Zoom Out", nameof(ZoomOut), typeof(GridViewCommands))
            {
                InputGestures = { new KeyGesture(Key.OemMinus, ModifierKeys.Control) },
                ImageResource = "zoom-out",
                HelpText = "Make the grid's text smaller",
            };
            // Key.D0 is the zero in the top digit row; numpad zero is a different key.
            ZoomReset = new RoutedUICommandEx("Zoom Reset", nameof(ZoomReset), typeof(GridViewCommands))
            {
                InputGestures = { new KeyGesture(Key.D0, ModifierKeys.Control) },
                ImageResource = "zoom-reset",
                HelpText = "Show the grid's text at its normal size",
            };
            AutoSizeColumnWidth = new RoutedUICommandEx("Column Width", nameof(AutoSizeColumnWidth), typeof(GridViewCommands))
            {
                ImageResource = "table-column-width",
                HelpText = "Fit the columns to their text",
            };
            // The three row-height modes have no gesture and differ only in text, image and help.
            AutoSizeRowHeightSingle = new RoutedUICommandEx("Single Line", nameof(AutoSizeRowHeightSingle), typeof(GridViewCommands))
            {
                ImageResource = "table-row-single",
                HelpText = "Show one line of each cell",
            };
            AutoSizeRowHeightMulti = new RoutedUICommandEx("Multi Line", nameof(AutoSizeRowHeightMulti), typeof(GridViewCommands))
            {
                ImageResource = "table-row-multi",
                HelpText = "Show every line of each cell",
            };
            AutoSizeRowHeightWrap = new RoutedUICommandEx("Wrap", nameof(AutoSizeRowHeightWrap), typeof(GridViewCommands))
            {
                ImageResource = "table-row-wrap",
                HelpText = "Wrap the text of each cell",
            };
        }
    }
}
