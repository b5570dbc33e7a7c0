/*
 * Checks HTML page info extraction against ApiServer's generated pages. A single fetch of one page
 * lists the response paths on offer and returns the formatted payload. Then a preview fetch fills
 * one block of cells per CSV row, with a column for each chosen path. The assertions check how
 * values are cleaned, joined and resolved to absolute URLs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.DataEnhancement.Actions;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.DataEnhancement.Helper;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    [Collection(EngineCollection.Name)]
    public class PageInfoTests
    {
        [Fact]
        public void E4_PageInfo_GivesHeadMetaLinksEmailsAndBodyOfEachPage()
        {
            using (ApiServer api = new ApiServer())
            using (TempFolder temp = new TempFolder())
            {
                // Fetches page p0 on its own just to learn which paths an HTML response offers.
                FetchSingleActionResult single = ActionRunner.Run<FetchSingleActionAction, FetchSingleActionParams, FetchSingleActionResult>(new FetchSingleActionParams
                {
                    RequestVerb = "GET",
                    RequestUrlTemplate = api.BaseUrl + "html?id=p0",
                    RequestHeaders = new Dictionary<string, string>(),
                    ExchangeDialect = Dialect.HTML,
                    QueryValues = new Dictionary<string, string>()
                });
                // Eight paths, compared after an ordinal sort. Head/Keywords is offered but not
                // used below.
                Assert.Equal(new[] { "Body/Content-HTML", "Body/Content-Text", "Body/Emails", "Body/Links", "Head/Description", "Head/Keywords", "Head/Tags", "Head/Url" },
                    single.ResponsePaths.OrderBy(path => path));
                // The server sends the page with no line breaks, so this indented "<head>" line
                // shows the payload is reformatted.
                Assert.Contains("\n  <head>", single.ResponsePayload);

                string[] paths = { "Head/Description", "Head/Tags", "Head/Url", "Body/Links", "Body/Emails", "Body/Content-Text", "Body/Content-HTML" };
                string source = Path.Combine(temp.Path, "pages.csv");
                // At least five pages, or one more than the processor count. For example, 8
                // processors give 9 pages.
                int pages = System.Math.Max(4, System.Environment.ProcessorCount) + 1;
                File.WriteAllText(source, "Page\n" + string.Concat(Enumerable.Range(1, pages).Select(page => "p" + page + "\n")));
                // Reads the CSV with the default source delimiters of a fresh Fill Web API
                // definition. This gives both the preview rows and their columns.
                MergeColumnCollection columns = EngineHost.SourceColumns(new OperationDefinition_FillRemote().Exchange.DelimitersSourceSource, source, out StageTable previewData);
                // Adds each path as a new column named after it, so results can be found later
                // with FindByName.
                foreach (string path in paths)
                    columns.Add(path, null);
                // The block spans rows 0 to pages−1 and every column ID, the new path columns
                // included.
                StageTable block = ObjectFactory.MakeFocusedCellBlock(previewData, columns, 0, pages - 1, new HashSet<uint>(columns.Select(column => column.ID)));

                // The preview action writes its results into the block's cells, which the
                // assertions below read back.
                ActionRunner.Run<FetchPreviewActionAction, FetchPreviewActionParams, FetchPreviewActionResult>(new FetchPreviewActionParams
                {
                    RequestVerb = "GET",
                    RequestUrlTemplate = api.BaseUrl + "html?id=<%Page%>",
                    RequestHeaders = new Dictionary<string, string>(),
                    ExchangeDialect = Dialect.HTML,
                    PreviewCells = block,
                    ResultMap = paths.ToDictionary(path => path)
                });

                // Row index 1 is page p2.
                string[] second = paths.Select(path => block.Rows[1][block.Columns.FindByName(path)]).ToArray();
                // The description "About  &amp; p2" becomes "About & p2", with the entity decoded
                // and the double space collapsed.
                Assert.Equal("About & p2", second[0]);
                // The two article:tag metas are joined with ", ".
                Assert.Equal("red, blue", second[1]);
                // The relative og:url "/pages/p2" is resolved against the server's base URL.
                Assert.Equal(api.BaseUrl + "pages/p2", second[2]);
                // Links holds only the /next link, made absolute. The "#top" anchor and the mailto
                // link are left out, and the mailto goes into Emails instead.
                Assert.Equal(api.BaseUrl + "next/p2", second[3]);
                Assert.Equal("mailto:info@p2.test", second[4]);
                // The text drops the script, collapses "Text   of" and puts block elements on
                // separate lines. The three link texts share one line.
                Assert.Equal("Heading p2\nText of p2.\nnext top mail".Replace("\n", System.Environment.NewLine), second[5]);
                // Content-HTML keeps the body's markup as sent, triple spaces included.
                Assert.StartsWith("<body><h1>Heading p2</h1><p>Text   of p2.</p>", second[6]);
                Assert.EndsWith("mail</a></body>", second[6]);
                Assert.Equal(Enumerable.Range(1, pages).Select(page => api.BaseUrl + "next/p" + page), block.Rows.Select(row => row[block.Columns.FindByName("Body/Links")]));
            }
        }
    }
}
