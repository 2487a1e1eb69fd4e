/*
 * Drives the preliminary impression panel for the currently selected study: the first impression
 * in the set, whose Result is Strings.New, is the report, and every later one is a review of it.
 * Mediator messages move the view between states: received results reset the view and load the
 * set, the add and cancel handlers switch editing on or off, and save or review builds a new
 * impression from the text fields, appends it and broadcasts it outward and internally. Visibility
 * and read-only flags are computed from the set's count and UserPressedAdd, so each handler ends
 * by raising their change events.
 */
using Meltavex.Pacs.StudyBrowserView.Commands.PreliminaryReportCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions
{
    public class PreliminaryImpressionViewModel : NotifyPropertyObject
    {
        #region private members

        /// <summary>
        /// Taken from the last received results message and stamped onto each impression built in
        /// PrepareReport.
        /// </summary>
        string _authenticatedUserName;

        /// <summary>
        /// The set is changed in place by Add, AddRange and Clear, so the setter's change
        /// notification fires only when a new list is assigned; handlers rely on
        /// RaisePropertyChangeEvents instead.
        /// </summary>
        List<PreliminaryImpression> _currentReportSet;

        /// <summary>
        /// Starts Visible, so the warning shows until results arrive or the studies are cleared,
        /// because ResetView collapses it.
        /// </summary>
        Visibility _showUnsupportedServerWarning = Visibility.Visible;

        Visibility _preliminaryReportEditButtonsVisibility;

        Visibility _addingReviewButtonsVisibility;

        string _preliminaryReportText;

        string _reviewComments;

        string _selectedResult;

        #endregion

        #region View Update Properties

        public List<PreliminaryImpression> CurrentReportSet
        {
            get
            {
                return _currentReportSet;
            }
            set
            {
                if (_currentReportSet != value)
                {
                    _currentReportSet = value;
                    RaisePropertyChanged(() => CurrentReportSet);
                }
            }
        }

        /// <summary>
        /// Shown while writing the first report or once any impression exists, e.g. count 0 and not
        /// adding gives Hidden, count 0 while adding gives Visible, and count 1 gives Visible.
        /// </summary>
        public Visibility HasReport
        {
            get
            {
                if (ReportCanBeEdited || (_currentReportSet != null && _currentReportSet.Count > 0))
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// The report is editable only when nothing exists yet and Add was pressed; once the report
        /// exists, Add edits a review instead.
        /// </summary>
        public bool ReportCanBeEdited
        {
            get
            {
                return (_currentReportSet != null && _currentReportSet.Count == 0 && UserPressedAdd);
            }
        }

        public bool ReportIsReadOnly
        {
            get
            {
                return !ReportCanBeEdited;
            }
        }

        /// <summary>
        /// Unlike HasReport this collapses rather than hides, and a single impression (the report
        /// alone) counts as no reviews, e.g. count 1 while not adding gives Collapsed and count 2
        /// gives Visible.
        /// </summary>
        public Visibility HasReview
        {
            get
            {
                if (ReviewCanBeEdited || (_currentReportSet != null && _currentReportSet.Count > 1))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Set by the add handler and cleared by build, cancel, cancel review and reset; together
        /// with the count it selects report or review editing.
        /// </summary>
        protected bool UserPressedAdd { get; set; }

        public bool ReviewCanBeEdited
        {
            get
            {
                return (_currentReportSet != null && _currentReportSet.Count >= 1 && UserPressedAdd);
            }
        }

        public bool ReviewIsReadOnly
        {
            get
            {
                return !ReviewCanBeEdited;
            }
        }

        public Visibility FeatureAvailable
        {
            get
            {
                // Inverse of the warning, so the panel and the warning are never shown together.
                return ShowUnsupportedServerWarning == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility ShowUnsupportedServerWarning
        {
            get
            {
                return _showUnsupportedServerWarning;
            }
            set
            {
                if (_showUnsupportedServerWarning != value)
                {
                    _showUnsupportedServerWarning = value;
                    RaisePropertyChanged(() => ShowUnsupportedServerWarning);
                    // FeatureAvailable has no backing field, so it is raised whenever the warning
                    // it derives from changes.
                    RaisePropertyChanged(() => FeatureAvailable);
                }
            }
        }

        public Visibility PreliminaryReportEditButtonsVisibility
        {
            get
            {
                return _preliminaryReportEditButtonsVisibility;
            }
            set
            {
                if (_preliminaryReportEditButtonsVisibility != value)
                {
                    _preliminaryReportEditButtonsVisibility = value;
                    RaisePropertyChanged(() => PreliminaryReportEditButtonsVisibility);
                }
            }
        }

        public Visibility AddingReviewButtonsVisibility
        {
            get
            {
                return _addingReviewButtonsVisibility;
            }
            set
            {
                if (_addingReviewButtonsVisibility != value)
                {
                    _addingReviewButtonsVisibility = value;
                    RaisePropertyChanged(() => AddingReviewButtonsVisibility);
                }
            }
        }

        public string PreliminaryReportText
        {
            get
            {
                return _preliminaryReportText;
            }
            set
            {
                if (_preliminaryReportText != value)
                {
                    _preliminaryReportText = value;
                    RaisePropertyChanged(() => PreliminaryReportText);
                }
            }
        }

        public string ReviewComments
        {
            get
            {
                return _reviewComments;
            }
            set
            {
                if (_reviewComments != value)
                {
                    _reviewComments = value;
                    RaisePropertyChanged(() => ReviewComments);
                }
            }
        }

        public string SelectedResult
        {
            get
            {
                return _selectedResult;
            }
            set
            {
                if (_selectedResult != value)
                {
                    _selectedResult = value;
                    RaisePropertyChanged(() => SelectedResult);
                }
            }
        }

        /// <summary>
        /// Result choices offered for a review, filled from the loaded settings without the New
        /// entry.
        /// </summary>
        public ObservableCollection<string> PreliminaryResultItems { get; set; }

        public BrowserStudyModel CurrentStudy { get; set; }

        #endregion

        #region Commands
        public AddPreliminaryReportEntryCommand AddPreliminaryReportEntryCommand { get; set; }

        public SavePreliminaryReportEntryCommand SavePreliminaryReportEntryCommand { get; set; }

        public CancelPreliminaryReportEntryCommand CancelPreliminaryReportEntryCommand { get; set; }

        public PreliminaryReportReviewActionCommand PreliminaryReportReviewActionCommand { get; set; }

        public CancelReviewPreliminaryReportEntryCommand CancelReviewPreliminaryReportEntryCommand { get; set; }

        public PrintPreliminaryReportCommand PrintPreliminaryReportCommand { get; set; }

        #endregion

        #region Application Theming

        public CurrentColors CurrentColors { get; set; }

        public CurrentSizes CurrentSizes { get; set; }
        
        #endregion

        /// <summary>
        /// Builds an empty state, creates the commands, and subscribes the handlers to the internal
        /// and incoming mediators; this class never unregisters them.
        /// </summary>
        public PreliminaryImpressionViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            // Created before any handler can run, because the derived flags and the add handler
            // read its count without a null check.
            CurrentReportSet = new List<PreliminaryImpression>();

            AddPreliminaryReportEntryCommand = new AddPreliminaryReportEntryCommand();
            // Only some commands receive this view model; the others are built without it.
            SavePreliminaryReportEntryCommand = new SavePreliminaryReportEntryCommand(this);
            CancelPreliminaryReportEntryCommand = new CancelPreliminaryReportEntryCommand();
            PreliminaryReportReviewActionCommand = new PreliminaryReportReviewActionCommand(this);
            CancelReviewPreliminaryReportEntryCommand = new CancelReviewPreliminaryReportEntryCommand();
            PrintPreliminaryReportCommand = new PrintPreliminaryReportCommand(this);

            PreliminaryResultItems = new ObservableCollection<string>();
            
            InternalMediator.Instance.Register(InternalMessages.AddPreliminaryReportRequested, OnAddPreliminaryReportItem);

            InternalMediator.Instance.Register(InternalMessages.SavePreliminaryReportRequested, OnSavePreliminaryReportItem);

            InternalMediator.Instance.Register(InternalMessages.CancelPreliminaryReportRequested, OnCancelPreliminaryReportItem);

            InternalMediator.Instance.Register(InternalMessages.PreliminaryReportReviewCanceled, OnCancelReview);

            InternalMediator.Instance.Register(InternalMessages.PreliminaryReportReviewed, OnReportReviewed);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.PreliminaryReportResultsReceived, OnPreliminaryResultsReceived);

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.PreliminaryResultSettingsLoaded, OnPrelimSettingsLoaded);

            InternalMediator.Instance.Register(InternalMessages.FilteredStudiesCleared, ClearPreliminaryReport);
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, OnFilteredStudySelected);

            PreliminaryReportEditButtonsVisibility = Visibility.Hidden;

            AddingReviewButtonsVisibility = Visibility.Hidden;

            PreliminaryReportText = "";
            
            ReviewComments = "";

            // The derived flags have no setters, so the initial state is pushed to bindings
            // explicitly.
            RaisePropertyChangeEvents();
        }

        private void OnFilteredStudySelected(object obj)
        {
            // Selecting another filtered study drops the shown impressions in the same way as
            // clearing the studies.
            ClearPreliminaryReport(null);
        }

        private void ClearPreliminaryReport(object obj)
        {
            ResetView();
            RaisePropertyChangeEvents();
        }

        /// <summary>
        /// Returns to the no-study state: the set is empty, editing is off, the text fields are
        /// null and the add command is told no study is selected.
        /// </summary>
        private void ResetView()
        {
            CurrentReportSet.Clear();

            // Collapsed here, so the unsupported-server warning only comes back when a results
            // message sets it again.
            ShowUnsupportedServerWarning = Visibility.Collapsed;

            PreliminaryReportEditButtonsVisibility = Visibility.Collapsed;

            AddingReviewButtonsVisibility = Visibility.Collapsed;

            UserPressedAdd = false;

            ReviewComments = null;

            SelectedResult = null;

            PreliminaryReportText = null;

            CurrentStudy = null;

            SelectedResult = null;

            AddPreliminaryReportEntryCommand.StudySelected = false;
        }

        private void OnPrelimSettingsLoaded(object obj)
        {
            // Payloads that are not string arrays are ignored and leave the existing choices
            // unchanged.
            if (obj is string[])
            {
                var prelimSettings = obj as string[];
                PreliminaryResultItems.Clear();
                // New marks the initial report, so it is excluded and a reviewer cannot pick it as
                // a review result.
                foreach (var p in prelimSettings.Where(item => item.Equals(Strings.New) == false))
                {
                    PreliminaryResultItems.Add(p);
                }
            }
        }

        /// <summary>
        /// Replaces all state with the incoming results; a payload of another type leaves the view
        /// reset but sends no notification.
        /// </summary>
        private void OnPreliminaryResultsReceived(object obj)
        {
            ResetView();

            PreliminaryImpressionsMessage message = obj as PreliminaryImpressionsMessage;
            if (message != null)
            {
                CurrentStudy = message.SelectedStudy;

                _authenticatedUserName = message.AuthenticatedUserName;

                AddPreliminaryReportEntryCommand.StudySelected = true;

                // The field is written without its setter, so the RaisePropertyChangeEvents call
                // below is what tells the view about it.
                if (!message.ServerSupportsPrelimReports)
                {
                    // show a warning that this feature is not supported and hide the interface
                    _showUnsupportedServerWarning = Visibility.Visible;
                }
                else
                {
                    if (message.PrelimReports.Any())
                    {
                        // The set is loaded only if some entry has Result New; results without one
                        // leave the view empty, as if no report existed.
                        var newPrelimReport = message.PrelimReports.FirstOrDefault(pr => pr.Result == Strings.New);
                        if (newPrelimReport != null)
                        {
                            // this assumes that the results are ordered.
                            CurrentReportSet.AddRange(message.PrelimReports);

                            // The report text box shows the formatted header and comment of the
                            // New entry rather than the bare comment.
                            GenerateReportSummary(newPrelimReport);

                            GenerateReviewComments();
                        }
                    }
                }

                RaisePropertyChangeEvents();
            }
        }

        /// <summary>
        /// Saves the initial report; without a study there is nothing to attach it to, and
        /// PrepareReport would dereference the null study.
        /// </summary>
        private void OnSavePreliminaryReportItem(object obj)
        {
            if (CurrentStudy != null)
            {
                // Appends the report to the set and clears UserPressedAdd, so the flags raised
                // later flip the report to read-only.
                PreliminaryImpression prelimReport = BuildPreliminaryReport();

                PreliminaryReportEditButtonsVisibility = Visibility.Hidden;

                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.PreliminaryResultSaved, prelimReport);

                // The shared set itself is passed, not a copy, so other listeners see the same
                // list this view keeps changing.
                InternalMediator.Instance.NotifyColleagues(InternalMessages.PreliminaryResultAdded, new PreliminaryImpressionsMessage() { PrelimReports = CurrentReportSet, ServerSupportsPrelimReports = true });

                // Replaces the typed text with the formatted header and comment of the saved
                // report.
                GenerateReportSummary(prelimReport);

                RaisePropertyChangeEvents();
            }
        }

        /// <summary>
        /// Saves a review; BuildPreliminaryReport reads ReviewComments as the review text before
        /// the GenerateReviewComments call below overwrites that field.
        /// </summary>
        private void OnReportReviewed(object obj)
        {
            PreliminaryImpression prelimReport = BuildPreliminaryReport();
            AddingReviewButtonsVisibility = Visibility.Hidden;

            StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.PreliminaryResultSaved, prelimReport);

            // Let all colleagues know that we have new reports.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.PreliminaryResultAdded, new PreliminaryImpressionsMessage() { PrelimReports = CurrentReportSet, ServerSupportsPrelimReports = true });

            // Rebuilds the read-only history, which now includes the review just added.
            GenerateReviewComments();

            RaisePropertyChangeEvents();
        }

        private void OnCancelReview(object obj)
        {
            UserPressedAdd = false;

            SelectedResult = null;

            AddingReviewButtonsVisibility = Visibility.Hidden;

            // The add handler emptied ReviewComments for typing, so the history text is rebuilt to
            // restore it.
            GenerateReviewComments();

            RaisePropertyChangeEvents();
        }

        /// <summary>
        /// Starts editing: an empty set opens the report editor, a non-empty set opens the review
        /// editor, and each clears its text box first.
        /// </summary>
        private void OnAddPreliminaryReportItem(object obj)
        {
            UserPressedAdd = true;

            if (_currentReportSet.Count == 0)
            {
                PreliminaryReportText = "";
                PreliminaryReportEditButtonsVisibility = Visibility.Visible;
            }
            else if (_currentReportSet.Count >= 1)
            {
                ReviewComments = "";
                AddingReviewButtonsVisibility = Visibility.Visible;
            }

            RaisePropertyChangeEvents();

            // Listeners are told the panel has become visible after the flags have been raised.
            InternalMediator.Instance.NotifyColleagues(InternalMessages.PreliminaryImpressionsControlMadeVisible, null);
        }

        private void OnCancelPreliminaryReportItem(object obj)
        {
            UserPressedAdd = false;

            PreliminaryReportEditButtonsVisibility = Visibility.Hidden;

            RaisePropertyChangeEvents();
        }

        /// <summary>
        /// Raises each computed flag, since none of them has a setter that would raise it.
        /// </summary>
        private void RaisePropertyChangeEvents()
        {
            RaisePropertyChanged(() => ShowUnsupportedServerWarning);
            RaisePropertyChanged(() => FeatureAvailable);
            RaisePropertyChanged(() => HasReport);
            RaisePropertyChanged(() => HasReview);
            RaisePropertyChanged(() => ReportCanBeEdited);
            RaisePropertyChanged(() => ReportIsReadOnly);
            RaisePropertyChanged(() => ReviewCanBeEdited);
            RaisePropertyChanged(() => ReviewIsReadOnly);
        }

        /// <summary>
        /// Produces a header line and the comment, e.g. user "jdoe", the change date and result New
        /// give "[jdoe, &lt;date&gt; -- New]" followed by CRLF and the comment.
        /// </summary>
        private void GenerateReportSummary(PreliminaryImpression prelimReport)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(String.Format("[{0}, {1} -- {2}]\r\n{3}",
                                                        prelimReport.AuthenticatedUserName,
                                                        prelimReport.ReportChangeDate,
                                                        prelimReport.Result,
                                                        prelimReport.Comment));

            PreliminaryReportText = strBuilder.ToString();
        }

        /// <summary>
        /// Lists every non-New impression, newest first, each as a header line, its comment and a
        /// blank line; with only the report present the result is an empty string.
        /// </summary>
        private void GenerateReviewComments()
        {
            StringBuilder strBuilder = new StringBuilder();
            // we want to grab the latest N-1 reports and display their summary here as 
            // read-only data.

            foreach(var item in _currentReportSet.OrderByDescending(item => item.ReportChangeDate))
            {
                // The New entry is the report itself and is already shown in the report text, so
                // it is skipped here.
                if (item.Result != Resources.Strings.New)
                {
                    strBuilder.Append(String.Format("[{0}, {1} -- {2}]",
                                                        item.AuthenticatedUserName,
                                                        item.ReportChangeDate,
                                                        item.Result));
                    strBuilder.Append(String.Format("\r\n{0}\r\n\r\n", item.Comment));
                }
            }
            // output the results as a string.
            ReviewComments = strBuilder.ToString();
        }

        /// <summary>
        /// Creates an impression from the current fields, appends it to the set and ends edit mode.
        /// </summary>
        private PreliminaryImpression BuildPreliminaryReport()
        {
            PreliminaryImpression prelimReport = new PreliminaryImpression();

            // Must run before the Add below, because PrepareReport decides between report and
            // review by checking whether the set is still empty.
            PrepareReport(prelimReport);

            _currentReportSet.Add(prelimReport);

            UserPressedAdd = false;

            return prelimReport;
        }

        /// <summary>
        /// Requires CurrentStudy to be non-null, since the study fields are copied from it
        /// unconditionally.
        /// </summary>
        private void PrepareReport(PreliminaryImpression report)
        {
            report.ReportChangeDate = DateTime.Now;

            report.AuthenticatedUserName = _authenticatedUserName;

            // An empty set means this is the first entry, so it becomes the New report and takes
            // the report text; otherwise it is a review carrying the chosen result and the review
            // text.
            if (_currentReportSet.Count == 0)
            {
                report.Result = Strings.New;
                report.Comment = PreliminaryReportText;
            }
            else
            {
                report.Comment = ReviewComments;
                report.Result = SelectedResult;
            }

            report.StudyUID = CurrentStudy.StudyUID;
            report.PatiendID = CurrentStudy.PatientId;
            report.PatientGroup = CurrentStudy.PatientGroup;
            report.SelectedStudy = CurrentStudy;
        }
    }
}
