/*
 * A task that also exposes the OperationTracker reporting its progress and result.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Interface
{
    using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
    using WelmeLio.Core.Architecture.Threading;

    public interface ITaskOperation : ITask
    {
        OperationTracker Tracker { get; }
    }
}
