/*
 * Carries the state a DoExecute call ended in and its value, either a return value or an
 * exception, which Request.Execute passes to SetState.
 */
namespace Meltavex.Pacs.RequestProcessor
{
    /// <summary>
    /// default(RequestResult) holds a null value and the enum's default state.
    /// </summary>
    public struct RequestResult
    {
        #region Fields (2) 

        private RequestState state;
        private object retVal;

        #endregion Fields 

        #region Constructors (1) 

        public RequestResult(RequestState status, object retVal)
        {
            this.state = status;
            this.retVal = retVal;
        }

        #endregion Constructors 

        #region Properties (2) 

        public RequestState Status
        {
            get { return this.state; }
        }

        public object ReturnValue
        {
            get { return this.retVal; }
        }

        #endregion Properties 
    }
}
