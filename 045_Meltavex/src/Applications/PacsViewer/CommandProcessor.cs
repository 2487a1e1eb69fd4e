using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Practices.Unity;

using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.StudyBrowser;
using Meltavex.Pacs.PacsViewer.StudyBrowser.ViewModels;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.Pacs.ViewerDicomImaging;

using SingleMessageAutomationMediator = Meltavex.Pacs.AutomationHost.PACSViewerSingleMessageAutomationMediator;

namespace Meltavex.Applications.PacsViewer {
	/// <summary>
	/// This class implements the commands.
	/// </summary>
	public static partial class CommandProcessor {
		public const string UnavailableFeatureUsageAttempt = "Unavailable feature usage attempt";
		private const string UnauthorizedFeatureUsageAttempt = "Unauthorized feature usage attempt";
		static bool _calibrating;
		public static bool PerformingTaskbarClose;
		internal static ImageBoxControl ActiveImageBox => ActiveLightBox?.ActiveImageBox;
		public static DicomViewer.LightBox ActiveLightBox => App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox;
		public static DicomViewer.StudyDocumentViewModel ActiveStudyDocument => ActiveLightBox?.ActiveStudy;
		public static bool CrossLocalizing {
			get {
				DicomViewer.LightBox lightBox = ActiveLightBox;
				if (lightBox == null) {
					App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
					return false;
				}

				return lightBox.CrossLocalizing;
			}
		}

		internal static void LoginAsDifferentUser(DataSource dataSource) {
			try {
				dataSource.Authenticate(false);
			} catch (Exception ex) {
				App.Instance.ShowError(null, Strings.UnableToChangeUser, exceptionToRethrow: ex);
			}
		}

		internal static void EditDatasource(DataSource selectedSource) {
			if (selectedSource.Status == DataSourceStatus.Disabled) {
				App.Instance.DataSources.EnableDisabledDuplicate(selectedSource);
				return;
			}
			try {
				var f = new DataSourcesAddForm(selectedSource);
				if (f.ShowDialog() == DialogResult.OK)
					selectedSource = f.DataSource;
			} catch (ApplicationException ex) {
				App.Instance.ShowError(selectedSource, Strings.UnableToEditDatasource, exceptionToRethrow: ex);
			}
		}

		#region Study Browser commands
		/// <summary>
		/// This method opens all the studies in a directory.
		/// </summary>
		public static void StudyBrowser_OpenFromDirectory() {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_OpenFromDirectory");

			var dialog = new FolderBrowserDialog();
			dialog.Description = Strings.R_CommandProcessor0072;
			dialog.ShowNewFolderButton = false;
			if (DialogResult.OK == App.Instance.MainForm.ShowForm(dialog))
				App.Instance.MainForm.OpenDirectory(dialog.SelectedPath);
		}

		/// <summary>
		/// This method opens the selected files.
		/// </summary>
		public static void StudyBrowser_OpenFromFile() {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_OpenFromFile");

			var dialog = new System.Windows.Forms.OpenFileDialog();
			dialog.Multiselect = true;
			if (DialogResult.OK == App.Instance.MainForm.ShowForm(dialog)) {
				App.Instance.MainForm.OpenFiles(dialog.FileNames);
			}
		}

		/// <summary>
		/// This method closes all studies, stops automation and shuts down the PACS Viewer.
		/// </summary>
		public static void StudyBrowser_Exit() {
			PerformExit(taskbarexit: false);
		}

		private static void PerformExit(bool taskbarexit) {
			// make the studies window go away while we close things down
			App.Instance.MainForm.WindowState = FormWindowState.Minimized;
			App.Instance.MainForm.DicomViewer.ActiveWorkspace.WindowState = FormWindowState.Minimized;

			App.Instance.AnalysisService.TrackFeature("StudyBrowser_Exit");

			App.Instance.MainForm.ShowStatus(Strings.ExitingPacsViewer, true);

			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudyBrowserExiting, null, switchToUIThread: false);

#if !no_dictation
			// shut down dictation
			Trace.WriteLine($"StudyBrowser_Exit: Checking {nameof(DictationProviders)}.{nameof(DictationProviders.IsAvailable)}");
			try {
				if (DictationProviders.IsAvailable) {
					Trace.WriteLine($"StudyBrowser_Exit: Calling {nameof(DictationProviders)}.{nameof(DictationProviders.TearDown)}()");
					App.Instance.MainForm.ShowStatus(Strings.ShuttingDownDictationProvider, true);
					DictationProviders.TearDown();
				}
			} catch (Exception ex) {
				Default.Error("An error occurred tearing down the configured dictation provider.", ex);
			}
#endif
			if (App.Instance.MainForm != null) {
				if (taskbarexit)
					App.Instance.MainForm.Exit(promptBeforeClose: false);
				else
					App.Instance.MainForm.Exit();
			} else
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
		}

		/// <summary>
		/// This method opens one or more studies.
		/// </summary>
		/// <param name="selectedStudies">the items to open</param>
		public static void StudyBrowser_Open(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_Open");
			// open 
			if (selectedStudies != null)
				App.Instance.MainForm.Open(selectedStudies, false);
		}

		/// <summary>
		/// This method closes only the current workspace i.e. all opened studies
		/// </summary>
		public static void StudyBrowser_WorkspaceClose() {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_WorkspaceClose");
			App.Instance.MainForm.DicomViewer.ActiveWorkspace.CloseAllStudies();
		}

		/// <summary>
		/// This method closes all studies in the viewer, including studies in non-active workspaces.
		/// </summary>
		public static void StudyBrowser_CloseAll(bool trackusage) {
			// got a complaint a user was using close all to close a single study
			if (trackusage)
				App.Instance.AnalysisService.TrackFeature("StudyBrowser_CloseAll");

			// close the studies, but not individual workspaces
			App.Instance.MainForm.DicomViewer.CloseAllStudies();
			App.Instance.MainForm.ShowStudyBrowser();
			SingleMessageAutomationMediator.Instance.NotifyColleagues(Meltavex.Pacs.AutomationHost.AutomationMessages.AllStudiesClosed, null);

			if (!App.IsAutomated)
				FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
		}

		public static void StudyBrowser_Print() {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_Print");
		}

		/// <summary>
		/// This method routes one or more studies.
		/// </summary>
		/// <param name="selectedStudies">the studies to route</param>
		public static void StudyBrowser_Route(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_Route");
			if (selectedStudies == null)
				App.Instance.ShowMessage(Strings.StudyBrowserControl0002);
			else {
				var docs = new DicomViewer.StudyDocumentViewModel[selectedStudies.Length];
				for (int i = 0; i < docs.Length; ++i) {
					docs[i] = new DicomViewer.StudyDocumentViewModel(selectedStudies[i]);
				}
				App.Instance.MainForm.RouteStudies(docs);
			}
		}

		[Conditional("DEBUG")]
		public static void StudyBrowser_TestCommand(IEnumerable<BrowserStudyModel> selectedStudies) {
			try {
				var test = AssemblyInterfaceLoader.LoadClassFromAssembly<DebugHelpers.IRunDebugTest>("UITestHelpers.dll", "BarCodeTestHelper");
				if (test != null)
					test.ExecuteTest(selectedStudies);
			} catch (Exception ex) {
				Trace.WriteLine(ex.Message);
			}
		}

		/// <summary>
		/// This method opens the dialog box for assigning passwords to one or more studies.
		/// </summary>
		/// <param name="selectedStudies">the studies whose passwords to change</param>
		public static void StudyBrowser_AssignPassword(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_AssignPassword");
			if (selectedStudies == null)
				App.Instance.ShowMessage(Strings.StudyBrowserControl0009);
			else {
				foreach (var item in selectedStudies)
					AssignPassword(App.Instance.BrowserParentWindow, item.DataSource, item.Data.StudyUID, item.ToString());
			}
		}

		/// <summary>
		/// This method opens all the study documents for the patient.
		/// </summary>
		/// <param name="selectedStudies"></param>
		public static void StudyBrowser_Documents(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_Documents");
			try {
				App.Instance.Authorize(NovaPacsPermission.PrintStudyReports);
				if (selectedStudies == null)
					App.Instance.ShowMessage(Strings.StudyBrowserControl0006);
				else {
					foreach (var study in selectedStudies) {
						try {
							Process.Start(study.DataSource.CreateStudyDocumentsURL(
								study.Data.PatientID,
								study.Data.Accession ?? "",
								study.Data.StudyDate,
								study.Data.StudyUID,
								false,
								study.Data.PatientGroup));
						} catch (Exception ex) {
							App.Instance.ShowError(
								study.DataSource,
								String.Format("Unable to open study documents for patient {0}.", study.Data.PatientID),
								context: study?.GetContext(),
								exceptionToRethrow: ex);
						}
					}
				}
			} catch (Exception ex) {
				ErrorBox.Show("Unable to open study documents.", ex, "Documents");
			}
		}

		/// <summary>
		/// This method opens a window for viewing reports for the selected studies.
		/// </summary>
		/// <param name="selectedItems"></param>
		public static void StudyBrowser_ExamReport(IEnumerable<BrowserStudyModel> selectedItems) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_ExamReport");
			StudyReportForm.OpenStudyReports(selectedItems);
		}

		/// <summary>
		/// This method show the report manager to add and edit report definitions.
		/// </summary>
		public static void StudyBrowser_ManageReports() {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_ManageReports");
			ShowReportManager();
		}

		/// <summary>
		/// This method opens the RIS information for the selected study.
		/// </summary>
		/// <param name="selectedItems"></param>
		public static void StudyBrowser_RISInformation(PatientStudyItem[] selectedItems = null) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_RISInformation");
			App.Instance.MainForm.OpenRISInformation(selectedItems);
		}
		#endregion

		#region worklist
		/// <summary>
		/// Assigns the selected studies to the worklist of the data source's user.
		/// </summary>
		/// <param name="selectedStudies">The study selections.</param>
		public static void StudyBrowser_AddToWorklist(PatientStudyItem[] selectedStudies) {
			if ((App.Instance.MainForm != null) && (App.Instance.MainForm.StudyBrowser != null)) {
				App.Instance.AnalysisService.TrackFeature("StudyBrowser_AddToWorklist");
				if (selectedStudies != null) {
					foreach (var study in selectedStudies) {
						try {
							study.DataSource.PatientData.AssignWorklistStudy(new WorklistStudy {
								AssignedUserName = study.DataSource.UserName,
								UserID = study.DataSource.UserID,
								StudyUID = study.Data.StudyUID
							});
						} catch (Exception ex) {
							ErrorBox.Show(Strings.ErrorAssigningToWorklist, ex, Strings.StudyForm0003);
							return;
						}
					}
					StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.RefreshStudyBrowser, null, switchToUIThread: false);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
			}
		}

		public static void StudyBrowser_AssignToWorklist(PatientStudyItem[] selectedStudies) {
			if ((App.Instance.MainForm != null) && (App.Instance.MainForm.StudyBrowser != null)) {
				App.Instance.AnalysisService.TrackFeature("StudyBrowser_AddToWorklist");
				if (selectedStudies != null && selectedStudies.Any()) {
					var studyDict = new Dictionary<DataSource, List<PatientStudyItem>>();
					foreach (var study in selectedStudies) {
						if (!studyDict.ContainsKey(study.DataSource)) {
							studyDict.Add(study.DataSource, new List<PatientStudyItem>());
						}
						studyDict[study.DataSource].Add(study);
					}
					foreach (var key in studyDict.Keys) {
						try {
							var form = new AssignWorkListForm(key, studyDict[key]);

							if (DialogResult.OK == form.ShowDialog(App.Instance.BrowserParentWindow) && form.SelectedUser != null) {
								foreach (var study in studyDict[key]) {
									study.DataSource.PatientData.AssignWorklistStudy(new WorklistStudy {
										AssignedUserName = form.SelectedUserName,
										UserID = form.SelectedUser.UserID,
										StudyUID = study.Data.StudyUID
									});
								}
							}
						} catch (Exception ex) {
							ErrorBox.Show(string.Format("Unable to assign studies on data source {0}.", key.SourceName), ex, Strings.StudyForm0003);
							return;
						}
					}
					FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
			}
		}

		/// <summary>
		/// This code closes all studies and obtains the next worklist study
		/// </summary>
		public static void StudyBrowser_CloseAndOpenNextWorklistItem() {
			App.Instance.MainForm.DicomViewer.ActiveWorkspace.CloseAllStudies();
			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ObtainNextStudyToRead, null, switchToUIThread: false);
		}

		public static void StudyBrowser_MarkReviewedCloseAndOpenNextWorklistItem() {
			foreach (var study in App.Instance.MainForm.DicomViewer.ActiveWorkspace.Studies) {
				if (study.Model.DocumentData.StudyStatus != StudyStatus.Reviewed) {
					study.ForceReview = true;
				}
			}
			App.Instance.MainForm.DicomViewer.ActiveWorkspace.CloseAllStudies();
			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.ObtainNextStudyToRead, null, switchToUIThread: false);
		}

		public static void StudyBrowser_RemoveFromWorklist(IObservableEnumerable<StudyPatientModel> selectedStudies) {
			if ((App.Instance.MainForm != null) && (App.Instance.MainForm.StudyBrowser != null)) {
				App.Instance.AnalysisService.TrackFeature("StudyBrowser_RemoveFromWorklist");
				if ((selectedStudies != null) && selectedStudies.Any()) {

					foreach (var study in selectedStudies.ToArray()) {
						try {
							if (study.AssignedTo != null && !string.IsNullOrEmpty(study.AssignedTo.UserName)) {
								study.Datasource.PatientData.UnAssignWorklistStudy(new WorklistStudy {
									AssignedUserName = study.AssignedTo.UserName,
									StudyUID = study.StudyInstanceUID
								});
							}
						} catch (ApplicationException ex) {
							ErrorBox.Show(ex.Message, null, Strings.StudyForm0003);
						}
					}
					FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
			}
		}

		public static void StudyBrowser_ClearWorklist(IObservableEnumerable<StudyPatientViewModel> selectedStudies) {
			if ((App.Instance.MainForm != null) && (App.Instance.MainForm.StudyBrowser != null)) {
				App.Instance.AnalysisService.TrackFeature("StudyBrowser_ClearWorklist");
				if ((selectedStudies != null) && selectedStudies.Any()) {
					if (App.Instance.Preferences.General.PromptBeforeClearingWorklist) {
						// confirm remove worklist
						var r = new Libraries.WindowsControls.DoNotShowAgainMessageBox();
						r.Text = App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name;
						r.Message = Strings.R_WorkListControl0003;
						r.Button1Text = Strings.R_WorkListControl0004;
						r.Button2Text = Strings.R_WorkListControl0005;
						r.AcceptButton = r.Button1;
						r.CancelButton = r.Button2;
						if (DialogResult.OK != App.Instance.MainForm.ShowForm(r)) {
							return;
						} else {
							App.Instance.Preferences.General.PromptBeforeClearingWorklist = !r.DontShowAgain;
						}
					}
					foreach (var study in selectedStudies.ToArray()) {
						try {
							if (study.Model.AssignedTo != null && !string.IsNullOrEmpty(study.Model.AssignedTo.UserName)) {
								study.Model.Datasource.PatientData.UnAssignWorklistStudy(new WorklistStudy {
									AssignedUserName = study.Model.AssignedTo.UserName,
									StudyUID = study.Model.StudyInstanceUID
								});
							}
						} catch (ApplicationException ex) {
							ErrorBox.Show(ex.Message, ex, Strings.StudyForm0003);
							return;
						}
					}

					FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
			}
		}
		#endregion
		#region ImageRetriever

		/// <summary>
		/// Opens the image retriever window.
		/// </summary>
		public static void StudyBrowser_RetrieveImages(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_RetrieveImages");
			Meltavex.Applications.PacsViewer.StudyBrowser.Messaging.ImageRetriever.Retrieve(selectedStudies);
		}

		/// <summary>
		/// Prepares a CD to send the patient's entire medical record.
		/// </summary>
		public static void StudyBrowser_PatientCD(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_PatientCD");
			PatientCDBurnService.MakePatientCD(CDBurningProviders.Current, selectedStudies);
		}

		public static void StudyBrowser_ScanComplete(PatientStudyItem[] selectedStudies) {
			App.Instance.AnalysisService.TrackFeature("StudyBrowser_ScanComplete");
			if (selectedStudies == null)
				App.Instance.ShowMessage(Strings.StudyBrowserControl0009);
			else {
				var docs = new DicomViewer.StudyDocumentViewModel[selectedStudies.Length];
				for (int i = 0; i < selectedStudies.Length; ++i) {
					docs[i] = new DicomViewer.StudyDocumentViewModel(selectedStudies[i]);
				}
				App.Instance.MainForm.ScanCompleteStudies(docs);
				FilterMediator.Instance.NotifyColleagues(FilterMessages.ApplyFilters, null);
			}
		}

		#endregion // ImageRetriever
		#region cardio

		internal static void StudyBrowser_LaunchCardio(PatientStudyItem[] selectedStudies) {
			if (CardioProviders.Current != null) {
				// can't use selections, may be running a thread when selections change
				if (selectedStudies != null && selectedStudies.Length >= 1) {
					App.Instance.AnalysisService.TrackFeature("StudyBrowser_LaunchCardio");
					// use the first document
					var documentStudy = selectedStudies[0];
					// Pass along the parameters for the study and series
					var parameters = DicomViewer.DicomViewer.CreateStudyParameterDict(documentStudy);
					CardioProviders.LaunchCardio(documentStudy.DataSource, parameters, null);
				} else {
					App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
			}
		}

		#endregion

		internal static void StudyBrowser_LaunchMammo(PatientStudyItem[] selectedStudies) {
			if (MammoProviders.Current != null) {
				if (selectedStudies != null && selectedStudies.Length >= 1) {
					// got a null reference on selectedStudies[0] after selection was empty, wasn't obvious why selection was empty
					// so, pass selection to method and hope condition doesn't happen again
					App.Instance.AnalysisService.TrackFeature("StudyBrowser_LaunchMammo");
					// use the first document
					var documentStudy = new DicomViewer.StudyDocumentViewModel( selectedStudies[0]);

					// Pass along the parameters for the study and series
					var parameters = DicomViewer.DicomViewer.CreateStudyParameterDict(documentStudy, requiresAuthTicket: true);

					MammoProviders.Current.Launch(parameters, findingsProvider: documentStudy);
				} else {
					App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
				}
			} else {
				App.Instance.AnalysisService.TrackFeature(UnavailableFeatureUsageAttempt);
				App.Instance.ShowMessage(Strings.R_CommandProcessor0082);
			}
		}
	}
}
