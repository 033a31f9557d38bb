using System;
using Logger;

namespace CalvaTro
{
    /// <summary>
    /// Supports the object pattern for disposable objects. 
    /// </summary>
    public abstract class AppDisposable : IDisposable
    {
        #region Fields

        [NonSerialized]
        private EventHandler _disposedHandler;

        [NonSerialized]
        private bool _disposed;

        #endregion Fields

        #region Events

        /// <summary>
        /// Occurs when this instance has been disposed.  
        /// </summary>
        public event EventHandler Disposed
        {
            add
            {
                _disposedHandler += value;
            }
            remove
            {
                _disposedHandler -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when [disposed].
        /// </summary>
        private void OnDisposed()
        {
            if (_disposedHandler == null)
            {
                return;
            }

            // Implements the thread-safe code pattern.

            Delegate[] delegates = _disposedHandler.GetInvocationList();

            // Handlers are called one at a time from a snapshot. A throwing handler is logged and
            // the rest still run, and subscriptions changed meanwhile do not affect this raise.
            foreach (Delegate item in delegates)
            {
                try
                {
                    EventHandler handler = item as EventHandler;
                    handler(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Finalizes this object.
        /// </summary> 
        ~AppDisposable()
        {

            // Dispose(false) skips CleanUp, so derived cleanup runs only through Dispose().
            // Exceptions are logged, because one escaping a finalizer ends the process.
            try
            {
                this.Dispose(false);
            }
            catch(Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        #endregion Methods

        #region IDisposable Members

        /// <summary>
        /// Called at most once and only from Dispose(). Exceptions it throws are logged, not
        /// rethrown.
        /// </summary>
        protected abstract void CleanUp();

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Justification")]
        public void Dispose()
        {
            Dispose(true);

            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        /// <remarks>Supports the object pattern for disposable objects.</remarks>
        /// <seealso cref="IDisposable"/>
        /// <seealso cref="AppDisposable"/>
        private void Dispose(bool disposing)
        {
            // The flag makes CleanUp run at most once, however often Dispose is called.
            if (!_disposed)
            {
                if (disposing)
                {
                    try
                    {
                        // Call the CleanUp method provided by the derived objects.
                        this.CleanUp();
                    }
                    catch(Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                }

                // Finish, mark this instance as disposed
                _disposed = true;
                // Inside the _disposed check, so Disposed is raised once, on the first call.
                this.OnDisposed();
            }
        }
        #endregion
    }
}
