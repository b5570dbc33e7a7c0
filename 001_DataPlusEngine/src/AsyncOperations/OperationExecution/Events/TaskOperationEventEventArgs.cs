/*
 * Carries the OperationTracker of a task to handlers of the operation processor's task events; the
 * tracker is set once at construction and only read afterwards.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Events
{
    using System;

    using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;

    public class TaskOperationEventEventArgs : EventArgs
    {
        private readonly OperationTracker _tracker;

        public TaskOperationEventEventArgs(OperationTracker tracker)
        {
            _tracker = tracker;
        }

        public OperationTracker Tracker => _tracker;
    }
}
