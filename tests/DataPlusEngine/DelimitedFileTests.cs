/*
 * Reads a source file through the CSV source that DelimeterHelper builds from a source rule and a
 * profile lookup keyed by file extension. The test expects a .csv file to be read with its
 * extension's profile. A file whose extension has no profile is read with the rule's own
 * separator, and both use the rule's custom code page.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataPlus.Engine.Macro;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Tests.Support;
using WelmeLio.Core.Text.TextFile;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    public class DelimitedFileTests
    {
        /// <summary>
        /// the file's header and rows, read through the source rule's CSV source with a profile for .csv files
        /// </summary>
        private static string Read(DelimitersRuleSource rule, string path)
        {
            // The lookup gets the extension without its dot. Returning null for any other
            // extension leaves the rule's own settings in force.
            Func<string, DataProfile> profiles = extension => extension == "csv" ? new DataProfile { FirstRowHeader = true, FieldSeparate = ";" } : null;
            using (ISource source = DelimeterHelper.CreateSourceDescriptor(rule, path, profiles).CreateSource(null))
            {
                StringBuilder text = new StringBuilder(string.Join(",", source.OpenSchema().Select(column => column.Name)));
                // Each row is read into a fresh SourceData until FetchRow returns false. Cells are
                // joined with commas, so both files give the same text.
                for (SourceData row = new SourceData(); source.FetchRow(row); row = new SourceData())
                    text.Append('\n').Append(string.Join(",", row.Cells));
                return text.ToString();
            }
        }

        [Fact]
        public void E1_FillWebApi_SourceFileReadByItsExtensionsProfileOrTheRulesInTheirCodePage()
        {
            using (TempFolder folder = new TempFolder())
            {
                DelimitersRuleSource rule = new OperationDefinition_FillRemote().Exchange.DelimitersSourceSource;
                rule.FieldSeparate = "|";
                // A custom encoding is named by EncodingSpecific. It must be honoured for "ü" to
                // read back correctly, since both files are written as single-byte code page 1252.
                rule.Encoding = TextFileEncoding.EncodingSupported.Custom;
                rule.EncodingSpecific = "windows-1252";
                // Getting the provider's encoding directly does not require registering the
                // provider first.
                Encoding codePage = CodePagesEncodingProvider.Instance.GetEncoding(1252);
                File.WriteAllText(Path.Combine(folder.Path, "profiled.csv"), "Id;City\n1;Zürich\n", codePage);
                File.WriteAllText(Path.Combine(folder.Path, "plain.txt"), "Id|City\n1|Zürich\n", codePage);

                // The .csv file uses ';' from its profile and the .txt file uses '|' from the
                // rule, yet both must give the same header and row.
                Assert.Equal("Id,City\n1,Zürich", Read(rule, Path.Combine(folder.Path, "profiled.csv")));
                Assert.Equal("Id,City\n1,Zürich", Read(rule, Path.Combine(folder.Path, "plain.txt")));
            }
        }
    }
}
