/*
 * Registry of logs keyed by name. OpenLog returns a new handle on the existing instance for that
 * name, or first creates the target through the supplied factory and registers a new instance. An
 * instance removes itself when its last handle closes. Every dictionary access holds one lock,
 * which LogInstance also uses.
 */
using System;
using System.Collections.Generic;

using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Manager
{
    public class LogManager
    {
        /// <summary>
        /// Internal so that each LogInstance can lock on the same object.
        /// </summary>
        internal readonly object _objLock = new object();
        private readonly Dictionary<string, LogInstance> _dictSources = new Dictionary<string, LogInstance>();

        public LogManager()
        {
        }

        public int Count
        {
            get { lock ( _objLock ) return _dictSources.Count; }
        }

        public ILogHandle OpenLog(string logName, Func<ILogTarget> funcCreate )
        {
            // A null or empty name, or a null factory, returns null instead of a handle.
            if ( string.IsNullOrEmpty( logName ) )
            {
                return null;
            }

            if ( funcCreate == null )
            {
                return null;
            }

            LogInstance target;

            lock ( _objLock )
            {
                if ( ! _dictSources.TryGetValue( logName, out target) )
                {
                    // The factory runs inside the lock and only when the name has no live
                    // instance.
                    ILogTarget logTarget= funcCreate();

                    target = new LogInstance(this, logName, logTarget );
                    _dictSources.Add( logName, target );
                }

                // The scope is entered before the lock is released, so a concurrent last close
                // cannot remove the instance in between.
                return target.EnterUpdate();
            }
        }

        internal void RemoveLog(LogInstance logInstance)
        {
            lock ( _objLock )
            {
                _dictSources.Remove( logInstance.LogName );
            }
        }
    }
}
