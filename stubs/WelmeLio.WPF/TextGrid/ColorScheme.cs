// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Visuals
{
    /// <summary>
    /// The colours a grid is drawn in over its base colour (its background; the program passes a transparent one, so
    /// whatever is behind the grid shows through): text takes the system's colour, headers, lines and selection are
    /// see-through shades of the text and highlight colours.
    /// </summary>
    public class ColorScheme
    {
        public ColorScheme(Color baseColor)
        {
            Color text = SystemColors.WindowTextColor;
            Color highlight = SystemColors.HighlightColor;

            BackgroundColor = baseColor;
            ForegroundColor = text;
            HeaderForegroundColor = text;
            HeaderBackgroundColor = Color.FromArgb(0x18, text.R, text.G, text.B);
            GridLineColor = Color.FromArgb(0x40, text.R, text.G, text.B);
            SelectionColor = Color.FromArgb(0x60, highlight.R, highlight.G, highlight.B);
        }

        public Color BackgroundColor { get; }

        public Color ForegroundColor { get; }

        public Color HeaderBackgroundColor { get; }

        public Color HeaderForegroundColor { get; }

        public Color GridLineColor { get; }

        public Color SelectionColor { get; }
    }
}
