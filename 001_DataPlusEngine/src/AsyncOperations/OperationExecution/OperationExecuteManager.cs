/*
 * Runs queued task operations on a background thread queue backed by an executor pool, and raises
 * events carrying each operation's tracker. Callers hand an executor to QueueCleanTask. It wraps
 * the executor in a TaskOperation, pushes it onto Task_List and raises TaskStarting at once, so
 * that event fires when the task is queued, not when it starts running. When the base queue
 * reports a task finished, the OnTaskComplete override raises TaskComplete for TaskOperation
 * instances. Event subscription and event raising share the SyncObject lock. StopProcessing clears
 * pending work, abandons running tasks and then stops the thread.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution.Events;
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager;
using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
using DataPlus.Engine.AsyncOperations.OperationExecution.Tasks;
using DataPlus.Engine.Operation.Executor.Shared;
using WelmeLio.Core.Architecture.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace DataPlus.Engine.AsyncOperations.OperationExecution
{
    public class OperationExecuteManager : ThreadQueue<ITaskOperation, ExecutorPool<ITaskOperation>>, IOperationExecuteManager
    {
        /// <summary>
        /// One log manager per instance, reachable only through the explicit interface property;
        /// TaskOperation gets at it by casting the ITaskManager it is handed.
        /// </summary>
        private readonly LogManager _logManager = new LogManager();

        LogManager IOperationExecuteManager.LogManager => _logManager;

        public event TaskOperationEventDelegate TaskStarting
        {
            add
            {
                lock (SyncObject)
                {
                    _evntTaskStarting += value;
                }
            }
            remove
            {
                lock (SyncObject)
                {
                    _evntTaskStarting -= value;
                }
            }
        }
        /// <summary>
        /// Backing delegate for TaskStarting; it is read and written only while SyncObject is held.
        /// </summary>
        private event TaskOperationEventDelegate _evntTaskStarting;
        protected virtual void OnTaskStarting(OperationTracker tracker)
        {
            TaskOperationEventDelegate lHandler;
            // The handler list is copied under the lock and invoked after it is released, so
            // subscribers never run while SyncObject is held.
            lock (SyncObject)
            {
                lHandler = _evntTaskStarting;
            }
            lHandler?.Invoke(this, new TaskOperationEventEventArgs(tracker));
        }

        public event TaskOperationEventDelegate TaskComplete
        {
            add
            {
                lock (SyncObject)
                {
                    _evntTaskComplete += value;
                }
            }
            remove
            {
                lock (SyncObject)
                {
                    _evntTaskComplete -= value;
                }
            }
        }
        private event TaskOperationEventDelegate _evntTaskComplete;
        /// <summary>
        /// An overload keyed by tracker, separate from the override below that takes an
        /// ITaskOperation; the override calls this one.
        /// </summary>
        protected internal virtual void OnTaskComplete(OperationTracker tracker)
        {
            TaskOperationEventDelegate lHandler;
            lock (SyncObject)
            {
                lHandler = _evntTaskComplete;
            }
            lHandler?.Invoke(this, new TaskOperationEventEventArgs(tracker));
        }

        public void StartProcessing()
        {
            this.Thread_Start();
        }

        /// <summary>
        /// True while anything is queued; otherwise true if the executor reports any task in
        /// process, because the predicate accepts every task.
        /// </summary>
        public bool IsActive()
        {
            if (TasksQueued > 0)
            {
                return true;
            }

            return IsTaskInProcess(t =>
            {
                return true;
            }, includeTask: false);
        }

        public void StopProcessing()
        {
            // Empty queue of Task_List
            Task_List.Clear();
            // Abandon any that are currently executing
            Executor.AbandonTask(task =>
            {
                // The predicate matches every task, so all executing work is abandoned. For
                // TaskOperation this cancels its tracker.
                return true;
            });
            // The thread is stopped last, after the queue has been emptied, so it cannot pick up
            // leftover work in between.
            this.Thread_Stop();
        }

        /// <summary>
        /// Creates and queues the clean to be processed on the cleaner thread and returns 
        /// </summary>
        /// <param name="operationExecutor"></param>
        /// <returns></returns>
        public OperationTracker QueueCleanTask(OperationExecutor_Base operationExecutor)
        {
            var task = new TaskOperation(operationExecutor);
            return QueueCleanTask(task);
        }

        /// <summary>
        /// TaskStarting is raised on the caller's thread right after the push. The returned tracker
        /// is the handle that callers pass to KillCleanTask.
        /// </summary>
        public OperationTracker QueueCleanTask(ITaskOperation cleanTask)
        {
            Task_List.Push(cleanTask, false);
            OnTaskStarting(cleanTask.Tracker);
            return cleanTask.Tracker;
        }

        /// <summary>
        /// Removes only tasks still waiting in Task_List, matched by comparing trackers with ==; a
        /// task already executing is not touched here.
        /// </summary>
        public void KillCleanTask(OperationTracker tracker)
        {
            Task_List.RemoveAll(task => task.Tracker == tracker);
        }

        /// <summary>
        /// Hands the base ThreadQueue the same fixed value, 500, on every idle call.
        /// </summary>
        protected override int OnIdle()
        {
            return 500;
        }

        /// <summary>
        /// Only TaskOperation instances raise TaskComplete. Other ITaskOperation implementations
        /// get just the base handling.
        /// </summary>
        protected override void OnTaskComplete(ITaskOperation task)
        {
            var cleanUp = task as TaskOperation;
            if (cleanUp is not null)
            {
                OnTaskComplete(cleanUp.Tracker);
            }
            base.OnTaskComplete(task);
        }
    }
}
