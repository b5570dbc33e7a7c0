/*
 * Scope counting for a shared log: each handle enters a scope when it opens and exits it when it
 * closes.
 */
using WelmeLio.Core.Architecture.Logging.Interface;

namespace DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface
{
    internal interface ILogInstance_Int
    {
        void ScopeEnter();
        void ScopeExit();

        ILogTarget LogTarget { get; }
    }
}
