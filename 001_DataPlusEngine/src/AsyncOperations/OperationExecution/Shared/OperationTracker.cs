/*
 * Tracks one asynchronous operation for both its worker and its observers. The worker drives it
 * through the explicit IOperationMonitor members: Initialise moves the status to Running, the
 * counter and message calls update values and stamp the last-change time, and Complete stores the
 * result and moves the status to Complete or Failed. Observers read the values under the same
 * lock, can wait for or test completion, or can cancel. Reading Result rethrows a stored
 * ResultError as an OperationException.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Shared
{
    using System;
    using WelmeLio.Core.Architecture.AsyncWorker;

    using DataPlus.Engine.AsyncOperations.OperationExecution.Error;
    using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
    using DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared;
    using WelmeLio.Core.Architecture.Logging.Interface;
    using Result.Process;

    public class OperationTracker : IOperationMonitor
    {
        /// <summary>
        /// Guards the counters, message, timestamps and result; the status lives in ActionState,
        /// which is updated outside this lock.
        /// </summary>
        private readonly object _objLock = new object();
        private readonly ActionState _stStatus = new ActionState();
        private string _strMessage = string.Empty;

        /// <summary>
        /// Set when the tracker is built, so Age counts from construction rather than from
        /// Initialise.
        /// </summary>
        private readonly DateTime _dtCreated = DateTime.Now;
        /// <summary>
        /// Null until Initialise or the first update call.
        /// </summary>
        private DateTime? _dtLastChange;

        private int _intReadRowCount;
        private int _intBlockRowCount;
        private int _intWarningCount;
        private int _intErrorCount;
        /// <summary>
        /// Null until Complete, and cleared again by Cancel.
        /// </summary>
        private ResultBase _tResult;

        internal OperationTracker()
        {
        }

        public void Dispose()
        {
        }

        #region Properties

        public ResultBase Result
        {
            get
            {
                lock (_objLock)
                {
                    // A failed run surfaces here as an exception instead of a result object.
                    if (_tResult is ResultError x)
                    {
                        throw new OperationException(x);
                    }

                    return _tResult;
                }
            }
        }

        public string Name => string.Empty;

        public ActionState.Status Status => _stStatus.State;

        public int ReadRowCount
        {
            get { lock ( _objLock ) return _intReadRowCount; }
        }

        public int BlockRowCount
        {
            get { lock ( _objLock ) return _intBlockRowCount; }
        }

        public int ErrorCount
        {
            get { lock ( _objLock ) return _intErrorCount; }
        }

        public int WarningCount
        {
            get { lock ( _objLock ) return _intWarningCount; }
        }

        public string Message
        {
            get { lock ( _objLock ) return _strMessage; }
        }

        public int Age
        {
            get
            {
                lock ( _objLock )
                {
                    TimeSpan x= DateTime.Now - _dtCreated;
                    // Milliseconds since construction, truncated by the int cast; 1.5 seconds
                    // gives 1500.
                    return (int) x.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// Taken from the stored result's timing: null before Complete, after Cancel, or when the
        /// result lacks a start or end time.
        /// </summary>
        public int? Duration => ( _tResult != null ) ?_tResult.Duration : null as int?;

        public DateTime? LastChange
        {
            get { lock ( _objLock ) return _dtLastChange; }
        }

        public bool Running => _stStatus.TestState( ActionState.Status.Running );

        #endregion Properties

        #region Methods

        public void Cancel()
        {
            lock (_objLock)
            {
                // The result is cleared before the status changes, so a cancelled tracker reports
                // no result.
                _tResult = null;
            }

            _stStatus.SetStateElevate(ActionState.Status.Cancelled);
        }

        public void WaitComplete(int intTimeOut)
        {
            // Waits, up to the given timeout, for the status to move past Running; IsCompleted
            // applies the same test without waiting.
            _stStatus.WaitForTest(state => state > ActionState.Status.Running, intTimeOut);
        }

        public bool IsCompleted()
        {
            return _stStatus.TestState(state => state > ActionState.Status.Running);
        }

        public bool IsSucessful()
        {
            // Only Complete counts as success; completing with a ResultError sets Failed instead.
            return _stStatus.TestState(ActionState.Status.Complete);
        }

        #endregion Methods

        #region Package Methods

        void IOperationMonitor.Initialise()
        {
            lock (_objLock)
            {
                // Stamps the start of activity before the status turns Running.
                _dtLastChange = DateTime.Now;
            }

            _stStatus.SetStateElevate(ActionState.Status.Running);
        }

        void IOperationMonitor.UpdateMessage(string strMessage)
        {
            lock ( _objLock )
            {
                _strMessage= strMessage;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.IncReadRowCount()
        {
            lock ( _objLock )
            {
                _intReadRowCount++;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.BlockRowCountUpdate(int rowCount)
        {
            lock (_objLock)
            {
                // Replaces the value rather than adding to it, unlike the read row counter, which
                // is only incremented.
                _intBlockRowCount = rowCount;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.BlockRowCountReset()
        {
            lock (_objLock)
            {
                _intBlockRowCount = 0;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.IncWarningCount()
        {
            lock ( _objLock )
            {
                _intWarningCount++;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.IncErrorCount()
        {
            lock ( _objLock )
            {
                _intErrorCount++;
                _dtLastChange = DateTime.Now;
            }
        }

        void IOperationMonitor.Complete(ResultBase tResult)
        {
            lock ( _objLock )
            {
                // The result is stored before the status changes, so a caller that sees a finished
                // status can already read it.
                _tResult = tResult;
                _dtLastChange = DateTime.Now;
            }

            // A ResultError, including any subclass, marks the run Failed; any other result, null
            // included, marks it Complete.
            _stStatus.SetStateElevate( tResult is ResultError ? ActionState.Status.Failed : ActionState.Status.Complete );
        }

        #endregion
    }
}
