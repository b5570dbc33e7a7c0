/*
 * Tests saving and loading jobs: a job holding one rule of each kind, linked by IDs, is written to
 * a file or a string, read back, compared by its serialised text, and checked for change tracking.
 * Cloning is checked to copy the rules while keeping the collections apart.
 */
using System.IO;
using System.Linq;
using DataPlus.Tests.Support;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class JobFileTests
    {
        /// <summary>
        /// Builds a job whose profiles, logger and format all point at containers, a shaper and a
        /// logger in the same job, so every rule can be executable after reloading.
        /// </summary>
        private static JobRules MakeJob(string folder)
        {
            JobRules job = JobRules.CreateNew(true);
            RuleSource_Directory source = new RuleSource_Directory { DirectoryPath = folder };
            RuleSource_HTTPRequest web = new RuleSource_HTTPRequest { SourcePath = "http://localhost/data" };
            job.SourceContainers.Add(source);
            job.SourceContainers.Add(web);
            web.WebResources.Add(new WebResource { ResourceURL = "http://localhost/data/page.htm" });
            job.SourceProfiles.Add(new RuleProfile_CSV { ContainerID = source.ID });
            RuleProfile_SQLTable tables = new RuleProfile_SQLTable { ContainerID = web.ID };
            job.SourceProfiles.Add(tables);
            tables.Tables.Add(new TableMarker { TableName = "Customers" });
            RuleOutput_Directory output = new RuleOutput_Directory { DirectoryPath = Path.Combine(folder, "out") };
            job.OutputContainers.Add(output);
            RuleShaper_RowRatio shaper = new RuleShaper_RowRatio();
            job.OutputShapers.Add(shaper);
            // Called after the shaper is in the job; it sets up the default Data and Test buckets.
            shaper.InitialiseNew();
            RuleLogger_File logger = new RuleLogger_File { ContainerID = output.ID };
            job.OutputLoggers.Add(logger);
            job.OutputFormats.Add(new RuleFormat_JSON { ContainerID = output.ID, ShaperID = shaper.ID, LoggerID = logger.ID });
            job.AddEmbeddedCleaner();
            return job;
        }

        [Fact]
        public void S1_JobFiles_SaveAsLoadsBackEqual()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = MakeJob(folder.Path);
                Assert.True(job.HasChanged());

                // The given extension is replaced, so "My Job.txt" is saved as "My Job.datajob".
                job.SaveAs(Path.Combine(folder.Path, "My Job.txt"));

                Assert.Equal(Path.Combine(folder.Path, "My Job.datajob"), job.FileName);
                // Saving clears the changed state and enables auto-save.
                Assert.False(job.HasChanged());
                Assert.True(job.CanAutoSave());

                JobRules loaded = JobRules.FromFile(job.FileName);
                // Equal serialised text stands in for a deep comparison of the two jobs.
                Assert.Equal(JobRules.ToString(job, false), JobRules.ToString(loaded, false));
                Assert.All(loaded.AllRules(), rule => Assert.True(rule.IsExecutable, rule.TypeName));
                Assert.Equal(new[] { "Data", "Test" }, loaded.OutputShapers.OfType<RuleShaper_RowRatio>().Single().Buckets.Select(bucket => bucket.BucketName));
                Assert.False(loaded.HasChanged());

                loaded.SourceContainers[0].Name = "Renamed";
                Assert.True(loaded.HasChanged());
                // Save writes back to the file name set by SaveAs.
                loaded.Save();
                Assert.Equal("Renamed", JobRules.FromFile(job.FileName).SourceContainers[0].Name);
            }
        }

        [Fact]
        public void S1_JobFiles_StringRoundTripAndClone()
        {
            JobRules job = MakeJob("/data");
            // The argument true leaves the job reporting no changes afterwards, as the next line
            // checks.
            string text = JobRules.ToString(job, true);

            Assert.False(job.HasChanged());
            Assert.Equal(text, JobRules.ToString(JobRules.FromString(text), false));
            // An empty string loads as a job with no rules rather than failing.
            Assert.Empty(JobRules.FromString(string.Empty).AllRules());

            JobRules clone = job.Clone();
            Assert.Equal(job.AllRules().Select(rule => rule.Name), clone.AllRules().Select(rule => rule.Name));
            Assert.Single(clone.CleanerReferences);

            // Removing from the clone leaves the original with both sources, so the collections
            // are not shared.
            clone.SourceContainers.RemoveAt(0);
            Assert.Equal(2, job.SourceContainers.Count);
        }
    }
}
