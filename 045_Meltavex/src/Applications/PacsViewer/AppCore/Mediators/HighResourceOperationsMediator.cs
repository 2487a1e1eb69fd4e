using Meltavex.Shared.Messaging;

namespace Meltavex.Applications.PacsViewer.AppCore.Mediators
{
    /// <summary>
    /// Single shared hub for the start and end of operations that use heavy resources. The
    /// private constructor makes Instance the only object.
    /// </summary>
    public sealed class HighResourceOperationsMediator : Mediator<HighResourceMessages>
    {
        private static readonly HighResourceOperationsMediator _Instance = new HighResourceOperationsMediator();
        public static HighResourceOperationsMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private HighResourceOperationsMediator()
        {
            WatchMessages = false;
            MessagePrefix = "High Resource Operations Mediator";
        }
    }
}
