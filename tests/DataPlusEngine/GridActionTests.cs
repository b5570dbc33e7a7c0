/*
 * Drives the zoom, auto-size and line-height commands against a stub presenter. The stub stores
 * font size and row-height mode and records each layout call by name. This lets the test check
 * zoom limits, reset behaviour and the exact calls each command makes.
 */
using System.Collections.Generic;
using DataPlus.Engine.Actions.Constant;
using DataPlus.Engine.Actions.Direct;
using DataPlus.Engine.Actions.Interface;
using DataPlus.Engine.Actions.Shared.Model;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    public class GridActionTests
    {
        /// <summary>
        /// Stub presenter with a base and starting font size of 10 and Multi row height. Its
        /// setters always store the value, and its layout methods only append their names to Calls.
        /// </summary>
        private class Presenter : IPresenter
        {
            public double FontSize { get; private set; } = 10;

            public LineSizeMode RowHeightMode { get; private set; } = LineSizeMode.Multi;

            public List<string> Calls { get; } = new List<string>();

            /// <summary>
            /// The assignment's result equals its argument, so this returns true for every mode.
            /// </summary>
            public bool SetRowHeightMode(LineSizeMode lineSizeMode) => (RowHeightMode = lineSizeMode) == lineSizeMode;

            public LineSizeMode GetRowHeightMode() => RowHeightMode;

            public double GetBaseFontSizePoints() => 10;

            /// <summary>
            /// Returns true for any positive size, so a refused zoom step must come from the
            /// command itself.
            /// </summary>
            public bool SetFontSizePoints(double newFontSize) => (FontSize = newFontSize) > 0;

            public double GetFontSizePoints() => FontSize;

            public bool SetFontSize(double newFontSize) => SetFontSizePoints(newFontSize);

            public double GetFontSize() => FontSize;

            public void AutoSizeColumns(bool allColumns) => Calls.Add("AutoSizeColumns " + allColumns);

            public void AutoSizeRows() => Calls.Add("AutoSizeRows");

            public void RedrawAll() => Calls.Add("RedrawAll");
        }

        [Fact]
        public void E7_GridActions_ZoomWithinLimitsAutoSizeAndSetRowHeight()
        {
            Presenter presenter = new Presenter();
            ActionContext context = new ActionContext(presenter);
            CmdActionZoom zoom = new CmdActionZoom();

            // At the base size of 10 there is nothing to reset, so Reset is expected to be
            // unavailable.
            Assert.False(CmdActionZoom.CanExecute(context, ZoomDirection.Reset));
            int steps = 0;
            // Counts successful zoom-in steps until Execute returns false. The test expects 10 of
            // them, taking the size from 10 to 20.
            while (zoom.Execute(context, ZoomDirection.In))
                steps++;
            Assert.Equal(10, steps);
            Assert.Equal(20, presenter.FontSize);
            // A parameter that is not a ZoomDirection is expected to still succeed and set the
            // size back to the base of 10.
            Assert.True(zoom.Execute(context, "not a direction"));
            Assert.Equal(10, presenter.FontSize);
            for (steps = 0; zoom.Execute(context, ZoomDirection.Out); steps++)
            {
            }
            // Six steps out take the size from 10 down to 4, where zooming out stops.
            Assert.Equal(6, steps);
            Assert.Equal(4, presenter.FontSize);
            Assert.True(zoom.Execute(context, ZoomDirection.Reset));
            Assert.Equal(10, presenter.FontSize);
            // 18 matches the successful executions: 10 in, 1 with the odd parameter, 6 out and 1
            // reset.
            Assert.Equal(18, presenter.Calls.Count);

            presenter.Calls.Clear();
            Assert.True(CmdActionAutoSizeColumnWidth.CanExecute(context, null));
            Assert.True(new CmdActionAutoSizeColumnWidth().Execute(context, null));
            // Auto-sizing asks the presenter to size all columns, then redraw, in that order.
            Assert.Equal(new[] { "AutoSizeColumns True", "RedrawAll" }, presenter.Calls);

            CmdActionSetLineHeightMode lineHeight = new CmdActionSetLineHeightMode();
            Assert.True(lineHeight.Execute(context, LineSizeMode.Wrap));
            Assert.Equal(LineSizeMode.Wrap, presenter.GetRowHeightMode());
            // A null parameter is expected to fall back to Single row height.
            Assert.True(lineHeight.Execute(context, null));
            Assert.Equal(LineSizeMode.Single, presenter.GetRowHeightMode());
        }
    }
}
