/*
 * Holds the image height the file explorer view binds to, along with color and size style objects
 * built in the constructor. The height starts at 60 and raises a property change only when its
 * value actually changes.
 */
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.FileExplorer
{
    public class FileExplorerViewModel : Shared.Messaging.NotifyPropertyObject 
    {
        private int _imageHeight;
        private int _majorVersion;
        private int _minorVersion;

        public int ImageHeight
        {
            get { return _imageHeight; }
            set
            {
                if (_imageHeight == value) return;
                _imageHeight = value;
                RaisePropertyChanged(() => ImageHeight);
            }
        }

        public void SetVersion(int majorVersion, int minorVersion)
        {
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
        }

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        private void OnSizeChanged(object obj)
        {
            int fontSize = (int) obj;
            // The height grows by 8 per font-size step from a base of 14, so a font size of 2
            // gives 14 + 16 = 30. obj must be a boxed int, or the cast throws
            // InvalidCastException.
            ImageHeight = 14 + (fontSize * 8);
        }

        public FileExplorerViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            ImageHeight = 60;
        }

    }
}
