using System;
using System.Threading.Tasks;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;

namespace DataPlus.Tests.Support
{
    /// <summary>
    /// Starts an action on the framework's async worker, the way a caller does, and waits for its result.
    /// </summary>
    internal static class ActionRunner
    {
        public static TResult Run<TAction, TParam, TResult>(TParam parameter)
            where TAction : IAsynAction<TParam, TResult>, new()
        {
            TaskCompletionSource<ITracker<TResult>> done = new TaskCompletionSource<ITracker<TResult>>();
            // The action reports through a callback, which the task source turns into a task the
            // test can wait on.
            Messenger.Start<TAction, TParam, TResult>(parameter, tracker => done.SetResult(tracker));
            // A callback that never arrives fails the test after 60 seconds with the action's name
            // instead of hanging.
            if (!done.Task.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException(typeof(TAction).Name);
            // The first Result is the tracker, the second the action's result.
            return done.Task.Result.Result;
        }
    }
}
