// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Visuals
{
    /// <summary>
    /// A grid's colours: its base colour as background, the system's text colour, grid lines a see-through shade of it.
    /// </summary>
    public class ColorScheme
    {
        public ColorScheme(Color baseColor)
        {
            Color text = SystemColors.WindowTextColor;
            BackgroundColor = baseColor;
            ForegroundColor = text;
            GridLineColor = Color.FromArgb(0x40, text.R, text.G, text.B);
        }

        public Color BackgroundColor { get; }

        public Color ForegroundColor { get; }

        public Color GridLineColor { get; }
    }
}
