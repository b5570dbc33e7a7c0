/*
 * Tests the actions that turn a job into work items: each source descriptor found by the job's
 * source profiles is paired with one target per output format, giving pairs such as
 * "a.csv>a.json". The tests cover full pairing, source errors from an unreachable database, and
 * the cap on how many pairs are returned.
 */
using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataPlus.Tests.Support;
using DataStream.Engine.Actions.Process;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class ProcessActionTests
    {
        /// <summary>
        /// Adds a SQL Server source with an "Orders" table profile and CSV and JSON formats to the
        /// job from JobActions.MakeJob; the database name lets a test make that source fail.
        /// </summary>
        private static JobExecutor MakeExecutor(string folder, string database)
        {
            JobRules job = JobActions.MakeJob(folder);
            RuleSource_SQLServer sql = new RuleSource_SQLServer { ServerName = "sqlserver", DataBaseName = database, UserName = "postgres", UserPassword = JobActions.Password };
            job.SourceContainers.Add(sql);
            RuleProfile_SQLTable tables = new RuleProfile_SQLTable { ContainerID = sql.ID };
            job.SourceProfiles.Add(tables);
            tables.Tables.Add(new TableMarker { TableName = "Orders" });
            job.OutputFormats.Add(new RuleFormat_CSV { ContainerID = job.OutputContainers[0].ID });
            job.OutputFormats.Add(new RuleFormat_JSON { ContainerID = job.OutputContainers[0].ID });
            return job.CreateExecutor(new TestEnvironment());
        }

        /// <summary>
        /// Sorts ordinally so the expected arrays do not depend on the order in which sources are
        /// discovered.
        /// </summary>
        private static IEnumerable<string> Pairs(List<DescriptorPair> pairs) =>
            pairs.Select(pair => pair.Source.Name + ">" + pair.Target.Name).OrderBy(name => name, System.StringComparer.Ordinal);

        [Fact]
        public void S9_ProcessActions_JobDescriptorsPairEverySourceWithEveryTarget()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.File("a.csv");
                folder.File("b.csv");

                CreateJobDescriptorsResult result = ActionRunner.Run<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(
                    new CreateJobDescriptorsParams { ProcessorExecutor = MakeExecutor(folder.Path, "dataplus") });

                // Three sources (Orders, a.csv, b.csv) times two formats gives six pairs; each
                // target keeps the source's base name with the format's extension.
                Assert.Equal(new[] { "Orders>Orders.csv", "Orders>Orders.json", "a.csv>a.csv", "a.csv>a.json", "b.csv>b.csv", "b.csv>b.json" }, Pairs(result.DescriptorList));
                Assert.Equal(6, result.TotalTasks);
            }
        }

        [Fact]
        public void S9_ProcessActions_SourceDescriptorsKeepErrorsAndCapTheList()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.File("a.csv");
                // The "missing" database makes the SQL source yield an error descriptor instead of
                // the table.
                JobExecutor executor = MakeExecutor(folder.Path, "missing");
                List<ISourceDescriptor> sources = JobActions.FindSources(executor).Values.SelectMany(items => items).ToList();
                Assert.Single(sources.OfType<ErrorSourceDescriptor>());

                // Job descriptors leave the error source out, so only a.csv is paired.
                Assert.Equal(new[] { "a.csv>a.csv", "a.csv>a.json" }, Pairs(ActionRunner.Run<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(
                    new CreateJobDescriptorsParams { ProcessorExecutor = executor }).DescriptorList));

                CreateSourceDescriptorsResult result = ActionRunner.Run<CreateSourceDescriptorsAction, CreateSourceDescriptorsParams, CreateSourceDescriptorsResult>(
                    new CreateSourceDescriptorsParams { ProcessorExecutor = executor, SourceDescriptors = sources, MaximumTasks = 3 });

                // Two sources (a.csv and the error) times two formats gives four tasks in total,
                // though only MaximumTasks = 3 pairs are returned.
                Assert.Equal(4, result.TotalTasks);
                Assert.Equal(3, result.DescriptorList.Count);
                // Here the error source is paired like any other, so it stays visible in the list.
                Assert.Contains(result.DescriptorList, pair => pair.Source is ErrorSourceDescriptor);
            }
        }
    }
}
