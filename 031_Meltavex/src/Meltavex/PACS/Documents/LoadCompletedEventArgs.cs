using System;

namespace Meltavex.Pacs.Documents
{
    /// <summary>
    /// Represents an event when an asynchronous operation is completed (successfully, cancelled, or fail).
    /// </summary>
    public sealed class LoadCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Backing fields are set only through the constructor, so an instance never changes after
        /// creation.
        /// </summary>
        private string _propertyName;
        private LoadCompletedStatus _status;
        private Exception _error;

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">The name of the property that was loaded</param>
        /// <param name="status">The loading status result</param>
        /// <param name="error">An error if any specified</param>
        public LoadCompletedEventArgs(string propertyName, LoadCompletedStatus status, Exception error = null)
        {
            // The property name and error are stored as given, and either may be null. A null
            // error does not by itself mean success; check Status.
            this.PropertyName = propertyName;
            this.Status = status;
            this.Error = error;
        }

        /// <summary>
        /// Gets the property name of the loaded property.
        /// </summary>
        public string PropertyName
        {
            get { return this._propertyName; }
            private set { this._propertyName = value; }
        }

        /// <summary>
        /// Gets the status result of the loaded property.
        /// </summary>
        public LoadCompletedStatus Status
        {
            get { return this._status; }
            private set { this._status = value; }
        }

        /// <summary>
        /// Gets the error, if any, that occured while loading.
        /// </summary>
        public Exception Error
        {
            get { return this._error; }
            private set { this._error = value; }
        }
    }
}
