using System;
using System.Collections.Generic;
using System.Threading;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// This defines an IDisposable pattern that can be used as a base for derived classes, which will automatically delegate their dispose calls to any object that is tracked.
    /// </summary>
    public class DisposableBase : IDisposable
    {
        /// <summary>
        /// Weak references let tracked children be collected early; those already collected are
        /// skipped on dispose.
        /// </summary>
        List<WeakReference> _trackedChildren = new List<WeakReference>();
        int _disposed = 0;
        public bool Disposed { get { return _disposed > 0; } }
        public event EventHandler Disposing; 
        public void TrackDisposable(IDisposable d) {
            // Not synchronized, unlike the dispose check, so tracking from several threads at once
            // is not supported.
            _trackedChildren.Add(new WeakReference(d));
        }
        public void ValidateNotDisposed() {
            if (Disposed)
                throw new ObjectDisposedException(this.GetType().ToString());
        }

        protected virtual void DisposeManaged()
        {
            // to be implicitly overridden by derived classes
        }

        public void Dispose()
        {
            // Ensure disposing executes once
            if (Interlocked.Increment(ref _disposed) == 1)
            {
                // Let observers know you're disposing
                if (Disposing != null)
                    Disposing(this, new EventArgs());

                // Cascade disposed_weak_references
                foreach(WeakReference wr in _trackedChildren)
                {
                    // Target can become null at any moment, so it is read once into a local before
                    // the check.
                    IDisposable child = (IDisposable)wr.Target;
                    if (child != null)
                        child.Dispose();
                }
                _trackedChildren.Clear();
                
                DisposeManaged();
            }

        }
    }
}
