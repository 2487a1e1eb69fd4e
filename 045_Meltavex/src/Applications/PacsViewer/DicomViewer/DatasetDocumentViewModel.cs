/*
 * Keeps one DICOM dataset of a series as a document: it loads the file bytes, parses them and
 * chooses how the dataset is drawn. ReadIntoMemory puts the raw bytes in Buffer, taken from the
 * cache or from the study's datasource. Parse then copies the parsed metadata and dataset into the
 * existing DicomFile, clears Buffer, runs InitDataset and marks the document Loaded. InitDataset
 * runs only once and picks a renderer from the SOP class. Presentation-state datasets are added to
 * the shared presentation state manager, and a change there marks the document dirty. SaveData
 * then saves it after a yes/no prompt whose answer is shared through the study document,
 * Parent.Parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Instrumentation;
using Meltavex.Libraries.DicomControls;
using static Meltavex.Libraries.DicomFileSystem;
using Meltavex.PACS.Data;
using Meltavex.PACS.Data.Interfaces;
using Meltavex.PACS.Services;
using Meltavex.Pacs.Documents;
using Meltavex.Pacs.Documents.Models;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Studies;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.Applications.PacsViewer.DicomViewer.Interfaces;

namespace Meltavex.Applications.PacsViewer.DicomViewer
{
	/// <summary>
	/// Interaction logic for DatasetDocumentViewModel.
	/// </summary>
	public class DatasetDocumentViewModel : DicomFileDocument, ILoadDatasetDocument, INotifyPropertyChanged
	{
		/// <summary>
		/// Renderer that draws nothing. It is the starting value and the choice for every SOP class
		/// without its own renderer, so Draw can always hand off without a null check.
		/// </summary>
		private class GenericDatasetRenderer : IDatasetRenderer
		{
			public GenericDatasetRenderer()
			{
			}

			public void Draw(
				IGraphicsRenderer g,
				Rectangle clientRect, Rectangle destRect, Rectangle imageRect,
				List<string> datasetUIDs,
				int frame,
				FindingPartType partToDisplay)
			{
				// do nothing....
			}

			public void Dispose()
			{

			}
		}

		private IDatasetRenderer _datasetRenderer = new GenericDatasetRenderer();
		/// <summary>
		/// Set once InitDataset has built a renderer so a later Loaded notification does not build
		/// another one; Dispose clears it.
		/// </summary>
		private bool _datasetRendererInitialized = false;
		private int _lastControlID = -1;

		public DatasetDocumentViewModel(DatasetSeriesDocumentViewModel series, DatasetsSeriesInfo row)
			: this(series, row, false)
		{
		}

        /// <summary>
        /// Builds the document from a series row without parsing any dataset, so the renderer stays
        /// the no-op one until Parse runs or State becomes Loaded. With cached set, ReadIntoMemory
        /// tries the cache datasource first.
        /// </summary>
        public DatasetDocumentViewModel(DatasetSeriesDocumentViewModel series, DatasetsSeriesInfo row, bool cached)
			: base(new DicomFileDocumentData(row, series.Parent.Model.DocumentData.Datasource))
		{
			base.Parent = series as SeriesDocument;
			this.Parent = series;

            this._cached = cached;
		}

		/// <summary>
		/// Wraps a dataset that is already loaded. The managers are assigned before InitDataset so
		/// a presentation-state dataset has a manager to join, and any failure is rethrown wrapped
		/// with the ImageDocument0002 message.
		/// </summary>
		public DatasetDocumentViewModel(DatasetSeriesDocumentViewModel series, Meltavex.Libraries.Dicom.DicomFile dataset)
			: base(dataset.MyDicomFile)
		{
			base.Parent = series as SeriesDocument;
			this.Parent = series;
			this.DocumentData.Datasource = series.Parent.Model.DocumentData.Datasource;
			// The setter adds this DicomFile to the manager, so the later add in
			// CreateDatasetRenderer finds it already there and skips it.
			this.PresentationStateManager = series.PresentationStateManager;
			this.AnnotationManager = series.AnnotationManager;

			try
			{
				this.InitDataset();
			}
			catch (Exception ex)
			{
				throw new System.ApplicationException(Strings.ImageDocument0002, ex);
			}
		}

		/// <summary>
		/// Same steps as the other dataset constructor, for the Common.DicomData file type.
		/// </summary>
		public DatasetDocumentViewModel(DatasetSeriesDocumentViewModel series, Meltavex.Common.DicomData.DicomFile df)
			: base(df)
		{
			base.Parent = series as SeriesDocument;
			this.Parent = series;
			this.DocumentData.Datasource = series.Parent.Model.DocumentData.Datasource;
			this.PresentationStateManager = series.PresentationStateManager;
			this.AnnotationManager = series.AnnotationManager;

			try
			{
				this.InitDataset();
			}
			catch (Exception e)
			{
			    throw new ApplicationException(Strings.ImageDocument0002, e);
			}
		}

		public int LastControlID
		{
			get
			{
				return this._lastControlID;
			}

			set
			{
				if (value != this._lastControlID)
				{
					this._lastControlID = value;
					this.OnPropertyChanged("LastControlID");
				}
			}
		}

		/// <summary>
		/// Visible is a reference count: each true adds one, each false takes one away down to a
		/// floor of zero, and it reads true while the count is above zero. Example: two viewers set
		/// true, giving 2, then one sets false, giving 1, so it stays visible and no change is
		/// raised.
		/// </summary>
		public bool Visible
		{
			get
			{
				return this._visibleRefCount > 0;
			}

			set
			{
				bool currentValue = this.Visible;
				if (value)
				{
					Interlocked.Increment(ref this._visibleRefCount);
				}
				else
				{
					Interlocked.Decrement(ref this._visibleRefCount);
					if (this._visibleRefCount < 0)
					{
						this._visibleRefCount = 0;
					}
				}

				// Raises the change only when the count crosses between zero and a positive value.
				if (this.Visible != currentValue)
				{
					this.OnPropertyChanged("Visible");
				}
			}
		}

        /// <summary>
        /// Holds the raw file bytes between ReadIntoMemory and Parse; the finally block in Parse
        /// sets it back to null.
        /// </summary>
        public byte[] _buffer;

        private bool _cached;
        private long _visibleRefCount;

		public byte[] Buffer
		{
			get
			{
				return this._buffer;
			}

			set
			{
				this._buffer = value;
			}
		}

        private DatasetSeriesDocumentViewModel _parent;
		public DatasetSeriesDocumentViewModel Parent
		{
			get
			{
				return this._parent;
			}

			set
			{
				this._parent = value;
			}
		}

		private IPresentationStateManager _presentationStateManager;
		public IPresentationStateManager PresentationStateManager
		{
			get
			{
				return this._presentationStateManager;
			}

			// Before the swap, the dirty handler is removed from the old manager, but the dataset
			// itself is not taken out of that manager. A null new value adds nothing, because the
			// add helper checks for a null manager.
			set
			{
				if (this._presentationStateManager != null)
				{
					this.RemoveDatasetFromPresentationStateManager(this.DicomFile);
				}

				this._presentationStateManager = value;
				this.AddDatasetToPresentationStateManager(this.DicomFile);
			}
		}

		public IAnnotationManager AnnotationManager { get; set; }

		public override void CancelLoading()
		{

		}

		/// <summary>
		/// Returns early when nothing is dirty or the user lacks the StampImage permission. The
		/// prompt is shown once per study document and its answer is reused for every dataset in
		/// it. When it is first shown, a HasKeyImages update is broadcast for the study whatever
		/// the answer, provided the patient chain is not null.
		/// </summary>
		protected override void SaveData()
		{
			AutomationHelper.SendMessage(string.Format("DataSetDocumentViewModel:  In SaveData Is Dirty = {0}", this.IsDirty));
			if (!this.IsDirty)
			{
				return;
			}

			AutomationHelper.SendMessage("Checking permission to save annotations");
			if (!App.Instance.IsAuthorized(NovaPacsPermission.StampImage))
			{
				return;
			}

			AutomationHelper.SendMessage("User has permission to save annotations");

			bool saveConfirmed;
			if (!this.Parent.Parent.SavePromptShown && !this.Parent.Parent.SavePromptShown)
			{
				this.Parent.Parent.SavePromptAnswer = DialogResult.Yes == App.Instance.ShowMessage(Strings.ImageDocument0003,
						MessageBoxButtons.YesNo,
						 MessageBoxIcon.Question);
				this.Parent.Parent.SavePromptShown = true;

				if (this._parent != null &&
					this._parent.Parent != null &&
					this._parent.Parent.Model != null &&
					this._parent.Parent.Model.DocumentData != null &&
					this._parent.Parent.Model.DocumentData.Patient != null)
				{
					var key = new UniqueStudyIdentifier
					{
						PatientGroup = this._parent.Parent.Model.DocumentData.Patient.PatientGroup,
						StudyUID = this._parent.Parent.Model.DocumentData.StudyInstanceUID
					};
					StudyBrowserIncomingMediator.Instance.NotifyColleagues(
						StudyBrowserIncomingMessages.BroadcastStudyPropertyUpdate,
						new StudyPropertyUpdate(key, "HasKeyImages", true), true);
				}
			}

			saveConfirmed = this.Parent.Parent.SavePromptAnswer;
			AutomationHelper.SendMessage(String.Format("In SaveData - SavePromptAnswer = {0}", saveConfirmed));

			// Saves only when confirmed and with no load error. With a datasource, the file goes
			// through SaveDicomFile keyed by patient group, patient ID, study, modality, series
			// and instance number; without one, DicomFile.Save writes it directly.
			if (saveConfirmed && this.LoadException == null)
			{
				if (this.Parent.Parent.Model.DocumentData.Datasource != null)
				{
					this.Parent.Parent.Model.DocumentData.Datasource.PatientData.SaveDicomFile(Parent.Parent.Model.DocumentData.Patient.PatientGroup, this.Parent.Parent.Model.DocumentData.Patient.ID, Parent.Parent.Model.DocumentData.StudyInstanceUID, this.Parent.DocumentData.Modality, this.Parent.InstanceUID, this.DocumentData.InstanceNumber, this.DicomFile);
					AutomationHelper.SendMessage("Saving annotation to upload folder");
				}
				else
				{
					this.DicomFile.Save();
					AutomationHelper.SendMessage("Nothing saved to upload folder");
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			this.CancelLoading();
			if (disposing)
			{
				// Disposes the renderer and clears the flag, so a later InitDataset would build a
				// new renderer.
				if (this._datasetRenderer != null)
				{
					this._datasetRenderer.Dispose();
					this._datasetRendererInitialized = false;
				}
			}

			base.Dispose(disposing);
		}

		public void Cancel()
		{
			this.CancelLoading();
		}

		/// <summary>
		/// Hands off to the current renderer, which is the no-op one until InitDataset has built
		/// another.
		/// </summary>
		public void Draw(
			IGraphicsRenderer g,
			Rectangle clientRect, Rectangle destRect, Rectangle imageRect,
			List<string> datasetUIDs,
			int frame,
			FindingPartType partToDisplay)
		{
			this._datasetRenderer.Draw(
				g,
				clientRect, destRect, imageRect,
				datasetUIDs,
				frame,
				partToDisplay);
		}

		/// <summary>
		/// Sets Loading, then reads from the cache only if the document was built as cached and the
		/// cache is not Unavailable; otherwise it reads from the study's datasource. Errors are
		/// logged and swallowed, except NotImplementedException, which is rethrown. This method
		/// does not change State on failure.
		/// </summary>
		public void ReadIntoMemory()
		{
			this.State = DocumentState.Loading;

			try
			{
				string modality = this.Parent.DocumentData.Modality;
				string seriesUid = this.Parent.InstanceUID;
				IClientPatientData dataSource = this._cached && App.Instance.DataSources.CacheDataSource.Status != DataSourceStatus.Unavailable ? App.Instance.DataSources.CacheDataSource.PatientData : this.Parent.Parent.Model.DocumentData.Datasource.PatientData;
                bool dicomFile;
				this.Buffer =
					dataSource.ReadImageFile(new DicomDatasetIdentifier
					{
						PatientGroup = this.Parent.Parent.Model.DocumentData.Patient.PatientGroup,
						PatientID = this.Parent.Parent.Model.DocumentData.Patient.ID,
						StudyUID = this.Parent.Parent.Model.InstanceUID,
						SeriesModality = modality,
						SeriesUID = seriesUid,
						ImageNum = this.DocumentData.InstanceNumber,
						InstanceUID = this.DocumentData.SOPInstanceUID
                    }, out dicomFile);
            }
            catch (Exception ex)
            {
                this.Parent.Parent.Model.DocumentData.Datasource.Logging.Error(Strings.ImageDocument0008, ex, this.GetContext());
                if (ex is NotImplementedException)
                {
                    throw;
                }
            }
		}

		/// <summary>
		/// Must follow ReadIntoMemory; with a null Buffer the stream throws inside the try and the
		/// error is only logged. The existing DicomFile keeps its identity and receives cloned
		/// contents, then InitDataset runs and State becomes Loaded.
		/// </summary>
		public bool Parse()
		{
			try
			{
				// Read-only stream over the whole buffer, with its buffer made publicly visible.
				using (var ms = new MemoryStream(this.Buffer, 0, this.Buffer.Length, false, true))
				{
					var dicomFile = DicomFile.FromStream(ms);
					// HACK: Destroying DicomFile is because of freezables. if we pass in DocCtl DicomFile then
					// bad things happen.
					((IODLegacy)this.DicomFile.MetaData).BaseElementList = ((IODLegacy)dicomFile.MetaData).BaseElementList.Clone();
					this.DicomFile.DataSet = dicomFile.DataSet.Clone();
					// END HACK
				}

				this.InitDataset();
				this.State = DocumentState.Loaded;
			}
			catch (Exception ex)
			{
				this.Parent.Parent.Model.DocumentData.Datasource.Logging.Error(Strings.R_DatasetDocument0002, ex);
			}
			finally
			{
				this.Buffer = null;
			}

			return false;
		}

		/// <summary>
		/// Does nothing unless both the series and its study document are present. It then asks the
		/// datasource to fetch this instance at this document's FileVersion.
		/// </summary>
		public void Retrieve()
		{
            var ds = this.Parent;
            var sd = ds != null ? ds.Parent : null;

            if (sd == null || ds == null)
            {
                return;
            }

            sd.Model.DocumentData.Datasource.PatientData.RetrieveDicomFile(new DicomDatasetIdentifier
            {
                PatientGroup = sd.Model.DocumentData.Patient.PatientGroup,
                PatientID = sd.Model.DocumentData.Patient.ID,
                StudyUID = sd.Model.InstanceUID,
                SeriesModality = ds.DocumentData.Modality,
                SeriesUID = ds.InstanceUID,
                ImageNum = this.DocumentData.InstanceNumber,
                InstanceUID = this.DocumentData.SOPInstanceUID
            }, this.DocumentData.FileVersion);

            // Only an empty CachedFilePath is filled: the cache folder name is built from patient
            // group, patient ID and study UID, and the file name from modality, series UID and
            // instance number.
            if (string.IsNullOrEmpty(this.CachedFilePath))
            {
                var folderName = Libraries.DicomFileSystem.Instance.CreateCacheFolderName(
                    sd.Model.DocumentData.Patient.PatientGroup,
                    sd.Model.DocumentData.Patient.ID,
                    sd.Model.InstanceUID);
                var fileName = Libraries.DicomFileSystem.Instance.CreateFileName(
                    ds.DocumentData.Modality,
                    ds.InstanceUID,
                    this.DocumentData.InstanceNumber);
                var path = Path.Combine(folderName, fileName);
                this.CachedFilePath = path;
            }
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			// Builds the renderer before listeners hear that State became Loaded; the flag makes
			// repeat calls do nothing.
			if (propertyName == "State" && this.State == DocumentState.Loaded)
			{
				this.InitDataset();
			}

			base.OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Hooked only for presentation states whose content label matches MeltavexPRContentLabel;
		/// any change in the manager then marks this document dirty, so SaveData will act.
		/// </summary>
		private void OnPresentationStateUpdated(object sender, EventArgs e)
		{
			AutomationHelper.SendMessage("Setting Presentation State to Dirty");
			this.IsDirty = true;
		}

		private void InitDataset()
		{
			if (this._datasetRendererInitialized)
			{
				return;
			}

			// The flag stays false here, so a later call can try again once DataSet is set.
			if (this.DicomFile.DataSet == null)
			{
				string db = "An attempt to create DatasetRenderer occurred but the DicomFile DataSet was null";
				Logging.Default.Verbose(db);
				return;
			}

			this._datasetRenderer = this.CreateDatasetRenderer(this.DicomFile);
			this._datasetRendererInitialized = true;
		}

		/// <summary>
		/// The SOP class comes from this document's own IOD, not from the dataset argument. A
		/// Mammography CAD SR whose template identifier contains "4000" gets MammoCADSRRenderer,
		/// logging to the study datasource, or to Logging.Default if any link is null. Presentation
		/// states are added to the manager. Every other case gets the no-op renderer.
		/// </summary>
		private IDatasetRenderer CreateDatasetRenderer(DicomFile dataset)
		{
			IDatasetRenderer renderer = null;
			var iod = this.GetIOD<SOPCommonModuleIOD>();
			if (iod.SOPClassUID == WellKnownASNs.MammographyCADStructuredReport)
			{
				var cadIod = new MammographyCADSRIOD(dataset.DataSet);
				if (cadIod.SRDocumentContentModule.DocumentContentMacro.ContainerMacro.ContentTemplateSequence.TemplateIdentifier.Contains("4000"))
				{
					Logging log = this.Parent != null && this.Parent.Parent != null && this.Parent.Parent.Model != null && this.Parent.Parent.Model.DocumentData != null && this.Parent.Parent.Model.DocumentData.Datasource != null ? this.Parent.Parent.Model.DocumentData.Datasource.Logging : Logging.Default;
					renderer = new MammoCADSRRenderer(cadIod, log);
				}
				else
				{
					renderer = new GenericDatasetRenderer();
				}
			}
			else if (iod.SOPClassUID == WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage ||
						 iod.SOPClassUID == WellKnownASNs.ColorSoftcopyPresentationStateStorage ||
						 iod.SOPClassUID == WellKnownASNs.PseudoColorSoftcopyPresentationStateStorage)
			{
				this.AddDatasetToPresentationStateManager(dataset);
				renderer = new GenericDatasetRenderer();
			}
			else
			{
				renderer = new GenericDatasetRenderer();
			}

			return renderer;
		}

		/// <summary>
		/// Adds only when both manager and dataset are non-null and the dataset is not yet in the
		/// manager, so repeated calls add nothing more.
		/// </summary>
		private void AddDatasetToPresentationStateManager(DicomFile dataset)
		{
			if (this.PresentationStateManager != null && dataset != null)
			{
				if (!this.PresentationStateManager.ContainsPresentationState(dataset))
				{
					this.PresentationStateManager.AddPresentationState(dataset);

					PresentationStateModuleIOD iod = new PresentationStateModuleIOD(dataset.DataSet);
					if (iod.ContentLabel == this.PresentationStateManager.MeltavexPRContentLabel)
					{
						this.PresentationStateManager.PresentationStateChanged += this.OnPresentationStateUpdated;
					}
				}
			}
		}

		/// <summary>
		/// Removes only the dirty handler; the dataset itself stays in the manager.
		/// </summary>
		private void RemoveDatasetFromPresentationStateManager(DicomFile dataset)
		{
			if (this.PresentationStateManager != null && dataset != null)
			{
				if (this.PresentationStateManager.ContainsPresentationState(dataset))
				{
					PresentationStateModuleIOD iod = new PresentationStateModuleIOD(dataset.DataSet);
					if (iod.ContentLabel == this.PresentationStateManager.MeltavexPRContentLabel)
					{
						this.PresentationStateManager.PresentationStateChanged -= this.OnPresentationStateUpdated;
					}
				}
			}
		}

		/// <summary>
		/// Empty until Retrieve builds the cache path, unless it was set elsewhere.
		/// </summary>
		public string FileName
		{
			get
			{
                return this.CachedFilePath;
			}
		}

		/// <summary>
		/// The explicit interface member and the public property both return Parent as the series.
		/// </summary>
		ILoadDisplaySet ILoadDatasetDocument.Series
		{
			get
			{
				return this.Parent;
			}
		}

		public ILoadDisplaySet Series
		{
			get
			{
				return this.Parent;
			}
		}

		DocumentState ILoadDatasetDocument.State
		{
			get
			{
				return this.State;
			}
		}

		Exception ILoadDatasetDocument.LoadException
		{
			get
			{
				return this.LoadException;
			}
		}
	}
}
