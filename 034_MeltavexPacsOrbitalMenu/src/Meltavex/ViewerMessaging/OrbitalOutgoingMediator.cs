/*
 * Singleton mediator for outgoing viewer messages. Its NotifyColleagues override reads the
 * incoming mediator's ProcessingIncomingMessage and then passes the message and its arguments to
 * the base dispatch unchanged.
 */
namespace Meltavex.ViewerMessaging
{
    public sealed class OrbitalOutgoingMediator : Meltavex.Shared.Messaging.Mediator<OrbitalOutgoingMessages>
    {
        /// <summary>
        /// Created once when the type initializes. The private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly OrbitalOutgoingMediator _Instance = new OrbitalOutgoingMediator();
        public static OrbitalOutgoingMediator Instance
        {
            get { return _Instance; }
        }
        /// <summary>
        /// Forces the singleton to be instantiated directly over staic attribute
        /// </summary>
        private OrbitalOutgoingMediator() : base() { }

        public override void NotifyColleagues(OrbitalOutgoingMessages message, object args) {
            var unused = OrbitalIncomingMediator.Instance.ProcessingIncomingMessage;
            base.NotifyColleagues(message, args);
        }
    }
}
