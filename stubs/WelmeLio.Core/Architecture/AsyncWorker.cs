// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Threading;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Interface
{
    public interface IMonitor
    {
        bool Running { get; }
        int TaskPosition { get; }
        void UpdateProgress(int position);
    }

    public interface IAsynAction<TParam, TResult>
    {
        void Initialise(Monitor<TParam, TResult> monitor);
        void Execute(Monitor<TParam, TResult> monitor);
        void Abandon();
    }

    public interface ITracker
    {
        void Cancel();
    }

    public interface ITracker<TResult> : ITracker
    {
        /// <summary>
        /// the action's result; throws when the action failed
        /// </summary>
        TResult Result { get; }
    }
}

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>
    /// What an action and its starter share: parameter, result and progress.
    /// </summary>
    public class Monitor<TParam, TResult> : IMonitor, ITracker<TResult>
    {
        private volatile bool _running = true;

        public Monitor(TParam parameter)
        {
            Parameter = parameter;
        }

        public TParam Parameter { get; }

        public TResult Result { get; set; }

        public Exception Error { get; internal set; }

        public bool Running => _running;

        public int TaskPosition { get; private set; }

        TResult ITracker<TResult>.Result
        {
            get
            {
                if (Error != null)
                    throw new InvalidOperationException(Error.Message, Error);
                return Result;
            }
        }

        public void Initialise(int taskSize)
        {
            TaskPosition = 0;
        }

        public void UpdateProgress(int position)
        {
            TaskPosition = position;
        }

        /// <summary>
        /// the progress message an action sets; nothing in the project shows it
        /// </summary>
        public void SetMessageTemplate(string template)
        {
        }

        public void Cancel()
        {
            _running = false;
        }

        internal void Stopped()
        {
            _running = false;
        }
    }
}

namespace WelmeLio.Core.Architecture
{
    /// <summary>
    /// Runs an action on a background thread and hands its tracker to the callback when it ends.
    /// </summary>
    public static class Messenger
    {
        public static ITracker<TResult> Start<TAction, TParam, TResult>(TParam parameter, Action<ITracker<TResult>> onComplete)
            where TAction : IAsynAction<TParam, TResult>, new()
        {
            TAction action = new TAction();
            Monitor<TParam, TResult> monitor = new Monitor<TParam, TResult>(parameter);

            Thread thread = new Thread(() =>
            {
                try
                {
                    action.Initialise(monitor);
                    action.Execute(monitor);
                }
                catch (Exception ex)
                {
                    monitor.Error = ex;
                    action.Abandon();
                }
                monitor.Stopped();
                onComplete?.Invoke(monitor);
            })
            { IsBackground = true, Name = typeof(TAction).Name };
            thread.Start();

            return monitor;
        }
    }
}
