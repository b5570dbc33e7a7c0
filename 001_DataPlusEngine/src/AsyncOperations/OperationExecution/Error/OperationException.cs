namespace DataPlus.Engine.AsyncOperations.OperationExecution.Error
{
    using System;

    using DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared;

    /// <summary>
    /// An operation failed; the inner exception is its error.
    /// </summary>
    public class OperationException : Exception
    {
        /// <summary>
        /// The message falls back to a fixed text when the result error holds no exception.
        /// </summary>
        public OperationException(ResultError resultError)
            : base(resultError.Error?.Message ?? "The operation failed", resultError.Error)
        {
        }
    }
}
