/*
 * Adapts an IOperationMonitor to IBatchMonitor by mapping batch row counting onto the monitor's
 * block row counter. Enhancement progress is therefore tracked per block, and the executor resets
 * the counter after each block is written.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.DataEnhancement.Interface;

namespace DataPlus.Engine.Operation.Executor.Model
{
    public class BatchMonitorOperation : IBatchMonitor
    {

        private readonly IOperationMonitor _operationMonitor;
        public BatchMonitorOperation(IOperationMonitor operationMonitor)
        {
            _operationMonitor = operationMonitor;
        }
        public bool Running => _operationMonitor.Running;

        public int RowCount => _operationMonitor.BlockRowCount;

        public void Reset() => _operationMonitor.BlockRowCountReset();

        public void UpdateProgress(int currentRow) => _operationMonitor.BlockRowCountUpdate(currentRow);
    }
}
