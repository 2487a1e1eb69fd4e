using Meltavex.Shared.Messaging;

namespace Meltavex.Applications.PacsViewer.AppCore.Mediators
{
    /// <summary>
    /// Single shared hub for the messages to the third-party integrations. The private
    /// constructor makes Instance the only object.
    /// </summary>
    public sealed class ThirdPartyMediator : Mediator<ThirdParyMediatorMessages>
    {
        private static readonly ThirdPartyMediator _Instance = new ThirdPartyMediator();
        public static ThirdPartyMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private ThirdPartyMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Third Party Mediator";
        }
    }
}
