namespace Meltavex.Pacs.RequestProcessor
{
    using System;

    /// <summary>
    ///  Implements a Request which takes a Delegate of one of the following forms:
    /// <code>
    ///     System.Action
    ///     System.Func&lt;object&gt;
    /// </code>
    /// in its constructor to implement its action.
    /// </summary>
    /// <seealso cref="Request"/>
    public class DelegateRequest : Request
    {
        #region Member Variables

        private Action action;
        private Func<object> function;

        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Constructs a new DelegateRequest.
        /// </summary>
        /// <param name="work">
        /// The <see cref="System.Action"/> representing the work of this <see cref="Request"/>.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="work"/> is <c>null</c>.
        /// </exception>
        public DelegateRequest(Action work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }
            action = work;
        }

        /// <summary>
        /// Constructs a new DelegateRequest.
        /// </summary>
        /// <param name="work">
        /// The <see cref="System.Func{T}"/> representing the work of this <see cref="Request"/>.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="work"/> is <c>null</c>.
        /// </exception>
        public DelegateRequest(Func<object> work)
        {
            if (work == null)
            {
                throw new ArgumentNullException("work");
            }
            function = work;
        }

        #endregion Constructors

        #region Request Overrides

        /// <see cref="Request.DoExecute()"/>
        protected override RequestResult DoExecute()
        {
            // Starts as a default result; every path through the try or catch below replaces it
            // before returning.
            RequestResult result = new RequestResult();
            try
            {
                object retVal = null;
                // Only one of the two delegates is ever set, since each constructor assigns just
                // its own field and both reject null.
                if (action != null)
                {
                    action();
                }
                else if (function != null)
                {
                    retVal = function();
                }
                // An Action has no return value, so its completed result carries a null return
                // value.
                result = new RequestResult(RequestState.Completed, retVal);
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the delegate are caught here and reported as an Error
                // result, so they never reach the caller of DoExecute.
                result = new RequestResult(RequestState.Error, ex);
            }
            return result;
        }

        #endregion Request Overrides
    }
}
