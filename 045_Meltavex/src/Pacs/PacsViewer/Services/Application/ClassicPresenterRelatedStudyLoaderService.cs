/*
 * Opens prior studies next to a study just opened in the DICOM viewer. This happens only when the
 * auto-display preference is on and no other open study belongs to the same patient. The study's
 * data source is asked for older related studies. Each result that is not the current study is
 * wrapped as a second-study view model, and the whole batch goes to the study opener for the
 * current workspace. If no older study is found and prompting is enabled, the active lightbox
 * shows the patient history instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.PacsViewer.Extensions;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents.Models;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer;

namespace Meltavex.Pacs.PacsViewer.Services.Application
{
    using DicomViewer = Meltavex.Applications.PacsViewer.DicomViewer.DicomViewer;
    using Strings = Meltavex.Applications.PacsViewer.Strings;
    internal class ClassicPresenterRelatedStudyLoaderService : IClassicPresenterRelatedStudyLoader
    {
        private IStudyOpener _studyOpener;
        private DicomViewer _dicomViewer;

        /// <summary>
        /// Both collaborators are required. A null one throws here, so later calls can use them
        /// without checks.
        /// </summary>
        public ClassicPresenterRelatedStudyLoaderService(IStudyOpener openerService, DicomViewer dicomViewer)
        {
            if(openerService == null)
                throw new ArgumentNullException("openerService");
            if(dicomViewer == null)
                throw new ArgumentNullException("dicomViewer");

            _studyOpener = openerService;
            _dicomViewer = dicomViewer;
        }

        public void LoadRelatedStudies(StudyDocumentViewModel study)
        {
            // The study itself is removed from the open list so that it alone never counts as its
            // patient already being open.
            var otherOpenedStudies = _dicomViewer.Studies.Except(new[] { study });
            if(App.Instance.Preferences.General.AutoDisplayOld &&
                !StudiesContainPatient(otherOpenedStudies.ToList(), study))
            {
                var relatedStudies = FindRelatedStudies(study);

                // After an error, FindRelatedStudies returns an empty array rather than null,
                // because the exception is shown in an error box and swallowed.
                if(relatedStudies != null && relatedStudies.Count() > 0)
                {
                    var studiesToOpen = new List<OpenStudyInfo>();
                    foreach(var relatedStudy in relatedStudies)
                    {
                        // A returned study whose study UID equals the current one is skipped so it
                        // is not opened a second time.
                        if(relatedStudy.Data.StudyUID == (string)study.Model.DocumentData.StudyInstanceUID)
                            continue;

                        var studyDesc = new StudyDocumentViewModel(relatedStudy)
                        {
                            IsCurrentStudy = false,
                            IsSecondStudy = true
                        };

                        studiesToOpen.Add(new OpenStudyInfo(studyDesc, null));
                    }

                    if(studiesToOpen.Count > 0)
                    {
                        _studyOpener.Open(studiesToOpen, true);
                    }
                }
            }
        }

        private bool StudiesContainPatient(List<StudyDocumentViewModel> studies, StudyDocumentViewModel patientStudyItem)
        {
            // A match needs both patient ID and patient group to be equal, the same key that
            // GetStudiesForPatient uses.
            return studies.Exists(s => s.Model.DocumentData.Patient.ID == patientStudyItem.Model.DocumentData.Patient.ID && s.Model.DocumentData.Patient.PatientGroup == patientStudyItem.Model.DocumentData.Patient.PatientGroup);
        }

        private PatientStudyItem[] FindRelatedStudies(StudyDocumentViewModel studyItem)
        {
			List<PatientStudyItem> studies = new List<PatientStudyItem>();
            try
            {
                // Without a data source nothing is queried, and an empty array is returned.
                if(studyItem.Model.DocumentData.Datasource != null)
                {
					RelatedPatientStudyData patientData = new RelatedPatientStudyData()
					{
						PatientGroup = studyItem.Model.DocumentData.Patient.PatientGroup,
						PatientID = studyItem.Model.DocumentData.Patient.ID,
						StudyUID = (string)studyItem.Model.DocumentData.StudyInstanceUID,
						Modality = studyItem.Model.DocumentData.Modality,
						AnatomicalArea = studyItem.Model.DocumentData.StudyDescription,
						StudyDate = studyItem.Model.DocumentData.StudyDate
					};

					List<PatientStudyInfo> patients = studyItem.Model.DocumentData.Datasource.PatientData.ReadOlderRelatedPatientStudies(patientData, new RelatedStudyCriteria()
					{
						MaxDiffs = 3,
						NumberOfStudies = 1,
					});

                    PatientStudyItem item = null;
                    foreach(PatientStudyInfo pInfo in patients)
                    {
                        item = new PatientStudyItem(studyItem.Model.DocumentData.Datasource, pInfo);
                        studies.Add(item);
                    }

                    // item stays null only when the query returned no rows. So the prompt path
                    // runs only when no older related study was found and the preference allows
                    // it.
                    if(item == null && App.Instance.Preferences.General.PromptForRelatedStudies)
                    {
                        PatientStudyItem[] prompted = PromptForRelatedStudies(studyItem);
                        if(prompted != null)
                            studies.AddRange(prompted);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure, including the ApplicationException from PromptForRelatedStudies, is
                // shown to the user. The studies collected before the failure are still returned.
                ErrorBox.Show(Strings.R_MainForm0049, ex, Strings.ErrorFindingOlderStudiesMsg);
            }
            return studies.ToArray();
        }

        private PatientStudyItem[] PromptForRelatedStudies(StudyDocumentViewModel studyItem)
        {
            try
            {
                System.Collections.ArrayList studies = new System.Collections.ArrayList();
                if(studyItem.Model.DocumentData.Datasource != null)
                {
                    List<PatientStudyInfo> patients = studyItem.Model.DocumentData.Datasource.PatientData.ReadPatientStudiesForPatient(new PatientIdentifier()
                    {
                        PatientID = studyItem.Model.DocumentData.Patient.ID,
                        PatientGroup = studyItem.Model.DocumentData.Patient.PatientGroup,
                    });
					// Patient history is offered only when the patient has more than one study,
					// since the current study alone leaves nothing else to show.
					if(patients != null && patients.Count > 1)
					{
                        if (_dicomViewer.ActiveWorkspace.ActiveLightbox != null)
                        {
                            _dicomViewer.ActiveWorkspace.ActiveLightbox.ShowPatientHistory(studyItem, true);
                            // Returning null tells FindRelatedStudies to add nothing, because the
                            // history view is shown instead.
                            return null;
                        }
					}
                }
                return (PatientStudyItem[])studies.ToArray(typeof(PatientStudyItem));
            }
            catch(Exception ex)
            {
                // Errors are wrapped with a localized message and left for FindRelatedStudies to
                // report.
                throw new ApplicationException(Strings.R_MainForm0095, ex);
            }
        }
    }
}
