/*
 * Handles the study browser's context menu commands. Most handlers record a feature name through
 * the analysis service, check that the main form, study browser and selection are present, and
 * then act on the selected studies: launching an integration-point URL, opening studies in the
 * viewer, or asking the data source to change priority, status, peer review or utilization review.
 * Priority and status changes loop over every selected study and then send
 * FilterMessages.UpdateStudies through FilterMediator so the browser list reloads. Open study
 * documents get their collaboration status and current user through UpdateOpenStudyHelper, which
 * both UpdateOpenStudyFromDatabase and UpdateOpenStudy feed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.Controllers.HelperClasses;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.DocumentServices;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    public static partial class CommandProcessor
    {
        #region StudyBrowser Context Menu

        /// <summary>
        /// Works on exactly one study. A null selection, or more than one study, shows a message
        /// and stops before any URL is built.
        /// </summary>
        public static void StudyBrowser_ViewStudyOnOtherWorkstation(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ViewStudyOnOtherWorkstation");

            if (selectedStudies == null)
            {
                App.Instance.ShowMessage(Strings.StudyBrowserControl0009);
                return;
            }
            if (selectedStudies.Length > 1)
            {
                App.Instance.ShowMessage(Strings.R_StudyBrowserControl0028);
                return;
            }
            // The integration point is chosen from the study's own data source by its IP address.
            // Without one that has a ViewStudyOnOtherWorkstationURL, there is no base address to
            // launch.
            var ip = selectedStudies[0].DataSource.GetBestIntegrationPoint(selectedStudies[0].DataSource.IPAddress);
            if (ip == null || string.IsNullOrEmpty(ip.ViewStudyOnOtherWorkstationURL))
            {
                App.Instance.ShowMessage(Strings.R_StudyBrowserControl0029);
                return;
            }
            var baseUrl = ip.ViewStudyOnOtherWorkstationURL;
            // Fetching the server's parameter format, substituting tokens and starting the process
            // all sit in this try. Any failure here is shown through ShowError instead of reaching
            // the menu.
            try
            {
                // Get custom parameter format from server.
                var param =
                    selectedStudies[0].DataSource.GetMeltavexServiceInterface<IOrthopedicTemplateData>().ViewStudyOnOtherWorkstationParameterFormat;
                // Replace tokens with information for this study.
                param = param.Replace("[STUDYUID]", selectedStudies[0].Data.StudyUID);
                // Tokens are plain text replacements. For example, with the format
                // "uid=[STUDYUID]&pid=[PATIENTID]", study UID 1.2.3 and patient ID P7, the result
                // is "uid=1.2.3&pid=P7". A token the format does not contain is simply not
                // present.
                param = param.Replace("[PATIENTID]", selectedStudies[0].Data.PatientID);
                // A missing accession becomes an empty string, so "acc=[ACCESSION]" turns into
                // "acc=".
                param = param.Replace("[ACCESSION]", selectedStudies[0].Data.Accession == null ? string.Empty : selectedStudies[0].Data.Accession);
                // The final address comes from formatting a resource string with the base URL and
                // the substituted parameters, and is handed to Process.Start.
                System.Diagnostics.Process.Start(string.Format(Strings.R_StudyBrowserControl0030, baseUrl, param));
            }
            catch (Exception ex)
            {
                // The error is attributed to the first study's data source and context, the only
                // study this command handles.
                App.Instance.ShowError(selectedStudies[0].DataSource, Strings.R_StudyBrowserControl0031, selectedStudies?.FirstOrDefault()?.GetContext(), ex);
            }
        }

        /// <summary>
        /// Unlike the previous handler, this one rejects an empty array or a null first element.
        /// When several studies are selected it uses only the first, and only the first selected
        /// series.
        /// </summary>
        public static void StudyBrowser_OrthopedicTemplate(PatientStudyItem[] selectedStudies, SeriesStudyInfo[] selectedSeries)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_OrthopedicTemplate");

            if (selectedStudies == null || selectedStudies.Length == 0 || selectedStudies[0] == null)
            {
                App.Instance.ShowMessage(Strings.CommandProcessor0002);
                return;
            }
            var study = selectedStudies[0];
            try
            {
                // Authorize runs inside the try, so any exception it throws is shown through
                // ShowError with CommandProcessor0047 rather than propagating to the caller.
                App.Instance.Authorize(NovaPacsPermission.Ortho_OrthopedicTemplate);
                var ip = study.DataSource.GetBestIntegrationPoint(study.DataSource.IPAddress);
                if (ip == null || string.IsNullOrEmpty(ip.OrthoTemplatesURL))
                {
                    App.Instance.ShowMessage(Strings.CommandProcessor0075);
                    return;
                }
                // This second feature name is recorded only once a template URL is known to exist.
                App.Instance.AnalysisService.TrackFeature("StudyForm_OrthopedicTemplate");
                var baseUrl = ip.OrthoTemplatesURL;
                // Get custom parameter format from server.
                var param = study.DataSource.GetMeltavexServiceInterface<IOrthopedicTemplateData>().OrthopedicTemplatesParameterFormat;
                // Replace tokens with information for this study.
                param = param.Replace("[STUDYUID]", study.Data.StudyUID);
                // Without a selected series, [SERIES] is left untouched and stays in the parameter
                // string literally.
                if (selectedSeries != null && selectedSeries.Length > 0)
                    param = param.Replace("[SERIES]", selectedSeries[0].SeriesUID);
                param = param.Replace("[PATIENTID]", study.Data.PatientID);
                param = param.Replace("[PATIENTLNAME]", study.Data.LastName);
                param = param.Replace("[ACCESSION]", study.Data.Accession);
                // [USER] is filled with the data source's login name, not with anything stored on
                // the study.
                param = param.Replace("[USER]", study.DataSource.UserName);

                System.Diagnostics.Process.Start(string.Format(Strings.R_CommandProcessor0021, baseUrl, param));
            }
            catch (Exception ex)
            {
                App.Instance.ShowError(study.DataSource, Strings.CommandProcessor0047, study?.GetContext(), ex);
            }
        }

        /// <summary>
        /// Opens into a new workspace rather than the current one, then brings that study and its
        /// series to the front. No usage tracking or selection check happens here.
        /// </summary>
        public static void StudyBrowser_OpenSeries(PatientStudyItem selectedStudy, SeriesStudyInfo[] selectedSeries)
        {
            App.Instance.MainForm.Open(selectedStudy, selectedSeries, addToCurrentWorkspace: false);
            App.Instance.MainForm.BringToFront(selectedStudy, selectedSeries);
        }

        /// <summary>
        /// Needs the Study_OpenInConnectedStudies permission and a non-empty selection. Otherwise
        /// the method returns silently, with no message.
        /// </summary>
        public static void StudyBrowser_OpenWithPriors(IObservableList<StudyPatientModel> selectedItems)
        {
            if (App.Instance.IsAuthorized(NovaPacsPermission.Study_OpenInConnectedStudies)
                && selectedItems.Any())
            {
                // Group items by patient.
                IEnumerable<PatientStudyItem> studyItems = null;

                // Grouping uses the equality of the Patient property, so studies whose Patient
                // values compare equal fall into one group.
                var groupedStudies = selectedItems.GroupBy(o => o.Patient);

                // Create a review pane for patient with the current, new priors, and old priors.
                var studyInfos = new List<StudyPatientModel>();
                // Only the newest study of each patient is kept. For example, a patient with three
                // selected studies contributes just the one with the latest StudyDate, and the
                // other two are not opened directly.
                foreach (var group in groupedStudies)
                {
                    // Create a list of studies for the patient ordered by study date descending.
                    var orderedStudies = group.OrderByDescending(o => o.StudyDate);

                    // Add the item with the most recent study date to the list to be opened.
                    studyInfos.Add(
                        orderedStudies.ElementAt(0));

                    // The projection is rebuilt from the whole studyInfos list on every pass.
                    // After the last group, studyItems therefore holds one PatientStudyItem per
                    // patient, in group order. For example, two patients with three and two
                    // selected studies give two items.
                    studyItems = studyInfos.Select(o => new PatientStudyItem(o.Datasource, o.ToPatientStudyInfo())).ToArray();
                }

                // Open the studies in the main form.
                foreach (var item in studyItems)
                {
                    // Each newest study is opened with OpenWithRelated rather than Open.
                    App.Instance.MainForm.OpenWithRelated(item);
                }
            }
        }

        /// <summary>
        /// Opens every selected study, not just one per patient, and adds them to the current
        /// workspace. An empty selection does nothing, and there is no permission check or
        /// tracking.
        /// </summary>
        public static void StudyBrowser_OpenInCurrentWorkSpace(IObservableList<StudyPatientModel> selectedItems)
        {
            if (selectedItems.Any())
            {
                PatientStudyItem[] selectedStudies = selectedItems.Select(o => new PatientStudyItem(o.Datasource, o.ToPatientStudyInfo())).ToArray();
                App.Instance.MainForm.Open(selectedStudies, addToCurrentWorkspace: true);
            }
        }

        /// <summary>
        /// Uses the specified server to re-retrieve the patient's study status, which is reflected in
        /// an open study document, if any.
        /// </summary>
        /// <param name="source">The source from which the patient's study status is retrieved.</param>
        /// <param name="row">Information about the study and patient.</param>
        /// <exception cref="ApplicationException">Thrown if information about the patient's study could not be found for the specified server.</exception>
        private static void UpdateOpenStudyFromDatabase(DataSource source, PatientStudyInfo row)
        {
            // Wraps the raw row in a StudyDocumentViewModel so the public overload can re-read it
            // from the server.
            UpdateOpenStudyFromDatabase(
                new StudyDocumentViewModel(source, row));
        }

        /// <summary>
        /// Uses the <see cref="StudyDocumentViewModel.Datasource"/> to re-retrieve the patient's study status, which is reflected in
        /// the specified open study document.
        /// </summary>
        /// <param name="studyDoc">The open study document.</param>
        /// <exception cref="ApplicationException">Thrown if information about the patient's study could not be found for the specified server.</exception>
        public static void UpdateOpenStudyFromDatabase(StudyDocumentViewModel studyDoc)
        {
            // get the status and user from the db and apply it to studyDoc
            // if the studyDoc is open in multiple viewers, update it in all of them
            StudyInfo dbStudy = null;
            // Only a SocketException is caught, and it is logged as a warning. dbStudy then stays
            // null and the ApplicationException below is thrown. Any other exception from
            // ReadStudy propagates unchanged.
            try
            {
                dbStudy = studyDoc.Model.DocumentData.Datasource.PatientData.ReadStudy(studyDoc.Model.InstanceUID);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                Instrumentation.Logging.Default.Warning(string.Format("{0}. Server was unavailable.", Strings.CommandProcessor0001), ex);
            }
            if (dbStudy == null)
            {
                throw new ApplicationException(Strings.CommandProcessor0001);
            }

            // The data source user name is split on single spaces. The first piece becomes the
            // first name and the second the last name, and any further pieces are dropped. For
            // example, "Ann Lee Smith" gives first name "Ann" and last name "Lee", and a one-word
            // name gives an empty last name.
            var nameParts = studyDoc.Model.DocumentData.Datasource.UserName.Split(' ');
            var firstName = nameParts.Length > 0 ? nameParts[0] : string.Empty;
            var lastName = nameParts.Length > 1 ? nameParts[1] : string.Empty;
            // When the server reports no current user, the document gets user ID -1.
            var userId = !dbStudy.CurrentUser.HasValue ? -1 : dbStudy.CurrentUser.Value;

            // The numeric status read from the server is cast to StudyStatus before it is applied.
            UpdateOpenStudyHelper(studyDoc, (StudyStatus)dbStudy.Status, userId, firstName, lastName);
        }

        /// <summary>
        /// A null state returns without touching the document. Otherwise the local data source
        /// user's ID is recorded, where the database overload uses the server's current user.
        /// </summary>
        public static void UpdateOpenStudy(StudyDocumentViewModel studyDoc, StudyStatus? state)
        {
            if (!state.HasValue)
                return;

            var nameParts = studyDoc.Model.DocumentData.Datasource.UserName.Split(' ');
            var firstName = nameParts.Length > 0 ? nameParts[0] : string.Empty;
            var lastName = nameParts.Length > 1 ? nameParts[1] : string.Empty;
            studyDoc.CollaborationStatus = state.Value;
            var userId = studyDoc.Model.DocumentData.Datasource.UserID;

            UpdateOpenStudyHelper(studyDoc, state.Value, userId, firstName, lastName);
        }

        /// <summary>
        /// Writes the status and user onto the given document, and onto each study in the
        /// DicomViewer that Equals it. Each receives its own SystemUser instance.
        /// </summary>
        private static void UpdateOpenStudyHelper(StudyDocumentViewModel studyDoc, StudyStatus state, int id, string firstName, string lastName)
        {
            studyDoc.CollaborationStatus = state;
            studyDoc.Model.DocumentData.CurrentUser = new SystemUser() { ID = id, FirstName = firstName, LastName = lastName };
            foreach (var doc in App.Instance.MainForm.DicomViewer.Studies)
            {
                // Matching relies on the document type's Equals, so a different instance of the
                // same study is updated too.
                if (doc.Equals(studyDoc))
                {
                    doc.CollaborationStatus = state;
                    doc.Model.DocumentData.CurrentUser = new SystemUser() { ID = id, FirstName = firstName, LastName = lastName };
                }
            }
        }

        /// <summary>
        /// A missing main form or study browser is tracked as an unavailable feature and returns
        /// silently. An empty selection is tracked and also shows a message.
        /// </summary>
        public static void StudyBrowser_ChangePriority(StudyPriority priority, bool trackUsage, PatientStudyItem[] selectedStudies)
        {
            if (App.Instance.MainForm == null ||
                App.Instance.MainForm.StudyBrowser == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            if (selectedStudies == null ||
                selectedStudies.Length == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0002);
                return;
            }
            // The priority wrappers pass false here because they have already tracked their own,
            // more specific feature name.
            if (trackUsage)
                App.Instance.AnalysisService.TrackFeature("StudyBrowser_ChangePriority");

            foreach (var item in selectedStudies)
            {
                try
                {
                    // Each study is updated on its own. A failure for one is reported and does not
                    // stop the others unless the user chooses Cancel.
                    item.DataSource.PatientData.UpdateStudyPriority(item.Data.StudyUID, item.Data.Accession,
                                                                    new PatientIdentifier
                                                                    {
                                                                        PatientID = item.Data.PatientID,
                                                                        PatientGroup = item.Data.PatientGroup
                                                                    },
                                                                    priority);
                }
                catch (Exception x)
                {
                    // When several studies are selected, the error dialog offers Cancel, which
                    // breaks the loop and leaves the remaining studies unchanged. A single study
                    // gets an OK-only dialog.
                    if (App.Instance.ShowError(item.DataSource,
                        string.Format(Strings.UnableToChangeStudyPriorityForPatient, item.Data.PatientID),
                        item.GetContext(),
                        x,
                        selectedStudies.Length > 1 ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK) == DialogResult.Cancel)
                        break;
                }
            }

            // The notification is sent after the loop even if some updates failed or the user
            // cancelled, so the browser shows whatever the server now holds.
            FilterMediator.Instance.NotifyColleagues(FilterMessages.UpdateStudies, null);
        }

        /// <summary>
        /// Each priority wrapper records its own feature name, then delegates with trackUsage false
        /// so the generic name is not recorded again.
        /// </summary>
        public static void StudyBrowser_PriorityRoutine(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PriorityRoutine");
            StudyBrowser_ChangePriority(StudyPriority.Routine, false, selectedStudies);
        }

        public static void StudyBrowser_PriorityStat(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PriorityStat");
            StudyBrowser_ChangePriority(StudyPriority.Stat, false, selectedStudies);
        }

        public static void StudyBrowser_PriorityHigh(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PriorityHigh");
            StudyBrowser_ChangePriority(StudyPriority.High, false, selectedStudies);
        }

        public static void StudyBrowser_PriorityMedium(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PriorityMedium");
            StudyBrowser_ChangePriority(StudyPriority.Medium, false, selectedStudies);
        }

        public static void StudyBrowser_PriorityLow(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PriorityLow");
            StudyBrowser_ChangePriority(StudyPriority.Low, false, selectedStudies);
        }

        /// <summary>
        /// Uses the same availability and selection checks as the priority change, and passes each
        /// study through the status controller resolved from the service provider.
        /// </summary>
        public static void StudyBrowser_ChangeStatus(StudyStatusTransition transition, bool trackUsage, PatientStudyItem[] selectedStudies)
        {
            if (App.Instance.MainForm == null ||
                App.Instance.MainForm.StudyBrowser == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            if (selectedStudies == null ||
                selectedStudies.Length == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0002);
                return;
            }
            if (trackUsage)
                App.Instance.AnalysisService.TrackFeature("StudyBrowser_ChangeStatus");

            foreach (var item in selectedStudies)
            {
                App.Instance.ServiceProvider.Resolve<IStudyStatusController>().ChangeStudyStatus(new StudyDocumentViewModel(item), transition, true);
                // Re-reads the status from the server right after the transition, so any open copy
                // of the study shows the new collaboration status and user.
                UpdateOpenStudyFromDatabase(item.DataSource, item.Data); //give the Collaboration hint we need to change the button status
            }

            FilterMediator.Instance.NotifyColleagues(FilterMessages.UpdateStudies, null);
        }

        /// <summary>
        /// Each transition wrapper records its own feature name and delegates with trackUsage
        /// false.
        /// </summary>
        public static void StudyBrowser_Checkout(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_Checkout");
            StudyBrowser_ChangeStatus(StudyStatusTransition.Checkout, false, selectedStudies);
        }

        public static void StudyBrowser_UndoCheckout(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_UndoCheckout");
            StudyBrowser_ChangeStatus(StudyStatusTransition.Undo_Checkout, false, selectedStudies);
        }

        public static void StudyBrowser_ResetStatus(PatientStudyItem[] selectedStudies)
        {
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ResetStatus");
            StudyBrowser_ChangeStatus(StudyStatusTransition.Reset_To_New, false, selectedStudies);
        }

        /// <summary>
        /// Uses its own empty-selection message, CommandProcessor0003.
        /// </summary>
        public static void StudyBrowser_Reviewed(PatientStudyItem[] selectedStudies)
        {
            if (App.Instance.MainForm == null ||
                App.Instance.MainForm.StudyBrowser == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            if (selectedStudies == null ||
                selectedStudies.Length == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0003);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyBrowser_Reviewed");

            // A single study is set to reviewed without asking. Several studies need a Yes on the
            // confirmation dialog, and No leaves everything unchanged and sends no notification.
            if (selectedStudies.Length == 1
                || (MessageBox.Show(App.Instance.BrowserParentWindow, Strings.ConfirmSettingToReviewedMessage, Strings.ConfirmSettingToReviewedCaption, MessageBoxButtons.YesNo) == DialogResult.Yes))
            {
                foreach (var item in selectedStudies)
                {
                    // The audit entry below is written after each ReviewStudy call, whatever
                    // DialogResult that call returns.
                    ReviewStudy(item.DataSource, item.Data);

                    // The audit context carries the patient and study identifiers so the entry can
                    // be traced to this study.
                    var context = new StudyContext()
                    {
                        PatientGroup = item.Data.PatientGroup,
                        PatientID = item.Data.PatientID,
                        Accession = item.Data.Accession,
                        StudyDate = item.Data.StudyDate,
                        Modality = item.Data.Modality
                    };
                    item.DataSource.Logging.Audit("Study Manually Set To Reviewed", string.Format("Study {0} in PACS Diagnostic Viewer CommandProcessor.StudyBrowser_Reviewed", item.Data.StudyUID), item.DataSource.UserName, context);
                }
                FilterMediator.Instance.NotifyColleagues(FilterMessages.UpdateStudies, null);
            }
        }

        /// <summary>
        /// Wraps the row in a document model and lets the status controller review it, collecting
        /// results in a StatusChangeDiagnostics. Those results are then reported for the document,
        /// and the controller's DialogResult is returned unchanged.
        /// </summary>
        public static DialogResult ReviewStudy(DataSource source, PatientStudyInfo row)
        {
            var diagnostics = new StatusChangeDiagnostics();
            var controller = App.Instance.ServiceProvider.Resolve<IStudyStatusController>();
            var doc = new StudyDocumentViewModel(source, row);
            var result = controller.ReviewStudy(doc, diagnostics);
            diagnostics.ReportStatusChangeResults(doc);

            return result;
        }

        public static void StudyBrowser_PeerReview(PatientStudyItem[] selectedStudies)
        {
            if (App.Instance.MainForm == null ||
                App.Instance.MainForm.StudyBrowser == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            if (selectedStudies == null ||
                selectedStudies.Length == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                App.Instance.ShowMessage(Strings.CommandProcessor0007);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyBrowser_PeerReview");

            foreach (var item in selectedStudies)
            {
                try
                {
                    // Permission is checked against each study's own data source. A study with a
                    // null data source skips this check.
                    if (item.DataSource != null && !item.DataSource.UserPermissions.IsAuthorized(NovaPacsPermission.Study_PeerReview))
                        throw new ApplicationException(string.Format(Strings.YouDoNotHavePermissionToReviewStudies, item.DataSource.SourceName));

                    // Peer review applies only to studies already in the Reviewed status. Any
                    // other status is tracked as an unavailable attempt and reported through the
                    // catch below, and the loop then moves on to the next study.
                    if ((StudyStatus)item.Data.Status != StudyStatus.Reviewed)
                    {
                        App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                        throw new ApplicationException(Strings.CommandProcessor0008);
                    }

                    // A null StudyID, Accession or AnatomicalArea is passed to the form as an
                    // empty string. Birth time is passed as it is.
                    var form = new PeerReviewForm(
                        item.DataSource,
                        item.Data.StudyID != null ? item.Data.StudyID : "",
                        item.Data.StudyUID,
                        item.Data.Accession != null ? item.Data.Accession : "",
                        item.Data.PatientID,
                        item.Data.LastName,
                        item.Data.FirstName,
                        item.Data.BirthTime ?? (DateTime?) null,
                        item.Data.AnatomicalArea != null ? item.Data.AnatomicalArea : "",
                        item.Data.Modality,
                        item.Data.PatientGroup);

                    // A peer review record is inserted only when the dialog returns OK and a
                    // position was chosen. Cancelling, or leaving the position empty, stores
                    // nothing and shows no confirmation.
                    if (DialogResult.OK == form.ShowDialog(App.Instance.BrowserParentWindow))
                    {
                        if (!string.IsNullOrEmpty(form.SelectedPosition))
                        {
                            item.DataSource.PatientData.InsertPeerReview(new PeerReview()
                            {
                                StudyUID = item.Data.StudyUID,
                                Position = form.SelectedPosition,
                                Comment = form.Comment
                            });
                            App.Instance.ShowMessage(Strings.CommandProcessor0009);
                        }
                    }
                }
                catch (Exception x)
                {
                    App.Instance.ShowError(item.DataSource, Strings.CommandProcessor0058, item.GetContext(), x);
                }
            }
        }

        public static void StudyBrowser_UtilizationReview(PatientStudyItem[] selectedStudies)
        {
            try
            {
                // Authorization comes before the availability checks. On failure, the attempt is
                // tracked as unauthorized and the exception is rethrown to the caller instead of
                // being shown here.
                App.Instance.Authorize(NovaPacsPermission.Order_Utilization_Review);
            }
            catch (Exception)
            {
                App.Instance.AnalysisService.TrackFeature(UnauthorizedFeatureUsageAttempt);
                throw;
            }

            if (App.Instance.MainForm == null ||
                App.Instance.MainForm.StudyBrowser == null)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                return;
            }
            if (selectedStudies == null ||
                selectedStudies.Length == 0)
            {
                App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
                // An empty selection shows the same message the peer review command uses.
                App.Instance.ShowMessage(Strings.CommandProcessor0007);
                return;
            }

            App.Instance.AnalysisService.TrackFeature("StudyBrowser_UtilizationReview");

            foreach (var item in selectedStudies)
            {
                // Each study is handed to UtilizationReview with the browser window as parent,
                // using the same empty-string defaults that peer review applies.
                UtilizationReview(App.Instance.BrowserParentWindow,
                                  item.DataSource,
                                  item.Data.StudyID != null ? item.Data.StudyID : "",
                                  item.Data.StudyUID,
                                  item.Data.Accession != null ? item.Data.Accession : "",
                                  item.Data.PatientID,
                                  item.Data.LastName,
                                  item.Data.FirstName,
                                  item.Data.BirthTime ?? (DateTime?) null,
                                  item.Data.AnatomicalArea != null ? item.Data.AnatomicalArea : "",
                                  item.Data.Modality,
                                  item.Data.PatientGroup);
            }
        }

        public static void StudyBrowser_Options()
        {
            // Records usage, then opens the main form's options editor.
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_Options");
            App.Instance.MainForm.EditOptions();
        }

        public static void StudyBrowser_WLPresets()
        {
            // Records usage, then shows the window/level presets form.
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_WLPresets");
            WinLevelPresetsForm.ShowForm();
        }

        public static void StudyBrowser_ConfigureMonitors()
        {
            // Records usage, then lets the main form choose monitors.
            App.Instance.AnalysisService.TrackFeature("StudyBrowser_ConfigureMonitors");
            App.Instance.MainForm.SelectMonitors();
        }

        #endregion StudyBrowser Context Menu
    }
}
