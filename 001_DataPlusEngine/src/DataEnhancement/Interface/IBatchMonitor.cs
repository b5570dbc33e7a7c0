/*
 * Progress sink for a batch: whether it is running, its row count, and the current row reached.
 */
namespace DataPlus.Engine.DataEnhancement.Interface
{
    using AsyncOperations.OperationExecution.LogManagment.Manager;

    public interface IBatchMonitor
    {
        bool Running { get; }
        int RowCount { get; }

        void UpdateProgress(int currentRow);
    }
}
