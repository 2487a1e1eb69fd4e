namespace Meltavex.OrbitalMenuMessaging
{
    public sealed class OrbitalInternalMediator
        : Meltavex.Shared.Messaging.Mediator<OrbitalInternalMessages>
    {
        /// <summary>
        /// Built once, on first use of the type. Views register their handlers on this one shared
        /// instance.
        /// </summary>
        private static readonly OrbitalInternalMediator _Instance = new OrbitalInternalMediator();
        public static OrbitalInternalMediator Instance
        {
            get
            {
                return _Instance;
            }
        }
        /// <summary>
        /// Forces the singleton to be instantiated directly over staic attribute
        /// </summary>
        private OrbitalInternalMediator() : base() { }
    }
}
