/*
 * Result type for a finished operation that adds nothing to the base timing data.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Result.Process
{

    using DataPlus.Engine.Operation.Definition.Shared;
    using Shared;

    public class ResultOperation : ResultBase
    {
        public ResultOperation()
        {

        }
    }
}
