/*
 * One worker task. When the executor runs it, it starts its player and endpoint, then keeps
 * claiming rows from the orchestrator. For each row that is not skipped, it fetches through the
 * endpoint with a proxy from the proxy manager and reports Update or Error. The loop ends when
 * rows run out, when Abandon has removed the endpoint, or when more than MAX_CONSECUTIVE_ERRORS
 * errors in a row occur. Close then finalises the player and releases both objects.
 */
using System;
using DataPlus.Engine.DataEnhancement.Contract;
using DataPlus.Engine.DataEnhancement.Helper;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace DataPlus.Engine.DataEnhancement.Tasks
{
    internal class PlayerTask : IPlayerTask, ITask
    {
        private object _objLock = new object();
        private IEndPoint? _endPoint;
        private IPlayer? _player;
        private bool _processingRows;

        private const int MAX_CONSECUTIVE_ERRORS = 10;

        internal PlayerTask(IEndPoint endPoint, IPlayer player)
        {
            _endPoint = endPoint;
            _player = player;
        }

        void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            var iOrchestrator = tmManager as IOrchestrator;
            var lt = iOrchestrator?.LogHandle?.LogTarget;

            bool proxyConfigChanged = false;

            int consecutiveErrors = 0;
            string errorSource;
            ProxyConfig? proxyConfig;
            IEndPoint? endPoint;
            string[] recData;
            QueryData queryData = new();
            // Sets the executing flag and starts the player before the endpoint, which is given
            // the orchestrator, the player and the log target.
            lock (_objLock)
            {
                _processingRows = true;
                _player.Initialise();

                _endPoint?.Initialise(iOrchestrator, _player, lt);
            }
            // Skipped rows are still consumed here; they neither reset nor add to the consecutive
            // error count.
            while (iOrchestrator.NextRow(queryData))
            {
                lock (_objLock)
                {
                    // Takes a local copy under the lock, so the rest of the row uses a consistent
                    // endpoint even if Abandon sets the field to null meanwhile.
                    endPoint = _endPoint;
                    if (endPoint == null)
                        break;
                }
                if (!queryData.SkipRow)
                {
                    // Reset per row, so a failure before Fetch logs an empty source, and
                    // RecordError gets null if FetchProxy itself threw.
                    errorSource = string.Empty;
                    proxyConfig = null;
                    try
                    {
                        proxyConfig = iOrchestrator.ProxyManager?.FetchProxy(out proxyConfigChanged);
                        if (proxyConfigChanged)
                        {
                            var logMessage = new LogMessageBuilder("Fill API Task", MessageType.Inform);
                            logMessage.Write("Proxy set to: '");
                            logMessage.Write(proxyConfig.DisplayName);
                            logMessage.Write("'");
                            lt?.Write(logMessage);
                        }
                        recData = endPoint.Fetch(proxyConfig, queryData, out errorSource);
                        iOrchestrator.Update(queryData.RowID, recData);

                        // Any success resets the streak: ten errors, then one success, leaves the
                        // counter at 0.
                        consecutiveErrors = 0;
                        iOrchestrator.ProxyManager?.RecordSuccess(proxyConfig);
                    }
                    catch (Exception ex)
                    {
                        var logMessage = new LogMessageBuilder("Fill API Task", MessageType.Error);
                        logMessage.Write("Row: ");
                        logMessage.Write(queryData.RowIndex);
                        logMessage.Write(" [");
                        logMessage.Write(errorSource);
                        logMessage.Write("]");
                        logMessage.WriteSeparatorLine();
                        logMessage.WriteException(ex);
                        lt?.Write(logMessage);

                        iOrchestrator.Error(queryData.RowID, ex);
                        consecutiveErrors += 1;
                        iOrchestrator.ProxyManager?.RecordError(proxyConfig);
                    }
                    // Exits on the eleventh consecutive error, since the check is strictly greater
                    // than 10.
                    if (consecutiveErrors > MAX_CONSECUTIVE_ERRORS)
                    {
                        lt?.WriteWarning($"Over {MAX_CONSECUTIVE_ERRORS} consecutive errors - exiting.", "Fill API Task");
                        break;
                    }
                }
            }
            Close();
        }

        /// <summary>
        /// True from the start of Execute until Close runs.
        /// </summary>
        public bool IsExecuting()
        {
            lock (_objLock)
            {
                return _processingRows;
            }
        }

        /// <summary>
        /// Closes and removes only the endpoint, which makes the row loop stop at its next check;
        /// the player is finalised later by Close.
        /// </summary>
        void ITask.Abandon()
        {
            lock (_objLock)
            {
                _endPoint?.Close();
                _endPoint = null;
            }
        }

        /// <summary>
        /// Clears the executing flag, then closes the endpoint and finalises the player if they are
        /// still present.
        /// </summary>
        private void Close()
        {
            lock (_objLock)
            {
                _processingRows = false;

                if (_endPoint != null)
                {
                    _endPoint.Close();
                    _endPoint = null;
                }
                if (_player != null)
                {
                    _player.Finalise();
                    _player = null;
                }
            }
        }
    }

}
