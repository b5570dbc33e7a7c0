/*
 * Tests for the fill-remote operation definition. The first test checks that edits on nested
 * elements reach the root's OperationChange event, and that the executable rule follows each edit.
 * The second checks how delimiter names decode and encode, and how the request header and result
 * map collections compile. The third checks that cloning keeps the exchange settings, and that an
 * element cloned alone still points at its original parent.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Interface;
using DataPlus.Engine.Operation.Events;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    /// <summary>
    /// Being in the engine collection means xUnit runs these tests one at a time with the other
    /// engine test classes, which also use EngineHost.
    /// </summary>
    [Collection(EngineCollection.Name)]
    public class DefinitionTests
    {
        [Fact]
        public void E6_Definitions_ChangesReachTheRootAndExecuteRulesFollow()
        {
            using (TempFolder temp = new TempFolder())
            {
                string source = Path.Combine(temp.Path, "in.csv");
                // One data row whose Name is empty, so Id is the only column worth filling.
                File.WriteAllText(source, "Id,Name\nr1,\n");
                // Source and output are the same file here, and the test expects that definition
                // not to be executable until a separate output file is set.
                OperationDefinition_FillRemote definition = EngineHost.Define(source, source, new[] { "Id" });
                List<string> changes = new List<string>();
                // Each event becomes the action, then the property name or else the item's type
                // name, then " in " and the container type when there is one. So "Removed  in
                // ColumnRefCollection", with two spaces, is an event with neither a property name
                // nor an item.
                definition.OperationChange += (sender, args) => changes.Add(args.Action + " " + (args.PropertyName ?? args.Item?.GetType().Name) + (args.Container == null ? "" : " in " + args.Container.GetType().Name));

                Assert.False(definition.IsExecutable);
                definition.Exchange.FileNameOutput = Path.Combine(temp.Path, "out.csv");
                Assert.True(definition.IsExecutable);
                // An empty verb alone makes the definition not executable.
                definition.RequestVerb = "";
                Assert.False(definition.IsExecutable);
                definition.RequestVerb = "GET";
                ColumnRef id = definition.Exchange.ColumnsOutput[0];
                // With no output column the definition is not executable. The expected list has no
                // entry for this removal, only for the Add that follows.
                definition.Exchange.ColumnsOutput.RemoveAt(0);
                Assert.False(definition.IsExecutable);
                definition.Exchange.ColumnsOutput.Add(id);
                Assert.True(definition.IsExecutable);
                definition.RequestHeaders.Add(new RequestHeader());
                // Only a Changing event is expected for the header name, with no Changed after it.
                definition.RequestHeaders[0].HeaderName = "Accept";
                // Each Add is expected to set the ExternalPath on the new map entry before
                // inserting it, so Changing comes before Added.
                definition.ResultMap.Add("a");
                definition.ResultMap.Add("b");
                definition.ResultMap[1].ColumnName = "Name";
                // Moves entry 1 up by one place, so "b" becomes first, as asserted below.
                definition.ResultMap.MoveItem(1, -1);
                // Removing "a" adds nothing to the expected list.
                definition.ResultMap.Remove("a");
                // 500 is more than the rule keeps: it is read back below as 100.
                definition.Exchange.DelimitersSourceSource.LinesToSkip = 500;
                // Pointing the source at a file that does not exist clears the output columns.
                // That gives the final Removed event and leaves the definition not executable.
                definition.Exchange.FileNameSource = Path.Combine(temp.Path, "missing.csv");

                Assert.Equal(new[]
                {
                    "Changing FileNameOutput", "Changed FileNameOutput", "Changing RequestVerb", "Changed RequestVerb", "Changing RequestVerb", "Changed RequestVerb",
                    "Added ColumnRef in ColumnRefCollection",
                    "Added RequestHeader in RequestHeaderCollection", "Changing HeaderName in RequestHeaderCollection",
                    "Changing ExternalPath in ColumnMapCollection", "Added ColumnMap in ColumnMapCollection",
                    "Changing ExternalPath in ColumnMapCollection", "Added ColumnMap in ColumnMapCollection",
                    "Changing ColumnName in ColumnMapCollection", "Moved ColumnMap in ColumnMapCollection",
                    "Changing LinesToSkip", "Changed LinesToSkip", "Changing FileNameSource", "Changed FileNameSource", "Removed  in ColumnRefCollection"
                }, changes);
                Assert.Equal(100, definition.Exchange.DelimitersSourceSource.LinesToSkip);
                Assert.Equal("b", definition.ResultMap[0].ExternalPath);
                // A map entry's parent is the collection that holds it, not the definition.
                Assert.Same(definition.ResultMap, ((IOperationDefinitionElement)definition.ResultMap[0]).Parent);
                Assert.Empty(definition.Exchange.ColumnsOutput);
                Assert.False(definition.IsExecutable);
            }
        }

        [Fact]
        public void E6_Definitions_DelimitersEncodeDecodeAndHeadersAndMapCompile()
        {
            // Decoding ignores case and surrounding spaces. Empty and "None" both give '\0', and
            // ";x", which has no name, gives its first character.
            Assert.Equal(new[] { '\0', '\0', '\r', '\n', '\t', ' ', ';' }, new[] { "", "None", "cr", "NL", " Tab ", "SPACE", ";x" }.Select(DelimitersRule.DecodeChar));
            // Encoding gives '\0' as an empty string and spells out CR, NL, Tab and Space. Any
            // other character stays as itself.
            Assert.Equal(new[] { "", "CR", "NL", "Tab", "Space", "|" }, new[] { '\0', '\r', '\n', '\t', ' ', '|' }.Select(DelimitersRule.EncodeChar));

            OperationDefinition_FillRemote definition = new OperationDefinition_FillRemote();
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "X-Key", HeaderValue = "1" });
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "x-key", HeaderValue = "2" });
            definition.RequestHeaders.Add(new RequestHeader { HeaderName = "Empty", HeaderValue = "" });
            // Header names merge without regard to case: the first spelling is kept, the later
            // value wins, and a header with an empty value is left out.
            Dictionary<string, string> headers = definition.RequestHeaders.Compile();
            Assert.Equal(new[] { "X-Key" }, headers.Keys);
            // The compiled dictionary looks names up without regard to case.
            Assert.Equal("2", headers["X-KEY"]);

            // With no entries, or entries with no column name, there are no valid mappings.
            Assert.False(definition.ResultMap.HaveValidMappings);
            definition.ResultMap.Add("data.name");
            definition.ResultMap.Add("data.name");
            Assert.False(definition.ResultMap.HaveValidMappings);
            definition.ResultMap[0].ColumnName = "Name";
            // Adding the same path twice leaves a single entry.
            Assert.Single(definition.ResultMap);
            // The compiled map goes from the response path to the column name, and its key lookup
            // ignores case.
            Assert.Equal("Name", definition.ResultMap.Compile()["DATA.NAME"]);
            Assert.True(definition.ResultMap.HaveValidMappings);
            definition.ResultMap.Remove("data.name");
            Assert.False(definition.ResultMap.HaveValidMappings);
        }

        [Fact]
        public void E6_Definitions_CloneKeepsTheExchange()
        {
            using (TempFolder temp = new TempFolder())
            {
                string source = Path.Combine(temp.Path, "in.csv");
                File.WriteAllText(source, "Id,Name\nr1,\n");
                OperationDefinition_FillRemote definition = EngineHost.Define(source, Path.Combine(temp.Path, "out.csv"), new[] { "Id", "Name" });
                // Sets values that differ from a fresh definition, so the asserts below show that
                // the clone copied them.
                definition.Exchange.DelimitersSourceSource.LinesToSkip = 2;
                definition.Exchange.DelimetersOutput.FieldSeparate = "Tab";
                definition.Exchange.DelimetersOutput.AlwaysSurroundField = true;

                OperationDefinition_FillRemote clone = (OperationDefinition_FillRemote)definition.Clone();
                Assert.Equal(definition.Exchange.FileNameOutput, clone.Exchange.FileNameOutput);
                Assert.Equal(new[] { "Id", "Name" }, clone.Exchange.ColumnsOutput.Select(column => column.Name));
                Assert.Equal(2, clone.Exchange.DelimitersSourceSource.LinesToSkip);
                Assert.True(clone.Exchange.DelimetersOutput.AlwaysSurroundField);
                Assert.True(clone.IsExecutable);
                List<string> changes = new List<string>();
                definition.OperationChange += (sender, args) => changes.Add("original " + args.PropertyName);
                clone.OperationChange += (sender, args) => changes.Add("clone " + args.PropertyName);
                // A change on the clone reaches only the clone's handlers, as one Changing and one
                // Changed event, and never reaches the original's.
                clone.Exchange.FileNameOutput = Path.Combine(temp.Path, "other.csv");
                DefinitionExchange exchange = (DefinitionExchange)definition.Exchange.Clone();
                DelimitersRuleSource sourceRule = (DelimitersRuleSource)definition.Exchange.DelimitersSourceSource.Clone();
                DelimitersRuleOutput outputRule = (DelimitersRuleOutput)definition.Exchange.DelimetersOutput.Clone();
                // An exchange or rule cloned on its own keeps its original parent, and cloning it
                // raises no event on the original.
                Assert.Same(definition, ((IOperationDefinitionElement)exchange).Parent);
                Assert.Equal(2, exchange.ColumnsOutput.Count);
                Assert.Same(definition.Exchange, ((IOperationDefinitionElement)sourceRule).Parent);
                Assert.Equal(2, sourceRule.LinesToSkip);
                Assert.Same(definition.Exchange, ((IOperationDefinitionElement)outputRule).Parent);
                Assert.Equal("Tab", outputRule.FieldSeparate);
                Assert.True(outputRule.AlwaysSurroundField);
                Assert.Equal(new[] { "clone FileNameOutput", "clone FileNameOutput" }, changes);
            }
        }
    }
}
