/*
 * Runs one batch of row enrichment over a text store: it hands rows one at a time to player tasks
 * running on an executor pool and writes their results back into the rows. Initialise must be
 * called first; it copies the descriptor and builds the token map, which gives the source columns
 * for the request templates, and the output map, which gives the target column for each result
 * path. Execute then clamps the row range, queues up to Executor.RequiredThreads tasks and starts
 * the queue thread. Each task calls NextRow to claim a row, then Update or Error. Shared fields
 * are read and written under SyncObject. OnIdle stops the thread once the monitor stops running or
 * no queued tasks or busy threads remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using DataPlus.Engine.DataEnhancement.Contract;
using DataPlus.Engine.DataEnhancement.Helper;
using DataPlus.Engine.DataEnhancement.Interface;
using DataPlus.Engine.DataEnhancement.Model;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStore.Interface;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.ProxyManager.Interface;
using WelmeLio.Core.WEBEngine.Helper;

namespace DataPlus.Engine.DataEnhancement
{
    /// <summary>
    /// Acts as the task manager for its own queued IPlayerTask items; PlayerTask reaches it through
    /// the IOrchestrator interface.
    /// </summary>
    public class OrchestratorManager : ThreadQueue<IPlayerTask, ExecutorPool<IPlayerTask>>,
                                       IOrchestrator
    {
        private ILogHandle _logHandle;
        private EnhancementDescriptor _enhancementDescriptor;
        private IBatchMonitor _monitor;
        private ITextStore _viewUpdate;
        private int _startRow;
        private int _endRow;
        /// <summary>
        /// Counts rows already handed out, relative to _startRow, not rows finished; the next row
        /// index is _startRow + _currentRow.
        /// </summary>
        private int _currentRow;
        private bool _skipFilled;
        private int _updateCount;
        private int _errorCount;
        private Dictionary<string, string>? _requestHeaders;
        /// <summary>
        /// Maps each template token to its source column; a null column makes the token's query
        /// value null.
        /// </summary>
        private Dictionary<string, IDataColumn> _tokenMap;
        /// <summary>
        /// Sorted keys of the result map; position i in a task's result array is written to the
        /// column for _outputPaths[i].
        /// </summary>
        private string[] _outputPaths;
        private Dictionary<string, IDataColumn> _outputMap;

        /// <summary>
        /// Preview mode uses max(4, cores) threads, otherwise max(8, cores × 4); with 6 cores that
        /// gives 6 or 24.
        /// </summary>
        public OrchestratorManager(bool previewMode)
        {
            // Can be null, and ProxyManager is then null too, so tasks fetch without a proxy.
            _internetEnvironmentService = WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current.Services.TryLocate<IInternetEnvironmentService>();
            if (previewMode)
                Executor.RequiredThreads = Math.Max(4, Environment.ProcessorCount);
            else
                Executor.RequiredThreads = Math.Max(8, Environment.ProcessorCount * 4);
        }

        /// <summary>
        /// Runs once, before the first instance is created.
        /// </summary>
        static OrchestratorManager()
        {
            ConfigurationHelper.InitInternet();
        }


        ILogHandle IOrchestrator.LogHandle
        {
            get
            {
                lock (SyncObject)
                    return _logHandle;
            }
        }

        public IProxyManager? ProxyManager => _internetEnvironmentService?.ProxyManager;

        public Dictionary<string, string>? RequestHeaders
        {
            get
            {
                lock (SyncObject)
                    return _requestHeaders;
            }
        }

        string[]? IOrchestrator.OutputPaths
        {
            get
            {
                lock (SyncObject)
                    return _outputPaths;
            }
        }

        public int CurrentRow
        {
            get
            {
                lock (SyncObject)
                    return _currentRow;
            }
        }

        public int UpdateCount
        {
            get
            {
                lock (SyncObject)
                    return _updateCount;
            }
        }

        public int ErrorCount
        {
            get
            {
                lock (SyncObject)
                    return _errorCount;
            }
        }

        /// <summary>
        /// Hands out rows in order until the clamped end; with start 10 and end 12 it returns rows
        /// 10, 11 and 12, then false. A skipped row still uses up its slot and returns true, with
        /// SkipRow set and its query values cleared so no stale values carry over from the reused
        /// QueryData.
        /// </summary>
        bool IOrchestrator.NextRow(QueryData queryData)
        {
            lock (SyncObject)
            {
                if (_viewUpdate == null)
                    return false;

                if (_startRow + _currentRow <= _endRow)
                {
                    int n = _startRow + _currentRow;

                    ITextRow rowCurrent = _viewUpdate.Rows[n];

                    queryData.RowIndex = n;
                    queryData.RowID = rowCurrent.ID;

                    // A row is skipped only when skipping is on and at least one of its output
                    // columns already has text.
                    if (_skipFilled && !IsTargetDataEmpty(rowCurrent))
                    {
                        queryData.QueryValues.Clear();
                        queryData.SkipRow = true;
                    }
                    else
                    {
                        FillQueryData(rowCurrent, _tokenMap, queryData);
                        queryData.SkipRow = false;
                    }
                    _currentRow++;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the row by ID and pairs resultData[i] with _outputPaths[i]; extra entries on
        /// either side are ignored. A null result or an unknown ID changes nothing and is not
        /// counted.
        /// </summary>
        void IOrchestrator.Update(ulong rowID, string[] resultData)
        {
            if (resultData == null) return;
            lock (SyncObject)
            {
                if (_viewUpdate == null)
                    return;

                ITextRow? trow = _viewUpdate.Rows.FindID(rowID);
                if (trow != null)
                {
                    for (int i = 0; i < _outputPaths.Length && i < resultData.Length; i++)
                    {
                        string key = _outputPaths[i];
                        trow[_outputMap[key]] = resultData[i];
                    }
                    _updateCount++;
                }
            }
        }

        /// <summary>
        /// Only counts the failure, and only for a row that is still present; the exception itself
        /// is not stored.
        /// </summary>
        void IOrchestrator.Error(ulong rowID, Exception expError)
        {
            lock (SyncObject)
            {
                if (_viewUpdate == null)
                    return;

                ITextRow? trow = _viewUpdate.Rows.FindID(rowID);
                if (trow != null)
                {
                    _errorCount++;
                }
            }
        }

        public void Initialise(ITextStore viewUpdate,
                               EnhancementDescriptor enhancementDescriptor,
                               ILogHandle logHandle)
        {
            lock (SyncObject)
            {
                // Later fields come from this copy, except SkipFilled, which is read from the
                // argument.
                _enhancementDescriptor = (EnhancementDescriptor)enhancementDescriptor.Clone();

                _viewUpdate = viewUpdate;
                _skipFilled = enhancementDescriptor.SkipFilled;

                _requestHeaders = _enhancementDescriptor.RequestHeaders.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

                _tokenMap = ObjectFactory.GenerateSourceMap(viewUpdate.Columns,
                                                            _enhancementDescriptor.RequestUrlTemplate,
                                                            _enhancementDescriptor.RequestPayloadTemplate);
                _outputMap = _enhancementDescriptor.ResultMap.ToDictionary(item => item.Key, item => item.Value);
                // Sorting the keys makes the output order fixed, and tasks index their results by
                // this order.
                _outputPaths = _enhancementDescriptor.ResultMap.Keys.OrderBy(item => item).ToArray();

                _logHandle = logHandle;
            }
        }

        /// <summary>
        /// Clamps the range to the store, resets the counters and queues one task per row, up to
        /// the thread limit. Rows 0..2 with 8 threads give 3 tasks; an empty or reversed range
        /// gives none.
        /// </summary>
        public void Execute(int startRow, int endRow, IBatchMonitor monitor)
        {
            lock (SyncObject)
            {
                _monitor = monitor;
                _startRow = Math.Max(startRow, 0);
                _endRow = Math.Min(endRow, _viewUpdate.Rows.Count - 1);
                _currentRow = 0;
                _updateCount = 0;
                _errorCount = 0;
            }

            IPlayerTask pt;
            // Reads the range fields outside the lock, after they were set above.
            int threadCount = _endRow - _startRow + 1;
            threadCount = Math.Min(threadCount, Executor.RequiredThreads);
            for (int i = 0; i < threadCount; i++)
            {
                pt = ObjectFactory.CreatePlayerTask(_enhancementDescriptor);
                Task_List.Push(pt);
            }
            _monitor.UpdateProgress(_currentRow);

            Thread_Run();
        }

        /// <summary>
        /// Clears the run's references and range but keeps UpdateCount and ErrorCount, so they can
        /// still be read after the run.
        /// </summary>
        public void Complete()
        {
            lock (SyncObject)
            {
                _monitor = null;
                _enhancementDescriptor = null;
                _viewUpdate = null;
                _startRow = 0;
                _endRow = 0;
                _currentRow = 0;
                _requestHeaders = null;
                _tokenMap = null;
                _outputMap = null;
                _outputPaths = null;
                _logHandle = null;
            }
        }

        protected override int OnIdle()
        {
            if (_monitor != null)
            {
                // Stops the thread when the monitor reports it is no longer running; progress is
                // the count of rows handed out.
                if (!_monitor.Running)
                    Thread_Stop();

                _monitor.UpdateProgress(_currentRow);
            }
            if (Task_List.Count == 0 && Executor.UsedThreads == 0)
                Thread_Stop();

            return 250;
        }

        /// <summary>
        /// Reports progress one last time, then resets the range; the update and error counts are
        /// kept.
        /// </summary>
        protected override void OnThreadStopped(bool bIntended)
        {
            _monitor.UpdateProgress(_currentRow);

            lock (SyncObject)
            {
                _monitor = null;
                _startRow = 0;
                _endRow = 0;
                _currentRow = 0;
            }
            base.OnThreadStopped(bIntended);
        }

        /// <summary>
        /// Writes one query value per token and does not clear the others. NextRow clears only on
        /// skipped rows.
        /// </summary>
        private void FillQueryData(ITextRow rowCurrent, Dictionary<string, IDataColumn> tokenMap, QueryData queryData)
        {
            string value;
            foreach (var item in tokenMap)
            {
                if (item.Value != null)
                    value = rowCurrent[item.Value];
                else
                    value = null;
                queryData.QueryValues[item.Key] = value;
            }
        }
        private readonly IInternetEnvironmentService? _internetEnvironmentService;

        /// <summary>
        /// Returns true when every output column of the row is null or empty, and also when there
        /// are no output columns.
        /// </summary>
        private bool IsTargetDataEmpty(ITextRow row)
        {
            foreach (var item in _outputMap)
            {
                if (!string.IsNullOrEmpty(row[item.Value]))
                    return false;
            }
            return true;
        }
    }
}
