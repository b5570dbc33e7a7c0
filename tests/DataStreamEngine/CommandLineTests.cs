/*
 * Tests the command-line surface of a job: each rule with an ExternalID exposes its location or
 * connection properties as variables named "ExternalID.Property", and those variables can be
 * listed, applied back onto the rules, and written into a batch file that runs the job.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataPlus.Tests.Support;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Scripting.Script;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class CommandLineTests
    {
        /// <summary>
        /// Builds a job with one directory source, one directory output and one SQL Server output,
        /// each with an ExternalID that prefixes its variable names.
        /// </summary>
        private static JobRules MakeJob(string folder)
        {
            JobRules job = JobRules.CreateNew();
            job.SourceContainers.Add(new RuleSource_Directory { ExternalID = "IN", DirectoryPath = folder });
            job.OutputContainers.Add(new RuleOutput_Directory { ExternalID = "OUT", DirectoryPath = "/data/out" });
            job.OutputContainers.Add(new RuleOutput_SQLServer { ExternalID = "DB", ServerName = "server", DataBaseName = "sales" });
            return job;
        }

        [Fact]
        public void S5_CommandLine_VariablesListedAndApplied()
        {
            JobRules job = MakeJob("/data/in");

            Assert.Equal(new Dictionary<string, string>
            {
                { "IN.SourceLocation", "/data/in" },
                { "OUT.OutputLocation", "/data/out" },
                { "DB.ServerName", "server" },
                { "DB.DatabaseName", "sales" }
            }, ScriptJob.ListVariables(job).ToDictionary(pair => pair.Key, pair => pair.Value));

            // Of these five keys only the first two name an existing rule and property; an unknown
            // property, an unknown ID and a key without a dot are ignored, so the count is 2.
            int changed = ScriptJob.ApplyVariables(job, new Dictionary<string, string>
            {
                { "IN.SourceLocation", "/other/in" },
                { "DB.DatabaseName", "archive" },
                { "DB.Unknown", "x" },
                { "NOBODY.SourceLocation", "x" },
                { "no dot", "x" }
            });

            Assert.Equal(2, changed);
            Assert.Equal("/other/in", ((RuleSource_Directory)job.SourceContainers[0]).DirectoryPath);
            Assert.Equal("archive", ((RuleOutput_SQLServer)job.OutputContainers[1]).DataBaseName);
        }

        [Fact]
        public void S5_CommandLine_BatchFileRunsTheJobWithItsVariables()
        {
            using (TempFolder folder = new TempFolder())
            {
                JobRules job = MakeJob(folder.Path);
                // The name has no extension; the batch file refers to the job as
                // "Nightly.datajob".
                job.SaveAs(Path.Combine(folder.Path, "Nightly"));

                // With false, the batch file is written without the per-variable switches, as the
                // last assertions check.
                string plain = File.ReadAllText(job.MakeBatchFile(@"C:\Tools", false));
                // With true, the batch file sits next to the job and is named "<job> Command (with
                // variables).bat".
                string batchFile = job.MakeBatchFile(@"C:\Tools", true);

                Assert.Equal(Path.Combine(folder.Path, "Nightly Command (with variables).bat"), batchFile);
                string text = File.ReadAllText(batchFile);
                Assert.Contains("SET commandLocation=C:\\Tools", text);
                // The trailing caret continues the command onto the following variable lines.
                Assert.Contains("\"%commandLocation%\\DataStream.Command.exe\" \"Nightly.datajob\" ^", text);
                Assert.Contains("/DB.DatabaseName:\"sales\"", text);
                Assert.DoesNotContain("/IN.SourceLocation", plain);
                // The file ends with PAUSE.
                Assert.EndsWith("PAUSE", text.TrimEnd());
            }
        }
    }
}
