/*
 * Timing of an operation: start and end times and the span between them.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Interface
{
    using System;

    public interface IResultBase
    {
        DateTime? Started { get; }
        DateTime? Complete { get; }
        TimeSpan ProcessTime { get; }
    }
}
