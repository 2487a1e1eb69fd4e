/*
 * Holds one mediator, created when the type first initializes and reached through Instance; the
 * configuration processors send their change notices on it, keyed by ConfigurationMessages.
 */
using Meltavex.Shared.Messaging;

namespace  Meltavex.Libraries.Configuration
{
    public sealed class ConfigurationMediator : Mediator<ConfigurationMessages>
    {
        #region Singleton
        public static ConfigurationMediator Instance
        {
            get { return instance; }
        }

        private static readonly ConfigurationMediator instance = new ConfigurationMediator();

        private ConfigurationMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Configuration Events Mediator";
        }
        #endregion
    }
}
