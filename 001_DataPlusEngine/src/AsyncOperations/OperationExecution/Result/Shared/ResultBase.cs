/*
 * Base for operation results, holding start and completion times set by subclasses and deriving
 * the elapsed time from them, plus a disposed flag that the finalizer sets.
 */
namespace DataPlus.Engine.AsyncOperations.OperationExecution.Result.Shared
{
    using System;
    using Interface;

    public abstract class ResultBase : IResultBase
    {
        // Private fields
        #region Fields

        private bool _bDisposed;

        #endregion Fields

        protected ResultBase()
        {
        }

        protected virtual void DisposeObject(bool bDirectCall)
        {
            if (!_bDisposed)
            {

            }

            _bDisposed = true;
        }

        protected bool Disposed => _bDisposed;

        /// <summary>
        /// Throws ObjectDisposedException once DisposeObject has run.
        /// </summary>
        protected void _CheckDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(GetType().FullName);
            }
        }

        ~ResultBase()
        {
            DisposeObject(false);
        }

        #region Properties

        public DateTime? Started { get; protected set; }

        public DateTime? Complete { get; protected set; }

        /// <summary>
        /// Zero unless both times are set; for example, a start at 10:00:00 and a completion at
        /// 10:00:02.5 give 2.5 seconds.
        /// </summary>
        public TimeSpan ProcessTime => (Started.HasValue && Complete.HasValue) ? Complete.GetValueOrDefault() - Started.GetValueOrDefault() : TimeSpan.Zero;

        /// <summary>
        /// The same span in whole milliseconds, truncated by the int cast, or null if either time
        /// is missing; 2.5 seconds gives 2500.
        /// </summary>
        protected internal int? Duration => (Started.HasValue && Complete.HasValue) ? (int)(Complete.GetValueOrDefault() - Started.GetValueOrDefault()).TotalMilliseconds : null as int?;

        #endregion
    }
}
