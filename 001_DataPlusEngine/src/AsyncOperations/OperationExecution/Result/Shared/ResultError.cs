/*
 * Result that carries the exception an operation failed with; OperationTracker marks a run Failed
 * when it completes with this type.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared
{
    using System;

    public class ResultError : ResultBase
    {
        // Private fields
        #region Fields

        private readonly Exception _expError;

        #endregion Fields

        public ResultError( Exception expError )
        {
            _expError= expError;
        }

        #region Properties

        public Exception Error => _expError;
        #endregion
    }
}
