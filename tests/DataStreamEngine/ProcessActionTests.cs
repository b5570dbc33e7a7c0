using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Actions.Process;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using Xunit;
using DataPlus.Tests.Support;

namespace DataPlus.Tests.DataStreamEngine
{
    public class ProcessActionTests
    {
        private static JobRules MakeJob(string folder, string database)
        {
            (JobRules job, RuleOutput_Directory output) = TargetActionTests.MakeJob(folder);
            RuleSource_SQLServer sql = new RuleSource_SQLServer { ServerName = "sqlserver", DataBaseName = database, UserName = "postgres", UserPassword = SourceActionTests.Password("secret") };
            job.SourceContainers.Add(sql);
            RuleProfile_SQLTable tables = new RuleProfile_SQLTable { ContainerID = sql.ID };
            job.SourceProfiles.Add(tables);
            tables.Tables.Add(new TableMarker { TableName = "Orders" });
            job.OutputFormats.Add(new RuleFormat_CSV { ContainerID = output.ID });
            job.OutputFormats.Add(new RuleFormat_JSON { ContainerID = output.ID });
            return job;
        }

        private static IEnumerable<string> Pairs(List<DescriptorPair> pairs) =>
            pairs.Select(pair => pair.Source.Name + ">" + pair.Target.Name).OrderBy(name => name, System.StringComparer.Ordinal);

        [Fact]
        public void S9_ProcessActions_JobDescriptorsPairEverySourceWithEveryTarget()
        {
            using TempFolder folder = new TempFolder();
            folder.File("a.csv");
            folder.File("b.csv");
            JobRules job = MakeJob(folder.Path, "dataplus");

            CreateJobDescriptorsResult result = ActionRunner.Run<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(
                new CreateJobDescriptorsParams { ProcessorExecutor = job.CreateExecutor(new TestEnvironment()) });

            Assert.Equal(new[] { "Orders>Orders.csv", "Orders>Orders.json", "a.csv>a.csv", "a.csv>a.json", "b.csv>b.csv", "b.csv>b.json" }, Pairs(result.DescriptorList));
            Assert.Equal(6, result.TotalTasks);
        }

        [Fact]
        public void S9_ProcessActions_SourceDescriptorsKeepErrorsAndCapTheList()
        {
            using TempFolder folder = new TempFolder();
            folder.File("a.csv");
            JobRules job = MakeJob(folder.Path, "missing");
            JobExecutor executor = job.CreateExecutor(new TestEnvironment());
            List<ISourceDescriptor> sources = JobActions.FindSources(executor);
            Assert.Single(sources.OfType<ErrorSourceDescriptor>());

            Assert.Equal(new[] { "a.csv>a.csv", "a.csv>a.json" }, Pairs(ActionRunner.Run<CreateJobDescriptorsAction, CreateJobDescriptorsParams, CreateJobDescriptorsResult>(
                new CreateJobDescriptorsParams { ProcessorExecutor = executor }).DescriptorList));

            CreateSourceDescriptorsResult result = ActionRunner.Run<CreateSourceDescriptorsAction, CreateSourceDescriptorsParams, CreateSourceDescriptorsResult>(
                new CreateSourceDescriptorsParams { ProcessorExecutor = executor, SourceDescriptors = sources, MaximumTasks = 3 });

            Assert.Equal(4, result.TotalTasks);
            Assert.Equal(3, result.DescriptorList.Count);
            Assert.Contains(result.DescriptorList, pair => pair.Source is ErrorSourceDescriptor);
        }
    }
}
