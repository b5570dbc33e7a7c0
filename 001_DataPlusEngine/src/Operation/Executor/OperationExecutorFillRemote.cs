/*
 * Streams rows from a source file, enriches them block by block through a remote API and writes
 * the result to an output target. The constructor copies the request settings from the definition
 * and compiles the headers and the result map. Execute builds a target schema from the output
 * columns and maps source columns onto it. It then repeatedly fills a table with up to 1000 rows,
 * hands that block to OrchestratorManager, writes every row and resets the batch counter. The loop
 * ends when a block comes back short or the monitor stops running, and a target that was created
 * is closed on both success and failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Stage;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.FormatList;
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.Operation.Executor.Helper;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using DataPlus.Engine.DataEnhancement;
using DataPlus.Engine.DataEnhancement.Model;
using DataPlus.Engine.Operation.Executor.Model;

namespace DataPlus.Engine.Operation.Executor
{
    public class OperationExecutorFillRemote : Shared.OperationExecutor_Base
    {   
        private readonly string _requestVerb;
        private readonly string _requestUrlTemplate;
        private readonly IDictionary<string, string> _requestHeaders;
        private readonly string _requestPayloadTemplate;
        private readonly DataPlus.Engine.DataEnhancement.Constant.Dialect _exchangeDialect;
        private readonly bool _skipFilled;
        private readonly decimal _costPerRow;
        private readonly IDictionary<string, string> _resultMap;
        
        internal OperationExecutorFillRemote(
            Shared.OperationContext operationContext,
            OperationDefinition_FillRemote ruleCopy) : base(operationContext, ruleCopy)
        {
            _requestVerb = ruleCopy.RequestVerb;
            _requestUrlTemplate = ruleCopy.RequestUrlTemplate;
            // Headers and the result map are compiled once here, so every Execute call reuses the
            // same dictionaries.
            _requestHeaders = ruleCopy.RequestHeaders.Compile();
            _requestPayloadTemplate = ruleCopy.RequestPayloadTemplate;
            _exchangeDialect = ruleCopy.ExchangeDialect;
            _skipFilled = ruleCopy.SkipFilled;
            _costPerRow = ruleCopy.CostPerRow;
            _resultMap = ruleCopy.ResultMap.Compile();
        }
        
        public override string Name => "Enhance Data from API";
        /// <summary>
        /// The target name and location both come from the exchange's output file path.
        /// </summary>
        public override string TargetName => Exchange.TargetName;
        public override string TargetLocation => Exchange.TargetLocation;

        public override void Execute(IOperationMonitor monitor, ILogHandle logHandle)
        {
            int rowIndex = 0;
            StageColumnCollection stageColumnsTarget = null;
            // Declared outside the try so the catch and finally blocks can close the target with
            // the same schema it was opened with.
            ITarget dataTarget = null;
            try
            {
                // Path.GetFileName is applied to both values, so the directory part shows only its
                // last segment; for example, a/b shows as b.
                monitor.UpdateMessage("Merging '" + Path.GetFileName(Exchange.TargetName) + "' and '" + Path.GetFileName(Exchange.TargetLocation) + "'");
                // The source is disposed when this using block exits, including when an exception
                // propagates out of it.
                using (var dataSource = Exchange.CreateSource(logHandle.LogTarget))
                {
                    // One SourceData instance is reused for every fetched row. CopyRowData moves
                    // its cells into the new table row before the next fetch.
                    var sourceData = new SourceData();

                    // A block holds at most this many rows at a time and is sent to the enhancer
                    // as a whole. A block with fewer rows signals that the source is exhausted.
                    const int blockSizeRead = 1000;
                
                    rowIndex = 0;
                
                    // Read schema information
                    var stageColumnsSource = dataSource.OpenSchema();

                    // source and target need same number of columns, so clone predefined output columns 
                    stageColumnsTarget = new StageColumnCollection();

                    // There needs to be a mapping from the source columns onto the target columns.
                    // There definitely wont be a 1:1 relationship between input and output columns, so they are added as they are added.
                    // NOTES : Anything unmatched will have the default value in it.
                    var mapSourceTarget = TableHelper.AddColumns(stageColumnsTarget, stageColumnsSource, Exchange.OutputColumns);
                    // The preview table uses the target column schema, so enhancer results land in
                    // output columns and each row can be written to the target unchanged.
                    var previewTable = new StageTableHeadless(stageColumnsTarget);
                    // The source's value bag is passed on to the target, and the target is opened
                    // with the target schema before any row is written.
                    dataTarget = Exchange.CreateTarget(dataSource.ValueBag, logHandle.LogTarget);
                    dataTarget.Open(stageColumnsTarget);
                    
                    // Wraps the operation monitor so the enhancer reports its progress against the
                    // block row counter.
                    var apiMonitor = new BatchMonitorOperation(monitor);

                    using (var enhancer = new OrchestratorManager(previewMode: false))
                    {
                        var descriptor = new EnhancementDescriptor
                        {
                            RequestVerb         = _requestVerb,
                            RequestUrlTemplate  = _requestUrlTemplate,
                            RequestPayloadTemplate = _requestPayloadTemplate,
                            ExchangeDialect     = _exchangeDialect,
                            SkipFilled          = _skipFilled
                        };

                        // Populate Header and Map
                        descriptor.UpdateHeaders(_requestHeaders);
                        // The result map is resolved against the preview table, whose columns are
                        // the output schema.
                        descriptor.UpdateMap(previewTable, _resultMap);

                        // Initialise Enhancement Engine
                        enhancer.Initialise(
                            previewTable,
                            descriptor,
                            logHandle: logHandle);

                        // Process table while data is available and monitor permits operation
                        while (monitor.Running)
                        {
                            // Clearing at the start of each pass lets the same table be reused, so
                            // rows from the previous block are not sent or written again.
                            previewTable.Rows.Clear();

                            // Filling stops at 1000 rows, when the monitor stops running, or when
                            // FetchRow returns false at the end of the source.
                            while (previewTable.Rows.Count < blockSizeRead && monitor.Running && dataSource.FetchRow(sourceData))
                            {
                                var newRow = previewTable.CreateRow();
                                // The row is added before its values are set. Output columns that
                                // have no mapped source column keep their default value.
                                previewTable.Rows.Add(newRow);

                                Helper.TableHelper.CopyRowData(
                                    sourceData: sourceData,
                                    stageColumnsSource: stageColumnsSource, 
                                    rowTarget:newRow,
                                    mapSourceTarget: mapSourceTarget);
                                
                                monitor.IncReadRowCount();
                            }

                            // An empty block skips the enhancer and writing. For example, with
                            // 2000 source rows, two full blocks are processed, the third pass
                            // reads nothing, and the short-block check below then ends the loop.
                            if (previewTable.Rows.Count > 0)
                            {
                                int currentRow = 0;
                                // The range is inclusive: a block of 250 rows is sent as rows 0
                                // through 249.
                                int lastRow = previewTable.Rows.Count-1;
                                
                                // use bulk api for apc calls. Enhancer is stateless so can be updated mid stream
                                enhancer.Execute(
                                        startRow: currentRow,
                                        endRow: lastRow,
                                        monitor: apiMonitor);
                               
                                // Write Outbound Data
                                // Loop through and write out any new rows
                                foreach (StageRow rowTarget in previewTable.Rows)
                                {
                                    // Every row in the block is written with the target schema,
                                    // whether or not the enhancer changed it.
                                    dataTarget.WriteRow(stageColumnsTarget, rowTarget);
                                    rowIndex++;
                                }
                                // Resets the block row counter so that progress for the next block
                                // starts again from zero.
                                apiMonitor.Reset();
                            }

                            // do we need more data?
                            if( previewTable.Rows.Count < blockSizeRead)
                            {
                                // there is no more data left
                                break;
                            }
                        }
                        // Called after the loop ends, either because a block came back short or
                        // because the monitor stopped running. It is not reached when an exception
                        // is thrown.
                        enhancer.Complete();
                    }
                }
            }
            catch
            {
                
                // On failure, the target is closed with false and then set to null, so the finally
                // block does not close it a second time; the exception is then rethrown.
                if (dataTarget != null)
                {
                    // finalise and close target
                    dataTarget.Close(stageColumnsTarget, false);
                    dataTarget = null;
                }
                throw;
            }
            finally
            {
                // After a normal run the target is still set, so it is closed here with the
                // default arguments.
                if (dataTarget != null)
                {
                    // finalise and close target
                    dataTarget.Close(stageColumnsTarget);
                    dataTarget = null;
                }
            }
            // Reached only when no exception escaped from the processing above.
            monitor.UpdateMessage("Processed");
        }
    }
}
