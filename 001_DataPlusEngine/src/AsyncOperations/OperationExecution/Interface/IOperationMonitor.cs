/*
 * Write side of operation progress tracking: an operation calls Initialise, then updates its
 * message and counters, then calls Complete with its result, while Running and the counts can be
 * read meanwhile.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Interface
{
    using DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared;

    public interface IOperationMonitor
    {
        int ReadRowCount { get; }
        int BlockRowCount { get; }
        bool Running { get; }

        void Initialise();

        void UpdateMessage(string strMessage);

        void Complete(ResultBase tResult);

        void IncReadRowCount();

        void BlockRowCountUpdate(int rowCount);

        void BlockRowCountReset();

        void IncWarningCount();

        void IncErrorCount();
    }
}
