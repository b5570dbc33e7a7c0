using System;
using System.IO;
using System.Threading;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.AsyncOperations.OperationExecution;
using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
using DataPlus.Engine.Exchange.Merge;
using DataPlus.Engine.Macro;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Executor.Helper;
using DataPlus.Engine.Operation.Executor.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine.Support
{
    /// <summary>
    /// The 001 tests share the application zone (its services): they run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class EngineCollection
    {
        /// <summary>
        /// The same name ties each test class's Collection attribute to this definition.
        /// </summary>
        public const string Name = "DataPlusEngine";
    }

    /// <summary>
    /// Joins the engine the way the DataPlus program does.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// the file's columns, read through the source rule's CSV source (as the program loads a document)
        /// </summary>
        public static MergeColumnCollection SourceColumns(DelimitersRuleSource rule, string sourcePath, out StageTable previewData)
        {
            // The source is opened with a null argument and disposed once every row has been
            // copied.
            using (ISource source = DelimeterHelper.CreateSourceDescriptor(rule, sourcePath).CreateSource(null))
            {
                previewData = new StageTable();
                // Column copies, so previewData owns its own columns.
                foreach (DataColumn column in source.OpenSchema())
                    previewData.Columns.AddNewCopy(column);
                SourceData row = new SourceData();
                while (source.FetchRow(row))
                    previewData.AddRow(row);
            }
            return new MergeColumnCollection(previewData.Columns);
        }

        /// <summary>
        /// a Fill Web API definition over the source: the output columns by name, new columns added to the file's
        /// </summary>
        public static OperationDefinition_FillRemote Define(string sourcePath, string outputPath, string[] outputColumns, params string[] newColumns)
        {
            OperationDefinition_FillRemote definition = new OperationDefinition_FillRemote();
            definition.Exchange.FileNameSource = sourcePath;
            definition.Exchange.FileNameOutput = outputPath;

            // Only the columns are needed here; the preview rows are discarded.
            MergeColumnCollection columns = SourceColumns(definition.Exchange.DelimitersSourceSource, sourcePath, out _);
            foreach (string name in newColumns)
                columns.Add(name, null).OutputAction = MergeColumn.MergeType.PlusNew;
            foreach (string name in outputColumns)
                definition.Exchange.ColumnsOutput.Add(new ColumnRef(columns.FindByName(name)));
            return definition;
        }

        /// <summary>
        /// queues the definition's operation on a started execute manager
        /// </summary>
        public static QueuedRun Start(OperationDefinition_FillRemote definition)
        {
            // The working directory is the source file's folder.
            return new QueuedRun(definition.CreateOperation(new OperationContext { WorkingDirectory = Path.GetDirectoryName(definition.Exchange.FileNameSource) }));
        }
    }

    /// <summary>
    /// An operation queued on its own execute manager, which stops once the operation completes.
    /// </summary>
    public sealed class QueuedRun
    {
        private readonly OperationExecuteManager _manager = new OperationExecuteManager();
        private readonly ManualResetEventSlim _complete = new ManualResetEventSlim();

        public QueuedRun(OperationExecutor_Base executor)
        {
            // Subscribed before the task is queued and processing starts, so the completion event
            // cannot be missed.
            _manager.TaskComplete += (sender, args) => _complete.Set();
            Tracker = _manager.QueueCleanTask(executor);
            _manager.StartProcessing();
        }

        public OperationTracker Tracker { get; }

        /// <summary>
        /// waits for the manager's TaskComplete event, then stops the manager
        /// </summary>
        public OperationTracker WaitComplete()
        {
            try
            {
                // A timeout fails the test, and the finally block still stops the manager.
                Assert.True(_complete.Wait(TimeSpan.FromSeconds(60)), "the operation did not complete");
                return Tracker;
            }
            finally
            {
                _manager.StopProcessing();
                // The event is disposed here, so WaitComplete can be called only once.
                _complete.Dispose();
            }
        }
    }
}
