/*
 * Tests the quick ways to build a ready-linked job: from a directory, which adds a CSV profile for
 * each delimited file extension found, from a single file, and from an empty job through
 * InitialiseNew and AddEmbeddedCleaner. Each case checks that the generated source, profiles,
 * output, logger and format are wired to one another by ID.
 */
using System.Linq;
using DataPlus.Tests.Support;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputLogger.Loggers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class QuickJobTests
    {
        [Fact]
        public void S3_QuickJobs_FromDirectoryMakesAProfilePerDelimitedExtension()
        {
            using (TempFolder folder = new TempFolder())
            {
                folder.File("a.csv");
                folder.File("sub/b.csv");
                folder.File("c.tsv");
                // The JSON file gets no profile; only delimited text extensions do.
                folder.File("d.json", "{}");

                // With true the source is set to recurse, and profiles come out as *.csv then
                // *.tsv.
                JobRules job = JobCreation.FromDirectory(folder.Path, true);

                RuleSource_Directory source = Assert.IsType<RuleSource_Directory>(Assert.Single(job.SourceContainers));
                Assert.Equal(folder.Path, source.DirectoryPath);
                Assert.True(source.RecurseDirectory);
                RuleProfile_CSV[] profiles = job.SourceProfiles.Cast<RuleProfile_CSV>().ToArray();
                Assert.Equal(new[] { "*.csv", "*.tsv" }, profiles.Select(profile => profile.TextFile.FileNameFilter));
                // The tab separator is stored by the name "Tab" rather than as a tab character.
                Assert.Equal(new[] { ",", "Tab" }, profiles.Select(profile => profile.Delimeters.FieldSeparate));
                Assert.All(profiles, profile => Assert.Equal(source.ID, profile.ContainerID));
                RuleOutput_Directory output = Assert.IsType<RuleOutput_Directory>(Assert.Single(job.OutputContainers));
                Assert.Equal(output.ID, Assert.IsType<RuleLogger_File>(Assert.Single(job.OutputLoggers)).ContainerID);
                Assert.Equal(output.ID, Assert.IsType<RuleFormat_CSV>(Assert.Single(job.OutputFormats)).ContainerID);

                // With the flag false, the job gets a single profile, for *.csv.
                Assert.Equal("*.csv", Assert.IsType<RuleProfile_CSV>(Assert.Single(JobCreation.FromDirectory(folder.Path, false).SourceProfiles)).TextFile.FileNameFilter);
            }
        }

        [Fact]
        public void S3_QuickJobs_FromFileInitialiseNewAndEmbeddedCleaner()
        {
            using (TempFolder folder = new TempFolder())
            {
                // For a single file, the profile filter is the file name itself, the separator
                // comes from the ".psv" extension, and the source directory is the file's folder.
                JobRules job = JobCreation.FromFile(folder.File("data.psv"), false);

                RuleProfile_CSV profile = Assert.IsType<RuleProfile_CSV>(Assert.Single(job.SourceProfiles));
                Assert.Equal("data.psv", profile.TextFile.FileNameFilter);
                Assert.Equal("|", profile.Delimeters.FieldSeparate);
                Assert.Equal(folder.Path, ((RuleSource_Directory)job.SourceContainers[0]).DirectoryPath);
            }

            JobRules empty = JobRules.CreateNew();
            // Adds one directory source and one directory output, and returns the source.
            RuleSource_Directory source = empty.InitialiseNew();
            Assert.Same(source, Assert.Single(empty.SourceContainers));
            Assert.IsType<RuleOutput_Directory>(Assert.Single(empty.OutputContainers));

            empty.AddEmbeddedCleaner();
            // A freshly added embedded cleaner already counts as executable.
            Assert.True(Assert.IsType<CleanerReferenceEmbedded>(Assert.Single(empty.CleanerReferences)).IsExecutable);
        }
    }
}
