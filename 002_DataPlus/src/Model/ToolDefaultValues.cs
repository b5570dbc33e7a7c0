/*
 * Holds text-file settings as settable properties: encoding, cell and line separator formats, an
 * extra-line flag and a maximum cell size.
 */
using WelmeLio.Core.Text.Extensions;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataPlus.WPFGUI.Model;

public class ToolDefaultValues
{
    public EncodingSupported Encoding { get; set; }

    public LineBreak.Format CellSeparator { get; set; }

    public LineBreak.Format LineSeparator { get; set; }

    public bool AppendExtraLine { get; set; }

    public int MaxCellSize { get; set; }
}
