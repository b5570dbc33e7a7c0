using System.IO;
using DataApp.Shared.Engine.DataClean;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using Xunit;
using DataPlus.Tests.Support;

namespace DataPlus.Tests.DataStreamEngine
{
    public class CleanerReferenceTests
    {
        [Fact]
        public void S6_CleanerReferences_EmbeddedCleanerOpensChangesAndSavesWithTheJob()
        {
            using TempFolder folder = new TempFolder();
            JobRules job = JobRules.CreateNew(true);
            CleanerReferenceEmbedded embedded = job.CleanerReferences.EnsureEmbedded();
            Assert.Same(embedded, job.CleanerReferences.EnsureEmbedded());
            Assert.False(job.CleanerReferences.HaveEmbeddedValid());

            DataCleanRules rules = embedded.Open();
            Assert.True(rules.HasChanged());
            rules.Steps.Add("Upper Case");
            embedded.Save(rules);
            Assert.False(embedded.IsDirty);
            Assert.Equal(rules.ID, embedded.CleanerID);

            job.SaveAs(Path.Combine(folder.Path, "job"));
            CleanerReference loaded = JobRules.FromFile(job.FileName).CleanerReferences[0];
            Assert.True(job.CleanerReferences.HaveOnlyEmbedded());
            Assert.Contains("Upper Case", loaded.Open().Steps);
            Assert.Equal(rules.ID, loaded.Open().ID);
        }

        [Fact]
        public void S6_CleanerReferences_ExternalCleanerFollowsTheJobPath()
        {
            using TempFolder first = new TempFolder();
            using TempFolder second = new TempFolder();
            JobRules job = JobRules.CreateNew(true);
            job.SaveAs(Path.Combine(first.Path, "job"));
            CleanerReferenceExternal external = job.CleanerReferences.EnsureExternal();
            external.FileName = Path.Combine("cleaners", "clean.dataclean");
            Assert.Equal(Path.Combine(first.Path, "cleaners", "clean.dataclean"), external.ResolvedFileName);
            Assert.False(external.CanOpen());
            Assert.Null(external.Open());

            DataCleanRules rules = DataCleanRules.CreateNew(true);
            rules.Steps.Add("First");
            Directory.CreateDirectory(external.ResolvedPath);
            external.Save(rules);
            Assert.True(job.CleanerReferences.HaveExternalValid());
            Assert.Equal("clean", external.Name);

            rules.Steps[0] = "Second";
            DataCleanRules.ToFile(second.File(Path.Combine("cleaners", "clean.dataclean"), ""), rules, true);
            job.SaveAs(Path.Combine(second.Path, "job"));

            Assert.Equal(Path.Combine(second.Path, "cleaners", "clean.dataclean"), external.ResolvedFileName);
            Assert.Equal(new[] { "Second" }, external.Open().Steps);
            Assert.Equal(Path.Combine("cleaners", "clean.dataclean"), external.FileName());
        }
    }
}
