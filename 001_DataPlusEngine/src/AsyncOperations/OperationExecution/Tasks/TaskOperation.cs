/*
 * Wraps one OperationExecutor_Base as a queueable task with its own OperationTracker. When the
 * queue thread calls Execute, the method first returns at once if the tracker was already
 * abandoned. Otherwise it opens a log file through the manager's LogManager when the executor's
 * exchange names a target location. It then runs the executor with the tracker as its monitor and
 * completes the tracker with either a ResultOperation or a ResultError. Exceptions never leave
 * Execute: they are recorded on the tracker and, if a log is open, written to it. The log handle
 * is closed in every case.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager;
using DataPlus.Engine.AsyncOperations.OperationExecution.Result.Process;
using DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared;
using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
using DataPlus.Engine.Operation.Executor.Shared;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Architecture.Threading;
using System;
using System.IO;

namespace DataPlus.Engine.AsyncOperations.OperationExecution.Tasks
{
    internal class TaskOperation : ITaskOperation
    {
        private readonly OperationExecutor_Base _operationExecutor;
        private readonly OperationTracker _tracker;

        internal TaskOperation(OperationExecutor_Base operationExecutor)
        {
            _operationExecutor = operationExecutor;
            // Each task owns a fresh tracker; QueueCleanTask returns it so callers can follow or
            // cancel this task.
            _tracker = new OperationTracker();
        }

        public OperationTracker Tracker => _tracker;

        void ITask.Execute(ITaskManager tmManager, ITaskExecutor teExecutor)
        {
            // If the manager is not an IOperationExecuteManager, the cast gives null, OpenLog
            // receives null and the task runs without a log.
            IOperationExecuteManager oemAsManager = tmManager as IOperationExecuteManager;
            IOperationMonitor operationMonitor = _tracker;
            ILogHandle logHandle = null;
            // A task abandoned before it starts returns here without initialising or completing
            // its tracker.
            if (_tracker.Status == WelmeLio.Core.Architecture.AsyncWorker.ActionState.Status.Abandoned)
            {
                return;
            }
            try
            {
                // The success result is created up front and passed to Complete only if Execute
                // returns normally.
                ResultBase resultItem = new ResultOperation();
                logHandle = OpenLog(oemAsManager?.LogManager);
                // The order is Initialise, then run, then Complete. An exception from any of
                // these, including OpenLog above, lands in the catch block.
                operationMonitor.Initialise();
                _operationExecutor.Execute(operationMonitor, logHandle);
                operationMonitor.Complete(resultItem);
            }
            catch (Exception anExp)
            {
                // The error is turned into a ResultError and the exception text is copied to the
                // tracker's message, so the queue thread never sees the throw.
                ResultError resultError = new ResultError(anExp);
                operationMonitor.UpdateMessage(anExp.Message);
                operationMonitor.Complete(resultError);

                // The error is logged only when a log was actually opened; otherwise it reaches
                // only the tracker.
                if (logHandle != null)
                {
                    logHandle.LogTarget.WriteError("Error Processing", GetType().Name, anExp);
                }
            }
            finally
            {
                // Closing in finally releases the log on both the success path and the error path.
                if (logHandle != null)
                {
                    logHandle.Close();
                    logHandle = null;
                }
            }
        }

        /// <summary>
        /// Reports the tracker's Running flag rather than any state held by the task itself.
        /// </summary>
        public bool IsExecuting()
        {
            return _tracker.Running;
        }

        void ITask.Abandon()
        {
            // Cancelling the tracker is the only effect. A task that has not started yet sees the
            // Abandoned status on entry and skips its work.
            _tracker.Cancel();
        }

        /// <summary>
        /// Returns null when there is no manager, no exchange, or an empty exchange TargetLocation.
        /// Otherwise the log is opened under the executor's TargetLocation. The logger factory is
        /// passed as a delegate, so whether and when it runs is decided by LogManager.
        /// </summary>
        private ILogHandle OpenLog(LogManager logManager)
        {
            // If no item of configuration then no logMonitor
            // If no item of exchange then no logMonitor
            // If no output location on exchange then no logMonitor
            if (logManager is null) return default;
            if (_operationExecutor?.Exchange is null)
            {
                return default;
            }
            if (string.IsNullOrEmpty(_operationExecutor.Exchange.TargetLocation))
            {
                return default;
            }

            return logManager.OpenLog(_operationExecutor.TargetLocation,
                                      () => CreateLogger(_operationExecutor.Exchange.TargetLocation,
                                                         _operationExecutor.Exchange.TargetName));
        }

        /// <summary>
        /// Ensures the folder exists and then builds a single-sink file logger that writes the
        /// listed message types, each with a time stamp. For example, outputLocation "out" and
        /// fileName "report.csv" give the file "out\report.log".
        /// </summary>
        private WelmeLio.Core.Architecture.Logging.Interface.ILogTarget CreateLogger(string outputLocation,
                                                                                      string fileName)
        {
            var fileBasename = Path.GetFileNameWithoutExtension(fileName);
            if (!string.IsNullOrEmpty(outputLocation))
            {
                Directory.CreateDirectory(outputLocation);
            }

            return new WelmeLio.Core.Architecture.Logging.Target.TargetSinkSingle(
                new LogFileSinkSimple(WelmeLio.Core.Architecture.Logging.Components.MessageType.Beginning |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.Ending |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.Inform |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.Warning |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.Error |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.RollBackRequest |
                                      WelmeLio.Core.Architecture.Logging.Components.MessageType.Write,
                WelmeLio.Core.Architecture.Logging.Components.AdditionalInfo.Time,
                outputLocation + @"\" + fileBasename + ".log")
            );
        }
    }
}
