/*
 * Defines the message keys for automation-host traffic and one shared mediator, keyed by those
 * messages, built on the shared Mediator base class.
 */
namespace Meltavex.PacsViewerHost.Mediator
{
    public enum AutomationHostMessages
    {
        DebugMessage,
        DebugMessages, //if you want to show all debug messages.
        TurnOnLogging
    }


    public sealed class AutomationHostMediator : Meltavex.Shared.Messaging.Mediator<AutomationHostMessages>

    {
        private static readonly AutomationHostMediator instance = new AutomationHostMediator();

        public static AutomationHostMediator Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// The private constructor keeps Instance the only object. It turns message watching off
        /// and sets the prefix on the base class.
        /// </summary>
        private AutomationHostMediator()
        {
            this.WatchMessages = false;
            this.MessagePrefix = "Automation Host Mediator";
        }

    }
}
