using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Events;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    [Collection(EngineCollection.Name)]
    public class DefinitionTests
    {
        [Fact]
        public void E6_Definitions_ChangesReachTheRootAndExecuteRulesFollow()
        {
            using (TempFolder temp = new TempFolder())
            {
                string source = Path.Combine(temp.Path, "in.csv");
                File.WriteAllText(source, "Id,Name\nr1,\n");
                OperationDefinition_FillRemote definition = EngineHost.Define(source, source, new[] { "Id" });
                List<string> changes = new List<string>();
                definition.OperationChange += (sender, args) => changes.Add(args.Action + " " + (args.PropertyName ?? args.Item?.GetType().Name) + (args.Container == null ? "" : " in " + args.Container.GetType().Name));

                Assert.False(definition.IsExecutable);
                definition.Exchange.FileNameOutput = Path.Combine(temp.Path, "out.csv");
                Assert.True(definition.IsExecutable);
                definition.RequestVerb = "";
                Assert.False(definition.IsExecutable);
                definition.RequestVerb = "GET";
                definition.RequestHeaders.Add(new RequestHeader());
                definition.RequestHeaders[0].HeaderName = "Accept";
                definition.ResultMap.Add("a");
                definition.ResultMap.Add("b");
                definition.ResultMap[1].ColumnName = "Name";
                definition.ResultMap.MoveItem(1, -1);
                definition.ResultMap.Remove("a");
                definition.Exchange.DelimitersSourceSource.LinesToSkip = 500;
                definition.Exchange.FileNameSource = Path.Combine(temp.Path, "missing.csv");

                Assert.Equal(new[]
                {
                    "Changing FileNameOutput", "Changed FileNameOutput", "Changing RequestVerb", "Changed RequestVerb", "Changing RequestVerb", "Changed RequestVerb",
                    "Added RequestHeader in RequestHeaderCollection", "Changing HeaderName in RequestHeaderCollection",
                    "Changing ExternalPath in ColumnMapCollection", "Added ColumnMap in ColumnMapCollection",
                    "Changing ExternalPath in ColumnMapCollection", "Added ColumnMap in ColumnMapCollection",
                    "Changing ColumnName in ColumnMapCollection", "Moved ColumnMap in ColumnMapCollection",
                    "Changing LinesToSkip", "Changed LinesToSkip", "Changing FileNameSource", "Changed FileNameSource", "Removed  in ColumnRefCollection"
                }, changes);
                Assert.Equal(100, definition.Exchange.DelimitersSourceSource.LinesToSkip);
                Assert.Equal("b", definition.ResultMap[0].ExternalPath);
                Assert.Same(definition.ResultMap, ((DataPlus.Engine.Operation.Interface.IOperationDefinitionElement)definition.ResultMap[0]).Parent);
                Assert.Empty(definition.Exchange.ColumnsOutput);
                Assert.False(definition.IsExecutable);
            }
        }

        [Fact]
        public void E6_Definitions_DelimitersEncodeDecodeAndHeadersAndMapCompile()
        {
            Assert.Equal(new[] { '\0', '\0', '\r', '\n', '\t', ' ', ';' }, new[] { "", "None", "cr", "NL", " Tab ", "SPACE", ";x" }.Select(DelimitersRule.DecodeChar));
            Assert.Equal(new[] { "", "CR", "NL", "Tab", "Space", "|" }, new[] { '\0', '\r', '\n', '\t', ' ', '|' }.Select(DelimitersRule.EncodeChar));

            OperationDefinition_FillRemote definition = new OperationDefinition_FillRemote();
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "X-Key", HeaderValue = "1" });
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "x-key", HeaderValue = "2" });
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "Empty", HeaderValue = "" });
            Dictionary<string, string> headers = definition.RequestHeaders.Compile();
            Assert.Equal(new[] { "X-Key" }, headers.Keys);
            Assert.Equal("2", headers["X-KEY"]);

            definition.ResultMap.Add("data.name");
            definition.ResultMap.Add("data.name");
            definition.ResultMap[0].ColumnName = "Name";
            Assert.Single(definition.ResultMap);
            Assert.Equal("Name", definition.ResultMap.Compile()["DATA.NAME"]);
            Assert.True(definition.ResultMap.HaveValidMappings);
        }
    }
}
