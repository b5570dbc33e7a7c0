/*
 * Tests upkeep operations on a job. CleanUp drops rules that cannot run and any rules that only
 * pointed at them. MakeAutomaticLinks fills missing container, logger and anchor links. A
 * row-ratio shaper keeps its buckets summing to RowsPerBlock, ExternalIDs are cleaned and kept
 * unique, and a namespace migration lets older job files load.
 */
using System.IO;
using System.Linq;
using DataPlus.Tests.Support;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Macro;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class JobUpkeepTests
    {
        [Fact]
        public void S4_JobUpkeep_CleanUpRemovesNonExecutableAndOrphanedRules()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = JobRules.CreateNew();
                RuleSource_Directory present = new RuleSource_Directory { DirectoryPath = folder.Path };
                // This folder is never created, so this source cannot run.
                RuleSource_Directory missing = new RuleSource_Directory { DirectoryPath = Path.Combine(folder.Path, "missing") };
                job.SourceContainers.Add(present);
                job.SourceContainers.Add(missing);
                job.SourceProfiles.Add(new RuleProfile_CSV { Name = "kept", ContainerID = present.ID });
                job.SourceProfiles.Add(new RuleProfile_CSV { Name = "orphan", ContainerID = missing.ID });
                // A format with no container cannot run either.
                job.OutputFormats.Add(new RuleFormat_CSV());

                // Removing the missing source also removes the profile pointing at it, leaving
                // only the present source and the "kept" profile.
                job.CleanUp();

                Assert.Same(present, Assert.Single(job.SourceContainers));
                Assert.Equal("kept", Assert.Single(job.SourceProfiles).Name);
                Assert.Empty(job.OutputFormats);
            }
        }

        [Fact]
        public void S4_JobUpkeep_AutomaticLinksAndRatioBuckets()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = JobRules.CreateNew();
                job.SourceContainers.Add(new RuleSource_Directory { DirectoryPath = folder.Path });
                job.SourceProfiles.Add(new RuleProfile_CSV());
                job.OutputContainers.Add(new RuleOutput_Directory());
                job.OutputLoggers.Add(new RuleLogger_File());
                job.OutputFormats.Add(new RuleFormat_XML());

                // Each unlinked rule is linked to the only candidate of the needed kind, and the
                // anchor path is taken from the directory source.
                job.MakeAutomaticLinks();

                Assert.Equal(folder.Path, job.AnchorPath);
                Assert.Equal(job.SourceContainers[0].ID, job.SourceProfiles[0].ContainerID);
                Assert.Equal(job.OutputContainers[0].ID, job.OutputLoggers[0].ContainerID);
                Assert.Equal(job.OutputContainers[0].ID, job.OutputFormats[0].ContainerID);
                Assert.Equal(job.OutputLoggers[0].ID, job.OutputFormats[0].LoggerID);
                // GetJobClassContainer returns the collection that owns the given rule.
                Assert.Same(job.OutputFormats, job.GetJobClassContainer(job.OutputFormats[0]));

                RuleShaper_RowRatio shaper = new RuleShaper_RowRatio();
                job.OutputShapers.Add(shaper);
                shaper.InitialiseNew();
                Assert.Equal(new[] { "Data", "Test" }, shaper.Buckets.Select(bucket => bucket.BucketName));
                // Default buckets sum to 100.
                Assert.Equal(100, shaper.Buckets.Sum(bucket => bucket.BucketSize));

                shaper.RowsPerBlock = 200;
                // Raising RowsPerBlock to 200 rescales the buckets to the new total.
                Assert.Equal(200, shaper.Buckets.Sum(bucket => bucket.BucketSize));
                shaper.Buckets[1].BucketSize = 50;
                // Setting the second bucket to 50 leaves the first at 150, so the total stays at
                // 200.
                Assert.Equal(new[] { 150, 50 }, shaper.Buckets.Select(bucket => bucket.BucketSize));
            }
        }

        [Fact]
        public void S4_JobUpkeep_ExternalIDsStayUnique()
        {
            JobRules job = JobRules.CreateNew();
            RuleSource_Directory first = new RuleSource_Directory();
            RuleSource_Directory second = new RuleSource_Directory();
            job.SourceContainers.Add(first);
            job.SourceContainers.Add(second);

            // The default ID is derived from the rule type; a second rule of the same type gets
            // the suffix "-02".
            Assert.Equal("DIRECTORYSOURCECONTAINER", first.ExternalID);
            Assert.Equal("DIRECTORYSOURCECONTAINER-02", second.ExternalID);

            second.ExternalID = "In put!";
            // Spaces and punctuation are stripped from an assigned ID.
            Assert.Equal("Input", second.ExternalID);
            first.ExternalID = "Input";
            // An ID already used by another rule gets a suffix instead of being shared.
            Assert.Equal("Input-02", first.ExternalID);
            Assert.Same(second, job.FindIDRule("Input"));
        }

        [Fact]
        public void S4_JobUpkeep_MigrateFileNameSpaceMakesOldJobsLoad()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = JobRules.CreateNew();
                job.SourceContainers.Add(new RuleSource_Directory { Name = "Old" });
                // Rewrites the "DataStream." type prefixes in the saved text to "DataCleaner.",
                // producing a file that no longer loads.
                string file = folder.File("old.datajob", JobRules.ToString(job, false).Replace("DataStream.", "DataCleaner."));
                Assert.ThrowsAny<System.Exception>(() => JobRules.FromFile(file));

                // Rewrites the file in place so that it loads again with its content intact.
                JobMaintainanceMacros.MigrateFileNameSpace(file);

                Assert.Equal("Old", JobRules.FromFile(file).SourceContainers[0].Name);
            }
        }
    }
}
