/*
 * Asynchronous action that runs an enhancement over every row of a preview table in preview mode.
 * Execute copies the request settings from the parameters into an EnhancementDescriptor, adds the
 * headers and the result map, and initialises an OrchestratorManager on the preview table. It then
 * executes the manager over all rows with progress routed to the monitor. The result holds the
 * caller's TopRow and the same PreviewCells instance that was passed in, so it reflects whatever
 * the orchestrator wrote into that table.
 */
using DataApp.Shared.Engine.Exchange.Stage;
using DataPlus.Engine.DataEnhancement.Constant;
using DataPlus.Engine.Operation.Executor.Model;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;

namespace DataPlus.Engine.DataEnhancement.Actions
{
    public class FetchPreviewActionParams
    {
        public string RequestVerb { get; set; }
        public string RequestUrlTemplate { get; set; }
        public Dictionary<string, string> RequestHeaders { get; set; }
        public string RequestPayloadTemplate { get; set; }
        public Dialect ExchangeDialect { get; set; }
        public bool SkipFilled { get; set; }
        /// <summary>
        /// Not read during the run; it is copied unchanged into the result.
        /// </summary>
        public int TopRow { get; set; }
        public StageTable PreviewCells { get; set; }
        public Dictionary<string, string> ResultMap { get; set; }
    }

    public class FetchPreviewActionResult
    {
        public int TopRow { get; set; }
        public StageTable PreviewCells { get; set; }
    }

    public class FetchPreviewActionAction : IAsynAction<FetchPreviewActionParams, FetchPreviewActionResult>
    {
        /// <summary>
        /// Nothing is prepared here; all work happens in Execute.
        /// </summary>
        public void Initialise(Monitor<FetchPreviewActionParams, FetchPreviewActionResult> monitor)
        {

        }

        public void Execute(Monitor<FetchPreviewActionParams, FetchPreviewActionResult> monitor)
        {
            var monStart = 0;
            // The end index is inclusive: 10 rows give the range 0 to 9, and an empty table gives
            // 0 to -1.
            var monEnd = monitor.Parameter.PreviewCells.Rows.Count - 1;
            // The manager is disposed when the using block ends, before the result is built.
            using (OrchestratorManager vManager = new OrchestratorManager(previewMode: true))
            {
                var enDesp = new Model.EnhancementDescriptor
                {
                    RequestVerb = monitor.Parameter.RequestVerb,
                    RequestUrlTemplate = monitor.Parameter.RequestUrlTemplate,
                    RequestPayloadTemplate = monitor.Parameter.RequestPayloadTemplate,
                    ExchangeDialect = monitor.Parameter.ExchangeDialect,
                    SkipFilled = monitor.Parameter.SkipFilled
                };

                // Add header items
                enDesp.UpdateHeaders(monitor.Parameter.RequestHeaders);

                // Add map items
                enDesp.UpdateMap(monitor.Parameter.PreviewCells, monitor.Parameter.ResultMap);

                vManager.Initialise(monitor.Parameter.PreviewCells, enDesp, null);
                // BatchMonitorSystem wraps the action's monitor so the orchestrator reports
                // through it.
                vManager.Execute(monStart, monEnd, new BatchMonitorSystem(monitor));
            }

            monitor.Result = new FetchPreviewActionResult
            {
                TopRow = monitor.Parameter.TopRow,
                PreviewCells = monitor.Parameter.PreviewCells
            };
        }

        /// <summary>
        /// Empty, so abandoning the action does not interrupt a batch that is already running.
        /// </summary>
        public void Abandon()
        {

        }
    }
}
