/*
 * Reads the first lines of a text file for preview, as an async action driven through a Monitor.
 * Execute picks the encoding, either detected from the file or taken from the parameters. It then
 * reads the file row by row and joins the first field of up to RowCount rows, one per line, into
 * FileText, returning the encoding used alongside it.
 */
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.TableReader.TabularParser;
using WelmeLio.Core.TextTable.TableReader.TabularParser.Direct;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace DataStream.Engine.Actions.Preview
{
	[ExcludeFromCodeCoverage]
	public class LoadBufferFileParams
	{
		public string FileName { get; set; }
		public TextFileEncoding.EncodingSupported FileEncoding { get; set; }
		public bool DetectEncoding { get; set; }
		public int RowCount { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class LoadBufferFileResult
	{
		public string FileText { get; set; }
		public TextFileEncoding.EncodingSupported FileEncoding { get; set; }
	}
	[ExcludeFromCodeCoverage]
	public class LoadBufferFileAction : IAsynAction<LoadBufferFileParams, LoadBufferFileResult>
	{
		// *******************************************************
		public void Initialise(Monitor<LoadBufferFileParams, LoadBufferFileResult> monitor)
		{
		}
		public void Execute(Monitor<LoadBufferFileParams, LoadBufferFileResult> monitor)
		{
			StringBuilder strFileText = new StringBuilder();

			monitor.SetMessageTemplate("Processing");

			monitor.Result = new LoadBufferFileResult();
			// A missing file leaves FileText empty and FileEncoding at the enum's default value.
			if (File.Exists(monitor.Parameter.FileName))
			{
				if (monitor.Parameter.DetectEncoding)
				{
					monitor.Result.FileEncoding = TextFileEncoding.DetectFileEncoding(monitor.Parameter.FileName, TextFileEncoding.EncodingSupported.Default);
				}
				else
				{
					monitor.Result.FileEncoding = monitor.Parameter.FileEncoding;
				}
				Encoding enc = TextFileEncoding.CreateEncoding(monitor.Result.FileEncoding, true);
				// detectEncodingFromByteOrderMarks is false, so the encoding chosen above is used
				// as given.
				using (TextReader txt = new StreamReader(monitor.Parameter.FileName, enc, false, 65536))
				{
					using (TextDataReader rdr = new TextDataReader(txt, new CellParserLine(), false))
					{
						for (int n = 0; rdr.Read(); n++)
						{
							// Stops at row RowCount: with RowCount 3 and a 5-line file, rows 0 to
							// 2 are kept and reading breaks at row 3; RowCount 0 or less keeps
							// nothing.
							if (n < monitor.Parameter.RowCount)
							{
								if (rdr.FieldCount > 0)
								{
									strFileText.AppendLine(rdr[0]);
								}
								else
								{
									strFileText.AppendLine();
								}
							}
							else
							{
								break;
							}
						}
					}
				}
			}
			monitor.Result.FileText = strFileText.ToString();

			monitor.SetMessageTemplate("Processed");
		}
		public void Abandon()
		{
		}
		// *******************************************************
	}
}
