/*
 * Disposable handle to an open log target; Close or Dispose releases the handle's scope.
 */
using System;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface
{
    public interface ILogHandle : IDisposable
    {
        ILogTarget LogTarget { get; }

        void Close();
    }
}
