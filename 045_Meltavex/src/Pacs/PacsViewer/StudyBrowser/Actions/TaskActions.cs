/*
 * Runs a filtered study query against one data source for a background task and turns each
 * returned study into a StudyPatientModel tagged with that source. The caller passes a boxed
 * QueryDatasourceForStudiesParams as an untyped state object. QueryDatasourceForStudies checks its
 * type, queries only when the source is OK and authenticated, and logs the result count. When
 * asked, it narrows the results with GetMostRecentStudiesByPatient to the newest study per patient
 * plus whatever AddStatStudiesAsNeeded returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Meltavex.Applications.PacsViewer;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.ViewerDicomImaging;
using Strings = Meltavex.Applications.PacsViewer.Strings;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Actions
{
    internal static class TaskActions
    {
        /// <summary>
        /// Bundles the inputs of QueryDatasourceForStudies so they can travel through a single
        /// object state argument.
        /// </summary>
        public struct QueryDatasourceForStudiesParams
        {
            public DataSource Datasource { get; set; }
            public PatientStudiesFilter Filter { get; set; }
            public bool MostRecentStudiesOnly { get; set; }
        }

        public static IEnumerable<StudyPatientModel> QueryDatasourceForStudies(object state)
        {
            // The type must be exactly this struct; null or any other type throws, with the
            // offending type name formatted into the message, or an empty string for null.
            if (state == null || state.GetType() != typeof(QueryDatasourceForStudiesParams))
            {
                throw new ArgumentException(string.Format(Strings.InvalidActionArgumentType, state != null ? state.GetType().Name : String.Empty));
            }

            var execParams = (QueryDatasourceForStudiesParams)state;
            IEnumerable<StudyPatientModel> searchResults = null;

            // When the source is not OK or not authenticated the query is skipped and the method
            // returns null, not an empty sequence.
            if (execParams.Datasource.Status == DataSourceStatus.OK && execParams.Datasource.Authenticated)
            {
                AutomationHelper.AddMessage(string.Format("Q5:  Sending filtered study query to '{0}', {1}.", execParams.Datasource.SourceName, execParams.Filter));
                execParams.Datasource.Logging.Verbose(string.Format("Sending filtered study query to '{0}', {1}.", execParams.Datasource.SourceName, execParams.Filter));

                Stopwatch queryTimer = new Stopwatch();
                queryTimer.Start();

                // Select is deferred, so the projection that stamps each model with its data
                // source runs each time the sequence is enumerated, starting with Count below.
                searchResults = execParams.Datasource.PatientData.FindStudies(execParams.Filter).Select(studyInfo =>
                                {
                                    StudyPatientModel model = studyInfo.ToStudyPatientModel();
                                    model.Datasource = execParams.Datasource;
                                    return model;
                                });

                Trace.WriteLine(string.Format("Filtered study query returned {0} results from '{1}' (elapsed time: {2}).",
                                    searchResults.Count(), execParams.Datasource.SourceName, queryTimer.Elapsed));

                if (execParams.MostRecentStudiesOnly)
                {
                    searchResults = GetMostRecentStudiesByPatient(searchResults);
                }
            }

            return searchResults;
        }

        private static IEnumerable<StudyPatientModel> GetMostRecentStudiesByPatient(IEnumerable<StudyPatientModel> studies)
        {
			var mostRecents = new List<StudyPatientModel>(studies != null ? studies.Count() : 0);

            if (studies == null)
            {
                return mostRecents;
            }

            foreach (var patientStudyGroup in studies.GroupBy(o => o.Patient))
            {
                // Ties on StudyDate keep input order because OrderByDescending is stable: for a
                // patient with studies dated day 3, day 5 and day 5, the first day-5 study in
                // input order is kept.
                mostRecents.Add(patientStudyGroup.OrderByDescending(o => o.StudyDate).ElementAt(0));
            }

            // The stat studies returned here are appended after the per-patient picks and are not
            // grouped or filtered again.
            IEnumerable<StudyPatientModel> statStudiesForAddedPatients = StudyQueryForStudyBrowserView.AddStatStudiesAsNeeded(studies);

            if (statStudiesForAddedPatients != null && statStudiesForAddedPatients.Any())
            {
				// add the stat studies for those patients that were added because of the add stat studies option;
				// make sure to add the stats to the mostRecent bin so they aren't processed further
                mostRecents.AddRange(statStudiesForAddedPatients);
            }

            return mostRecents;
        }
    }
}
