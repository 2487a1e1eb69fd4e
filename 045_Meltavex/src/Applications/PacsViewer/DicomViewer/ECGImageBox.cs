/*
 * Shows an ECG waveform panel inside an image box and handles saving its edits. When a display set
 * arrives, the first image's DICOM file is wrapped and shown in a docked panel. Two permissions
 * and the study's earlier status decide whether that panel may sign and save. When the study
 * closes, changed measurements and notes are written back and audited, and the selected images are
 * marked dirty. Before a reviewed display set is swapped out, the panel is rendered to a PDF
 * report and saved on a background delegate while a modal status form waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Specialized;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Instrumentation;
using Meltavex.Pacs.AutomationHost;
using Meltavex.Shared.Messaging;
using Meltavex.Security;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;
using Meltavex.Pacs.ViewerStatistics.Mediators;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
	internal class ECGImageBox : ImageBoxControl
	{
		/// <summary>
		/// Created lazily by InitializeECGControl and null until a display set with at least one
		/// image has been shown, so every use checks it first.
		/// </summary>
		private ECGPanel _ecgControl;
		protected ManualResetEvent _cancelEvent = new ManualResetEvent(false);
		public bool _saveChanges;

		public ECGImageBox()
		{
		}

		public override SeriesViewMode ViewMode
		{
			get
			{
				return SeriesViewMode.ECG;
			}
		}

		/// <summary>
		/// Image box commands have no effect on the ECG view; the method returns at once.
		/// </summary>
		public override void PerformOperation(ref ImageBoxCommand command)
		{
			return;
		}

		/// <summary>
		/// While a note is being edited, returning false leaves the key unhandled as a command key,
		/// so it reaches the note editor instead of triggering viewer shortcuts.
		/// </summary>
		protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
		{
            //Don't eat the key if we are not done editing the note
            if ((_ecgControl != null) && (_ecgControl.EditingNotes))
            {
                return false;
            }
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Returns null in CD mode, so callers fall back to empty names and skip stamping a
		/// reviewer.
		/// </summary>
		private UserInfo GetUserFirstLastName(DataSource source)
		{
			if (!App.Instance.IsCdMode)
			{
				IUserData meltavexServiceInterface = source.GetMeltavexServiceInterface<IUserData>();
				return meltavexServiceInterface.GetUser(source.UserID);
			}
			return null;
		}

		/// <summary>
		/// Pending edits are saved only for users holding both ModifyData and Impression;
		/// SaveChanges also requires ShouldSignAndSave.
		/// </summary>
		public override void OnStudyClosing()
		{
			DataSource viewDocumentDataSource = this.DisplaySetDocument.Parent.Model.DocumentData.Datasource;
			if (viewDocumentDataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.ModifyData) && viewDocumentDataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.Impression))
			{
				SaveChanges(this.DisplaySetDocument, this.DisplaySetDocument.GetImageList());
			}
		}
		
		protected override void OnDisplaySetChanging(DisplaySetDocumentViewModel currentView)
		{
			base.OnDisplaySetChanging(currentView);
			if (currentView != null)
			{
				// The outgoing document is unhooked here and the new one hooked in
				// OnDisplaySetChanged, so only the current document can trigger panel creation.
				currentView.CollectionChanged -= OnDisplaySetDocumentCollectionChanged;
			    DataSource updatedataSource = currentView.Parent.Model.DocumentData.Datasource;
				if (updatedataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.ModifyData) &&
					updatedataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.Impression) && _ecgControl != null &&
					_ecgControl.ShouldSignAndSave && currentView.Parent.IsReviewed)
				{
					// The panel is rendered in its report print state and turned into a one-page
					// PDF on the UI thread before the background save starts.
					byte[] report = PDFHelper.ImageToPdfPage(_ecgControl.CreateGraphic(ECGPrintState.PrintReport));
					SaveReportDelegate deleg = new SaveReportDelegate(SaveReport);
					// BeginInvoke runs SaveReport on a thread-pool thread and the modal form waits
					// on its wait handle; EndInvoke afterwards rethrows any exception from the
					// save.
					IAsyncResult result = deleg.BeginInvoke(currentView.Parent.Model.DocumentData.Datasource, currentView.Parent.Model.DocumentData.ToPatientStudyInfo(), report,  null, null);
					var form = new AsyncStatusForm(this.Text, Strings.CreateAndSaveReport, result.AsyncWaitHandle);
					form.ShowDialog();
					deleg.EndInvoke(result);
				}
			}
		}

		/// <summary>
		/// Renders the panel into the Image passed as sender. The panel is detached from this box,
		/// resized to the image's size at the origin, painted, then given back its old size and
		/// re-added, so the resize happens while it has no parent.
		/// </summary>
		private void OnRequestCreateGrahpic(object sender, EventArgs e)
		{
			Size oldSize = new Size(_ecgControl.Size.Width, _ecgControl.Size.Height);
			Image returnGraphic = sender as Image;
			Graphics g = Graphics.FromImage(returnGraphic);
			g.PageUnit = GraphicsUnit.Pixel;
			this.Controls.Remove(_ecgControl);
			_ecgControl.Size = returnGraphic.Size;
			_ecgControl.Location = new Point(0, 0);
			ControlPainter.PaintControl(g, _ecgControl);
			_ecgControl.Size = oldSize;
			this.Controls.Add(_ecgControl);
		}

		
		/// <summary>
		/// With no document, a "no series" message replaces the view. Otherwise the document's
		/// events are subscribed and the panel is built now, or later by the collection-changed
		/// handler if the document has no images yet.
		/// </summary>
		protected override void OnDisplaySetChanged(DisplaySetDocumentViewModel newView)
		{
			base.OnDisplaySetChanged(newView);
			if (this.DisplaySetDocument == null)
			{
				this.CloseDisplaySetMessagePanel();
				this.OpenDisplaySetMessagePanel(Strings.NoSeriesSelected);
			}
			else
			{
				this.SubscribeToDocumentEvents(this.DisplaySetDocument);
				this.DisplaySetDocument.CollectionChanged += this.OnDisplaySetDocumentCollectionChanged;
				InitializeECGControl();
			}
		}

		/// <summary>
		/// Builds the panel once images arrive in a document that was empty when shown; once the
		/// panel exists, later changes do nothing here.
		/// </summary>
		public void OnDisplaySetDocumentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if(_ecgControl == null)
			{
				InitializeECGControl();
			}
		}

		/// <summary>
		/// Two separate steps can each set needSave: alterations are written back and audited, and
		/// a reviewed study with a known user gets that user stamped as reviewer. In CD mode the
		/// user is null, so only alterations can cause a save, and they are audited under an empty
		/// name.
		/// </summary>
		private void SaveChanges(DisplaySetDocumentViewModel displaySetDocumentViewModel, IList images)
		{
			if (_ecgControl != null && _ecgControl.ShouldSignAndSave)
			{
				UserInfo user = this.GetUserFirstLastName(displaySetDocumentViewModel.Parent.Model.DocumentData.Datasource);
				bool needSave = false;
				if (_ecgControl.AlterationDetected)
				{
					string auditItems = _ecgControl.SaveMeasurements();
                    bool notesChanged = _ecgControl.SaveNotesBack();
					AuditChanges(auditItems, notesChanged, user != null ? user.FirstName : String.Empty, user != null ? user.LastName : String.Empty);
					needSave = true;
				}

				//Review and sign the report
				if ((displaySetDocumentViewModel.Parent.IsReviewed) && (user != null))
				{
					_ecgControl.SaveReviewer(user.FirstName, user.LastName);
					needSave = true;
				}

				// Only selected images are flagged dirty; InitializeECGControl selects the first
				// image, the one the panel was built from.
				if (needSave && images != null)
				{
					foreach (ImageDocumentViewModel imageDocument in images)
					{
						if (imageDocument.IsSelected)
							imageDocument.IsDirty = true;
					}
				}
			}
		}

		/// <summary>
		/// Joins up to two parts with "; ", as in "Notes were changed; Measurements were
		/// changed:...", and logs them under the user's full name, which becomes a single space
		/// when both names are empty.
		/// </summary>
		private void AuditChanges(string auditDetails, bool notesChanged, string firstName, string lastName)
		{
			var changes = new List<string>();
			if (notesChanged)
			{
				changes.Add("Notes were changed");
			}
			if (!String.IsNullOrEmpty(auditDetails))
			{
				changes.Add(String.Format("Measurements were changed:{0}", auditDetails));
			}
			string currentChanges = string.Join("; ", changes.ToArray());
			Logging.Default.Audit("Data Modified", currentChanges, String.Format("{0} {1}", firstName, lastName));
		}

		private void InitializeECGControl()
		{
			// On an empty list nothing happens and the message panel stays; the collection-changed
			// handler tries again later.
			ImageDocumentViewModel[] images = this.DisplaySetDocument.GetImageList();
			if (images.Count() > 0)
			{
				images[0].IsSelected = true;
				UserInfo user = GetUserFirstLastName(DisplaySetDocument.Parent.Model.DocumentData.Datasource);

				IECG ecgImage;

				if (user != null)
				{
					ecgImage = new DicomWaveformWrapper(images[0].ImageView.DicomImage.Model.DicomFile, user.FirstName, user.LastName);
				}
				else
				{
					ecgImage = new DicomWaveformWrapper(images[0].ImageView.DicomImage.Model.DicomFile, String.Empty, String.Empty);
				}

				this.CloseDisplaySetMessagePanel();

				if (ecgImage != null)
				{
					DataSource updateDataSource = this.DisplaySetDocument.Parent.Model.DocumentData.Datasource;

					this._ecgControl = new ECGPanel(ecgImage);
					_ecgControl.RequestCreateGraphic += OnRequestCreateGrahpic;
					_ecgControl.IsComparison = this.DisplaySetDocument.IsMemberOfSecondStudy;
					this._ecgControl.Dock = DockStyle.Fill;
					this._ecgControl.CanSignAndSave = updateDataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.ModifyData) && updateDataSource.UserPermissions.IsAuthorized<NovaPacsPermission>(NovaPacsPermission.Impression);
					// A study already Verified before opening is shown without signing and
					// saving, even to authorised users.
					this._ecgControl.ShouldSignAndSave = _ecgControl.CanSignAndSave && !(DisplaySetDocument.Parent.PreviousStudyStatus == StudyStatus.Verified);
					this.Controls.Add(this._ecgControl);

					// Automation and first-image notifications go out only when this box and its
					// grandparent are visible, so a hidden box does not announce a visible study.
					if (this.Visible && this.Parent != null && this.Parent.Parent != null && this.Parent.Parent.Visible)
					{
						PACSViewerSingleMessageAutomationMediator.Instance.NotifyColleagues(AutomationMessages.StudyVisible, this.Parent.Parent);

						// The study reported comes from the main form's active lightbox, not from
						// this box's document.
						var document = App.Instance.MainForm.DicomViewer.ActiveWorkspace.ActiveLightbox.ActiveStudy;

						if (document != null && document.Model != null && document.Model.DocumentData != null)
							StudyEventsMediator.Instance.NotifyColleagues(StudyEventsMessages.FirstImageVisible, new BrowserStudyModel()
							{
								Accession = document.Model.DocumentData.AccessionNumber,
								StudyUID = (String)document.Model.DocumentData.StudyInstanceUID,
								Modality = document.Model.DocumentData.Modality
							});
					}
				}
			}
		}
		
		private void SaveReport(DataSource source, PatientStudyInfo patientStudyInfo, byte[] report)
		{
			source.PatientData.SaveReport(patientStudyInfo, report, ReportType.PDF);
		}

		/// <summary>
		/// Matches SaveReport's signature so the save can be started asynchronously with
		/// BeginInvoke.
		/// </summary>
		delegate void SaveReportDelegate(DataSource source, PatientStudyInfo patientStudyInfo, byte[] report);
	}
}
