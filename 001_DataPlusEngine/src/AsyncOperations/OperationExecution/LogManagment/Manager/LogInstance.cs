/*
 * One named log shared by every handle opened under that name. It counts open scopes under the
 * manager's lock; when the count falls to zero it removes itself from the manager and disposes its
 * target. After that the instance is finished, and a later OpenLog with the same name builds a new
 * one.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager
{
    using System;

    using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
    using WelmeLio.Core.Architecture.Logging.Interface;

    internal class LogInstance : ILogInstance_Int
    {
        private LogManager _logManager;

        private readonly string _logName;
        private ILogTarget _logTarget;

        private readonly object _objLock;

        private int _intScopeDepth;

        internal LogInstance(LogManager logManager, string logName, ILogTarget logTarget )
        {
            _logManager= logManager;
            // Sharing the manager's lock keeps scope counting and dictionary removal from
            // interleaving with OpenLog.
            _objLock = logManager._objLock;

            _logName= logName;
            _logTarget = logTarget;
        }

        public string LogName => _logName;

        public ILogHandle EnterUpdate()
        {
            // The handle's constructor enters a scope, so the count rises by one for each handle.
            return new LogHandle(this);
        }
        void ILogInstance_Int.ScopeEnter()
        {
            lock (_objLock)
            {
                _intScopeDepth++;
            }
        }

        ILogTarget ILogInstance_Int.LogTarget => _logTarget;

        void ILogInstance_Int.ScopeExit()
        {
            lock (_objLock)
            {
                _intScopeDepth--;
                // The last exit tears the instance down and releases the target.
                if (_intScopeDepth <= 0)
                {
                    if (_logManager != null)
                    {
                        _logManager.RemoveLog(this);
                        _logManager = null;
                    }

                    if (_logTarget != null)
                    {
                        DisposeTarget(_logTarget);
                        _logTarget = null;
                    }

                    // Resets the count so an extra exit leaves it at zero rather than negative.
                    _intScopeDepth = 0;
                }
            }
        }

        private void DisposeTarget(ILogTarget logTarget)
        {
            (logTarget as IDisposable)?.Dispose();
        }
    }
}
