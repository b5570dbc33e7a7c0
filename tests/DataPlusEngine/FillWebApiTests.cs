/*
 * Runs the Fill Web API operation against a local ApiServer from start to finish. Each test writes
 * a CSV and builds a definition through EngineHost.Define. It then sets a URL template with an
 * <%Id%> placeholder and maps JSON response paths to columns. The run goes through QueuedRun. The
 * first test then checks the tracker, the output file, the requests the server recorded and the
 * log. The second test cancels a slow run once the first request has arrived.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using WelmeLio.Core.Architecture.AsyncWorker;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    /// <summary>
    /// Joins the engine collection so these tests never run at the same time as other tests that
    /// use the shared application zone services.
    /// </summary>
    [Collection(EngineCollection.Name)]
    public class FillWebApiTests
    {
        [Fact]
        public void E1_FillWebApi_FillsMappedColumnsOfEveryRowThroughTheExecuteManager()
        {
            using (TempFolder temp = new TempFolder())
            using (ApiServer api = new ApiServer())
            {
                string source = Path.Combine(temp.Path, "people.csv");
                string output = Path.Combine(temp.Path, "out", "filled.csv");
                StringBuilder rows = new StringBuilder("Id,Name\n");
                // Builds 1005 data rows. Row 7 gets the Id "fail", so the server answers it with a
                // 500. Rows 2 and 1004 already hold "kept" in Name, and every other Name is empty.
                for (int row = 1; row <= 1005; row++)
                    rows.Append(row == 7 ? "fail" : "r" + row).Append(',').Append(row == 2 || row == 1004 ? "kept" : "").Append('\n');
                File.WriteAllText(source, rows.ToString());

                // "City" is not in the CSV, so Define adds it as a new column after the file's own
                // columns.
                OperationDefinition_FillRemote definition = EngineHost.Define(source, output, new[] { "Id", "Name", "City" }, "City");
                definition.RequestUrlTemplate = api.BaseUrl + "json?id=<%Id%>";
                definition.RequestHeaders.Add(new RequestHeader { HeaderName = "X-Api-Key", HeaderValue = "secret" });
                // Maps the JSON path "name" to the Name column and "nested.city" to City, matching
                // the object ApiServer returns at /json.
                definition.ResultMap.Add("name");
                definition.ResultMap[0].ColumnName = "Name";
                definition.ResultMap.Add("nested.city");
                definition.ResultMap[1].ColumnName = "City";
                Assert.True(definition.IsExecutable);

                OperationTracker tracker = EngineHost.Start(definition).WaitComplete();

                Assert.Equal(ActionState.Status.Complete, tracker.Status);
                Assert.Equal(1005, tracker.ReadRowCount);
                Assert.Equal("Processed", tracker.Message);
                string[] lines = File.ReadAllLines(output);
                // 1006 lines means one header plus all 1005 rows, including the failed one.
                Assert.Equal(1006, lines.Length);
                // Row r2 comes out as "r2,kept,", so a row whose Name is already filled keeps it
                // and gets no City either.
                Assert.Equal(new[] { "Id,Name,City", "r1,Name r1,City r1", "r2,kept," }, lines.Take(3));
                // Index 7 is the seventh data row (index 0 is the header). The failed row is
                // written with both filled columns empty.
                Assert.Equal("fail,,", lines[7]);
                Assert.Equal("r1005,Name r1005,City r1005", lines[1005]);
                Assert.Equal("r1004,kept,", lines[1004]);

                ApiRequest[] requests = api.Requests.ToArray();
                // 1003 distinct URLs equals 1005 rows minus the two "kept" rows, so those two rows
                // are never requested at all.
                Assert.Equal(1003, requests.Select(request => request.PathAndQuery).Distinct().Count());
                Assert.All(requests, request => Assert.Equal("secret", request.Headers["X-Api-Key"]));
                // The failing id is requested six times in total, so the test expects the engine
                // to retry a failed request.
                Assert.Equal(6, requests.Count(request => request.PathAndQuery == "/json?id=fail"));

                string log = File.ReadAllText(Path.Combine(temp.Path, "out\\filled.log"));
                // The seventh data row, the one that failed, appears in the log as "Row: 6" along
                // with its 500 status.
                Assert.Contains("Row: 6", log);
                Assert.Contains("500", log);
            }
        }

        [Fact]
        public void E1_FillWebApi_CancelledRunStopsAndKeepsItsState()
        {
            using (TempFolder temp = new TempFolder())
            using (ApiServer api = new ApiServer())
            {
                string source = Path.Combine(temp.Path, "many.csv");
                string output = Path.Combine(temp.Path, "out", "many.csv");
                // 2500 rows, each with an empty Name, so every row needs a request.
                File.WriteAllText(source, "Id,Name\n" + string.Concat(Enumerable.Range(1, 2500).Select(row => "r" + row + ",\n")));

                OperationDefinition_FillRemote definition = EngineHost.Define(source, output, new[] { "Id", "Name" });
                // delay=300 makes each answer take 300 ms, so the run is still busy when it is
                // cancelled.
                definition.RequestUrlTemplate = api.BaseUrl + "json?id=<%Id%>&delay=300";
                definition.ResultMap.Add("name");
                definition.ResultMap[0].ColumnName = "Name";

                QueuedRun run = EngineHost.Start(definition);
                // Waits up to 10 s until the server has recorded a request, so Cancel hits an
                // operation that is already running.
                SpinWait.SpinUntil(() => !api.Requests.IsEmpty, 10000);
                run.Tracker.Cancel();
                OperationTracker tracker = run.WaitComplete();

                Assert.Equal(ActionState.Status.Cancelled, tracker.Status);
                Assert.True(tracker.IsCompleted());
                // Between 1 and 100 requests, and at most 1001 output lines, show the run stopped
                // well before the 2500 rows and left a partial output file.
                Assert.InRange(api.Requests.Count, 1, 100);
                Assert.InRange(File.ReadAllLines(output).Length, 1, 1001);
            }
        }
    }
}
