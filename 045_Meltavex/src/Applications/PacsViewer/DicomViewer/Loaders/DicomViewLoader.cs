/*
 * Wraps one image view and a frame number as a loadable work item. Load asks the view to preload
 * its display data and then marks the item as loaded. Priority is only stored here for callers to
 * set and read.
 */
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Pacs.ViewerDependencies;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Loaders
{
    /// <summary>
    /// Generic base loader for StudyView and SeriesView.
    /// 
    /// The loader should suspend calculations whenever any download is active.
    /// </summary>
    public class DicomViewLoader : ILoadable
    {
        #region Fields

        private IDicomImageView _view;
        /// <summary>
        /// Kept only to be reported by FrameNumber; Load does not pass it to the view.
        /// </summary>
        private int _frame;

        #endregion

        #region Public Methods

        public DicomViewLoader(IDicomImageView view, int frame)
        {
            _view = view;
            _frame = frame;
        }

        public void Load()
        {
            _view.PreloadDisplayData();
            // Set only after PreloadDisplayData returns, so if that call throws, Loaded stays
            // false.
            Loaded = true;
        }

        #endregion

        #region Public Properties

        public int FrameNumber
        {
            get
            {
                return _frame;
            }
        }

        public bool Loaded { get; private set; }

        public int Priority { get; set; }

        public IDicomImageView View
        {
            get
            {
                return _view;
            }
        }

        #endregion
    }
}
