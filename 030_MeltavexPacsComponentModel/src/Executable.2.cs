using System;
using System.ComponentModel;
namespace Meltavex.Pacs.ComponentModel
{
    /// <summary>
    /// Typed layer that casts object parameters and user state to PARAMS, so derived types
    /// implement only the typed overloads.
    /// </summary>
    public abstract class Executable<PARAMS> : Executable, IExecutable<PARAMS>
        where PARAMS : ExecutableParams
    {
        /// <summary>
        /// Override method to be used to implement the logic of the implementing class.
        /// </summary>
        /// <param name="execParams">Parameters (arguments) passed in to base object.</param>
        protected abstract void OnExecute(PARAMS execParams);

        #region IExecutable<C> Members (2)
      
        /// <summary>
        /// Invokes the object for both synchronous and asyncrhonous execution types.
        /// </summary>
        /// <param name="execParams">Strongly typed object to pass in.</param>
        public void Execute(PARAMS execParams)
        {
            base.Execute(execParams);
        }

        /// <summary>
        /// Invokes the object for asynchronous execution. Subscribe to Completed event to be informed of the operation being completed.
        /// </summary>
        /// <param name="execParams">Strongly typed object to pass in to the asynchronous Execute method.</param>
        public void ExecuteAsync(PARAMS execParams)
        {
            base.ExecuteAsync(execParams);
        }

        #endregion

        #region Methods (2)

        /// <summary>
        /// Base method implementation. Shouldn't get invoked by derived types.
        /// </summary>
        /// <param name="execParams"></param>
        protected override void OnExecute(object execParams)
        {
            OnExecute((PARAMS)execParams);
        }

        /// <summary>
        /// Virtual method implementation for creating derived AsyncCompletedEventArgs object.
        /// </summary>
        /// <param name="ex">Exception object to include as part of the completed event args.</param>
        /// <param name="cancelled">Flag indicating the last execution request was cancelled.</param>
        /// <param name="userState">Strongly typed user state object.</param>
        /// <returns>Strongly typed AsyncCompletedEventArgs object.</returns>
        protected virtual AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, PARAMS userState)
        {
            return base.GetCompletedEventArgs(ex, cancelled, userState);
        }

        /// <summary>
        /// Virtual method implementation for creating derived AsyncCompletedEventArgs object.
        /// </summary>
        /// <param name="ex">Exception object to include as part of the completed event args.</param>
        /// <param name="cancelled">Flag indicating the last execution request was cancelled.</param>
        /// <param name="userState">Strongly typed user state object.</param>
        /// <returns>Strongly typed AsyncCompletedEventArgs object.</returns>
        protected override AsyncCompletedEventArgs GetCompletedEventArgs(Exception ex, bool cancelled, object userState)
        {
            return GetCompletedEventArgs(ex, cancelled, (PARAMS)userState);
        }

        #endregion
    }
}
