// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Diagnostics;
using System.Threading;

namespace WelmeLio.Core.Architecture.AsyncWorker
{
    /// <summary>
    /// The state of an action; it only moves up, so a later state never undoes a cancel.
    /// Every state above Running means the action has finished.
    /// </summary>
    public class ActionState
    {
        public enum Status
        {
            Pending,
            Running,
            Complete,
            Failed,
            Cancelled,
            Abandoned
        }

        private readonly object _objLock = new object();
        private Status _state = Status.Pending;

        public Status State
        {
            get { lock (_objLock) return _state; }
        }

        public bool TestState(Status state)
        {
            lock (_objLock) return _state == state;
        }

        public bool TestState(Func<Status, bool> test)
        {
            lock (_objLock) return test(_state);
        }

        /// <summary>
        /// moves to the state when it is above the current one
        /// </summary>
        public void SetStateElevate(Status state)
        {
            lock (_objLock)
            {
                if (state <= _state)
                    return;

                _state = state;
                Monitor.PulseAll(_objLock);
            }
        }

        /// <summary>
        /// waits until the test passes or the time (ms) runs out; true when it passed
        /// </summary>
        public bool WaitForTest(Func<Status, bool> test, int timeoutMs)
        {
            Stopwatch watch = Stopwatch.StartNew();
            lock (_objLock)
            {
                while (!test(_state))
                {
                    int left = timeoutMs - (int)watch.ElapsedMilliseconds;
                    if (left <= 0 || !Monitor.Wait(_objLock, left))
                        return test(_state);
                }
                return true;
            }
        }
    }
}
