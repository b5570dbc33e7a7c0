/*
 * Holds one scope on a log instance for the handle's lifetime: the constructor enters the scope,
 * and the first Close or Dispose exits it.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;


namespace DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager
{
    public class LogHandle : ILogHandle
    {
        private ILogInstance_Int _scopeControl;

        internal LogHandle(ILogInstance_Int scopeControl)
        {
            _scopeControl = scopeControl;

            _scopeControl.ScopeEnter();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Read this only before Close, which clears the instance reference.
        /// </summary>
        public ILogTarget LogTarget => _scopeControl.LogTarget;

        public void Close()
        {
            // The null check makes every Close or Dispose after the first do nothing.
            if ( _scopeControl != null )
            {
                _scopeControl.ScopeExit();
                _scopeControl= null;
            }
        }
    }
}
