/*
 * Two single-instance message mediators built on the shared Mediator base: one carries viewer
 * event messages and the other study event messages. Private constructors mean each exists only
 * through its Instance property.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.ViewerStatistics.Mediators
{
    public sealed class ViewerEventsMediator : Mediator<ViewerEventsMessages>
    {
        /// <summary>
        /// Created once when the type is first used, so every caller registers on and sends through
        /// the same object.
        /// </summary>
        private static readonly ViewerEventsMediator mInstance = new ViewerEventsMediator();
        public static ViewerEventsMediator Instance
        {
            get
            {
                return mInstance;
            }
        }

        private ViewerEventsMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Viewer Events Mediator";
        }
    }

    public sealed class StudyEventsMediator : Mediator<StudyEventsMessages>
    {
        private static readonly StudyEventsMediator mInstance = new StudyEventsMediator();
        public static StudyEventsMediator Instance
        {
            get
            {
                return mInstance;
            }
        }

        private StudyEventsMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Events Mediator";
        }
    }
}
