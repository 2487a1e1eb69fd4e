/*
 * Turns viewer menu and shortcut actions into work on the active study, series or image box,
 * recording a feature-usage event for most actions. Each handler first checks that what it needs
 * exists (an active light box, study document, series document, image box or plug-in provider); if
 * not, it records UnavailableFeatureUsageAttempt and stops, sometimes with a message. Several
 * handlers only look up a command by name in the ICommandAggregator resolved from the
 * application's Unity service provider and run it. Priority and status changes go through the
 * study's data source or IStudyStatusController, then broadcast FilterMessages.Updated through
 * FilterMediator. The view-mode handlers toggle the active image box between one mode and Tiled.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.PacsViewer.Interfaces;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Pacs.ViewerDependencies.Interfaces;
using Microsoft.Practices.Unity;
using Meltavex.Applications.PacsViewer.Controllers.HelperClasses;
using Meltavex.Applications.PacsViewer.DicomViewer;
using StudyStatusTransition = Meltavex.PACS.Services.StudyStatusTransition;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

#endregion

namespace Meltavex.Applications.PacsViewer
{
	public static partial class CommandProcessor
	{
		/// <summary>
		/// Usage is tracked before the lookup, so it is counted even when no command runs. The
		/// command is found by exact name; if none is registered or CanExecute returns false,
		/// nothing happens and no message is shown.
		/// </summary>
		public static void StudyForm_MoveNextZoomQuadrant()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_MoveNextZoomQuadrant" );
			
			// The name must match CommandName exactly, and FirstOrDefault picks the first
			// registration if a name appears twice. Both CanExecute and Execute receive a null
			// parameter.
			var command = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<ICommandAggregator>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).Commands.FirstOrDefault( o => o.CommandName == "StudyForm_MoveNextZoomQuadrant" );
			if ( command != null )
			{
				if ( command.Command.CanExecute( null ) )
				{
					command.Command.Execute( null );
				}
			}
		}

		/// <summary>
		/// Same lookup-and-execute pattern as the next-quadrant handler, but with its own command
		/// name.
		/// </summary>
		public static void StudyForm_MovePreviousZoomQuadrant()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_MovePreviousZoomQuadrant" );
			
			var command = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<ICommandAggregator>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).Commands.FirstOrDefault( o => o.CommandName == "StudyForm_MovePreviousZoomQuadrant" );
			if ( command != null )
			{
				if ( command.Command.CanExecute( null ) )
				{
					command.Command.Execute( null );
				}
			}
		}

		/// <summary>
		/// Same lookup-and-execute pattern, using the command that advances the mammography
		/// presenter.
		/// </summary>
		public static void StudyForm_MammoPresenterNextStep()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_MammoPresenterNextStep" );
			
			var command = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<ICommandAggregator>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).Commands.FirstOrDefault( o => o.CommandName == "StudyForm_MammoPresenterNextStep" );
			if ( command != null )
			{
				if ( command.Command.CanExecute( null ) )
				{
					command.Command.Execute( null );
				}
			}
		}

		/// <summary>
		/// Same lookup-and-execute pattern, using the command that steps the mammography presenter
		/// back.
		/// </summary>
		public static void StudyForm_MammoPresenterPreviousStep()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_MammoPresenterPreviousStep" );
			
			var command = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<ICommandAggregator>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).Commands.FirstOrDefault( o => o.CommandName == "StudyForm_MammoPresenterPreviousStep" );
			if ( command != null )
			{
				if ( command.Command.CanExecute( null ) )
				{
					command.Command.Execute( null );
				}
			}
		}

		/// <summary>
		/// Works on the active series document, not on the studyForm argument, which is only used
		/// as the message box owner.
		/// </summary>
		public static void StudyForm_RemoveImage( LightBox studyForm )
		{
			var document = ActiveSeriesDocument;
			if ( document != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_RemoveImage" );
				// Usage is already tracked by this point. A series that is not an aggregate shows
				// a message and keeps all its images; only aggregate series lose their selected
				// images.
				if ( !document.IsAggregate )
				{
					MessageBox.Show( studyForm, Strings.CommandProcessor0057 );
					return;
				}

				document.RemoveImages( document.SelectedImageDocuments );
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// The usage event is recorded before the renderer check, so a refused attempt is still
		/// counted under this feature name.
		/// </summary>
		public static void StudyForm_TabarFilter( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_TabarFilter" );
			
			// The filter is only offered with the NovaGraphics renderer. Any other renderer shows
			// a message and returns without looking up the command.
			if ( RenderingProviders.ProviderType != RenderingProviders.RendererType.NovaGraphics )
			{
				MessageBox.Show( studyForm, Strings.TabarFilterMessage );
				return;
			}

			var command = Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<ICommandAggregator>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).Commands.FirstOrDefault( o => o.CommandName == "StudyForm_TabarFilter" );
			if ( command != null )
			{
				if ( command.Command.CanExecute( null ) )
				{
					command.Command.Execute( null );
				}
			}
		}

		/// <summary>
		/// The form, its active study and a current cardio provider must all be present. If any is
		/// null, only the unavailable-usage event is recorded.
		/// </summary>
		public static void StudyForm_LaunchCardio( LightBox studyForm )
		{
			if ( studyForm != null && studyForm.ActiveStudy != null && CardioProviders.Current != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_LaunchCardio" );
				var studyDocument = studyForm.ActiveStudy;
				// The study parameter dictionary is built with the flag set to true, as in the
				// mammo launch. EchocardiogramMeasurements runs on the form with the same provider
				// before LaunchCardio gets the study's data source.
				var parameters = DicomViewer.DicomViewer.CreateStudyParameterDict( studyDocument, true );
				studyForm.EchocardiogramMeasurements( CardioProviders.Current );
				CardioProviders.LaunchCardio( studyDocument.Model.DocumentData.Datasource, parameters, studyForm.ActiveStudy );
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Uses the same three-part guard as the cardio launch, but hands the parameters and the
		/// active study to MammoProviders.Current in a single Launch call.
		/// </summary>
		internal static void StudyForm_LaunchMammo( LightBox studyForm )
		{
			if ( studyForm != null && studyForm.ActiveStudy != null && MammoProviders.Current != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_LaunchMammo" );
				MammoProviders.Current.Launch( DicomViewer.DicomViewer.CreateStudyParameterDict( studyForm.ActiveStudy, true ), studyForm.ActiveStudy );
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// The checks run in order. If there is no main form or study browser, the method returns
		/// quietly after tracking. If there is no active study, it also shows a message. The
		/// per-level wrappers track under their own names and pass trackUsage false, so each click
		/// records one event.
		/// </summary>
		public static void StudyForm_ChangePriority( StudyPriority priority, LightBox studyForm, bool trackUsage )
		{
			if ( App.Instance.MainForm == null || App.Instance.MainForm.StudyBrowser == null )
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				return;
			}

			if ( studyForm == null || studyForm.ActiveStudy == null )
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				App.Instance.ShowMessage( Strings.CommandProcessor0002 );
				return;
			}

			if ( trackUsage )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_ChangePriority" );
			}

			try
			{
				// The priority update is keyed by study instance UID, accession number, and a
				// PatientIdentifier built from the patient ID and patient group.
				studyForm.ActiveStudy.Model.DocumentData.Datasource.PatientData.UpdateStudyPriority( studyForm.ActiveStudy.Model.DocumentData.StudyInstanceUID, studyForm.ActiveStudy.Model.DocumentData.AccessionNumber, new PatientIdentifier { PatientID = studyForm.ActiveStudy.Model.DocumentData.Patient.ID, PatientGroup = studyForm.ActiveStudy.Model.DocumentData.Patient.PatientGroup }, priority );
			}
			catch ( Exception exception )
			{
				// A failed update is shown as an error with the patient ID and the model's
				// context. The exception does not propagate to the caller.
				App.Instance.ShowError( studyForm.ActiveStudy.Model.DocumentData.Datasource, String.Format( Strings.UnableToChangeStudyPriorityForPatient, studyForm.ActiveStudy.Model.DocumentData.Patient.ID ), studyForm.ActiveStudy.Model.GetContext(), exception, MessageBoxButtons.OK );
			}

			// This sits after the try/catch, so filter listeners are notified even when the
			// priority update failed.
			FilterMediator.Instance.NotifyColleagues( FilterMessages.Updated, null );
		}

		/// <summary>
		/// Each priority wrapper tracks its own feature name and then delegates with trackUsage
		/// false. For example, Stat records StudyForm_PriorityStat and never
		/// StudyForm_ChangePriority.
		/// </summary>
		public static void StudyForm_PriorityRoutine( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_PriorityRoutine" );
			
			StudyForm_ChangePriority( StudyPriority.Routine, studyForm, false );
		}

		public static void StudyForm_PriorityStat( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_PriorityStat" );
			
			StudyForm_ChangePriority( StudyPriority.Stat, studyForm, false );
		}

		public static void StudyForm_PriorityHigh( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_PriorityHigh" );
			
			StudyForm_ChangePriority( StudyPriority.High, studyForm, false );
		}

		public static void StudyForm_PriorityMedium( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_PriorityMedium" );
			
			StudyForm_ChangePriority( StudyPriority.Medium, studyForm, false );
		}

		public static void StudyForm_PriorityLow( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_PriorityLow" );
			
			StudyForm_ChangePriority( StudyPriority.Low, studyForm, false );
		}

		/// <summary>
		/// Checks out ActiveStudyDocument directly through the resolved status controller, with no
		/// main-form or null-study guard like the one in StudyForm_ChangeStatus.
		/// </summary>
		public static void StudyForm_Checkout()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_Checkout" );
			
			Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).ChangeStudyStatus( ActiveStudyDocument, StudyStatusTransition.Checkout, true );
			// Notifies filter listeners with a null payload after the transition, as the other
			// status handlers do.
			FilterMediator.Instance.NotifyColleagues( FilterMessages.Updated, null );
		}

		/// <summary>
		/// Mirrors checkout, applying the Undo_Checkout transition to the active study document.
		/// </summary>
		public static void StudyForm_UndoCheckout()
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_UndoCheckout" );
			
			Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).ChangeStudyStatus( ActiveStudyDocument, StudyStatusTransition.Undo_Checkout, true );
			FilterMediator.Instance.NotifyColleagues( FilterMessages.Updated, null );
		}

		/// <summary>
		/// The browser variant works on the studies passed in, not on a light box, and passes false
		/// so only this feature name is recorded.
		/// </summary>
		public static void StudyBrowser_StudyVerified( Meltavex.Pacs.PacsViewer.StudyBrowser.PatientStudyItem[] selectedStudies )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyBrowser_StudyVerified" );
			StudyBrowser_ChangeStatus( StudyStatusTransition.Verify, false, selectedStudies );
		}

		/// <summary>
		/// Tracks under its own name, then delegates the Verify transition with trackUsage false to
		/// avoid a second event.
		/// </summary>
		public static void StudyForm_StudyVerified( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_StudyVerified" );
			
			StudyForm_ChangeStatus( StudyStatusTransition.Verify, studyForm, false );
		}

		/// <summary>
		/// Uses the same guard order and tracking flag as StudyForm_ChangePriority, but applies the
		/// transition to the form's active study instead of ActiveStudyDocument.
		/// </summary>
		public static void StudyForm_ChangeStatus( StudyStatusTransition transition, LightBox studyForm, bool trackUsage )
		{
			if ( App.Instance.MainForm == null || App.Instance.MainForm.StudyBrowser == null )
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				return;
			}

			if ( studyForm == null || studyForm.ActiveStudy == null )
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				App.Instance.ShowMessage( Strings.CommandProcessor0002 );
				return;
			}

			if ( trackUsage )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_ChangeStatus" );
			}

			Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).ChangeStudyStatus( studyForm.ActiveStudy, transition, true );
			FilterMediator.Instance.NotifyColleagues( FilterMessages.Updated, null );
		}

		/// <summary>
		/// With no active study document, the method records an unavailable attempt, shows a
		/// message and returns before tracking the review itself.
		/// </summary>
		public static void StudyForm_Reviewed()
		{
			var document = ActiveStudyDocument;
			if ( document == null )
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				App.Instance.ShowMessage( Strings.CommandProcessor0029 );
				return;
			}

			Meltavex.Pacs.PacsViewer.App.Instance.AnalysisService.TrackFeature( "StudyForm_Reviewed" );
			// A fresh diagnostics object collects the controller's results during ReviewStudy. It
			// is then reported against the same document, so it must be passed in before
			// ReportStatusChangeResults is called.
			var statusChangeDiagnostics = new StatusChangeDiagnostics();
			Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).ReviewStudy( document, statusChangeDiagnostics );
			statusChangeDiagnostics.ReportStatusChangeResults( document );
		}

		/// <summary>
		/// Resets ActiveStudyDocument to new through Reset_To_New. The target comes from the active
		/// document rather than the studyForm argument.
		/// </summary>
		public static void StudyForm_ResetStatus( LightBox studyForm )
		{
			App.Instance.AnalysisService.TrackFeature( "StudyForm_ResetStatus" );
			
			Microsoft.Practices.Unity.UnityContainerExtensions.Resolve<Meltavex.Pacs.PacsViewer.Interfaces.IStudyStatusController>( Meltavex.Pacs.PacsViewer.App.Instance.ServiceProvider ).ChangeStudyStatus( ActiveStudyDocument, StudyStatusTransition.Reset_To_New, true );
			FilterMediator.Instance.NotifyColleagues( FilterMessages.Updated, null );
		}

		/// <summary>
		/// Each guard failure is thrown as an ApplicationException and caught by this method's own
		/// catch, so the user sees it in an ErrorBox. The order is: missing document or data
		/// source, study not yet reviewed, then missing PeerReview permission. Only the first two
		/// are tracked as unavailable attempts.
		/// </summary>
		public static void StudyForm_PeerReview( LightBox studyForm )
		{
			StudyDocumentViewModel studyDocument = ActiveStudyDocument;
			try
			{
				if ( studyDocument == null || studyDocument.Model.DocumentData.Datasource == null )
				{
					App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
					throw new ApplicationException( Strings.CommandProcessor0030 );
				}

				if ( !studyDocument.IsReviewed )
				{
					App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
					throw new ApplicationException( Strings.CommandProcessor0031 );
				}

				if ( !studyDocument.Model.DocumentData.Datasource.UserPermissions.IsAuthorized( NovaPacsPermission.PeerReview ) )
				{
					throw new ApplicationException( string.Format( Strings.YouDoNotHavePermissionToReviewStudies, studyDocument.Model.DocumentData.Datasource.SourceName ) );
				}

				App.Instance.AnalysisService.TrackFeature( "StudyForm_PeerReview" );
				var datasource = studyDocument.Model.DocumentData.Datasource;
				// The dialog is filled from the study and patient fields of the active study
				// document's model.
				var form = new PeerReviewForm(
					datasource,
					studyDocument.Model.DocumentData.StudyID,
					studyDocument.Model.InstanceUID,
					studyDocument.Model.DocumentData.AccessionNumber,
					studyDocument.Model.DocumentData.Patient.ID,
					studyDocument.Model.DocumentData.Patient.LastName,
					studyDocument.Model.DocumentData.Patient.FirstName,
					studyDocument.Model.DocumentData.Patient.DateOfBirth,
					studyDocument.Model.DocumentData.StudyDescription,
					studyDocument.Model.DocumentData.Modality,
					studyDocument.Model.DocumentData.Patient.PatientGroup
					);
				// The dialog is owned by ActiveLightBox. Only OK inserts a PeerReview holding the
				// study UID, the chosen position and the comment; any other result discards the
				// input.
				if ( DialogResult.OK == form.ShowDialog( ActiveLightBox ) )
				{
					datasource.PatientData.InsertPeerReview( new PeerReview
					{
						StudyUID = studyDocument.Model.InstanceUID,
						Position = form.SelectedPosition,
						Comment = form.Comment
					} );
				}
			}
			catch ( Exception ex )
			{
				// The catch also covers errors from the dialog or from InsertPeerReview, and uses
				// studyForm's title as the caption.
				ErrorBox.Show( studyForm, Strings.CommandProcessor0058, ex, studyForm.Text );
			}
		}

		public static void StudyForm_UtilizationReview()
		{
			try
			{
				// Authorize throws when the permission is missing. The failure is recorded as
				// unauthorized and rethrown with its original stack, so the caller handles it and
				// nothing below runs.
				App.Instance.Authorize( NovaPacsPermission.StudyUtilizationReview );
			}
			catch ( Exception )
			{
				Meltavex.Pacs.PacsViewer.App.Instance.AnalysisService.TrackFeature( UnauthorizedFeatureUsageAttempt );
				throw;
			}

			// A missing document or data source shows a message instead of throwing. Otherwise the
			// study and patient fields are passed to UtilizationReview with ActiveLightBox as the
			// owner.
			var studyDocument = ActiveStudyDocument;
			if ( studyDocument == null || studyDocument.Model.DocumentData.Datasource == null )
			{
				Meltavex.Pacs.PacsViewer.App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
				App.Instance.ShowMessage( Strings.CommandProcessor0007 );
			}
			else
			{
				Meltavex.Pacs.PacsViewer.App.Instance.AnalysisService.TrackFeature( "StudyForm_UtilizationReview" );
				UtilizationReview( ActiveLightBox, studyDocument.Model.DocumentData.Datasource, 
					studyDocument.Model.DocumentData.StudyID, 
					studyDocument.Model.InstanceUID, 
					studyDocument.Model.DocumentData.AccessionNumber, 
					studyDocument.Model.DocumentData.Patient.ID, 
					studyDocument.Model.DocumentData.Patient.LastName, 
					studyDocument.Model.DocumentData.Patient.FirstName, 
					studyDocument.Model.DocumentData.Patient.DateOfBirth, 
					studyDocument.Model.DocumentData.StudyDescription, 
					studyDocument.Model.DocumentData.Modality, 
					studyDocument.Model.DocumentData.Patient.PatientGroup 
				);
			}
		}

		/// <summary>
		/// Selects every image of the active series document; the studyForm argument is not
		/// consulted.
		/// </summary>
		public static void StudyForm_SelectAllImages( LightBox studyForm )
		{
			var document = ActiveSeriesDocument;
			
			if ( document != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_SelectAllImages" );
				document.SelectAllImages();
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Acts on ActiveLightBox and ActiveImageBox rather than the lightBox argument, closing the
		/// series shown in the active image box's display set.
		/// </summary>
		public static void StudyForm_SeriesClose( LightBox lightBox )
		{
			LightBox studyForm = ActiveLightBox;
			
			if ( ActiveImageBox != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_SeriesClose" );
				studyForm.CloseActiveStudySeries( ActiveImageBox.DisplaySetDocument );
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Switches the active light box's current image box to Tiled, tracked only when a light
		/// box is active.
		/// </summary>
		internal static void StudyForm_Tiled()
		{
			if ( ActiveLightBox != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_Tiled" );
				ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Tiled );
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Toggles Cine. If the active image box is already in Cine it goes back to Tiled; any
		/// other mode, or no active image box, results in a request for Cine.
		/// </summary>
		public static void StudyForm_Cine()
		{
			if ( ActiveLightBox != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_Cine" );
				if ( ActiveLightBox.ActiveImageBox != null && ActiveLightBox.ActiveImageBox.ViewMode == Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Cine )
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Tiled );
				}
				else
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Cine );
				}
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Needs both an active study document and an active series document before opening the 3D
		/// viewer.
		/// </summary>
		public static void StudyForm_3D()
		{
			var document = ActiveStudyDocument;
			var seriesDocument = ActiveSeriesDocument;
			
			if ( document != null && seriesDocument != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_3D" );
				var imageList = seriesDocument.SelectedImageDocuments;
				// With fewer than two selected images (zero or one), the list is cleared and
				// refilled with the whole series. For example, one selected image in a 40-image
				// series becomes all 40. If GetImageList returns null, the list stays empty.
				if ( imageList.Count < 2 )
				{
					imageList.Clear();
					ImageDocumentViewModel[] imageDocumentList = seriesDocument.GetImageList();
					if ( imageDocumentList != null )
					{
						foreach ( ImageDocumentViewModel document2 in imageDocumentList )
						{
							imageList.Add( document2 );
						}
					}
				}

				// Every image in the list is retrieved before the 3D viewer is shown for the
				// series.
				foreach ( ImageDocumentViewModel document3 in imageList )
				{
					document3.Retrieve();
				}

				try
				{
					Meltavex.Applications.PacsViewer.AdvancedImaging.Viewer3DProviders.Show( seriesDocument );
				}
				catch ( Exception exception )
				{
					// The error uses the parent study's data source when the series has a parent,
					// and null otherwise.
					App.Instance.ShowError( seriesDocument.Parent == null ? null : seriesDocument.Parent.Model.DocumentData.Datasource, Strings.R_CommandProcessor0077, seriesDocument == null ? null : seriesDocument.GetContext(), exception );
				}
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Toggles MPR the same way as Cine: MPR returns to Tiled, and any other state requests
		/// MPR.
		/// </summary>
		public static void StudyForm_MPR()
		{
			if ( ActiveLightBox != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_MPR" );
				if ( ActiveLightBox.ActiveImageBox != null && ActiveLightBox.ActiveImageBox.ViewMode == Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.MPR )
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Tiled );
				}
				else
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.MPR );
				}
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// Toggles image fusion the same way as Cine: ImageFusion returns to Tiled, and any other
		/// state requests ImageFusion.
		/// </summary>
		public static void StudyForm_ImageFusion()
		{
			if ( ActiveLightBox != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_ImageFusion" );
				if ( ActiveLightBox.ActiveImageBox != null && ActiveLightBox.ActiveImageBox.ViewMode == Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.ImageFusion )
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.Tiled );
				}
				else
				{
					ActiveLightBox.ChangeActiveImageBoxViewMode( Meltavex.Applications.PacsViewer.DicomViewer.SeriesViewMode.ImageFusion );
				}
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}

		/// <summary>
		/// The flag lives on the parent of the active image document. Without an active image the
		/// action is unavailable, even if a series document is active.
		/// </summary>
		public static void StudyForm_AdjustAll( LightBox studyForm )
		{
			var imageDocument = ActiveImageDocument;
			var series = imageDocument != null ? imageDocument.Parent : null;
			var seriesDocument = ActiveSeriesDocument;

			if ( series != null )
			{
				App.Instance.AnalysisService.TrackFeature( "StudyForm_AdjustAll" );
				// The parent's ApplyToAll is inverted and then copied to the active series
				// document so both agree. For example, false becomes true on both.
				series.ApplyToAll = !series.ApplyToAll;
				if ( seriesDocument != null )
				{
					seriesDocument.ApplyToAll = series.ApplyToAll;
				}
			}
			else
			{
				App.Instance.AnalysisService.TrackFeature( UnavailableFeatureUsageAttempt );
			}
		}
	}
}
