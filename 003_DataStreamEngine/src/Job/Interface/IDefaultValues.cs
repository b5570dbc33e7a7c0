/*
 * Read-only defaults for text output: encoding, cell and line separators, a flag for appending an
 * extra line, and a maximum cell size.
 */
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IDefaultValues
	{
		TextFileEncoding.EncodingSupported Encoding { get; }
		LineBreak.Format CellSeparator { get; }
		LineBreak.Format LineSeparator { get; }
		bool AppendExtraLine { get; }
		int MaxCellSize { get; }
	}
}
