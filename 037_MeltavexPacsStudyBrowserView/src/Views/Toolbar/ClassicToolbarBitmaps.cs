using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Views.Toolbar
{
    /// <summary>
    /// Tells the views which set of toolbar images to show: the classic ones while the
    /// "ClassicColorSet" theme is active, the standard ones otherwise. Each view model holds its
    /// own instance for its bindings; Instance is the shared one for code.
    /// </summary>
    public class ClassicToolbarBitmaps : NotifyPropertyObject
    {
        private static ClassicToolbarBitmaps _instance;
        private bool _classicActive;

        public ClassicToolbarBitmaps()
        {
            ThemesMediator.Instance.Register(ThemesMediatorMessages.ColorThemeChanged, OnColorThemeChanged);
        }

        public static ClassicToolbarBitmaps Instance
        {
            get { return _instance ?? (_instance = new ClassicToolbarBitmaps()); }
        }

        /// <summary>
        /// Visible while the classic theme is active.
        /// </summary>
        public Visibility ClassicEnabled
        {
            get { return _classicActive ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Visible while any other theme is active.
        /// </summary>
        public Visibility ClassicDisabled
        {
            get { return _classicActive ? Visibility.Collapsed : Visibility.Visible; }
        }

        private void OnColorThemeChanged(object obj)
        {
            var colorSet = obj as IColorSet;
            if (colorSet != null)
            {
                _classicActive = colorSet.Name == "ClassicColorSet";
                RaisePropertyChanged(() => ClassicEnabled);
                RaisePropertyChanged(() => ClassicDisabled);
            }
        }
    }
}
