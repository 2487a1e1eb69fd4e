/*
 * View model for the main study browser window, exposing its title, the theme color and size sets,
 * and the image height used by the view. The constructor starts ImageHeight at 30 and subscribes
 * to ThemesMediator size changes, which recompute it. BrowserTitle is formatted from the version
 * pair stored by SetVersion.
 */
using System.Linq.Expressions;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.MainWindow
{
    public class StudyBrowserViewModel : NotifyPropertyObject
    {
        private int _imageHeight;

        public int ImageHeight
        {
            get
            {
                return _imageHeight;
            }
            set
            {
                if (_imageHeight != value)
                {
                    _imageHeight = value;
                    RaisePropertyChanged(() => ImageHeight);
                }
            }
        }

        private int _majorVersion;
        private int _minorVersion;

        /// <summary>
        /// Built on every read; SetVersion raises no change notification, so a binding shows new
        /// numbers only when it re-reads the title.
        /// </summary>
        public string BrowserTitle
        {
            get
            {
                return string.Format(Strings.StudyBrowserViewTitle, _majorVersion, _minorVersion);
            }
        }

        public void SetVersion(int majorVersion, int minorVersion)
        {
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
        }

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        public StudyBrowserViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            ImageHeight = 30;
            ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnSizeChanged);
        }

        private void OnSizeChanged(object obj)
        {
            int size = (int)obj;
            // Size 0 gives 14, 1 gives 22 and 2 gives 30, which is the constructor default; the
            // payload must be a boxed int.
            ImageHeight = 14 + (size*8);
        }
    }
}
