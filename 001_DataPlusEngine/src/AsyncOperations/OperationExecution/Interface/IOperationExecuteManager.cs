/*
 * Gives access to the LogManager that hands out named log handles.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Interface
{
    using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager;

    public interface IOperationExecuteManager
    {
        LogManager LogManager { get; }
    }
}
