using Meltavex.Security;

namespace Meltavex.Instrumentation
{
    /// <summary>
    /// The part of the log that knows the signed-in user of a data source.
    /// </summary>
    public partial class Logging
    {
        public Logging(BasicInstrumentationManager manager, AuthenticationToken authenticationToken)
            : this(manager)
        {
            AuthenticationToken = authenticationToken;
        }

        /// <summary>
        /// The token of the user the data source signed in as; null before sign-in.
        /// </summary>
        public AuthenticationToken AuthenticationToken { get; set; }
    }
}
