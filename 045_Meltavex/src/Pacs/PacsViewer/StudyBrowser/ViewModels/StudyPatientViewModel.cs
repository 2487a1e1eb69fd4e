/*
 * Wraps a StudyPatientModel for binding and adds a selection flag and a cached file count, each of
 * which raises PropertyChanged only when its value actually changes. A command the view model
 * holds is disposed along with it.
 */
using System.ComponentModel;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.Documents.Models;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser.ViewModels
{
    #region StudyPatientViewModel Declaration

    /// <summary>
    /// Represents a patient study document database model
    /// </summary>
    public class StudyPatientViewModel : ViewModel<StudyPatientModel>, ISelectable, INotifyPropertyChanged
    {
        private bool _isSelected;
        private uint _cachedFileCount;
        /// <summary>
        /// Disposed and cleared in Dispose when it is set.
        /// </summary>
        private CommandViewModel _refreshCacheFileCountCmd;

        #region Constructors

        public StudyPatientViewModel(StudyPatientModel model)
            : base(model)
        {

        }

        #endregion

        #region object implementation

        protected override void Dispose(bool disposing)
        {
            // The command is released only on explicit disposal, and clearing the field keeps a
            // second Dispose call from disposing it again.
            if (disposing && _refreshCacheFileCountCmd != null)
            {
                _refreshCacheFileCountCmd.Dispose();
                _refreshCacheFileCountCmd = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value is ignored, so bound views get no redundant
                // IsSelected notifications.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        public uint CachedFileCount
        {
            get { return _cachedFileCount; }
            set
            {
                // Uses the same change check as IsSelected; the count is unsigned, so it cannot go
                // below 0.
                if (value != _cachedFileCount)
                {
                    _cachedFileCount = value;
                    OnPropertyChanged("CachedFileCount");
                }
            }
        }

        #endregion
    }

    #endregion
}
