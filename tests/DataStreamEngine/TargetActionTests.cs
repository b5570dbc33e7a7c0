/*
 * Tests the target preview actions. A job built by JobActions.MakeJob over one sales.csv gets
 * directory, Azure blob and SQL Server outputs, eight output formats and four shapers. Then, for
 * each output container and each of its formats, the target item for the single source is found.
 * The assertions check each format's target name, descriptor type, container, shaper namer and
 * logger, all keyed by the format's ExternalID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor;
using DataApp.Shared.Engine.Exchange.Shaper.Instance;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataPlus.Tests.Support;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class TargetActionTests
    {
        /// <summary>
        /// Attaches a format to an output container by ID and sets the ExternalID under which the
        /// test collects its target.
        /// </summary>
        private static void AddFormat(JobRules job, RuleFormat_Base format, Guid containerID, string externalID)
        {
            job.OutputFormats.Add(format);
            format.ContainerID = containerID;
            format.ExternalID = externalID;
        }

        [Fact]
        public void S8_TargetActions_EachContainerAndFormatKindNamesItsTargets()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.File("sales.csv");
                JobRules job = JobActions.MakeJob(folder.Path);
                // MakeJob adds the "out" directory as the first output container, so this cast
                // holds; the other outputs are appended after it.
                RuleOutput_Directory directory = (RuleOutput_Directory)job.OutputContainers[0];
                // DirectoryPath "daily" prefixes every target name in this container, as in
                // "daily/sales.json".
                RuleOutput_AzureBlob azure = new RuleOutput_AzureBlob { ExternalID = "BLOB", ConnectionString = JobActions.Azurite, ContainerName = "exports", DirectoryPath = "daily" };
                RuleOutput_SQLServer sql = new RuleOutput_SQLServer { ExternalID = "DB", ServerName = "sqlserver", DataBaseName = "dataplus" };
                job.OutputContainers.Add(azure);
                job.OutputContainers.Add(sql);

                // Each shaper kind reappears on its target as a TargetNamer_* object carrying the
                // rule's settings, for example RowsPerBlock 500.
                RuleShaper_RowCount rowCount = new RuleShaper_RowCount { RowsPerBlock = 500 };
                RuleShaper_RowRatio rowRatio = new RuleShaper_RowRatio();
                RuleShaper_RowFilter rowFilter = new RuleShaper_RowFilter { RowSelectorID = Guid.NewGuid(), MatchName = "match", RejectName = "reject" };
                RuleShaper_ColumnValue columnValue = new RuleShaper_ColumnValue { ColumnSelectorID = Guid.NewGuid() };
                foreach (RuleShaper_Base shaper in new RuleShaper_Base[] { rowCount, rowRatio, rowFilter, columnValue })
                    job.OutputShapers.Add(shaper);
                // InitialiseNew is expected to set up the two buckets, Data and Test, that the
                // HTML target's namer reports.
                rowRatio.InitialiseNew();
                // The file logger writes into the "out" directory; the CSV target's log descriptor
                // is expected to be named after the source, sales.log.
                RuleLogger_File logger = new RuleLogger_File { ContainerID = directory.ID };
                job.OutputLoggers.Add(logger);

                AddFormat(job, new RuleFormat_CSV { ShaperID = rowCount.ID, LoggerID = logger.ID }, directory.ID, "CSV");
                AddFormat(job, new RuleFormat_HTML { ShaperID = rowRatio.ID }, directory.ID, "HTML");
                AddFormat(job, new RuleFormat_SQLiteDb(), directory.ID, "SQLITE");
                // Macros resolve per target: Target.FormatID yields "TEXT", the format's
                // ExternalID; Source.Name yields "sales" and Source.Extension ".csv", giving
                // "TEXT_sales.csv".
                AddFormat(job, new RuleFormat_TextTemplate { FileNameTemplate = "<%Target.FormatID%>_<%Source.Name%><%Source.Extension%>" }, directory.ID, "TEXT");
                AddFormat(job, new RuleFormat_JSON { ShaperID = rowFilter.ID }, azure.ID, "JSON");
                AddFormat(job, new RuleFormat_XML { ShaperID = columnValue.ID }, azure.ID, "XML");
                AddFormat(job, new RuleFormat_Token(), azure.ID, "TOKEN");
                // Table names use only the source name, here "stage_sales".
                AddFormat(job, new RuleFormat_SQLTable { TableNameTemplate = "stage_<%Source.Name%>" }, sql.ID, "TABLE");

                // One executor is shared by every action below, so all of them work on the same
                // job.
                JobExecutor executor = job.CreateExecutor(new TestEnvironment());
                // Exactly one profile with one item, sales.csv, is expected; Single throws
                // otherwise.
                ISourceDescriptor source = JobActions.FindSources(executor).Values.Single().Single();
                Dictionary<string, ITargetDescriptor> targets = new Dictionary<string, ITargetDescriptor>();
                // Walks the order a caller does: output containers, then each container's formats,
                // then the target items of the one source for that format.
                foreach (IOutputContainer container in ActionRunner.Run<FindTargetContainersAction, FindTargetContainersParams, FindTargetContainersResult>(
                    new FindTargetContainersParams { ProcessorExecutor = executor }).Result)
                {
                    foreach (IOutputFormat format in ActionRunner.Run<FindTargetFormatsAction, FindTargetFormatsParams, FindTargetFormatsResult>(
                        new FindTargetFormatsParams { ProcessorExecutor = executor, TargetContainer = container }).Result)
                    {
                        FindTargetItemsResult items = ActionRunner.Run<FindTargetItemsAction, FindTargetItemsParams, FindTargetItemsResult>(
                            new FindTargetItemsParams { ProcessorExecutor = executor, SourceDescriptor = source, OutputFormat = format });
                        // The result echoes the very source descriptor instance passed in.
                        Assert.Same(source, items.SourceDescriptor);
                        // Each format yields exactly one target for this source; keying by
                        // ExternalID lets the assertions below pick them out.
                        targets[format.ExternalID] = Assert.Single(items.Result);
                    }
                }

                // All eight formats, spread over the three containers, must each appear once.
                Assert.Equal(new[] { "CSV", "HTML", "JSON", "SQLITE", "TABLE", "TEXT", "TOKEN", "XML" }, targets.Keys.OrderBy(key => key));
                Assert.Equal("sales.csv", Assert.IsType<CSVTargetDescriptor>(targets["CSV"]).Name);
                // The HTML target swaps .csv for .htm; below, SQLite drops the extension for a
                // table name and Token uses .dat.
                Assert.Equal("sales.htm", Assert.IsType<HTMLTargetDescriptor>(targets["HTML"]).Name);
                Assert.Equal("TEXT_sales.csv", Assert.IsType<TextTemplateTargetDescriptor>(targets["TEXT"]).Name);
                Assert.Equal("sales", Assert.IsType<SQLiteTableTargetDescriptor>(targets["SQLITE"]).Name);
                Assert.Equal("daily/sales.json", Assert.IsType<JSONTargetDescriptor>(targets["JSON"]).Name);
                Assert.Equal("daily/sales.xml", Assert.IsType<XMLTargetDescriptor>(targets["XML"]).Name);
                Assert.Equal("daily/sales.dat", Assert.IsType<TokenTargetDescriptor>(targets["TOKEN"]).Name);
                SQLTableTargetDescriptor table = Assert.IsType<SQLTableTargetDescriptor>(targets["TABLE"]);
                Assert.Equal("stage_sales", table.Name);
                Assert.Equal("dataplus", table.Container.DataBaseName);

                // The CSV target's container holds the directory rule's resolved path.
                Assert.Equal(directory.ResolvedPath, Assert.IsType<DirectoryTargetContainer>(targets["CSV"].Container).DirectoryPath);
                Assert.Equal(500, Assert.IsType<TargetNamer_RowCount>(targets["CSV"].Shaper).RowsPerBlock);
                Assert.Equal(new[] { "Data", "Test" }, Assert.IsType<TargetNamer_RowRatio>(targets["HTML"].Shaper).Buckets.Select(bucket => bucket.Name));
                Assert.Equal("reject", Assert.IsType<TargetNamer_RowFilter>(targets["JSON"].Shaper).RejectName);
                Assert.Equal(columnValue.ColumnSelectorID, Assert.IsType<TargetNamer_ColumnValue>(targets["XML"].Shaper).ColumnSelectorID);
                // TOKEN was given no ShaperID, so no namer is attached.
                Assert.Null(targets["TOKEN"].Shaper);
                Assert.Equal("sales.log", Assert.IsType<FileLoggerDescriptor>(targets["CSV"].Logger).Path);
            }
        }
    }
}
