// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace WelmeLio.Core.Architecture
{
    /// <summary>
    /// A private pool of worker threads that run queued work in turn.
    /// </summary>
    public class Background
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        private Background(ThreadPriority priority, int threads)
        {
            for (int index = 0; index < threads; index++)
            {
                Thread worker = new Thread(Work) { IsBackground = true, Priority = priority, Name = "Background " + index };
                worker.Start();
            }
        }

        public static Background CreatePrivate(ThreadPriority priority, int threads)
        {
            return new Background(priority, Math.Max(1, threads));
        }

        /// <summary>
        /// queues the work for the next free thread
        /// </summary>
        public void Queue(Action work)
        {
            _queue.Add(work);
        }

        private void Work()
        {
            foreach (Action work in _queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception)
                {
                    // the work reports its own failures
                }
            }
        }
    }
}
