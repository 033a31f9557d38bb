namespace MiscUtils.Sync
{
    using System;
    using System.Threading;

    /// <summary>
    /// A named mutex, re-entrant for the thread that owns it. A wait on a mutex whose owner ended
    /// without releasing it takes the mutex over instead of failing.
    /// </summary>
    public class SafeMutex
    {
        private readonly Mutex _mutex;

        public SafeMutex(string name)
        {
            _mutex = new Mutex(false, name);
        }

        /// <summary>
        /// Waits until this thread owns the mutex
        /// </summary>
        public bool WaitOne()
        {
            try
            {
                return _mutex.WaitOne();
            }
            catch (AbandonedMutexException)
            {
                return true;
            }
        }

        /// <summary>
        /// Releases one ownership of this thread
        /// </summary>
        public void Release()
        {
            _mutex.ReleaseMutex();
        }
    }
}
