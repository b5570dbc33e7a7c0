/*
 * Tests how a job keeps cleaner rules by reference, either embedded in the job file or held in a
 * separate file located relative to the job. The embedded case checks that the reference is
 * created once, becomes valid only after rules are saved into it, and reloads with the same steps
 * and ID. The external case checks that a relative file name follows the job when it is saved to a
 * new folder.
 */
using System.IO;
using DataApp.Shared.Engine.DataClean;
using DataPlus.Tests.Support;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class CleanerReferenceTests
    {
        [Fact]
        public void S6_CleanerReferences_EmbeddedCleanerOpensChangesAndSavesWithTheJob()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = JobRules.CreateNew();
                CleanerReferenceEmbedded embedded = job.CleanerReferences.EnsureEmbedded();
                // Asking for the embedded reference again returns the same instance rather than
                // adding a second one.
                Assert.Same(embedded, job.CleanerReferences.EnsureEmbedded());
                // Expected invalid until rules have been saved into it.
                Assert.False(job.CleanerReferences.HaveEmbeddedValid());

                DataCleanRules rules = embedded.Open();
                rules.Steps.Add("Upper Case");
                embedded.Save(rules);
                Assert.True(job.CleanerReferences.HaveEmbeddedValid());

                job.SaveAs(Path.Combine(folder.Path, "job"));
                // Index 0 is the embedded reference, the only one this job has.
                DataCleanRules loaded = JobRules.FromFile(job.FileName).CleanerReferences[0].Open();
                Assert.Contains("Upper Case", loaded.Steps);
                Assert.Equal(rules.ID, loaded.ID);
            }
        }

        [Fact]
        public void S6_CleanerReferences_ExternalCleanerReloadsWithTheJobAndFollowsItsPath()
        {
            using (TempFolder first = new TempFolder())
            using (TempFolder second = new TempFolder())
            {
                JobRules job = JobRules.CreateNew();
                job.SaveAs(Path.Combine(first.Path, "job"));
                CleanerReferenceExternal external = job.CleanerReferences.EnsureExternal();
                // The file name is relative, so it is resolved against the folder the job was
                // saved in.
                external.FileName = Path.Combine("rules", "harbour.dataclean");
                // No file exists yet, so Open gives null.
                Assert.Null(external.Open());

                DataCleanRules rules = DataCleanRules.CreateNew(true);
                rules.Steps.Add("First");
                // The rules folder must exist before Save can write the file.
                Directory.CreateDirectory(external.ResolvedPath);
                external.Save(rules);
                Assert.True(job.CleanerReferences.HaveExternalValid());
                // The reference takes its name from the file name without extension.
                Assert.Equal("harbour", external.Name);
                job.Save();
                Assert.Equal(new[] { "First" }, JobRules.FromFile(job.FileName).CleanerReferences[0].Open().Steps);

                job.SaveAs(Path.Combine(second.Path, "job"));
                // After SaveAs into the second folder, the same relative name resolves under that
                // folder.
                Assert.Equal(Path.Combine(second.Path, "rules", "harbour.dataclean"), external.ResolvedFileName);
                rules.Steps[0] = "Second";
                Directory.CreateDirectory(external.ResolvedPath);
                external.Save(rules);
                Assert.Equal(new[] { "Second" }, JobRules.FromFile(job.FileName).CleanerReferences[0].Open().Steps);
            }
        }
    }
}
