/*
 * Holds one WPF Dispatcher in a static field shared by every mediator subclass, so UI mediators
 * can post notifications to its thread.
 */
using System.Windows.Threading;

namespace Meltavex.Shared.Messaging
{
    public class MediatorDispatcher
    {
        protected static Dispatcher UIDispatcher;

        public static void SetUIDispatcher(Dispatcher dispatcher)
        {
            UIDispatcher = dispatcher;
        }

        public static Dispatcher GetUIDDispatcher()
        {
            return UIDispatcher; 
        }
    }
}
