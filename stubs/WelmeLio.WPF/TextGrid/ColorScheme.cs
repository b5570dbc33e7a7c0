// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Windows;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Visuals
{
    /// <summary>
    /// The colours a grid is drawn in, all made from one base colour (its background). A transparent base lets
    /// whatever is behind the grid show through: text takes the system's colour, headers, lines and selection are
    /// see-through shades of it.
    /// </summary>
    public class ColorScheme
    {
        public ColorScheme(Color baseColor)
        {
            BaseColor = baseColor;
            BackgroundColor = baseColor;

            if (baseColor.A == 0)
            {
                Color text = SystemColors.WindowTextColor;
                ForegroundColor = text;
                HeaderForegroundColor = text;
                HeaderBackgroundColor = Color.FromArgb(0x18, text.R, text.G, text.B);
                GridLineColor = Color.FromArgb(0x40, text.R, text.G, text.B);
                Color highlight = SystemColors.HighlightColor;
                SelectionColor = Color.FromArgb(0x60, highlight.R, highlight.G, highlight.B);
            }
            else
            {
                Color opaque = Color.FromRgb(baseColor.R, baseColor.G, baseColor.B);
                ForegroundColor = IsLight(opaque) ? Colors.Black : Colors.White;
                HeaderForegroundColor = ForegroundColor;
                HeaderBackgroundColor = Blend(opaque, ForegroundColor, 0.08);
                GridLineColor = Blend(opaque, ForegroundColor, 0.2);
                SelectionColor = Blend(opaque, SystemColors.HighlightColor, 0.4);
            }
        }

        public Color BaseColor { get; }

        public Color BackgroundColor { get; }

        public Color ForegroundColor { get; }

        public Color HeaderBackgroundColor { get; }

        public Color HeaderForegroundColor { get; }

        public Color GridLineColor { get; }

        public Color SelectionColor { get; }

        private static bool IsLight(Color color)
        {
            return (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255 > 0.5;
        }

        /// <summary>
        /// the colour that far (0 to 1) from one colour to the other
        /// </summary>
        private static Color Blend(Color from, Color to, double amount)
        {
            return Color.FromRgb(Mix(from.R, to.R, amount), Mix(from.G, to.G, amount), Mix(from.B, to.B, amount));
        }

        private static byte Mix(byte from, byte to, double amount)
        {
            return (byte)Math.Round(from + (to - from) * amount);
        }
    }
}
