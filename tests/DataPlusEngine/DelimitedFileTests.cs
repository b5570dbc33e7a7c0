using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.FormatList;
using DataPlus.Engine.Macro;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Executor.Helper;
using DataPlus.Tests.DataPlusEngine.Support;
using WelmeLio.Core.Text.TextFile;
using Xunit;
using DataPlus.Tests.Support;

namespace DataPlus.Tests.DataPlusEngine
{
    [Collection(EngineCollection.Name)]
    public class DelimitedFileTests
    {
        private static List<List<string>> Read(ISource source, out string[] columns)
        {
            using (source)
            {
                columns = source.OpenSchema().Select(column => column.Name).ToArray();
                List<List<string>> rows = new List<List<string>>();
                for (SourceData row = new SourceData(); source.FetchRow(row); row = new SourceData())
                    rows.Add(row.Cells);
                return rows;
            }
        }

        [Fact]
        public void E1_FillWebApi_DelimitedFilesKeepTheirCellsWithOtherDelimiters()
        {
            using TempFolder temp = new TempFolder();
            string folder = temp.Path;
            string path = Path.Combine(folder, "new", "odd.txt");
            DefinitionExchange exchange = new OperationDefinition_FillRemote().Exchange;
            foreach (var rule in new DataPlus.Engine.Operation.Definition.Shared.DelimitersRule[] { exchange.DelimetersOutput, exchange.DelimitersSourceSource })
                (rule.FieldOpen, rule.FieldClose, rule.FieldSeparate, rule.EscapeCharacter) = ("[", "]", ";", "\\");
            exchange.DelimetersOutput.Encoding = TextFileEncoding.EncodingSupported.Unicode;
            exchange.DelimetersOutput.UseSourceEncoding = false;
            exchange.DelimitersSourceSource.Encoding = TextFileEncoding.EncodingSupported.Unicode;
            string[] cells = { "plain", "has;semi", "has]close [open", "line\nbreak", " padded", "back\\slash" };

            StageColumnCollection columns = new StageColumnCollection();
            StageTableHeadless table = new StageTableHeadless(columns);
            foreach (string name in new[] { "A", "B", "C", "D", "E", "F" })
                columns.Add(name, null);
            SourceData data = new SourceData();
            data.Cells.AddRange(cells);
            table.AddRow(data);
            ITarget target = DelimeterHelper.CreateTargetDescriptor(exchange.DelimetersOutput, path).CreateTarget(string.Empty, null, null);
            target.Open(columns);
            target.WriteRow(columns, table.Rows[0]);
            target.Close(columns);

            Assert.Equal("A;B;C;D;E;F\nplain;[has;semi];[has\\]close [open];[line\nbreak];[ padded];[back\\\\slash]\n", File.ReadAllText(path, System.Text.Encoding.Unicode));
            Dictionary<string, DataProfile> profiles = new Dictionary<string, DataProfile> { ["csv"] = new DataProfile { FieldSeparate = "," } };
            List<List<string>> rows = Read(DelimeterHelper.CreateSourceDescriptor(exchange.DelimitersSourceSource, path, extension => profiles.GetValueOrDefault(extension)).CreateSource(null), out string[] names);
            Assert.Equal("ABCDEF", string.Concat(names));
            Assert.Equal(cells, Assert.Single(rows));

            File.WriteAllText(path + ".csv", "title line\n\n" + "a,[b;c],\"" + new string('x', 1030) + "\"\n\nd,e\n");
            exchange.DelimitersSourceSource.LinesToSkip = 1;
            exchange.DelimitersSourceSource.FirstRowIsHeader = true;
            exchange.DelimitersSourceSource.Encoding = null;
            exchange.DelimitersSourceSource.MaxCellSize = 1;
            rows = Read(DelimeterHelper.CreateSourceDescriptor(exchange.DelimitersSourceSource, path + ".csv", extension => profiles.GetValueOrDefault(extension)).CreateSource(null), out names);
            Assert.Equal(new[] { "Column 1", "Column 2", "Column 3" }, names);
            Assert.Equal(new[] { "a", "[b;c]", "\"" + new string('x', 1023) }, rows[0]);
            Assert.Equal(new[] { "d", "e" }, rows[1]);

            ITarget failed = DelimeterHelper.CreateTargetDescriptor(exchange.DelimetersOutput, path).CreateTarget(string.Empty, null, null);
            failed.Open(columns);
            failed.Close(columns, false);
            Assert.False(File.Exists(path));
        }
    }
}
