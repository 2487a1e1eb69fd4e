/*
 * Runs the patient CD workflow. It makes sure the CD package is present, asks for output options,
 * picks the creator and output location, and builds a deduplicated study list. It can let the user
 * pick series per study, then starts an asynchronous burn with a cancel window. One BurnCDDVD
 * instance is kept in a static property and reused, and its Completed handler audits each burned
 * study or reports the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Meltavex.Instrumentation;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Models.Series;
using Meltavex.Pacs.StudyBrowserView.Views.PopupWindows.SeriesPicker;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.PACS.Services;
using System.Linq;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Libraries.WindowsControls;
namespace Meltavex.Applications.PacsViewer
{
    internal static class PatientCDBurnService
    {
        /// <summary>
        /// Created on the first burn and reused afterwards, so Completed is subscribed only once.
        /// </summary>
        private static BurnCDDVD BurnCDService { get; set; }

        /// <summary>
        /// cdCreator may be replaced: drive output swaps in a PatientFileCreator, and only an
        /// IMAPI2PatientISOCreator gets a save-file prompt. A failed download, a null selection or
        /// a cancelled dialog returns before any burn starts.
        /// </summary>
        public static void MakePatientCD(PatientCDCreator cdCreator, Meltavex.Pacs.PacsViewer.StudyBrowser.PatientStudyItem[] selectedStudies)
        {
            // Check to see if the CD package exists, if not, try to download it
            if (!File.Exists(Path.Combine(PatientCDCreator.cdPath, "CD.nzip")))
            {
                try
                {
                    // Fetches the CD package through the ClickOnce group named CD; a failure shows
                    // an error box and abandons the request.
                    App.Instance.DownloadClickOnceGroup("CD", true);
                }
                catch (Exception ex2)
                {
                    ErrorBox.Show("Error downloading PatientCD from MeltaVex.", ex2, "Downloading Error");
                    return;
                }
            }

            // A null array is rejected with a message; an empty one goes on with an empty study
            // list.
            if (selectedStudies == null)
            {
                App.Instance.ShowMessage(Strings.StudyBrowserControl0007);
                return;
            }

            PatientCDDialog pcdd = new PatientCDDialog();

            if (System.Windows.Forms.DialogResult.OK == pcdd.ShowDialog(App.Instance.BrowserParentWindow))
            {
                // Drive output is ignored when automated, so an automated run reaches the ISO
                // branch or keeps the passed creator.
                if (pcdd.SaveToDrive && !App.IsAutomated)
                {
                    cdCreator = new PatientFileCreator();
                    PatientCDCreator.FilePath = pcdd.DriveLocation;
                }
                else if (cdCreator is IMAPI2PatientISOCreator)
                {

                    // Automated runs write the ISO to the local user folder without prompting.
                    if (App.IsAutomated)
                        PatientCDCreator.FilePath = Meltavex.Common.Configuration.Settings.LocalUserFolder;
                    else
                    {
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.FileName = Strings.R_PatientCDCreator0034;
                        sfd.DefaultExt = "iso";
                        sfd.Filter = "ISO Image | *.iso";

                       
                        if (sfd.ShowDialog() == DialogResult.OK)
                        {
                            (cdCreator as IMAPI2PatientISOCreator).FileName = Path.GetFileName(sfd.FileName);
                            String mostLikelyFilePath = Path.GetDirectoryName(sfd.FileName);
                            // If the chosen folder does not exist, FilePath keeps its earlier
                            // value while FileName is still taken from the dialog.
                            if (Directory.Exists(mostLikelyFilePath))
                            {
                                PatientCDCreator.FilePath = mostLikelyFilePath;
                            }
                        }
                        else
                            return;
                    }
                }

                try
                {
                    cdCreator.CompressionLevel = pcdd.CompressionLevel;
                    List<PatientCDCreator.StudyToBurn> studyList = new List<PatientCDCreator.StudyToBurn>(20);
                    bool continueWithBurn;

                    foreach (Meltavex.Pacs.PacsViewer.StudyBrowser.PatientStudyItem studyItem in selectedStudies)
                    {
                        try
                        {
                            // A study already in the list by StudyUID is skipped. For example,
                            // with BurnAllStudiesForPatients on and studies A and B of one patient
                            // selected, A's turn adds A and B, so B's own turn adds nothing.
                            if (studyList.FindIndex(s => s.StudyRow.StudyUID == studyItem.Data.StudyUID) < 0)
                            {
                                studyList.Add(new PatientCDCreator.StudyToBurn(studyItem.DataSource, studyItem.Data));

                                // Adds every other study with the same patient ID and group, read
                                // from the same data source.
                                if (App.Instance.Preferences.General.BurnAllStudiesForPatients)
                                {
                                    IClientPatientData patientData = studyItem.DataSource.PatientData;
                                    PatientIdentifier patientID = new PatientIdentifier();
                                    patientID.PatientID = studyItem.Data.PatientID;
                                    patientID.PatientGroup = studyItem.Data.PatientGroup;
                                    foreach(PatientStudyInfo studyRow in patientData.ReadPatientStudiesForPatient(patientID))
                                        if (studyRow.StudyUID != studyItem.Data.StudyUID)
                                            studyList.Add(new PatientCDCreator.StudyToBurn(studyItem.DataSource, studyRow));
                                }
                            }

                        }
                        catch (Exception e)
                        {
                                // A failure for one study is shown, and the loop moves on to the
                                // next.
                                App.Instance.ShowError(null, Strings.StudyBrowserControl0008, studyItem?.GetContext(), e);
                        }
                    }
                  
                    continueWithBurn = true;
                    // With this preference off, each study opens a series picker in turn.
                    if (!App.Instance.Preferences.General.BurnAllSeriesForStudies)
                    {
                        foreach (PatientCDCreator.StudyToBurn studyToBurn in studyList)
                        {
                            StudyPatientModel studyModel =
                                            studyToBurn.StudyRow.ToStudyPatientModel();

                            studyModel.Datasource = studyToBurn.DataSource;
                            
                            
                            String caption = string.Format(Strings.SeriesPickerForm0001,
                                studyModel.Patient.LastName, studyModel.Patient.FirstName, studyModel.Modality, studyModel.StudyDate);

                            SeriesPickerView sp = new SeriesPickerView(
                                studyModel.ToBrowserStudyModel(),
                                App.Instance.Preferences.General.SeriesPickerSize,
                                caption);
                            Nullable<bool> res = sp.ShowDialog();
                            // The picker's size is saved after every close, including a cancel.
                            App.Instance.Preferences.General.SeriesPickerSize = sp.CloseSize;

                            // A null dialog result leaves continueWithBurn as it was, and false
                            // stops the burn.
                            if (res.HasValue)
                                continueWithBurn = res.Value;

                            // A null SelectedSeries also stops the burn; otherwise the chosen
                            // series are assigned to SeriesRows.
                            if (sp.SelectedSeries != null)
                            {
                                studyToBurn.SeriesRows = sp.SelectedSeries.Select(s => s.FromBrowserSeriesModel()).ToList();
                            }
                            else
                                continueWithBurn = false;

                            // Stopping at one study leaves the later studies unprompted and starts
                            // no burn.
                            if (!continueWithBurn)
                                break;
                        }
                    }

                    if (continueWithBurn)
                    {
                        BurnCDDVDParams burnParams = new BurnCDDVDParams()
                        {
                            CDCreator = cdCreator,
                            StudyList = studyList,
                            IncludeReports = pcdd.IncludeReports
                        };

                        if (BurnCDService == null)
                        {
                            BurnCDService = new BurnCDDVD();
                            BurnCDService.Completed += OnBurnCDDVDCompleted;
                        }

                        // ExecuteAsync returns while the burn runs, and the cancel form is given
                        // the same service instance.
                        BurnCDService.ExecuteAsync(burnParams);

                        BurnCDDVDRequestCancelForm cancelForm = new BurnCDDVDRequestCancelForm(
                            Strings.R_StudyBrowserControl0019,
                            Strings.R_StudyBrowserControl0020,
                            BurnCDService);
                        // The form is shown through the UI dispatcher, owned by the browser
                        // window.
                        App.UIDispatch(() => cancelForm.Show(App.Instance.BrowserParentWindow));
                    }
                }
                catch (Exception ex)
                {
                    Default.Error(Strings.StudyBrowserControl0008, ErrorSeverity.Error, ex);
                    App.Instance.ShowError(null, Strings.StudyBrowserControl0008, null, ex);
                }
            }
        }

        /// <summary>
        /// On error, the failure is logged and shown. After a burn that completed without being
        /// cancelled, each study in the params carried by UserState gets an audit entry with its
        /// patient and study details. A cancelled burn does neither.
        /// </summary>
        private static void OnBurnCDDVDCompleted(object sender, AsyncCompletedEventArgs e)
        {
            BurnCDDVDParams p = e.UserState as BurnCDDVDParams;

            if (e.Error != null)
            {
                Default.Error(Strings.StudyBrowserControl0008, ErrorSeverity.Error, e.Error);
                App.Instance.ShowError(null, Strings.StudyBrowserControl0008, null, e.Error);
            }
            else if (e.Cancelled == false)
            {
                foreach (var studyGroup in p.StudyList)
                {
                    studyGroup.DataSource.Logging.Audit(
                        Strings.R_StudyBrowserControl0021,
                        null,
                        studyGroup.DataSource.UserName,
                        new StudyContext
                        {
                            PatientGroup = studyGroup.StudyRow.PatientGroup,
                            PatientID = studyGroup.StudyRow.PatientID,
                            Accession = studyGroup.StudyRow.Accession,
                            StudyDate = studyGroup.StudyRow.StudyDate,
                            Modality = studyGroup.StudyRow.Modality
                        });
                }
            }
        }
    }
}
