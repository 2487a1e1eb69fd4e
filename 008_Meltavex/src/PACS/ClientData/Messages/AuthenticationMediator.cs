using Meltavex.Shared.Messaging;

namespace Meltavex.PACS.ClientData.Messages
{
    /// <summary>
    /// Mediator for re-authentication: Milenex, PowerShare, Analytics.
    /// Singleton class for publishing message wrappers across plugin domains for re-authenticating.
    /// </summary>
    public sealed class AuthenticationMediator : Mediator<AuthenticationMessages>
    {
        #region Singleton
        /// <summary>
        /// Created once when the type is first used; the private constructor below keeps every
        /// publisher and subscriber on this one instance.
        /// </summary>
        private static readonly AuthenticationMediator _instance = new AuthenticationMediator();
        private AuthenticationMediator() { }
        /// <summary>
        /// Get the instance of the mediator. Used for publishing messages.
        /// </summary>
        public static AuthenticationMediator Instance { get { return _instance; } }
        #endregion Singleton

    }
}
