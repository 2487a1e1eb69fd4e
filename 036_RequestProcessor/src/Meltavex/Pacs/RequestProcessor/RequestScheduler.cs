namespace Meltavex.Pacs.RequestProcessor
{
    using Meltavex.Common.ComponentModel;

    /// <summary>
    /// Base class for request schedulers.
    /// </summary>
    public abstract class RequestScheduler : Model
    {
        #region Constructors 

        /// <summary>
        /// Constructs a new RequestScheduler.
        /// </summary>
        protected RequestScheduler()
        { 
        }

        #endregion 
    }
}
