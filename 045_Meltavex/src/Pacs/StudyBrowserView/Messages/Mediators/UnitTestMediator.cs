/*
 * Single UIMediator over UnitTestMessages. A private constructor and a static readonly instance
 * ensure only one exists.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class UnitTestMediator : UIMediator<UnitTestMessages>
    {
        private static readonly UnitTestMediator _Instance = new UnitTestMediator();

        public static UnitTestMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        private UnitTestMediator()
        {
        }
    }
}
