namespace Meltavex.ViewerMessaging
{

    /// <summary>
    /// User Interface Mediator Pattern - Mediators (Dispatchers) implementations
    /// Register UIMessages (operation=args) in from the View,
    /// Viewer uses the same interface
    /// </summary>
    public sealed class OrbitalIncomingMediator :
        Meltavex.Shared.Messaging.UIMediator<OrbitalIncomingMessages>
    {
        /// <summary>
        /// The runtime builds this once, when the type is first used; with the private constructor
        /// it stays the only instance.
        /// </summary>
        private static readonly OrbitalIncomingMediator _Instance = new OrbitalIncomingMediator();
        public static OrbitalIncomingMediator Instance
        {
            get
            {
                return _Instance;
            }
        }
        /// <summary>
        /// Forces the singleton to be instantiated directly over staic attribute
        /// </summary>
        private OrbitalIncomingMediator() : base() { }
    }
}
