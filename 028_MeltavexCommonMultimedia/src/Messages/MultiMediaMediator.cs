using Meltavex.Shared.Messaging;

namespace Meltavex.Common.Multimedia.Messages
{
    /// <summary>
    /// Single shared hub for the multimedia forms' messages. The private constructor makes
    /// Instance the only object.
    /// </summary>
    public sealed class MultiMediaMediator : Mediator<MultiMediaMessages>
    {
        private static readonly MultiMediaMediator _Instance = new MultiMediaMediator();
        public static MultiMediaMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private MultiMediaMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Multimedia Mediator";
        }
    }
}
