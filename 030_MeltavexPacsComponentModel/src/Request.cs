using System;
using System.ComponentModel;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Unit of work whose owner is told of progress and, exactly once, of completion.
    /// </summary>
    public abstract class Request : Model, IRequest
    {
        public override string ToString()
        {
            return ExecutableParameters != null ? ExecutableParameters.ToString() : base.ToString();
        }

        /// <summary>
        /// Used to indicate to the owner of this Request that progress has been made on the servicing of this request.
        /// </summary>
        /// <param name="e">ProgressChangedEventArgs to indicate progress. ProgressChangedEventArgs can be subclassed for additional information.</param>
        public void InvokeProgressChanged(ProgressChangedEventArgs e)
        { 
            if (_isComplete == true)
            {
                throw new InvalidOperationException("Completed has been fired previously for this request.");
            }

            OnProgressChanged(e);
        }

        /// <summary>
        /// Used to indicate to the owner of this Request that the request has been completed.
        /// </summary>
        /// <param name="e">AsyncCompletedEventArgs to indicate progress, cancelled or errors. May be subclassed for additional information.</param>
        public void InvokeCompleted(AsyncCompletedEventArgs e)
        {
            if (_isComplete == true)
            {
                throw new InvalidOperationException("Completed has been fired previously for this request.");
            }

            _isComplete = true;
            OnCompleted(e);
        }

        private bool _isComplete = false;
        public abstract object ExecutableParameters { get; }

        #region Events (2)

        /// <summary>
        /// Invoked when the derived instance has reported progress.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Invoked when the derived instance has completed its task.
        /// </summary>
        public event AsyncCompletedEventHandler Completed;

        #endregion

        #region virtual Methods (2)

        /// <summary>
        /// Derivation of this class. Any implementation should call base.OnProgressChanged() as the last line in their
        /// implementation.
        /// </summary>
        /// <param name="e">Argument passed in by the derivaive to this method.</param>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            Trace("OnProgressChanged", String.Format("Progress: {0} -> Request: {1}", e.ProgressPercentage, ToString()));
            DispatchEvent(ProgressChanged, e);
        }

        /// <summary>
        /// Derivation of this class. Any implementation should call base.OnCompleted() as the last line in their
        /// implementation.
        /// </summary>
        /// <param name="e">Argument passed in by the derivaive to this method.</param>
        protected virtual void OnCompleted(AsyncCompletedEventArgs e)
        {
            Trace("OnCompleted", String.Format("Cancelled: {0} -> Request: {1}", e.Cancelled ? "true" : "false", ToString()));
            DispatchEvent(Completed, e);
        }
        #endregion

        /// <summary>
        /// Logs a verbose trace line, "method: message", through OnLogRequest.
        /// </summary>
        protected void Trace(string method, string message)
        {
            OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
        }
    }
}
