/*
 * Runs the fetch actions against a local ApiServer. The tests check template filling and dialect
 * escaping, the returned status, payload and response paths, and the headers the server receives.
 * They also check error and unreachable-server reporting, and how a preview fills a focused cell
 * block through the result map while skipping rows already filled.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.DataEnhancement.Actions;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.Helper;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    [Collection(EngineCollection.Name)]
    public class FetchActionTests
    {
        [Fact]
        public void E2_TestRequest_ReturnsRequestStatusFormattedResponseAndPaths()
        {
            using (ApiServer api = new ApiServer())
            using (TempFolder temp = new TempFolder())
            {
                string source = Path.Combine(temp.Path, "ids.csv");
                // The quoted field with doubled quotes reads as: say "hi".
                File.WriteAllText(source, "Id,Name\n\"say \"\"hi\"\"\",x\n");
                EngineHost.SourceColumns(new OperationDefinition_FillRemote().Exchange.DelimitersSourceSource, source, out StageTable previewData);

                FetchSingleActionResult result = ActionRunner.Run<FetchSingleActionAction, FetchSingleActionParams, FetchSingleActionResult>(new FetchSingleActionParams
                {
                    RequestVerb = "POST",
                    RequestUrlTemplate = api.BaseUrl + "json?tag=<%Name%>",
                    RequestHeaders = new Dictionary<string, string> { ["X-Api-Key"] = "secret" },
                    RequestPayloadTemplate = "{\"id\":\"<%Id%>\"}",
                    ExchangeDialect = Dialect.JSON,
                    QueryValues = previewData.GetRowData(0)
                });

                Assert.Equal(api.BaseUrl + "json?tag=x", result.RequestUrl);
                // In the JSON dialect the inserted value has its quotes escaped with backslashes.
                Assert.Equal("{\"id\":\"say \\\"hi\\\"\"}", result.RequestPayload);
                Assert.Equal(HttpStatusCode.OK, result.ResponseCode);
                // The response payload is expected to come back reformatted with two-space
                // indents.
                Assert.Contains("\n  \"name\": \"Name say \\\"hi\\\"\"", result.ResponsePayload);
                // Response paths flatten nested objects with dots and array items with [index].
                Assert.Equal(new[] { "active", "id", "name", "nested.city", "score", "tags[0]", "tags[1]" }, result.ResponsePaths.OrderBy(path => path));
                ApiRequest request = api.Requests.Single();
                Assert.Equal("POST", request.Method);
                Assert.Equal("secret", request.Headers["X-Api-Key"]);
                // The JSON dialect adds an Accept header of application/json, although the
                // parameters never set it.
                Assert.Equal("application/json", request.Headers["Accept"]);
            }
        }

        [Fact]
        public void E2_TestRequest_ReportsErrorStatusAndUnreachableServer()
        {
            using (ApiServer api = new ApiServer())
            {
                FetchSingleActionParams parameters = new FetchSingleActionParams
                {
                    RequestVerb = "GET",
                    RequestUrlTemplate = api.BaseUrl + "missing?id=<%Id%>",
                    RequestHeaders = new Dictionary<string, string>(),
                    ExchangeDialect = Dialect.XLM,
                    QueryValues = new Dictionary<string, string> { ["Id"] = "a b" }
                };

                FetchSingleActionResult notFound = ActionRunner.Run<FetchSingleActionAction, FetchSingleActionParams, FetchSingleActionResult>(parameters);
                // A value put into the URL is percent-encoded, so the space becomes %20.
                Assert.Equal(api.BaseUrl + "missing?id=a%20b", notFound.RequestUrl);
                Assert.Equal(HttpStatusCode.NotFound, notFound.ResponseCode);
                Assert.Equal("No API at /missing", notFound.ResponsePayload);
                // For an error status the body is returned as it came, and no paths are produced.
                Assert.Null(notFound.ResponsePaths);

                // The test expects nothing to answer on the port FreePort returns, so the request
                // fails before any status.
                parameters.RequestUrlTemplate = "http://127.0.0.1:" + ApiServer.FreePort() + "/xml";
                FetchSingleActionResult unreachable = ActionRunner.Run<FetchSingleActionAction, FetchSingleActionParams, FetchSingleActionResult>(parameters);
                // With no response there is no status code. The payload holds the exception
                // instead, and the assert checks for its type name.
                Assert.Null(unreachable.ResponseCode);
                Assert.Contains("HttpRequestException", unreachable.ResponsePayload);
            }
        }

        [Fact]
        public void E3_Preview_FillsTheFocusedCellBlockFromPostedRequests()
        {
            using (ApiServer api = new ApiServer())
            using (TempFolder temp = new TempFolder())
            {
                string source = Path.Combine(temp.Path, "ids.csv");
                // Rows 0 to 3 are r1, r&2, r3 and r4. Only r3 has a Name, "kept".
                File.WriteAllText(source, "Id,Name\nr1,\nr&2,\nr3,kept\nr4,\n");
                MergeColumnCollection columns = EngineHost.SourceColumns(new OperationDefinition_FillRemote().Exchange.DelimitersSourceSource, source, out StageTable previewData);
                MergeColumn result = columns.Add("Result", null);

                // Tokens in the URL and payload templates map to columns by name, or by position
                // with #: #2 gives the second column, Name.
                Dictionary<string, IDataColumn> tokens = ObjectFactory.GenerateSourceMap(columns, api.BaseUrl + "xml", "<q><id><%Id%></id><n><%#2%></n></q>");
                Assert.Equal(new[] { "Id", "Name" }, new[] { tokens["Id"].Name, tokens["#2"].Name });

                // The block takes rows 1 to 3 of the preview and only the columns in the set: the
                // columns the tokens use plus Result.
                StageTable block = ObjectFactory.MakeFocusedCellBlock(previewData, columns, 1, 3, new HashSet<uint>(tokens.Values.Select(column => column.ID)) { result.ID });
                FetchPreviewActionResult preview = ActionRunner.Run<FetchPreviewActionAction, FetchPreviewActionParams, FetchPreviewActionResult>(new FetchPreviewActionParams
                {
                    RequestVerb = "POST",
                    RequestUrlTemplate = api.BaseUrl + "xml",
                    RequestHeaders = new Dictionary<string, string>(),
                    RequestPayloadTemplate = "<q><id><%Id%></id></q>",
                    ExchangeDialect = Dialect.XLM,
                    SkipFilled = true,
                    TopRow = 1,
                    PreviewCells = block,
                    ResultMap = new Dictionary<string, string> { ["result/name"] = "Result", ["*/id"] = "Name" }
                });

                Assert.Same(block, preview.PreviewCells);
                Assert.Equal(new[] { "Id", "Name", "Result" }, block.Columns.Select(column => column.Name));
                Assert.Equal(new[] { previewData.Rows[1].ID, previewData.Rows[2].ID, previewData.Rows[3].ID }, block.Rows.Select(row => row.ID));
                // Row r&2 had an empty Name, so it was fetched: Name gets the returned id and
                // Result the returned name, both with '&' unescaped.
                Assert.Equal(new[] { "r&2", "r&2", "Name r&2" }, block.Columns.Select(column => block.Rows[0][column]));
                // SkipFilled left r3 alone because its Name was already filled, so no request went
                // out and Result stays empty.
                Assert.Equal(new[] { "r3", "kept", "" }, block.Columns.Select(column => block.Rows[1][column]));
                Assert.Equal("Name r4", block.Rows[2][block.Columns[2]]);
                // Only the two fetched rows were posted, and '&' is XML-escaped in the payload.
                Assert.Equal(new[] { "<q><id>r&amp;2</id></q>", "<q><id>r4</id></q>" }, api.Requests.Select(request => request.Body).OrderBy(body => body));
            }
        }
    }
}
