/*
 * Shared base for patient-history panels that show a patient's related studies in a grid alongside
 * the filtered study list. Derived classes feed it messages: a selection in the filter list is
 * saved and the grid cleared, related-study results refill the grid only if they include that
 * selected study, and extended-query results are appended as rows marked FromExtendedQuery that
 * can later be removed as a group. The grid's selection is remembered across clears so it can be
 * restored when new results arrive. StudiesGrid must be assigned before any handler runs, since
 * every one of them dereferences it.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.SelectionCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.DataGrids;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.StudyBrowserView.Views.Toolbar;
using Meltavex.Shared.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Studies.PatientHistoryView
{
    public class RelatedStudiesBaseViewModel : NotifyPropertyObject
    {
        #region Fields

        /// <summary>
        /// The study picked in the filtered list; related results are checked against its StudyUID,
        /// and extended results are matched against its first and last name.
        /// </summary>
        protected BrowserStudyModel SelectedFilteredStudy;

        /// <summary>
        /// Grid selection saved before a clear, passed to SelectMatchingStudyOrPreviousStudy when
        /// the grid is refilled.
        /// </summary>
        protected BrowserStudyModel PreviouslySelectedStudy;

        #endregion

        private Visibility _extendedQueryVisibility;
        private PatientStudyGridViewModel _studiesGrid;

        #region Properties

        public Visibility ExtendedQueryVisibility
        {
            get { return _extendedQueryVisibility; }
            set
            {
                // The check compares against the requested value, so in CD mode setting Visible
                // while Collapsed still stores Collapsed and raises a change event.
                if (_extendedQueryVisibility == value) return;

                if (IsCdMode)
                    _extendedQueryVisibility = Visibility.Collapsed;
                else
                    _extendedQueryVisibility = value;
                RaisePropertyChanged(() => ExtendedQueryVisibility);
            }
        }

        public PatientStudyGridViewModel StudiesGrid
        {
            get { return _studiesGrid; }
            set
            {
                if (_studiesGrid != value)
                {
                    _studiesGrid = value;
                    RaisePropertyChanged(() => StudiesGrid);
                }
            }
        }

        /// <summary>
        /// The context menu is rebuilt right after the type changes so its entries match the new
        /// grid type.
        /// </summary>
        public void SetStudiesGridType(DataGridTypeEnum type)
        {
            _studiesGrid.DataGridType = type;
            _studiesGrid.StudyGrid.GenerateContextMenu();
        }

        private bool _iconVisible;
        public bool IconVisible
        {
            get { return _iconVisible; }
            set
            {
                if (_iconVisible != value)
                {
                    _iconVisible = value;
                    RaisePropertyChanged(() => IconVisible);

                    // Both image properties depend on IconVisible, so their change events are
                    // raised with it.
                    RaisePropertyChanged(() => ExtendedQueryImageVisible);
                    RaisePropertyChanged(() => ClassicExtendedQueryImageVisible);
                }
            }
        }

        /// <summary>
        /// Hidden whenever IconVisible is false; otherwise it reads the shared
        /// ClassicToolbarBitmaps.Instance rather than the ClassicToolbarBitmaps property created in
        /// the constructor.
        /// </summary>
        public Visibility ExtendedQueryImageVisible => !IconVisible ? Visibility.Hidden : ClassicToolbarBitmaps.Instance.ClassicDisabled;

        public Visibility ClassicExtendedQueryImageVisible => !IconVisible ? Visibility.Hidden : ClassicToolbarBitmaps.Instance.ClassicEnabled;

        /// <summary>
        /// Exposes the grid's own collection, so clearing or adding here changes what the grid
        /// shows.
        /// </summary>
        public ObservableCollection<BrowserStudyModel> Studies => StudiesGrid.Studies;

        public CurrentColors CurrentColors
        {
            get; set; 
        }

        public CurrentSizes CurrentSizes
        {
            get; set; 
        }

        public ClassicToolbarBitmaps ClassicToolbarBitmaps
        {
            get; set; 
        }

        public ExtendedRelatedStudiesCommand ExtendedRelatedStudiesCommand
        {
            get; set; 
        }

        #endregion
        public bool IsCdMode { get; private set; }

        public RelatedStudiesBaseViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();
            ClassicToolbarBitmaps = new ClassicToolbarBitmaps();
            ExtendedRelatedStudiesCommand = new ExtendedRelatedStudiesCommand();

            // The field starts false, so this assignment raises change events for IconVisible and
            // both image properties.
            IconVisible = true;
            IsCdMode = StudyBrowserViewWindow.IsCdMode;
        }

        protected void SaveSelectedStudyAndClearStudyList(object obj)
        {
            // A payload that is not a BrowserStudyModel leaves SelectedFilteredStudy null.
            SelectedFilteredStudy = obj as BrowserStudyModel;
            ClearStudyList(null);
        }

        protected void ClearStudyList(object obj)
        {
            // A null grid selection does not overwrite a study remembered earlier.
            if (StudiesGrid.SelectedStudy != null)
                PreviouslySelectedStudy = StudiesGrid.SelectedStudy;

            Studies.Clear();
        }

        protected void OnRelatedStudiesAvailable(object obj)
        {
            var studies = obj as IEnumerable<BrowserStudyModel>;
            if (studies != null)
            {
                // When nothing was remembered, the grid's current selection is taken before the
                // grid is cleared.
                if(PreviouslySelectedStudy == null)
                    PreviouslySelectedStudy = StudiesGrid.SelectedStudy;

                // The grid is emptied first, so results that do not contain the selected filtered
                // study leave the grid empty.
                _studiesGrid.Studies.Clear();

                if (studies.Any(s => s.StudyUID == SelectedFilteredStudy.StudyUID))
                {
                    // keep track if a non CD study is found if in CD mode to determine if the extended icon should be hidden
                    var nonCdStudyFound = false;
                    foreach (var study in studies)
                    {
                        // Scanning stops once one study's data source allows extended queries; for
                        // example, a list of two CD studies and one other source shows the
                        // extended option, and an all-CD list hides it.
                        if (!nonCdStudyFound && ExtendedQueryAvailabilityHelper.DataSourceAllowsExtendedQueries(study.Datasource))
                        {
                            nonCdStudyFound = true;
                        }
                        _studiesGrid.Studies.Add(study);
                    }
                    ExtendedQueryVisibility = nonCdStudyFound ? Visibility.Visible : Visibility.Collapsed;
                }

                StudiesGrid.UpdateOpenStudyStatus();
                // Runs whether or not the grid was refilled, restoring either a matching study or
                // the saved previous one.
                StudiesGrid.SelectMatchingStudyOrPreviousStudy(PreviouslySelectedStudy, SelectedFilteredStudy);

                StudiesGrid.ManageExternalColumnVisibility();
            }
        }

        protected void ClearExtendedPatientHistory(object obj)
        {
            // Walking backwards means RemoveAt never shifts an entry that has not been checked
            // yet; going forward over two adjacent extended rows would skip the second one.
            for (var i = _studiesGrid.Studies.Count - 1; i >= 0; i--)
            {
                if (_studiesGrid.Studies[i].FromExtendedQuery)
                {
                    _studiesGrid.Studies.RemoveAt(i);
                }
            }
        }

        protected void OnExtendedResultsAvailable(object obj)
        {
            var studyData = obj as ExtendedRelatedStudiesResults;
            // Nothing happens for an empty result or when no filtered study is selected, since the
            // name comparison needs one.
            if (studyData != null && studyData.Studies.Any() && SelectedFilteredStudy != null)
            {
                // The icon comes back only on the last batch; while MoreResultsStillPending is
                // true it is left as it is.
                if (!studyData.MoreResultsStillPending)
                {
                    IconVisible = true;
                }
                foreach (var study in studyData.Studies)
                {
                    // Extended results are matched to the patient by exact first and last name,
                    // and studies for anyone else are dropped.
                    if (study.FirstName == SelectedFilteredStudy.FirstName &&
                        study.LastName == SelectedFilteredStudy.LastName)
                    {
                        // A StudyUID already in the grid, from the normal or an earlier extended
                        // query, is not added a second time.
                        if (!_studiesGrid.Studies.Any(s => s.StudyUID == study.StudyUID))
                        {
                            // This flag is what lets ClearExtendedPatientHistory remove these rows
                            // later without touching the normal related studies.
                            study.FromExtendedQuery = true;
                            _studiesGrid.Studies.Add(study);
                        }
                    }
                }

                StudiesGrid.UpdateOpenStudyStatus();

                StudiesGrid.ManageExternalColumnVisibility();
            }
        }

    }
}
