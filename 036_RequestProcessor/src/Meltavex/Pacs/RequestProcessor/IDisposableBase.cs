namespace Meltavex.Pacs.RequestProcessor
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Base for disposable types that must be disposed exactly once; subclasses put their cleanup
    /// in Dispose(bool).
    /// </summary>
    public abstract class IDisposableBase : IDisposable
    {
        #region IDisposable Members

        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Implements the <see cref="IDisposable"/> interface
        /// to clean up unmanaged resources held within this 
        /// instance.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose call throws ObjectDisposedException instead of running the cleanup
            // again.
            ValidateNotDisposed();
            GC.SuppressFinalize(this);
            Dispose(true);
            // The flag is set only after the cleanup returns, so if Dispose(bool) throws, the
            // object is not marked disposed.
            IsDisposed = true;
        }

        [XmlIgnore]
        public bool IsDisposed { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Provides a fool-proof mechanism for ensuring that an object isn't
        /// disposed already.  This method throws an <see cref="ObjectDisposedException"/>
        /// if the object is disposed.  This method should only be called after 
        /// the caller has ensured that the object is valid.
        /// </summary>
        protected void ValidateNotDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        #endregion
    }
}
