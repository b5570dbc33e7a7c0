/*
 * Adapts an IMonitor to IBatchMonitor: the row count is read from the task position, and both
 * Reset and UpdateProgress call UpdateProgress, with Reset passing zero.
 */
using DataPlus.Engine.DataEnhancement.Interface;
using WelmeLio.Core.Architecture.Interface;

namespace DataPlus.Engine.Operation.Executor.Model
{
    public class BatchMonitorSystem : IBatchMonitor
    {
        private readonly IMonitor _monitor;

        public BatchMonitorSystem(IMonitor monitor)
        {
            _monitor = monitor;
        }
        public bool Running => _monitor.Running;

        public int RowCount => _monitor.TaskPosition;

        public void Reset() => _monitor.UpdateProgress(0);

        public void UpdateProgress(int currentRow) => _monitor.UpdateProgress(currentRow);
    }
}
