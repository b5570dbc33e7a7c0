/*
 * Tests the editing model of a job: every change to its rule collections or to a rule raises
 * JobChanged, bumps ChangeCount and is recorded by the UndoBroker so it can be undone and redone
 * in order. Batches group several edits into one undo step, and jobs created with undo off or
 * loaded from text record nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class JobEditTests
    {
        private static IEnumerable<string> Names(JobRules job) => job.SourceContainers.Select(rule => rule.Name);

        [Fact]
        public void S2_EditingWithUndo_ChangesAreCountedRaisedUndoneAndRedone()
        {
            // The argument true turns undo recording on; the third test passes false.
            JobRules job = JobRules.CreateNew(true);
            List<JobChangeAction> raised = new List<JobChangeAction>();
            job.JobChanged += (sender, args) => raised.Add(args.Action);

            RuleSource_Directory first = new RuleSource_Directory { Name = "A" };
            job.SourceContainers.Add(first);
            job.SourceContainers.Add(new RuleSource_Directory { Name = "B" });
            first.Name = "A2";
            // Moving index 0 to 1 gives order B, A2 before the removal.
            job.SourceContainers.MoveItem(0, 1);
            job.SourceContainers.RemoveAt(0);

            // A removal raises two events, Removing and then Removed.
            Assert.Equal(new[] { JobChangeAction.Added, JobChangeAction.Added, JobChangeAction.Changed, JobChangeAction.Moved,
                JobChangeAction.Removing, JobChangeAction.Removed }, raised);
            Assert.Equal(new[] { "A2" }, Names(job));
            // Only a lower bound is checked, since the exact count is not part of the contract
            // tested here.
            Assert.True(job.ChangeCount >= 5);
            Assert.True(job.HasChanged());

            Assert.True(job.UndoBroker.Undo());
            // Each undo reverses one edit, newest first: the removal, then the move, then the
            // rename.
            Assert.Equal(new[] { "B", "A2" }, Names(job));
            Assert.True(job.UndoBroker.Undo());
            Assert.Equal(new[] { "A2", "B" }, Names(job));
            Assert.True(job.UndoBroker.Undo());
            Assert.Equal(new[] { "A", "B" }, Names(job));

            Assert.True(job.UndoBroker.Redo());
            Assert.True(job.UndoBroker.Redo());
            // Two redos reapply the rename and the move, giving B, A2 again.
            Assert.Equal(new[] { "B", "A2" }, Names(job));

            // Undoing back past the two additions empties the job, and HasChanged then reports
            // false.
            while (job.UndoBroker.Undo()) { }
            Assert.Empty(job.SourceContainers);
            Assert.False(job.HasChanged());
        }

        [Fact]
        public void S2_EditingWithUndo_BatchUndoesAsOneStep()
        {
            JobRules job = JobRules.CreateNew(true);
            RuleSource_Directory source = new RuleSource_Directory { Name = "A", DirectoryPath = "/data/in" };
            job.SourceContainers.Add(source);
            List<JobChangeAction> raised = new List<JobChangeAction>();
            job.JobChanged += (sender, args) => raised.Add(args.Action);

            // Entering succeeds only when no batch is already open; the second call returns false.
            Assert.True(job.EnterUndoBatch());
            Assert.False(job.EnterUndoBatch());
            source.Name = "B";
            source.DirectoryPath = "/data/other";
            Assert.True(job.ExitUndoBatch());
            // Closing the batch raises BatchComplete after the grouped change events.
            Assert.Equal(JobChangeAction.BatchComplete, raised.Last());

            // One undo reverts both property changes made inside the batch, and the container
            // stays.
            job.UndoBroker.Undo();
            Assert.Equal("A", source.Name);
            Assert.Equal("/data/in", source.DirectoryPath);
            Assert.Single(job.SourceContainers);

            Assert.True(job.EnterUndoBatch());
            // Closing a batch that held no change returns false.
            Assert.False(job.ExitUndoBatch());
        }

        [Fact]
        public void S2_EditingWithUndo_LoadingAndUndoDisabledRecordNothing()
        {
            JobRules job = JobRules.CreateNew(false);
            job.SourceContainers.Add(new RuleSource_Directory());
            Assert.False(job.UndoBroker.Undo());
            Assert.Single(job.SourceContainers);
            // With undo off, changes are still counted but nothing can be undone.
            Assert.Equal(1, job.ChangeCount);

            JobRules loaded = JobRules.FromString(JobRules.ToString(job, false));
            // Loading from text does not count as changes and leaves nothing to undo.
            Assert.Equal(0, loaded.ChangeCount);
            Assert.False(loaded.UndoBroker.Undo());
            Assert.Single(loaded.SourceContainers);
        }

        /// <summary>
        /// Edits inside a rule's own lists, such as a source's web resources or a profile's tables,
        /// go on the same undo stack as top-level edits.
        /// </summary>
        [Fact]
        public void S2_EditingWithUndo_NestedCollectionsUndoToo()
        {
            JobRules job = JobRules.CreateNew(true);
            RuleSource_HTTPRequest web = new RuleSource_HTTPRequest();
            RuleProfile_SQLTable tables = new RuleProfile_SQLTable();
            job.SourceContainers.Add(web);
            job.SourceProfiles.Add(tables);

            web.WebResources.Add(new WebResource { ResourceURL = "http://localhost/a.htm" });
            tables.Tables.Add(new TableMarker { TableName = "Customers" });
            tables.Tables[0].TableName = "Orders";

            // Undo order: the table rename, then the table addition, then the web resource
            // addition; the redo then restores the resource.
            job.UndoBroker.Undo();
            Assert.Equal("Customers", tables.Tables[0].TableName);
            job.UndoBroker.Undo();
            Assert.Empty(tables.Tables);
            job.UndoBroker.Undo();
            Assert.Empty(web.WebResources);
            job.UndoBroker.Redo();
            Assert.Equal("http://localhost/a.htm", Assert.Single(web.WebResources).ResourceURL);
        }
    }
}
