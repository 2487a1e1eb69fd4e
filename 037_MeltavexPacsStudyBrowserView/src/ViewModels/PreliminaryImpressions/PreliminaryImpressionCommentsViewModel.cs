/*
 * Keeps the list of preliminary impressions that the view binds to, plus a warning flag for
 * servers that cannot supply them. The constructor registers four mediator handlers, so all
 * updates arrive as messages and not through direct calls. A results message or an added-result
 * message rebuilds the whole list from its payload, sorted by change date. A cleared filter or a
 * newly selected study empties the list and hides the warning. FeatureAvailable is not stored; it
 * is always the inverse of the warning's visibility.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Models;
using Meltavex.Pacs.StudyBrowserView.Models.PreliminaryImpressions;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.PreliminaryImpressions
{
    /// <summary>
    /// Registration happens in the constructor, so a new instance starts receiving messages as soon
    /// as it is created.
    /// </summary>
    public class PreliminaryImpressionCommentsViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// Selected Preliminary Report
        /// </summary>
        private PreliminaryImpression _selectedPreliminaryReport;

        /// <summary>
        /// Control visibility of unsupported server label
        /// </summary>
        private Visibility _showUnsupportedServerWarning;

        /// <summary>
        /// The preliminary reports, ordered by change date.
        /// </summary>
        public ObservableCollection<PreliminaryImpression> PreliminaryReports { get; set; }

        /// <summary>
        /// Returns selected Preliminary Report
        /// </summary>
        public PreliminaryImpression SelectedPreliminaryReport
        {
            get { return _selectedPreliminaryReport; }
            set
            {
                // Reference comparison, so assigning the same impression again raises no change
                // notification.
                if (_selectedPreliminaryReport != value)
                {
                    _selectedPreliminaryReport = value;
                    RaisePropertyChanged(() => SelectedPreliminaryReport);
                }
            }
        }
        public Visibility FeatureAvailable
        {
            get
            {
                // Visible only when the warning is exactly Collapsed; a warning that is Visible or
                // Hidden both give Collapsed here.
                return ShowUnsupportedServerWarning != Visibility.Collapsed ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// Controls the visiblity  of the unsupported prelim comment label.
        /// </summary>
        public Visibility ShowUnsupportedServerWarning
        {
            get { return _showUnsupportedServerWarning; }
            set
            {
                if (_showUnsupportedServerWarning != value)
                {
                    _showUnsupportedServerWarning = value;
                    RaisePropertyChanged(() => ShowUnsupportedServerWarning);
                    // FeatureAvailable has no setter and is derived from this field, so its
                    // notification must be raised here or its bindings would keep the old value.
                    RaisePropertyChanged(() => FeatureAvailable);
                }
            }
        }
        
        /// <summary>
        /// Gets the current colors.
        /// </summary>
        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        public PreliminaryImpressionCommentsViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            PreliminaryReports = new ObservableCollection<PreliminaryImpression>();
            
            // Server results and an internally added result share one handler, and each message
            // replaces the list rather than appending to it.
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.PreliminaryReportResultsReceived, OnReportsReceived);
            InternalMediator.Instance.Register(InternalMessages.PreliminaryResultAdded, OnReportsReceived);
            // Both clearing paths pass their payload straight through, and
            // ClearPreliminaryReportComments ignores it.
            InternalMediator.Instance.Register(InternalMessages.FilteredStudiesCleared, ClearPreliminaryReportComments);
            InternalMediator.Instance.Register(InternalMessages.FilterStudySelectedInternal, OnFilteredStudySelected);
        }
        
        /// <summary>
        /// Gets called when study is selected. This will hide the preliminary report comments if there is one.
        /// </summary>
        /// <param name="obj"></param>
        private void OnFilteredStudySelected(object obj)
        {
            // The argument is unused by the clear method, so null is enough.
            ClearPreliminaryReportComments(null);
        }

        protected void OnReportsReceived(object obj)
        {
            // Any other payload, including null, is ignored and leaves the current list and
            // warning untouched.
            var prelimReport = obj as PreliminaryImpressionsMessage;
            if (prelimReport != null)
            {
                // Cleared before the support check, so an unsupported server ends with an empty
                // list and a visible warning.
                PreliminaryReports.Clear();

                if (!prelimReport.ServerSupportsPrelimReports)
                {
                    ShowUnsupportedServerWarning = Visibility.Visible;
                    return;
                }

                ShowUnsupportedServerWarning = Visibility.Collapsed;
                // OrderBy is ascending and stable, so the oldest change comes first and equal
                // dates keep message order; dates 3, 1, 2 are added as 1, 2, 3.
                var sortedActivationEvents = prelimReport.PrelimReports.OrderBy(pr => pr.ReportChangeDate);

                foreach (var pr in sortedActivationEvents)
                {
                    // Each entry is a new object with only these four values copied, so the bound
                    // collection holds no instances from the message.
                    var newPrelimReport = new PreliminaryImpression
                    {
                        Comment = pr.Comment,
                        AuthenticatedUserName = pr.AuthenticatedUserName,
                        ReportChangeDate = pr.ReportChangeDate,
                        Result = pr.Result 
                    };
                    PreliminaryReports.Add(newPrelimReport);
                }
            }
        }

        private void ClearPreliminaryReportComments(object obj)
        {
            // Collapsing the warning also makes FeatureAvailable Visible again, alongside the now
            // empty list.
            ShowUnsupportedServerWarning = Visibility.Collapsed;
            PreliminaryReports.Clear();
        }
    }
}
