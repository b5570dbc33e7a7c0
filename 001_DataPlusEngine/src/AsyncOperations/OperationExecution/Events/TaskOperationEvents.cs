/*
 * Signature for task operation events raised by an OperationExecuteManager.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Events
{
    public delegate void TaskOperationEventDelegate( OperationExecuteManager sender, TaskOperationEventEventArgs args );
}
