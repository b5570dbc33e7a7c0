// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelmeLio.Core.Architecture.Threading.Executor;

namespace WelmeLio.Core.Architecture.Threading
{
    /// <summary>
    /// A unit of work run by a task queue; the queue passes itself as the manager.
    /// </summary>
    public interface ITask
    {
        void Execute(ITaskManager taskManager, ITaskExecutor taskExecutor);

        void Abandon();

        bool IsExecuting();
    }

    public interface ITaskManager
    {
    }

    public interface ITaskExecutor
    {
    }

    /// <summary>
    /// The tasks waiting in a queue.
    /// </summary>
    public class TaskList<T>
    {
        private readonly LinkedList<T> _tasks = new LinkedList<T>();
        private readonly Action _onPush;

        internal TaskList(Action onPush)
        {
            _onPush = onPush;
        }

        public int Count
        {
            get { lock (_tasks) return _tasks.Count; }
        }

        public void Push(T task)
        {
            Push(task, false);
        }

        /// <summary>
        /// queues the task, at the front when asked
        /// </summary>
        public void Push(T task, bool atFront)
        {
            lock (_tasks)
            {
                if (atFront)
                    _tasks.AddFirst(task);
                else
                    _tasks.AddLast(task);
            }
            _onPush();
        }

        public void Clear()
        {
            lock (_tasks) _tasks.Clear();
        }

        public int RemoveAll(Predicate<T> match)
        {
            lock (_tasks)
            {
                List<T> removed = _tasks.Where(task => match(task)).ToList();
                foreach (T task in removed)
                    _tasks.Remove(task);
                return removed.Count;
            }
        }

        internal bool Any(Func<T, bool> match)
        {
            lock (_tasks) return _tasks.Any(match);
        }

        internal bool TryPop(out T task)
        {
            lock (_tasks)
            {
                if (_tasks.Count == 0)
                {
                    task = default(T);
                    return false;
                }
                task = _tasks.First.Value;
                _tasks.RemoveFirst();
                return true;
            }
        }
    }

    /// <summary>
    /// A queue of tasks handed to an executor pool by a loop, either on a background thread (Thread_Start)
    /// or on the caller's thread (Thread_Run), until the loop is stopped.
    /// </summary>
    public abstract class ThreadQueue<TTask, TExecutor> : ITaskManager, IDisposable
        where TTask : ITask
        where TExecutor : ExecutorPool<TTask>, new()
    {
        #region Fields

        private readonly object _syncObject = new object();
        private readonly AutoResetEvent _wakeUp = new AutoResetEvent(false);
        private readonly TaskList<TTask> _taskList;
        private readonly TExecutor _executor = new TExecutor();
        private volatile bool _stopRequested;
        private Thread _thread;

        #endregion

        protected ThreadQueue()
        {
            _taskList = new TaskList<TTask>(() => _wakeUp.Set());
        }

        #region Properties

        protected object SyncObject => _syncObject;

        protected TaskList<TTask> Task_List => _taskList;

        public TExecutor Executor => _executor;

        public int TasksQueued => _taskList.Count;

        #endregion

        #region Methods

        public bool IsTaskInProcess(Func<TTask, bool> match, bool includeTask)
        {
            return _executor.IsExecuting(match) || (includeTask && _taskList.Any(match));
        }

        /// <summary>
        /// runs the loop on a background thread
        /// </summary>
        protected void Thread_Start()
        {
            lock (_syncObject)
            {
                if (_thread != null)
                    return;

                _stopRequested = false;
                _thread = new Thread(RunLoop) { IsBackground = true, Name = GetType().Name };
                _thread.Start();
            }
        }

        /// <summary>
        /// asks the loop to stop; waits for a background loop unless called from it
        /// </summary>
        protected void Thread_Stop()
        {
            Thread thread;
            lock (_syncObject)
            {
                _stopRequested = true;
                thread = _thread;
            }
            _wakeUp.Set();

            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(5000);
        }

        /// <summary>
        /// runs the loop on the caller's thread until it is stopped
        /// </summary>
        protected void Thread_Run()
        {
            _stopRequested = false;
            RunLoop();
        }

        /// <summary>
        /// called on each turn of the loop; returns how long to wait (ms) for the next event
        /// </summary>
        protected virtual int OnIdle()
        {
            return 100;
        }

        protected virtual void OnTaskComplete(TTask task)
        {
        }

        protected virtual void OnThreadStopped(bool intended)
        {
        }

        public void Dispose()
        {
            Thread_Stop();
            _executor.AbandonTask(task => true);
            GC.SuppressFinalize(this);
        }

        private void RunLoop()
        {
            bool intended = true;
            try
            {
                while (!_stopRequested)
                {
                    while (!_stopRequested && _executor.HasFreeThread && _taskList.TryPop(out TTask task))
                        _executor.Run(task, this, OnTaskComplete, () => _wakeUp.Set());

                    int wait = OnIdle();
                    if (!_stopRequested)
                        _wakeUp.WaitOne(Math.Max(wait, 1));
                }
            }
            catch
            {
                intended = false;
                throw;
            }
            finally
            {
                lock (_syncObject)
                {
                    if (_thread == Thread.CurrentThread)
                        _thread = null;
                }
                OnThreadStopped(intended);
            }
        }

        #endregion
    }
}

namespace WelmeLio.Core.Architecture.Threading.Executor
{
    /// <summary>
    /// Runs tasks, each on its own thread, up to the required number at once.
    /// </summary>
    public class ExecutorPool<T> : ITaskExecutor
        where T : ITask
    {
        private readonly List<T> _executing = new List<T>();
        private int _requiredThreads = 1;

        public int RequiredThreads
        {
            get { lock (_executing) return _requiredThreads; }
            set { lock (_executing) _requiredThreads = Math.Max(1, value); }
        }

        public int UsedThreads
        {
            get { lock (_executing) return _executing.Count; }
        }

        internal bool HasFreeThread
        {
            get { lock (_executing) return _executing.Count < _requiredThreads; }
        }

        /// <summary>
        /// abandons the executing tasks that match
        /// </summary>
        public void AbandonTask(Func<T, bool> match)
        {
            List<T> abandon;
            lock (_executing)
                abandon = _executing.Where(match).ToList();

            foreach (T task in abandon)
                task.Abandon();
        }

        internal bool IsExecuting(Func<T, bool> match)
        {
            lock (_executing) return _executing.Any(match);
        }

        internal void Run(T task, ITaskManager taskManager, Action<T> onComplete, Action onReleased)
        {
            lock (_executing)
                _executing.Add(task);

            Thread thread = new Thread(() =>
            {
                try
                {
                    task.Execute(taskManager, this);
                }
                catch
                {
                    // a task reports its own failure; the pool keeps running
                }
                finally
                {
                    lock (_executing)
                        _executing.Remove(task);
                    try
                    {
                        onComplete(task);
                    }
                    finally
                    {
                        onReleased();
                    }
                }
            })
            { IsBackground = true, Name = typeof(T).Name };
            thread.Start();
        }
    }
}
