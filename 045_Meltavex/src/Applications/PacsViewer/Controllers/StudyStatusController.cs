/*
 * Drives study status changes for an open study document, chiefly the mark-reviewed-on-close flow.
 * On close, MarkStudyReviewedOnStudyClose asks DetermineIfStudyShouldBeMarkedReviewed whether to
 * review, checking user, preferences, checkout override and current or comparison study, and
 * possibly prompting. MarkTheStudyReviewed then calls ReviewStudy, which may prompt about unviewed
 * images or collect utilization feedback before TrySettingStatusToReviewed. Status changes go
 * through ChangeStudyStatus, which calls the datasource, tells the study browser, and refreshes
 * the open study. One StatusChangeDiagnostics instance is passed through the whole flow and
 * reported once at the end.
 */
using System;
using System.Diagnostics;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Instrumentation;
using static Meltavex.Instrumentation.Logging;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Pacs.ViewerDependencies;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Applications.PacsViewer.Controllers.HelperClasses;
using Meltavex.Applications.PacsViewer.Resources;
using System.Windows.Forms;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;

namespace Meltavex.Applications.PacsViewer.Controllers
{
	public partial class StudyStatusController : IStudyStatusController
	{
		/// <summary>
		/// Returns the server's rejection instead of throwing it, or null otherwise, including when
		/// another exception was logged and shown by the private overload. On null the open study
		/// takes the status the transition maps to; on a rejection it is reloaded from the
		/// database, so the view shows what the server kept.
		/// </summary>
		public StudyStatusUpdateRejectedException ChangeStudyStatus(StudyDocumentViewModel studyDoc, StudyStatusTransition transition, bool showErrorOnStatusChangeFailure = true)
		{
			// A missing document or datasource means the study is not open; both cases throw
			// ApplicationException with a user-facing message.
			if (studyDoc == null || studyDoc.Model.DocumentData.Datasource == null)
			{
				throw new ApplicationException(Strings.YouCanOnlyChangeTheStatusOfAnOpenStudyMessage);
			}

			StudyContext loggingContext = CreateLoggingContext(studyDoc);
			StudyStatusUpdateRejectedException exception = ChangeStudyStatus(studyDoc, transition, loggingContext, showErrorOnStatusChangeFailure);

			if (exception == null)
			{
				CommandProcessor.UpdateOpenStudy(studyDoc, ConvertTransitionToStudyStatus(transition, studyDoc));
			}
			else
			{
				CommandProcessor.UpdateOpenStudyFromDatabase(studyDoc);
			}

			return exception;
		}

		/// <summary>
		/// Builds the identifying fields attached to log entries and error dialogs. It is public
		/// and static, and StatusChangeDiagnostics calls it without a controller instance.
		/// </summary>
		public static StudyContext CreateLoggingContext(StudyDocumentViewModel studyDoc)
		{
			PatientStudyDocumentData studyData = studyDoc.Model.DocumentData;

			return new StudyContext
			{
				PatientGroup = studyData.Patient.PatientGroup,
				PatientID = studyData.Patient.ID,
				Accession = studyData.AccessionNumber,
				StudyDate = studyData.StudyDate,
				Modality = studyData.Modality
			};
		}

		/// <summary>
		/// Sends the transition to the datasource. A StudyStatusUpdateRejectedException is logged,
		/// shown if allowed, and returned. Any other exception is logged and shown if allowed, and
		/// null is returned, just as on success.
		/// </summary>
		private StudyStatusUpdateRejectedException ChangeStudyStatus(StudyDocumentViewModel studyDocument,
			StudyStatusTransition transition, StudyContext loggingContext, bool showErrorOnStatusChangeFailure = true)
		{
			DataSource source = studyDocument.Model.DocumentData.Datasource;
			string studyInstanceUid = studyDocument.Model.InstanceUID;

			try
			{
				source.PatientData.UpdateStudyStatus(studyInstanceUid, transition);
			}
			catch (StudyStatusUpdateRejectedException ex)
			{
				// The message includes the server's current user, current status and attempted
				// operation next to this user's ID. The same text goes to the log and, when
				// allowed, to the error dialog.
				Logging.Default.Warning(string.Format(Strings.ChangeStatusExceptionMessage, ex.Message, source.UserID, ex.CurrentUserID, ex.CurrentStatus, ex.AttemptedOperation));
				if (showErrorOnStatusChangeFailure)
				{
					App.Instance.ShowError(source, string.Format(Strings.ChangeStatusExceptionMessage, ex.Message, source.UserID, ex.CurrentUserID, ex.CurrentStatus, ex.AttemptedOperation), loggingContext, ex);
				}
				return ex;
			}
			catch (Exception ex)
			{
				String message = String.Format(Strings.ErrorUpdatingStudyStatus, ex.Message);
				Logging.Default.Warning(message);
				if (showErrorOnStatusChangeFailure)
				{
					App.Instance.ShowError(source, String.Format(message), loggingContext, null);
				}
				return null;
			}
			// Reached only when UpdateStudyStatus did not throw, so the browser row is updated
			// only for a change the datasource accepted.
			UpdateStudyPatientModel(studyDocument, transition);
			return null;
		}




		/// <summary>
		/// Returns No when the study could not be reviewed, with a reason appended unless the study
		/// is already reviewed by this same user. It returns the user's No or Cancel from the
		/// unviewed-images prompt unchanged, and otherwise Yes. When utilization feedback is
		/// required and its form is not closed with OK, no status change is tried and Yes is still
		/// returned.
		/// </summary>
		public DialogResult ReviewStudy(StudyDocumentViewModel studyDoc, StatusChangeDiagnostics changeDiagnostics)
		{
			Logging.Default.Warning(String.Format("ReviewStudy called. StudyUID: {0}.", null == studyDoc || null == studyDoc.Model ? null : studyDoc.Model.InstanceUID));
			// Any missing link down to the datasource makes review impossible. This is recorded as
			// an error-level reason and returned as No.
			if (null == studyDoc ||
						null == studyDoc.Model ||
						null == studyDoc.Model.DocumentData ||
						null == studyDoc.Model.DocumentData.Datasource)
			{
				App.Instance.AnalysisService.TrackFeature("Unavailable feature usage attempt");
				changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Datasource unavailable.\r\n");
				changeDiagnostics.ReportAsError = true;
				return DialogResult.No;
			}
			App.Instance.AnalysisService.TrackFeature("ReviewStudy");

			// If there are unviewed images in this study, ask the user for confirmation about reviewing it.
			if (studyDoc.HasUnviewedImages &&
				App.Instance.Preferences.General.PromptBeforeReviewingUnviewedImages)
			{
				var promptDialog = new DoNotShowAgainViewerChildMessageBox(null,
					App.Instance.Preferences.General.MainFormPreferences)
				{
					Text = App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name,
					Message = String.Format(Strings.You_Are_Closing_The_Study_Of, studyDoc.Name) + "\r\n" +
					Strings.SomeOpenImagesInTheStudyHaveNotBeenSeenMessage,
					DisplayImage = Bitmaps.GetBitmap("ReviewQuery48.png"),
					ImageSizeMode = PictureBoxSizeMode.CenterImage
				};
				// Button1 accepts and Button2 cancels; unlike the auto-review prompt, the
				// don't-show-again box is hidden, so this prompt cannot be turned off here.
				promptDialog.AcceptButton = promptDialog.Button1;
				promptDialog.CancelButton = promptDialog.Button2;
				promptDialog.DisplayDontShowAgain = false;

				var result = promptDialog.ShowDialog();

				// Any other result, such as Yes or OK, falls through to the review attempt.
				if (result == DialogResult.No || result == DialogResult.Cancel)
				{
					return result;
				}
			}
			// Attempt to mark the study reviewed.

			try
			{
				// With feedback required, the status change happens only after the form returns
				// OK. The utilization row is inserted only after the change succeeded, and a
				// failed insert shows an error without undoing the review.
				if (Globals.UtilizationFeedbackRequired == true)
				{

					var utilizationFeedback = new UtilizationForm(studyDoc.Model.DocumentData.StudyID, studyDoc.Model.InstanceUID, studyDoc.Model.DocumentData.AccessionNumber, studyDoc.Model.DocumentData.Patient.ID, studyDoc.Model.DocumentData.Patient.LastName, studyDoc.Model.DocumentData.Patient.FirstName, studyDoc.Model.DocumentData.Patient.DateOfBirth, studyDoc.Model.DocumentData.StudyDescription, studyDoc.Model.DocumentData.Modality, studyDoc.Model.DocumentData.Patient.PatientGroup);

					if (App.Instance.MainForm.ShowForm(utilizationFeedback) == DialogResult.OK)
					{
						if (!TrySettingStatusToReviewed(studyDoc, changeDiagnostics))
						{
							return DialogResult.No;
						}

						// With an empty Position nothing is inserted, even if a comment was typed.
						if (!String.IsNullOrEmpty(utilizationFeedback.Position))
						{
							try
							{
								studyDoc.Model.DocumentData.Datasource.PatientData.InsertUtilization(new Utilization()
								{
									StudyUID = studyDoc.Model.InstanceUID,
									Position = utilizationFeedback.Position,
									Comment = utilizationFeedback.Comment,
								});
							}
							catch (Exception ex)
							{
								App.Instance.ShowError(studyDoc.Model.DocumentData.Datasource, Strings.FailedToAddUtilizationPositionAndComment, studyDoc.Model.GetContext(), ex);
							}
						}
						// NOTE: It is intentional that the reason for review not being set is not entered
						// due to the user intentionally watching utilization. All other reasons are valid
						// reasons for AutoReview to have failed though. (hense, why this is else-if.)
					}
				}
				else if (!TrySettingStatusToReviewed(studyDoc, changeDiagnostics))
				{
					return DialogResult.No;
				}
			}
			catch (StudyStatusAlreadyReviewedException ex)
			{
				// If this same user already reviewed the study, the result is No with no dialog
				// and no reason. Only another user's review shows the collaboration dialog and
				// records a reason. Neither case sets ReportAsError.
				if (ex.CurrentUserID != studyDoc.Model.DocumentData.Datasource.UserID)
				{
					var dialog = new CollaborationErrorDialog(studyDoc.Model.DocumentData.Datasource, ex);
					dialog.ShowDialog(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Study is already reviewed.\r\n");
				}
				return DialogResult.No;
			}
			catch (Exception ex)
			{
				// Any other failure is shown, recorded with its message, and marked as an error
				// for the final report.
				App.Instance.ShowError(studyDoc.Model.DocumentData.Datasource, Strings.CommandProcessor0006, studyDoc.Model.GetContext(), ex);
				changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  " + ex.Message + "\r\n");
				changeDiagnostics.ReportAsError = true;
				return DialogResult.No;
			}

			return DialogResult.Yes;
		}


		/// <summary>
		/// cancelClosingofStudy tells the caller to keep the study open. Diagnostics are reported
		/// and ForceReview is cleared only when closing goes ahead; the early returns skip both.
		/// </summary>
		public void MarkStudyReviewedOnStudyClose(out bool cancelClosingofStudy, StudyDocumentViewModel studyDocument)
		{
			cancelClosingofStudy = false;
			StatusChangeDiagnostics changeDiagnostics = new StatusChangeDiagnostics();
			if (!studyDocument.IsReviewed)
			{
				bool markIt;
				DetermineIfStudyShouldBeMarkedReviewed(studyDocument, changeDiagnostics, out markIt, out cancelClosingofStudy);

				if (cancelClosingofStudy)
				{
					return;
				}

				if (markIt)
				{
					MarkTheStudyReviewed(studyDocument, changeDiagnostics, out cancelClosingofStudy);
					if (cancelClosingofStudy)
					{
						return;
					}
				}
			}
			else
			{
				// An already reviewed study needs no action, so this reason is logged at verbose
				// level unless something else raised ReportAsError.
				changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Study already reviewed.\r\n");
			}

			changeDiagnostics.ReportStatusChangeResults(studyDocument);
			studyDocument.ForceReview = false;
		}

		/// <summary>
		/// Only a server rejection counts as failure here: it shows the collaboration dialog,
		/// records the server's message as an error-level reason, and returns false. Other update
		/// errors were already handled inside ChangeStudyStatus and give true.
		/// </summary>
		internal bool TrySettingStatusToReviewed(StudyDocumentViewModel studyDoc, StatusChangeDiagnostics changeDiagnostics)
		{
			StudyStatusUpdateRejectedException exception = ChangeStudyStatus(studyDoc, StudyStatusTransition.Review);
			// Pop the dialog telling the user what happened.
			if (exception != null)
			{
				CollaborationErrorDialog errorDlg = new CollaborationErrorDialog(studyDoc.Model.DocumentData.Datasource, exception);
				errorDlg.ShowDialog(App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox);
				changeDiagnostics.ReasonsForNotSettingToReviewed.Append(exception.Message + "\r\n");
				changeDiagnostics.ReportAsError = true;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps ReviewStudy's result. Yes shows the toolbar notification, Cancel keeps the study
		/// open, and No tries to undo the checkout, which acts only if this user still has it
		/// checked out.
		/// </summary>
		internal void MarkTheStudyReviewed(StudyDocumentViewModel studyDocument, StatusChangeDiagnostics changeDiagnostics, out bool cancelClose)
		{
			cancelClose = false;
			DialogResult dialogReturn = this.ReviewStudy(studyDocument, changeDiagnostics);
			if (dialogReturn == DialogResult.Yes)  // Review study actually went through.
			{
				// Study was reviewed.  Show a notification of the status change.
				ShowNotificationOfStatusChange();
			}
			else if (dialogReturn == DialogResult.Cancel)
			{
				cancelClose = true;
			}
			else if (dialogReturn == DialogResult.No)
			{
				UndoCheckout(studyDocument);
			}
		}

		/// <summary>
		/// Determines whether the study should be marked reviewed when it is closed,
		/// prompting the user if the preferences ask for it.
		/// </summary>
		/// <param name="studyDocument"></param>
		/// <param name="changeDiagnostics"></param>
		/// <param name="markAsReviewed"></param>
		/// <param name="cancelClosingOfStudy"></param>
		internal void DetermineIfStudyShouldBeMarkedReviewed(StudyDocumentViewModel studyDocument,
			StatusChangeDiagnostics changeDiagnostics, out bool markAsReviewed, out bool cancelClosingOfStudy)
		{
			cancelClosingOfStudy = false;
			// This starting value survives only on the not-eligible path. There a forced review
			// still gets markAsReviewed true, and UpdateReasonsStudyIsNotEligibleForReview then
			// records nothing.
			markAsReviewed = studyDocument.ForceReview;
			// Determine if the autocheckout status has been overridden from it's current state.
			bool autoCheckoutOverridden = CheckOutStatusHasBeenManuallyChanged(studyDocument);
			// If study is a comparison study and dictation was not started for it.
			if (!studyDocument.IsCurrentStudy && !studyDocument.StartedDictation)
			{
				// A comparison study without dictation is never reviewed on close. The checkout is
				// undone only when the previous status was not Checked_Out, so a checkout that
				// already existed is left in place.
				markAsReviewed = false;
				// If it wasn't already checked out before.
				if (studyDocument.PreviousStudyStatus != StudyStatus.Checked_Out)
				{
					UndoCheckout(studyDocument);
				}

				UpdateReasonsStudyIsNotEligibleForReview(studyDocument, markAsReviewed, changeDiagnostics, autoCheckoutOverridden);
				return;
			}

			if (IsEligibleForAutoReview(studyDocument, autoCheckoutOverridden))
			{
				// A required review skips the close prompt here; when unviewed images caused it,
				// ReviewStudy shows its own unviewed-images prompt instead.
				if (ReviewIsRequired(studyDocument))
				{
					markAsReviewed = true;
				}
				else if (App.Instance.Preferences.General.PromptBeforeAutoReviewing)
				{
					// This may set cancelClosingOfStudy; the caller checks it before looking at
					// markAsReviewed.
					PromptUserToSetStatusToReviewed(studyDocument, out markAsReviewed, changeDiagnostics, out cancelClosingOfStudy);
				}
				else  // PromptBeforeAutoReviewing = false
				{
					markAsReviewed = true;
				}
			}
			else  // study or preference is not eligible for auto review.
			{
				UpdateReasonsStudyIsNotEligibleForReview(studyDocument, markAsReviewed, changeDiagnostics, autoCheckoutOverridden);
			}
		}

		/// <summary>
		/// Shows a quick visual indicator on the toolbar when the study status is changed to reviewed.
		/// </summary>
		internal void ShowNotificationOfStatusChange()
		{
			App.Instance.MainForm.ShowNotificationOfStatusChange();
		}

		/// <summary>
		/// Adds nothing when reviewIt is true. Otherwise each failed condition adds its own line,
		/// so several reasons can appear together. The override line depends only on
		/// autoCheckoutOverridden, without the Checked_Out exception that IsEligibleForAutoReview
		/// allows.
		/// </summary>
		internal static void UpdateReasonsStudyIsNotEligibleForReview(StudyDocumentViewModel studyDocument,
			bool reviewIt, StatusChangeDiagnostics changeDiagnostics, bool autoCheckoutOverridden)
		{
			if (reviewIt == false)
			{
				// Study isn't checked out by current user.
				if (studyDocument.Model.DocumentData.CurrentUser.ID != studyDocument.Model.DocumentData.Datasource.UserID)
				{
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  User assigned to study does not match current user.\r\n");
				}
				// Current user does not have review on close turned on.
				if (!App.Instance.Preferences.General.AutoReviewOnClose)
				{
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Auto Review on close turned off.\r\n");
				}
				// Study has checkout status manually overridden.
				if (autoCheckoutOverridden)
				{
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Checkout has been manually overridden.\r\n");
				}
				// Study is comparison study and no dictation was started for it.
				if (!studyDocument.IsCurrentStudy && !studyDocument.StartedDictation)
				{
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  Study is a comparison study and dictation was not started for it.\r\n");
				}
			}
		}

		/// <summary>
		/// OK or Yes sets callMarkReviewed. No records a reason and tries to undo the checkout.
		/// Cancel records a reason, clears ForceReview and cancels the close. Ticking
		/// don't-show-again turns PromptBeforeAutoReviewing off whichever button was pressed, so
		/// later closes review without asking.
		/// </summary>
		internal void PromptUserToSetStatusToReviewed(StudyDocumentViewModel studyDocument,
			out bool callMarkReviewed, StatusChangeDiagnostics changeDiagnostics, out bool cancelClose)
		{
			// Check that current study or comparison study with
			// audio, and study doesn't have mark reviewed on close
			// turned off, and that the check out status hasn't been manually
			// swapped from "User Authorable" before trying to review.

			// Ask the user if they're sure they want to mark reviewed.
			cancelClose = false;
			var diag = new DoNotShowAgainViewerChildMessageBox(null,
				App.Instance.Preferences.General.MainFormPreferences)
			{
				Text = App.Instance.ServiceProvider.Resolve<ILicenseManager>().Name,
				Message = String.Format(Strings.You_Are_Closing_The_Study_Of, studyDocument.Name) + "\r\n"
				+ Strings.Do_You_Want_To_Mark_This_Study_As_Reviewed,
				DisplayImage = Bitmaps.GetBitmap("ReviewQuery48.png"),
				ImageSizeMode = PictureBoxSizeMode.CenterImage
			};
			diag.AcceptButton = diag.Button1;
			diag.CancelButton = diag.Button2;

			var dialogReturn = App.Instance.MainForm.ShowForm(diag, false);
			if (diag.DontShowAgain == true)
			{
				App.Instance.Preferences.General.PromptBeforeAutoReviewing = false;
			}

			callMarkReviewed = false;
			switch (dialogReturn)
			{
				case DialogResult.OK:
				case DialogResult.Yes:
					callMarkReviewed = true;
					break;
				case DialogResult.No:
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  User chose not to set study to reviewed.\r\n");
					UndoCheckout(studyDocument);
					break;
				case DialogResult.Cancel:
					changeDiagnostics.ReasonsForNotSettingToReviewed.Append("Review Diagnostic <Not Set To Reviewed>:  User chose to cancel closing of study.\r\n");
					studyDocument.ForceReview = false;
					cancelClose = true;
					break;
			}
		}

		/// <summary>
		/// Acts only when the study's user is the datasource user and the local status is
		/// Checked_Out; otherwise it does nothing. A NullReferenceException is logged with a name
		/// for the null link, then rethrown to the caller.
		/// </summary>
		internal void UndoCheckout(StudyDocumentViewModel studyDocument)
		{
			try
			{
				if (studyDocument.Model.DocumentData.CurrentUser.ID == studyDocument.Model.DocumentData.Datasource.UserID &&
				studyDocument.Model.DocumentData.StudyStatus == StudyStatus.Checked_Out)
				{
					// Undo_Checkout also serves a study that was reviewed before checkout: the local
					// status goes back to reviewed instead of new (ConvertTransitionToStudyStatus).
					ChangeStudyStatus(studyDocument, StudyStatusTransition.Undo_Checkout);
				}
			}
			catch (NullReferenceException ex)
			{
				// The chain is tested from the outside in, so the logged name is the outermost
				// null object. "Unknown" means the null was elsewhere, for example in CurrentUser.
				string result = "Unknown";
				if (studyDocument == null)
				{
					result = "StudyDocumentViewModel";
				}
				else if (studyDocument.Model == null)
				{
					result = "StudyDocument";
				}
				else if (studyDocument.Model.DocumentData == null)
				{
					result = "PatientStudyDocumentData";
				}
				else if (studyDocument.Model.DocumentData.Datasource == null)
				{
					result = "DataSource";
				}
				Logging.Default.Error(String.Format("{0} ({1}) : /r/n {2}", ex.Message, result, ex.StackTrace), ErrorSeverity.High);
				throw;
			}
		}

		/// <summary>
		/// Tells the study browser the study's new status, so its row shows it without a new
		/// query. A transition that leaves the local status unchanged sends nothing.
		/// </summary>
		private static void UpdateStudyPatientModel(StudyDocumentViewModel studyDocument, StudyStatusTransition transition)
		{
			// For example, Checkout on a study already Checked_Out gives null here, and no message
			// is sent.
			StudyStatus? newStatus = ConvertTransitionToStudyStatus(transition, studyDocument);
			if (newStatus.HasValue)
			{
				// The browser finds the row by patient group plus study UID.
				var studyIdentifier = new UniqueStudyIdentifier
				{
					PatientGroup = studyDocument.Model.DocumentData.Patient.PatientGroup,
					StudyUID = (string)studyDocument.Model.DocumentData.StudyInstanceUID
				};
				// StudyStatus and the browser's StatusTypes list the same statuses in the same order.
				StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.StudyPropertyUpdated,
					new StudyPropertyUpdate(studyIdentifier, "StatusType", (BrowserStudyModel.StatusTypes)(int)newStatus.Value));
			}
		}

		/// <summary>
		/// True when ForceReview is set, or when unviewed images remain and the preference to
		/// prompt about them is on. Either way the close prompt is skipped.
		/// </summary>
		internal static bool ReviewIsRequired(StudyDocumentViewModel studyDocument)
		{
			return studyDocument.ForceReview || ((studyDocument.HasUnviewedImages == true) &&
				(Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.PromptBeforeReviewingUnviewedImages == true));
		}

		/// <summary>
		/// All four conditions must hold. The study's user is the datasource user, and
		/// AutoReviewOnClose is on. Checkout was not manually overridden, unless the study is still
		/// Checked_Out. And it is the current study, or dictation was started.
		/// </summary>
		internal static bool IsEligibleForAutoReview(StudyDocumentViewModel studyDocument, bool autoCheckoutOverridden)
		{
			return studyDocument.Model.DocumentData.CurrentUser.ID == studyDocument.Model.DocumentData.Datasource.UserID &&
				Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoReviewOnClose &&
				(!autoCheckoutOverridden || studyDocument.Model.DocumentData.StudyStatus == StudyStatus.Checked_Out) &&
				(studyDocument.IsCurrentStudy || studyDocument.StartedDictation);
		}

		/// <summary>
		/// With auto-checkout on open, a collaboration status other than Checked_Out counts as a
		/// manual change. With that preference off, this is always false.
		/// </summary>
		internal static bool CheckOutStatusHasBeenManuallyChanged(StudyDocumentViewModel studyDocument)
		{
			return Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.AutoCheckoutOnOpen &&
				studyDocument.CollaborationStatus != StudyStatus.Checked_Out;
		}

		/// <summary>
		/// Gives the local status a transition produces, or null when nothing changes locally.
		/// Reset_To_New and Checkout give null while the study is Checked_Out, and any transition
		/// not listed also gives null. Review always gives Reviewed.
		/// </summary>
		private static StudyStatus? ConvertTransitionToStudyStatus(StudyStatusTransition transition, StudyDocumentViewModel studyDocument)
		{
			StudyStatus? newStatus = null;

			switch (transition)
			{
				case StudyStatusTransition.Reset_To_New:
					if (studyDocument.Model.DocumentData.StudyStatus != StudyStatus.Checked_Out)
					{
						newStatus = StudyStatus.New;
					}
					break;
				case StudyStatusTransition.Checkout:
					if (studyDocument.Model.DocumentData.StudyStatus != StudyStatus.Checked_Out)
					{
						newStatus = StudyStatus.Checked_Out;
					}
					break;
				case StudyStatusTransition.Review:
					newStatus = StudyStatus.Reviewed;
					break;
				case StudyStatusTransition.Undo_Checkout:
					newStatus = StudyStatus.New;
					if (studyDocument.PreviousStudyStatus == StudyStatus.Reviewed)
					{
						newStatus = StudyStatus.Reviewed;
					}
					break;

			}
			return newStatus;
		}
	}
}
