/*
 * Lets a plugin open, close, switch to and list the viewer's studies, identifying each study by
 * the accession number in a parameter dictionary. Each operation that changes studies records the
 * plugin and operation type in PluginMessaging.PluginInitiatingStudyOperation. It then runs the
 * change on the UI thread with the blocking Invoke and clears the record afterwards, so code
 * reached during the change can tell it came from this plugin. SwitchToStudy falls back to
 * OpenStudy when no open study matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Services;
using Meltavex.Instrumentation;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Plugins.Interfaces;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Callbacks
{
    [Serializable]
    public class StudyControllerPluginCallback : PluginRefObject, IStudyControllerPluginCallback
    {
        private readonly IMeltavexPlugin _pluginContext;
        /// <summary>
        /// Holds the marker that is set before each study operation and cleared after it; the
        /// instance comes from the caller.
        /// </summary>
        private readonly PluginMessaging _pluginMessaging;

        public StudyControllerPluginCallback(PluginMessaging pluginMessaging, IMeltavexPlugin pluginContext)
        {
            _pluginMessaging = pluginMessaging;
            _pluginContext = pluginContext;
        }

        #region Callbacks

        public void CloseAllStudies()
        {
            if (App.Instance.MainForm != null && App.Instance.MainForm.DicomViewer != null)
            {
                // Set before Invoke, which blocks until the UI thread finishes the close, so the
                // marker is in place for the whole operation.
                _pluginMessaging.PluginInitiatingStudyOperation = new PluginInitiatedStudyOperation() { Plugin = _pluginContext, OperationType = PluginStudyOperationType.STUDYCLOSE };

                App.Instance.UIDispatcher.Invoke(new Action(() => App.Instance.MainForm.DicomViewer.CloseAllStudies(false, false)));

                _pluginMessaging.PluginInitiatingStudyOperation = null;
            }
        }

        public void CloseStudy(IDictionary studyParameters)
        {
            // ACCESSIONNUMBER is required; without it, or without an open viewer and study list,
            // the call does nothing.
            if (!studyParameters.Contains("ACCESSIONNUMBER"))
                return;
            
            if (App.Instance.MainForm == null || App.Instance.MainForm.DicomViewer == null || App.Instance.MainForm.DicomViewer.Studies == null)
                return;
            
            // Compares the parameter's ToString with each study's accession number, skipping
            // studies without document data and taking the first match.
            var studyToClose = App.Instance.MainForm.DicomViewer.Studies.FirstOrDefault(studyModel =>
                                                                                                     studyModel.Model != null &&
                                                                                                     studyModel.Model.DocumentData != null &&
                                                                                                     studyModel.Model.DocumentData.AccessionNumber == studyParameters["ACCESSIONNUMBER"].ToString());
            if (studyToClose == null)
                return;

            _pluginMessaging.PluginInitiatingStudyOperation = new PluginInitiatedStudyOperation() { Plugin = _pluginContext, OperationType = PluginStudyOperationType.STUDYCLOSE };
            
            // Both flags are optional and default to false; when present they must hold boxed bool
            // values, or the cast throws.
            bool markAsReviewed = studyParameters.Contains("MARKREVIEWED") ? (bool)studyParameters["MARKREVIEWED"] : false;
            bool openNextWorklistItem = studyParameters.Contains("OPENNEXTWORKLISTITEM") ? (bool)studyParameters["OPENNEXTWORKLISTITEM"] : false;

            // Set before the close is dispatched, so it is already in place when the close runs.
            studyToClose.ForceReview = markAsReviewed;
            
            App.Instance.UIDispatcher.Invoke(new Action(() =>
            {
                // With OPENNEXTWORKLISTITEM the study browser command runs instead of a direct
                // close of studyToClose. In that branch the study only confirms that the accession
                // is open and carries ForceReview.
                if (openNextWorklistItem)
                    CommandProcessor.StudyBrowser_CloseAndOpenNextWorklistItem();
                else
                    App.Instance.MainForm.DicomViewer.CloseStudy(studyToClose);
            }));
            
            _pluginMessaging.PluginInitiatingStudyOperation = null;
        }

        /// <summary>
        /// Returns one ListDictionary per open study with document data, holding ACCESSIONNUMBER,
        /// PATIENTID and ISCURRENTSTUDY; the list is empty when the viewer is not up.
        /// </summary>
        public List<IDictionary> GetOpenStudies()
        {
            List<IDictionary> studies = new List<IDictionary>();

            if (App.Instance.MainForm != null && App.Instance.MainForm.DicomViewer != null)
            {
                foreach (var studyViewModel in App.Instance.MainForm.DicomViewer.Studies)
                {
                    if (studyViewModel.Model != null && studyViewModel.Model.DocumentData != null)
                    {
                        ListDictionary studyParameters = new ListDictionary();
                        studyParameters.Add("ACCESSIONNUMBER", studyViewModel.Model.DocumentData.AccessionNumber);
                        studyParameters.Add("PATIENTID", studyViewModel.Model.DocumentData.Patient.ID);
                        studyParameters.Add("ISCURRENTSTUDY", studyViewModel.IsCurrentStudy);

                        studies.Add(studyParameters);
                    }
                }
            }

            return studies;
        }

        public void OpenStudy(IDictionary studyParameters)
        {
            // Without ACCESSIONNUMBER the call does nothing.
            if (studyParameters.Contains("ACCESSIONNUMBER"))
            {
                var filter = new PatientStudiesFilter { Accession = studyParameters["ACCESSIONNUMBER"].ToString() };

                // Only the active study of the active lightbox is compared; a study with that
                // accession open elsewhere still goes on to MainForm.Open.
                if (App.Instance.MainForm != null && App.Instance.MainForm.DicomViewer != null
                    && App.Instance.MainForm.DicomViewer.ActiveWorkspace != null && App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox != null
                    && App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy != null && App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy.Model != null
                    && App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy.Model.DocumentData != null &&
                    App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy.Model.DocumentData.AccessionNumber == filter.Accession)
                    return; // Study Already open

                _pluginMessaging.PluginInitiatingStudyOperation = new PluginInitiatedStudyOperation() { Plugin = _pluginContext, OperationType = PluginStudyOperationType.STUDYOPEN };

                App.Instance.UIDispatcher.Invoke(new Action(() =>
                {
                    // A study that cannot be opened is logged with Stability severity and not
                    // rethrown, so Invoke returns normally and the marker below is still cleared.
                    try
                    {
                        MainForm.Open(App.Instance.DataSources.ConnectedDataSources, filter);
                    }
                    catch (Exception)
                    {
                        Logging.Default.Error(string.Format("Thirdparty integration requested a study that is not available Accession:{0}", filter.Accession), ErrorSeverity.Stability);
                    }
                }));

                _pluginMessaging.PluginInitiatingStudyOperation = null;
            }
        }

        public void SwitchToStudy(IDictionary studyParameters)
        {
            if (!studyParameters.Contains("ACCESSIONNUMBER"))
                return;
            if (App.Instance.MainForm == null || App.Instance.MainForm.DicomViewer == null || App.Instance.MainForm.DicomViewer.Studies == null)
                return;
            var studyToSwitch = App.Instance.MainForm.DicomViewer.Studies.FirstOrDefault(studyModel => 
                                                                                                     studyModel.Model != null && studyModel.Model.DocumentData != null &&
                                                                                                     studyModel.Model.DocumentData.AccessionNumber == studyParameters["ACCESSIONNUMBER"].ToString());
            // Not open: delegate to OpenStudy, which sets its own STUDYOPEN marker instead of
            // STUDYSWITCH.
            if (studyToSwitch == null)
            {
                OpenStudy(studyParameters);
                return;
            }

            _pluginMessaging.PluginInitiatingStudyOperation = new PluginInitiatedStudyOperation() { Plugin = _pluginContext, OperationType = PluginStudyOperationType.STUDYSWITCH };
            
            App.Instance.UIDispatcher.Invoke(new Action(() => App.Instance.MainForm.DicomViewer.SwitchWorkSpaceForStudy(studyToSwitch)));

            _pluginMessaging.PluginInitiatingStudyOperation = null;
        }
	    
        #endregion
    }
}
