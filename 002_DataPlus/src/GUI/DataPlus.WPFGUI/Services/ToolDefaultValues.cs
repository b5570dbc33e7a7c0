using WelmeLio.Core.Text.Extensions;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataPlus.WPFGUI.Model;

public class ToolDefaultValues
{
    public EncodingSupported Encoding { get; set; } = EncodingSupported.Unicode;

    public LineBreak.Format CellSeparator { get; set; } = LineBreak.Format.CRLF;

    public LineBreak.Format LineSeparator { get; set; } = LineBreak.Format.CRLF;

    public bool AppendExtraLine { get; set; }

    public int MaxCellSize { get; set; } = 128;
}
