// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System.Windows.Media;

namespace DataApp.Shared.WPFGUI.AppearanceManagement.Model
{
    /// <summary>
    /// The highlight colours of the data grids: see-through, so they tint light and dark backgrounds alike.
    /// HighlightColor marks the cells an operation fills, HighlightColorMuted the headers of the columns it adds or
    /// fills, HighlightColorChange the cells whose value it changed.
    /// </summary>
    public class GridSchemeHighlight
    {
        public Color HighlightColor { get; private set; }

        public Color HighlightColorMuted { get; private set; }

        public Color HighlightColorChange { get; private set; }

        /// <summary>
        /// the default scheme: blue for filled cells, a paler blue for their headers, amber for changed cells
        /// </summary>
        public static GridSchemeHighlight CreateSchema()
        {
            return new GridSchemeHighlight
            {
                HighlightColor = Color.FromArgb(0x38, 0x1E, 0x90, 0xFF),
                HighlightColorMuted = Color.FromArgb(0x20, 0x1E, 0x90, 0xFF),
                HighlightColorChange = Color.FromArgb(0x70, 0xFF, 0xB3, 0x00)
            };
        }
    }
}
