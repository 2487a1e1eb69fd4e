/*
 * Holds the single shared mediator for ThemesMediatorMessages. Callers reach it through Instance.
 */
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Messages.Mediators
{
    public sealed class ThemesMediator : Mediator<ThemesMediatorMessages>
    {
        private static readonly ThemesMediator _Instance = new ThemesMediator();
        public static ThemesMediator Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Private constructor keeps Instance unique; disables WatchMessages and sets the prefix.
        /// </summary>
        private ThemesMediator()
        {
            WatchMessages = false;
            MessagePrefix = "Study Browser Themes Mediator";
        }
    }
}
