/*
 * Holds the single shared mediator for FilterMessages, used through Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class FilterMediator : Mediator<FilterMessages>
    {
        private static readonly FilterMediator _Instance = new FilterMediator();
        public static FilterMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private constructor keeps Instance unique; turns WatchMessages off and sets the message
        /// prefix.
        /// </summary>
        private FilterMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Browser Filter Mediator";
        }
    }
}
