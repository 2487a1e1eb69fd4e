/*
 * Tallies reviewed and assigned studies per radiologist and modality for the viewer statistics
 * view. An internal update request carrying true makes it build two filter sets from TimeFrame and
 * send them as a statistics refresh query. The resulting study list arrives on the incoming study
 * browser mediator and is counted into RadiologistStatisticsModel rows keyed by name and modality.
 * Radiologists holds the rows, and Collection is a view over them grouped by Name.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using Meltavex.Pacs.StudyBrowserView.Commands.ViewerStatisticsCommands;
using Meltavex.Pacs.StudyBrowserView.Helpers;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Models.ViewerStatistics;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Colors;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;
using System.Collections.Generic;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.ViewerStatistics
{
    public class RadiologistStatisticsViewModel : NotifyPropertyObject
    {
        public RadiologistStatisticsViewModel()
        {
            CurrentColors = new CurrentColors();
            CurrentSizes = new CurrentSizes();

            // Creates Radiologists and Collection, so it must run before GroupDescriptions is
            // touched two lines down.
            InitializeListsAndObjects();
            // Starts on the last-24-hours resource string, which both the query filters and the
            // assigned-date cut-off read.
            TimeFrame = Strings.Last24Hours;
            Collection.GroupDescriptions.Add(new PropertyGroupDescription("Name"));

            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ViewerStatisticsQueryResultsReceived,
                OnStatsReceived);
            //this message is sent after the statistics view has been loaded
            InternalMediator.Instance.Register(InternalMessages.ViewerStatisticsUpdateRequest, OnUpdateRequest);
        }

        /// <summary>
        /// OnStatsReceived clears and refills this same instance; Collection was built over it, so
        /// assigning a new collection would leave the view on the old one.
        /// </summary>
        public ObservableCollection<RadiologistStatisticsModel> Radiologists { get; set; }
        public ListCollectionView Collection { get; set; }
        public RadiologistStatisticsViewCommand ViewerStatisticsCommand { get; set; }

        private string _timeFrame;

        protected void InitializeListsAndObjects()
        {
            Radiologists = new ObservableCollection<RadiologistStatisticsModel>();
            Collection = new ListCollectionView(Radiologists);
            ViewerStatisticsCommand = new RadiologistStatisticsViewCommand();
        }

        /// <summary>
        /// Raises no change notification; a new value takes effect on the next update request and
        /// the next result.
        /// </summary>
        public string TimeFrame
        {
            get { return _timeFrame; }
            set
            {
                _timeFrame = value;
            }
        }

        public CurrentColors CurrentColors { get; set; }
        public CurrentSizes CurrentSizes { get; set; }

        public void OnUpdateRequest(object obj)
        {
            // Only a boxed true sends a query; false, null or any other payload does nothing.
            if (obj is bool && (bool)obj)
            {
                //setup a filter dictionary for the query
                FilterQueryInfo queryInfo = GetQueryInformation();

                //send a query for statistics data
                StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.ViewerStatisticsRefreshRequested, queryInfo);
            }
        }

        FilterQueryInfo GetQueryInformation()
        {
            // Selects assigned studies from all data sources in three '|'-separated statuses,
            // limited by TimeFrame.
            FilterData data = new FilterData();
            data[StudyFilterType.DataSources].FilterValue = "(All)";
            data[StudyFilterType.DataSources].Visible = true;
            data[StudyFilterType.IsAssigned].FilterValue = "Yes";
            data[StudyFilterType.IsAssigned].Visible = true;
            data[StudyFilterType.Statuses].FilterValue = "Checked Out|New|Verified";
            data[StudyFilterType.Statuses].Visible = true;
            data[StudyFilterType.TimeFrames].FilterValue = TimeFrame;
            data[StudyFilterType.TimeFrames].Visible = true;

            //Setup the Reviewed Tally filter
            FilterData reviewedData = new FilterData();
            // Leaves IsAssigned unset and applies TimeFrame to the last status update instead of
            // to the TimeFrames filter.
            reviewedData[StudyFilterType.DataSources].FilterValue = "(All)";
            reviewedData[StudyFilterType.DataSources].Visible = true;
            reviewedData[StudyFilterType.Statuses].FilterValue = "Reviewed";
            reviewedData[StudyFilterType.Statuses].Visible = true;
            reviewedData[StudyFilterType.StudyLastStatusUpdate].FilterValue = TimeFrame;
            reviewedData[StudyFilterType.StudyLastStatusUpdate].Visible = true;

            //Setup the two filter dictionaries
            return new FilterQueryInfo
            {
                FilterDictionaries = new List<FilterData>
                    {
                        data,
                        reviewedData
                    }
            };
        }

        private void OnStatsReceived(object obj)
        {
            // A payload that is not a study model list is ignored and leaves the previous rows
            // displayed.
            if (obj is List<Models.Studies.BrowserStudyModel>)
            {
                var studyModels = obj as List<Models.Studies.BrowserStudyModel>;

                //update list of statistics moldels with received data
                Radiologists.Clear();

                // Built fresh for each result, so tallies never carry over between refreshes.
                Dictionary<string, RadiologistStatisticsModel> RadDictionary = new Dictionary<string, RadiologistStatisticsModel>();

                //received study models, update/add statistics for them
                foreach (var study in studyModels)
                {
                    ////Find Reviewed Studies
                    if (!string.IsNullOrEmpty(study.CurrentUser) &&
                        study.Status == "Reviewed")
                    {
                        // Reviewed studies are credited to CurrentUser with no date check here,
                        // unlike assigned ones.
                        var statsModel = GetStatisticsModel(RadDictionary, study.CurrentUser, study.Modality);
                        statsModel.ReviewedStudies++;
                    }

                    //Find Assigned Studies
                    if (!string.IsNullOrEmpty(study.AssignedTo) && study.StudyDate > (BrowserHelpers.ToDateTimeFromResource(TimeFrame)))
                    {
                        // Credited to AssignedTo only when StudyDate is after the cut-off derived
                        // from TimeFrame. One study can count twice: a study assigned to userA and
                        // reviewed by userB adds one assigned for userA and one reviewed for
                        // userB, both under its modality.
                        var statsModel = GetStatisticsModel(RadDictionary, study.AssignedTo, study.Modality);
                        statsModel.AssignedStudies++;
                    }
                }

                //Update Radiologists Collection From Tally
                foreach (RadiologistStatisticsModel stat in RadDictionary.Values)
                {
                    // Dictionary order is unspecified, but the Name grouping in Collection still
                    // keeps each radiologist's rows together.
                    Radiologists.Add(stat);
                }
            }
        }

        /// <summary>
        /// Returns the one row for a name and modality pair, creating and storing it on first use,
        /// so repeated calls let the caller's increments accumulate on the same row.
        /// </summary>
        private RadiologistStatisticsModel GetStatisticsModel(Dictionary<string, RadiologistStatisticsModel> RadDictionary, 
            string name, string modality)
        {
            RadiologistStatisticsModel statsModel;
            // For example, userA with modality MR gives the key userA:MR, while a null modality
            // gives userA: alone.
            string key = name + ":" + modality;

            if (!RadDictionary.ContainsKey(key))
            {
                statsModel = new RadiologistStatisticsModel
                    {
                        Modality = modality,
                        Name = name
                    };

                //Store it for later use
                RadDictionary[key] = statsModel;
            }
            else
            {
                statsModel = RadDictionary[key];
            }
            return statsModel;
        }
    }
}
