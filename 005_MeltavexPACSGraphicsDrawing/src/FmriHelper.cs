/*
 * Runs an fMRI general linear model analysis over a 4D BOLD series that is already loaded in the
 * scene. It gathers the series' volumes, optionally motion-corrects and smooths them, fits
 * per-voxel beta weights and contrast statistics, then thresholds and rescales the statistics into
 * a 16-bit texture shown with color bars. A command creates the shared DefaultInstance. Its
 * constructor reads volume geometry and trigger times and saves color maps, and
 * InitFMRICalculation then builds the design matrix and fills the static GLMSolver state that
 * every voxel fit reads. The slow stages run on a BackgroundWorker behind a progress window, and
 * PreProcessingDone lets later runs reuse the preprocessed data, scales and mask. After the
 * statistics, the BOLD volume is registered to template and anatomic images, the statistics are
 * resampled into template space and appended to a per-series history file, and the activation
 * providers stored in the scene receive them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics.Drawing.ImageLoader;
using System.Xml;

namespace Meltavex.PACS.Graphics.Drawing {
	/*! \ingroup DrawingApi */
	public sealed class FmriHelper {
		#region FMRI Parameters

		/// <summary>
		/// Geometry, series counts, pixel format and registration settings for one analysis.
		/// VolPixCount is derived on each read, so a 64x64x30 volume gives 122880 voxels per time
		/// point, and that count is the stride between time points in every flat buffer.
		/// </summary>
		public class FmriParams {
			public int Width;
			public int Height;
			public int Depth;
			public int TotalTimeSeries;
			public int RepeatedSessions;
			public int SingleSessionCount;
			public int NonIgnoredTotalCount;
			/// <summary>
			/// Positions in Image3ds of the time points kept after IGNORE entries of the timing
			/// description are dropped. GetNonIgnoredImageModels reads only the first
			/// NonIgnoredTotalCount entries.
			/// </summary>
			public int[] NonIgnoredIndices;
			public PixelType PixelType;
			public int BytesPerPix;
			/// <summary>
			/// Added to each raw unsigned 16-bit sample before means, masks and normalization are
			/// computed. InitFmriParams sets it to -32768, so a stored 33768 enters the math as
			/// 1000.
			/// </summary>
			public double ShiftAmt;
			public List<int> TimeSequences;
			public Matrix BaseTx;
			/// <summary>
			/// Set once preprocessing and image scaling have run, so later beta or stats runs reuse
			/// ImageDataPreprocessed, ScalesVol and the threshold mask instead of recomputing them.
			/// </summary>
			public bool PreProcessingDone;
			/// <summary>
			/// Filled by PostProcessStats as NonIgnoredTotalCount minus 2 and passed to the inverse
			/// t distribution when the threshold is computed.
			/// </summary>
			public int DoF;

			public int VolPixCount { get { return Width * Height * Depth; } }

			/// <summary>
			/// Probability passed to alglib's inverse Student t distribution in
			/// CalculateStatsThreshold. The result is then multiplied by 1.75 to give the display
			/// threshold.
			/// </summary>
			public double ConfidenceLevel = 0.995;
			public bool AddStatsToHistory;
			public bool PreviewRegistraionOnScreen;
			/// <summary>
			/// CoRegister reads these two flags. With the deformable pass off it returns a matrix
			/// transformer, and with both flags off it only builds that transformer from the models
			/// as they stand.
			/// </summary>
			public bool DoFixedMRIRegistraion = true;
			public bool DoDeformableRegistration = true;

			public FixedRegistration.FixedSettings FixedRegistrationSettings;
			public DeformableRegistration.DeformableSettings DeformableRegistrationSettings;
			public string TaskName;

			public string HistoryFilePath { get; set; }
			public string HistoryMeanFilePath { get; set; }
			public string MetaInfoFilePath { get; set; }

			/// <summary>
			/// RepeatedSessions starts at 1. The rigid and deformable settings used by CoRegister
			/// differ in smoothing radius (6 versus 3), and the deformable pass is capped at 50
			/// iterations with a maximum step of 5e-3.
			/// </summary>
			public FmriParams() {
				this.RepeatedSessions = 1;
				this.FixedRegistrationSettings = new FixedRegistration.FixedSettings() {
					drawOnScreen = false,
					delaySec = 0f,
					endDelaySec = 0f,
					SmoothRadiusMM = 6,
					DownsampleMin = 0,
					DownsampleMax = 1,
					ResetBeforeSearch = false
				};
				this.DeformableRegistrationSettings = new DeformableRegistration.DeformableSettings() {
					drawOnScreen = false,
					delaySec = 0f,
					endDelaySec = 0f,
					SmoothRadiusMM = 3f,
					MaxIterations = 50,
					MaxStep = 5e-3,
					ResetBeforeSearch = false
				};
			}
		}

		/// <summary>
		/// Both flags default to false, so RunPreprocessing passes the raw series straight through
		/// unless the UI enables them. MotionCorrectionSettings drive the rigid registration in
		/// DoMotionCorrection.
		/// </summary>
		public class PreProcessingParams {
			public bool DoMotionCorrection;
			public bool DoSmoothing;
			public FixedRegistration.FixedSettings MotionCorrectionSettings;

			public PreProcessingParams() {
				this.MotionCorrectionSettings = new FixedRegistration.FixedSettings() {
					drawOnScreen = false,
					delaySec = 0f,
					endDelaySec = 0f,
					SmoothRadiusMM = 2f,
					DownsampleMin = 0,
					DownsampleMax = 0,
				};
			}
		}

		/// <summary>
		/// Event payload for a clicked voxel. It holds the normalized time series and the location,
		/// with Data exposing the array it was given rather than a copy.
		/// </summary>
		public class TimeSeriesDataEventArgs : EventArgs {
			private double[] _data;
			public Vector3 Location;
			public double[] Data {
				get { return _data; }
			}
			public TimeSeriesDataEventArgs(double[] values) {
				this._data = values;
			}
		}

		/// <summary>
		/// A flat byte image of BetasVolume, with its dimensions and the estimated fit range.
		/// SerializeBetasWrapper and DeserializeBetasWrapper write and read it field by field in a
		/// fixed order.
		/// </summary>
		[Serializable]
		public class BetasDataWrapper {
			public int W, H, D;
			public int BetasCount;
			public int TypeByteSize;
			public byte[] Data;
			public double EstimatedMax, EstimatedMin;

			/// <summary>
			/// Copies res.Length times 8 bytes from Data into res. DeserializeBetasWrapper sizes
			/// res as W*H*D*BetasCount, so Data must hold at least that many doubles' worth of
			/// bytes or BlockCopy throws.
			/// </summary>
			public void CopyData(double[] res) {
				int byteCt = res.Length * 8;
				Buffer.BlockCopy(Data, 0, res, 0, byteCt);
			}
		}
		#endregion

		#region Local Variables
		/// <summary>
		/// Static switch shared by every instance. When true, design matrices, betas, the threshold
		/// mask, motion-correction matrices and a resampled BOLD volume are also written under the
		/// user's local application data folder.
		/// </summary>
		public static bool _WriteDebugInfo = false;
		/// <summary>
		/// The same object as Container, used as a WinForms control. It owns the progress window,
		/// hosts the registrations, and is the Invoke target when captured images must reach the UI
		/// thread.
		/// </summary>
		System.Windows.Forms.Control _uiControl;
		IGraphicsProvider _gfx;
		/// <summary>
		/// Guid for the Image Loader index.
		/// </summary>
		string _loaderGuid;

		public IDrawingContainer Container;

		/// <summary>
		/// Raw or motion-corrected 16-bit series, with all kept volumes laid out back to back. Time
		/// point t starts at byte t*VolPixCount*BytesPerPix.
		/// </summary>
		byte[] ImageData;
		/// <summary>
		/// Smoothed copy of ImageData, or the very same array when smoothing is off.
		/// GetTimeSeriesDataForVoxel and the image scaling read only this buffer.
		/// </summary>
		byte[] ImageDataPreprocessed;
		/// <summary>
		/// Rows are scans and columns are DMColumnCount regressors. Set only by
		/// UpdateDesignMatrixDataFromTimingDescription, and null until a timing description has
		/// been applied.
		/// </summary>
		double[,] _designMatrix;
		double[,] _contrasts;
		/// <summary>
		/// Betas interleaved per voxel: the DMColumnCount betas of flat voxel v start at
		/// v*DMColumnCount. With 5 columns, voxel 10's betas occupy entries 50 to 54. Null after a
		/// failed or cancelled fit.
		/// </summary>
		double[] BetasVolume;
		/// <summary>
		/// One statistic per voxel in x-fastest, then y, then slice order. Voxels outside the
		/// threshold mask stay 0.
		/// </summary>
		double[] StatsVolume;
		/// <summary>
		/// StatsVolume with values below the threshold set to 0; used only to find the display
		/// range.
		/// </summary>
		double[] StatsVolumeFiltered;
		/// <summary>
		/// StatsVolume scaled to ushort with FmriResult.Slope and Intercept. It feeds the display
		/// texture, and DisplayStatsResult treats null as "stats not yet computed".
		/// </summary>
		ushort[] StatsVolumeScaled;
		/// <summary>
		/// One scale per kept time point, all equal to 100 divided by the mean of the volume means,
		/// so normalized series sit around 100.
		/// </summary>
		double[] ScalesVol;
		/// <summary>
		/// One byte per voxel, set to 1 where any kept volume reaches 80 percent of its own mean.
		/// Only voxels with a nonzero byte are fitted.
		/// </summary>
		byte[] _thresholdVolMask;
		/// <summary>
		/// Replaced by each *_Async entry point before RunCalculationProcess_Async attaches its
		/// handlers, so handlers from an earlier run never fire again.
		/// </summary>
		System.ComponentModel.BackgroundWorker BGW;

		/// <summary>
		/// The BOLD image models in scene order, trimmed in InitFmriParams to those whose
		/// PresentationId matches _loaderGuid.
		/// </summary>
		List<Image3DModel> Image3ds;
		public SceneModel Scene;
		public LeftClickMode LeftClickModeOriginal;
		Registration3DHelper Reg3DHelper;
		
		public FmriParams FmriPars;
		public Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.DMParams DMPars;
		public Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimingDescription TimingDescription;
		public PreProcessingParams PreProcPars;
		public BetasDataWrapper BetasWrapper;
		
		public FMRIResult FmriResult;
		public FmriMetaInfo FmriMeta;
		/// <summary>
		/// Color maps captured at construction and written back when the WPF tool window closes.
		/// </summary>
		FmriColorMaps _fmriColorMaps;
		List<Meltavex.PACS.Graphics.Drawing.Controls.ColorBar> _colorBars = new List<Meltavex.PACS.Graphics.Drawing.Controls.ColorBar>();

		/// <summary>
		/// Shared folder, common to all users, holding the template images and the per-series
		/// history and meta files.
		/// </summary>
		static string CommonDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Meltavex", "FMRI");
		/// <summary>
		/// Working and debug output paths under the current user's local application data folder.
		/// Paths containing {0:00} are formatted with a two-digit volume index before use.
		/// </summary>
		static string Stats_Tex_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "stats.tex");
		public static string Stats_MNI_Tex_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "stats-MNI.tex");
		static string Stats_Txt_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "stats-raw.txt");
		public static string Betas_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "betas.dat");
		static string BetaTxt_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "beta");
		static string BetaRotatedTxt_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "beta-rotated");
		public static string SmoothedImage_Path = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "smoothed_{0:00}.tex");
		public static string SmoothedImageBinary_Path = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "smoothed.bin");
		public static string WhiteningMatrix_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "whitening-matrix.txt");
		public static string ResidualMatrix_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "residual-matrix.txt");
		public static string ErrCorrelationMatrix_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "error-correlation-matrix.txt");
		public static string ThresholdFilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "threshold.tex");
		public static string Threshold_Text_Filepath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "threshold");
		public static string RealignmentFilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "realignment.txt");
		static string DesignMatrix_Original_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "design-matrix-original.txt");
		static string DesignMatrix_XtX_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "design-matrix-XtX-GLM.txt");
		static string DCT_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "discrete-cosine-tx.txt");
		static string TestVoxels_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "test-voxels.txt");
		public static string RealignedImage_Path = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "realigned_{0:00}.tex");
		public static string MotionCorrectionResults_FilePath = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "motion-correction.txt");
		public static string BoldMNITransformedImage_Path = System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "bold-MNI-Transformed-Image.tex");
		#endregion

		#region Private Constructor
		/// <summary>
		/// Backs the initial DefaultInstance and leaves every field unset until a command replaces
		/// that instance.
		/// </summary>
		FmriHelper() { }
		/// <summary>
		/// dc serves both as drawing container and as UI control. Scene must be assigned before
		/// InitFmriParams runs, because that method walks the scene's image models, and the
		/// left-click mode is stored so the close handlers can restore it.
		/// </summary>
		public FmriHelper(Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainerBase dc, SceneModel sceneMod, IGraphicsProvider gfx, string loaderGuid) {
			this.Container = dc;
			Scene = sceneMod;
			_gfx = gfx;
			_loaderGuid = loaderGuid;
			this._uiControl = dc;
			LeftClickModeOriginal = this.Scene.AnnotationSettings.LeftClickMode;

			this.InitFmriParams();
			FmriResult = new FMRIResult();
		}
		#endregion

		#region Private Method - U1
		/// <summary>
		/// Registers the single fMRI tool command. Execute finds the containers showing the loader
		/// with the most stacks, builds a new DefaultInstance from the first 3D one, runs the
		/// design-matrix setup, and opens the WPF tool centred on the invoking container.
		/// </summary>
		public static System.Collections.Generic.IEnumerable<IMeltavexCommand> GetAllCommands() {
			var commands = new System.Collections.Generic.List<IMeltavexCommand>();
			DrawingContainerCommand cmd;
			commands.Add(cmd = new DrawingContainerCommand(
				"FmriTool",
				Strings.FMRITool
			));
			cmd.Quality = CodeQuality.Beta;
			cmd.Execute = (DrawingContainer3D dc) => {
				var imgContainers = FindAllFMRIContainers(dc).ToList();
				if (imgContainers != null && imgContainers.Count() > 0) {
					var firstContainer = imgContainers.FirstOrDefault(idc => idc is DrawingContainer3D);
					if (firstContainer != null) {
						DrawingContainer3D dc3D = firstContainer as DrawingContainer3D;
						// Each run replaces DefaultInstance, so dialogs reading it see the newest
						// series. The container's ActiveLayer becomes the loader guid that selects
						// the BOLD image models.
						FmriHelper.DefaultInstance = new FmriHelper(dc3D, dc3D.Scene, dc3D.GraphicsProvider, dc3D.ActiveLayer);
						FmriHelper.DefaultInstance.InitFMRICalculation();
						Meltavex.PACS.Graphics.Drawing.Modules.FMRI.FmriToolWpf fmriRibbon = new Meltavex.PACS.Graphics.Drawing.Modules.FMRI.FmriToolWpf();
						dc3D.TrackDialog(fmriRibbon, DialogPositioning.None);
						// The handler belongs to the new instance, so closing this window restores
						// the color maps saved by that instance.
						fmriRibbon.Closed += FmriHelper.DefaultInstance.OnFmriToolWpf_Closed;
						fmriRibbon.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
						// Centre of the invoking container in screen coordinates; dc.Left and
						// dc.Top are added to a half size before PointToScreen converts the point.
						System.Drawing.Point fmriPt = dc.PointToScreen(new System.Drawing.Point(dc.Left + dc.Width / 2, dc.Top + dc.Height / 2));
						fmriRibbon.SetCenter(fmriPt.X, fmriPt.Y);
						fmriRibbon.Show();
					}
				}
			};
			return commands;
		}

		/// <summary>
		/// Treats the loader with the most stacks as the time series. Ties keep the earlier loader
		/// because the test is strictly greater. It then yields peer containers whose active layer
		/// equals that loader's presentation id. Being an iterator, nothing runs until the caller
		/// enumerates it, and with no loaders ElementAt(0) throws at that point.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<IDrawingContainer> FindAllFMRIContainers(DrawingContainer3D container) {
			int numImgLoaders = container.Scene.ImageLoaders.Count();
			int maxTimeSeriesCount = int.MinValue;
			int maxLoaderIndex = 0;
			for(int i = 0; i < numImgLoaders; i++) {
				IImageLoader loader = container.Scene.ImageLoaders.ElementAt(i);
				int imgSeriesCt = loader.Stacks.Count();
				if(imgSeriesCt > maxTimeSeriesCount) {
					maxTimeSeriesCount = imgSeriesCt;
					maxLoaderIndex = i;
				}
			}
			string activeLayerGuid = container.Scene.ImageLoaders.ElementAt(maxLoaderIndex).PresentationId;
			var peerContainers = container.FindPeerContainers();
			if(peerContainers != null) {
				foreach(IDrawingContainer idc in peerContainers) {
					if(idc.ActiveLayer != activeLayerGuid)
						continue;
					yield return idc;
				}
			}
		}

		/// <summary>
		/// Mirror of SaveColorMaps. It writes back the BOLD color map and, when a fusion container
		/// exists, both fusion color maps, and any exception is swallowed so that closing the tool
		/// cannot fail here.
		/// </summary>
		private void RestoreColorMaps() {
			if (_fmriColorMaps == null)
				return;

			try {
				Container.GetVolumeSettings(_loaderGuid).ColorMap = _fmriColorMaps.BOLDSeriesColorMap;
				string boldGuid = _loaderGuid;
				// The anatomic image is taken to be the first scene image guid that differs from
				// the BOLD guid; FirstOrDefault yields null when the scene holds only the BOLD
				// series.
				string otherGuid = Scene.ImageGuids.Where(guid => !String.Equals(boldGuid, guid)).FirstOrDefault();
				var fuserDrawer = FindFusionContainers().FirstOrDefault();
				if (fuserDrawer != null) {
					fuserDrawer.GetVolumeSettings(boldGuid).FusionColorMap = _fmriColorMaps.FusionBOLDColorMap;
					fuserDrawer.GetVolumeSettings(otherGuid).FusionColorMap = _fmriColorMaps.FusionAnatomicColorMap;
				}
			} catch (Exception) { }
		}

		/// <summary>
		/// Puts back the left-click mode captured in the constructor, undoing any voxel-picking
		/// mode the tool set.
		/// </summary>
		private void OnFmriToolWindow_Closed(object sender, System.Windows.Forms.FormClosedEventArgs e) {
			this.Scene.AnnotationSettings.LeftClickMode = LeftClickModeOriginal;
		}

		/// <summary>
		/// Hooked to the WPF tool's Closed event in GetAllCommands.
		/// </summary>
		private void OnFmriToolWpf_Closed(object sender, EventArgs e) {
			this.RestoreColorMaps();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void InitFmriParams() {
			// TimeSequences is filled in scene order, so its count is the number of BOLD volumes;
			// TotalTimeSeries later comes from it and is checked against the timing description.
			FmriPars = new FmriParams();
			FmriPars.TimeSequences = new List<int>();
			//image 3d
			this.Image3ds = this.Scene.GetAllDecendantsOfType<Image3DModel>();
			Image3DModel sampleImg = null;
			List<Image3DModel> removeImgIdx = new List<Image3DModel>();
			foreach (Image3DModel img in this.Image3ds) {
				if (img.PresentationId == this._loaderGuid) {
					// The trigger time is truncated to an int before it is stored.
					FmriPars.TimeSequences.Add((int)img.PixelRegion.PixelInfo.TriggerTime);
					if (sampleImg == null)
						sampleImg = img;
				} else {
					removeImgIdx.Add(img);
				}
			}
			// Non-matching models are removed after the loop, because removing them while
			// enumerating Image3ds would throw.
			if (removeImgIdx.Count > 0)
				removeImgIdx.ForEach(im => this.Image3ds.Remove(im));

			FmriPars.TotalTimeSeries = FmriPars.TimeSequences.Count;

			// The first matching model supplies geometry, pixel type and the world transform. With
			// no matching model sampleImg is still null here and this line throws.
			FmriPars.Width = sampleImg.Width;
			FmriPars.Height = sampleImg.Height;
			FmriPars.Depth = sampleImg.Depth;
			FmriPars.PixelType = sampleImg.PixelRegion.PixelType;
			FmriPars.BaseTx = sampleImg.ToWorldTransform;
			FmriPars.BytesPerPix = Util.PixelSize(FmriPars.PixelType);
			// Fixed shift applied to raw samples everywhere below; see NormalizeVoxelData,
			// CalculateMean and CalculateMask.
			FmriPars.ShiftAmt = -32768;

			// Meta info must be read first, because InitHistoryFilePaths builds the history file
			// names from FmriMeta.SeriesDescription; color maps are saved last, after all
			// parameters are set.
			RetrieveMetaInfo();
			InitHistoryFilePaths();
			SaveColorMaps();
		}
		/// <summary>
		/// Must follow the constructor, since it relies on FmriPars. It loads the default timing
		/// description and requires its total to equal the number of BOLD volumes. Any failure,
		/// including a mismatch, ends in a message box instead of an exception, leaving
		/// _designMatrix unset.
		/// </summary>
		private void InitFMRICalculation() {
			PreProcPars = new PreProcessingParams();

			Reg3DHelper = new Registration3DHelper(_gfx, _uiControl, Scene);

			try {
				//Initializes TimingDescription
				TimingDescription = new Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimingDescription();
				TimingDescription.InitDefaultTD();

				// UpdateTotal's return value is compared with the volume count; a mismatch throws
				// so the catch below reports it.
				if(FmriPars.TotalTimeSeries != TimingDescription.UpdateTotal())
					throw new InvalidOperationException("Timing description is not valid for current series!");

				UpdateDesignMatrixDataFromTimingDescription();
			} catch {
				System.Windows.Forms.MessageBox.Show("Timing Description could not be found or is invalid!" + Environment.NewLine + "Please fix Timing Description.");
			}				
		}

		/**
		 * Builds the design matrix, the filtering matrix, the contrast vector
		 * and the shared GLM matrices from the current timing description.
		 */
		public void UpdateDesignMatrixDataFromTimingDescription() {
			// The task name is the description of the first TASK-type entry; First throws when the
			// timing description has none.
			FmriPars.TaskName = this.TimingDescription.Lists.TaskList
				.Where(t => t.Type == Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TaskType.TASK)
				.First().Description;
			double[,] taskData = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.GetTasksData(TimingDescription);
			DMPars = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.GetDefaultDMParams();
			// Scan count and regressor count come from the task data's rows and columns.
			DMPars.ScansCount = taskData.GetLength(0);
			DMPars.RegressorCount = taskData.GetLength(1);

			// Only scans not marked IGNORE are analysed; their count becomes NonIgnoredTotalCount,
			// the length of every voxel time series.
			FmriPars.NonIgnoredIndices = TimingDescription.GetFilteredIndices(Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TaskType.IGNORE);
			FmriPars.NonIgnoredTotalCount = FmriPars.NonIgnoredIndices.Length;

			/**** Create Design Matrix ****/
			// Create filtering matrix S.
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.CreateDCT(DMPars);
			// DMColumnCount is read back from the built matrix rather than taken from
			// RegressorCount. It sets the contrast length and the stride of every BetasVolume
			// access.
			_designMatrix = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.CreateDesignMatrix(DMPars, taskData);
			DMPars.DMColumnCount = _designMatrix.GetLength(1);

			// Create contrast vector (c) to be applied to the beta parameter estimate
			_contrasts = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.CreateContrastVector(DMPars.DMColumnCount);
			// These calls fill static GLMSolver members in sequence: shared matrices, degrees of
			// freedom, then the scaled design matrix built from DCT and W. Every voxel fit reads
			// these members afterwards.
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeSharedMatrices(DMPars, _designMatrix);
			// Get the degrees of freedom
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DoF = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.CalculateDoF(DMPars);
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.SetDesignMatrixScaled(_designMatrix, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.W);

			// Filtered copy of the design matrix, produced by the same ApplyFilter used on voxel
			// data.
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DesignMtxFiltered = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ApplyFilter(Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT, _designMatrix);

			// The design matrix, its scaled form and the DCT are written as text on every update,
			// not only when debug output is on.
			WriteMatrixDataToDisk(DesignMatrix_Original_FilePath, _designMatrix);
			WriteMatrixDataToDisk(DesignMatrix_XtX_FilePath, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DsnMtx_scaled);
			WriteMatrixDataToDisk(DCT_FilePath, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT);
			// W, V and R are written only in debug mode.
			if(_WriteDebugInfo) {
				WriteSharedMatrixDataToDisk();
			}
		}

		/// <summary>
		/// Maps the stats threshold onto the texture's 0..1 scale with the same slope and intercept
		/// as ScaleData. With threshold 3.2, slope 1000 and intercept 32768 the value is
		/// 35968/65535, about 0.549. The cloned pixel info then gets a padding range from 0 to that
		/// value.
		/// </summary>
		private PixelInfo CreatePixelInfoForStatsTexture() {
			float thresholdUntransformed = (float)((FmriResult.ThresholdStats * FmriResult.Slope + FmriResult.Intercept) / 65535);
			PixelInfo modifiedPixInfo = Image3ds.First().PixelRegion.PixelInfo.Clone();
			modifiedPixInfo.HasPixelPadding = true;
			modifiedPixInfo.PixelPaddingMax = PixelValue.FromFloat(thresholdUntransformed);
			modifiedPixInfo.PixelPaddingMin = PixelValue.FromFloat(0);
			return modifiedPixInfo;
		}

		/// <summary>
		/// Loads the kept volumes into ImageData for preprocessing.
		/// </summary>
		public void GetInitImageData() {
			/**** process data ****/
			List<Image3DModel> IMs;

			// When there are fewer image models than kept time points, the kept count is cut down
			// to the model count and every model is used in scene order, ignoring
			// NonIgnoredIndices.
			if (Image3ds.Count >= FmriPars.NonIgnoredTotalCount) {
				IMs = this.GetNonIgnoredImageModels();
			} else {
				FmriPars.NonIgnoredTotalCount = Image3ds.Count;
				IMs = Image3ds;
			}
			int dataLen = FmriPars.NonIgnoredTotalCount * FmriPars.VolPixCount;
			ImageData = new byte[dataLen * FmriPars.BytesPerPix];
			RetrieveImageTimeSeriesData(IMs, ImageData);
		}

		/// <summary>
		/// Picks image models through NonIgnoredIndices, so the list order follows the timing
		/// description's kept scans.
		/// </summary>
		private List<Image3DModel> GetNonIgnoredImageModels() {
			List<Image3DModel> IMs = new List<Image3DModel>();
			for (int i = 0; i < FmriPars.NonIgnoredTotalCount; ++i) {
				IMs.Add(Image3ds[FmriPars.NonIgnoredIndices[i]]);
			}
			return IMs;
		}

		/// <summary>
		/// Records the current BOLD color map and, if a fusion container exists, the BOLD and
		/// anatomic fusion color maps, so RestoreColorMaps can put them back. Lookup failures are
		/// swallowed, leaving the unset maps null; RestoreColorMaps still runs, and its own errors
		/// are swallowed.
		/// </summary>
		private void SaveColorMaps() {
			this._fmriColorMaps = new FmriColorMaps();
			try {
				this._fmriColorMaps.BOLDSeriesColorMap = Container.GetVolumeSettings(_loaderGuid).ColorMap;
				string boldGuid = _loaderGuid;
				string otherGuid = Scene.ImageGuids.Where(guid => !String.Equals(boldGuid, guid)).FirstOrDefault();
				var fuserDrawer = FindFusionContainers().FirstOrDefault();
				if (fuserDrawer != null) {
					this._fmriColorMaps.FusionBOLDColorMap = fuserDrawer.GetVolumeSettings(boldGuid).FusionColorMap;
					this._fmriColorMaps.FusionAnatomicColorMap = fuserDrawer.GetVolumeSettings(otherGuid).FusionColorMap;
				}
			} catch (Exception) { }
		}
		#endregion

		#region Calculation and Async Callback
		/// <summary>
		/// Shows a progress window while the calculation runs in the background.
		/// </summary> 
		private void RunCalculationProcess_Async(string title,
			System.ComponentModel.DoWorkEventHandler doWork,
			System.ComponentModel.RunWorkerCompletedEventHandler workCompleted,
			EventHandler workCanceled,
			object runArgument) {
			
			// The view model receives progress and raises Cancelled; the window only displays it.
			var progressVM = new Wpf.ProgressViewModel();
			var progressWnd = new Wpf.ProgressWindowFixed();
			progressWnd.ChildDataContext = progressVM;
			try {
				var helper = new System.Windows.Interop.WindowInteropHelper(progressWnd);
				// Owning the progress window by the form that holds _uiControl lets CenterOwner
				// place it over that form; if the form or its handle cannot be found, the window
				// just opens unowned.
				helper.Owner = _uiControl.FindForm().Handle;
				progressWnd.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			} catch {
			}

			// Both flags are needed: progress reporting feeds the view model, and cancellation
			// support lets the Cancelled handler call CancelAsync.
			BGW.WorkerReportsProgress = true;
			BGW.WorkerSupportsCancellation = true;

			BGW.DoWork += doWork;
			// A null UserState is shown as an empty status text.
			BGW.ProgressChanged += delegate( object sender, System.ComponentModel.ProgressChangedEventArgs e ) {
				if( e.UserState == null )
					progressVM.UpdateValue( e.ProgressPercentage, String.Empty );
				else
					progressVM.UpdateValue( e.ProgressPercentage, e.UserState.ToString() );
			};
			// The caller's cancel handler, which cancels the parallel loop's token, is subscribed
			// before the handler that requests worker cancellation, so it runs first.
			progressVM.Cancelled += workCanceled;
			progressVM.Cancelled += delegate(object a, EventArgs b) {
				if( BGW.IsBusy )
					BGW.CancelAsync();
			};
			// Handlers run in subscription order, so the progress window is closed before the
			// caller's completion handler runs.
			BGW.RunWorkerCompleted += delegate( object a, System.ComponentModel.RunWorkerCompletedEventArgs b ) {
				progressWnd.Close();
			};
			BGW.RunWorkerCompleted += workCompleted;

			// Show is non-modal, so this method returns while the worker is still running.
			BGW.RunWorkerAsync( runArgument );
			progressWnd.Show();
		}

		/// <summary>
		/// Fits betas and statistics slice by slice in parallel. Each slice writes a disjoint range
		/// of both arrays, so no locking is used. Cancellation or any slice exception is caught and
		/// both arrays are set to null, which later steps test before using them.
		/// </summary>
		private void ComputeStatsAndBetas_WholeVolume(IProgressTracker progressTracker, System.Threading.Tasks.ParallelOptions po) {
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;

			StatsVolume = new double[w * h * d];
			BetasVolume = new double[w * h * d * DMPars.DMColumnCount];
			progressTracker.AddWork(d);
			try { 
				// Cancellation is checked after each slice finishes, so a cancelled run still
				// completes the slices already in progress.
				System.Threading.Tasks.Parallel.For(0, d, po, sliceNum => {
					ComputeStatsAndBetas_PerSlice(sliceNum);
					po.CancellationToken.ThrowIfCancellationRequested();
					progressTracker.AddDone(1);
				});

				if(_WriteDebugInfo) {
					WriteBetasToDisk(BetaTxt_FilePath, BetasVolume, FmriPars.Width, FmriPars.Height, FmriPars.Depth, DMPars.DMColumnCount);
					WriteRotatedBetasToDisk(BetasVolume, FmriPars.Width, FmriPars.Height, FmriPars.Depth, DMPars.DMColumnCount);
				}
			} catch {
				// Nulling both arrays marks the results as missing: PostProcessStats is skipped
				// and SerializeBetasWrapper writes nothing.
				StatsVolume = null;
				BetasVolume = null;
			}
		}

		/// <summary>
		/// Values strictly below thres become 0 and equal values are kept. With thres 0, negative
		/// statistics are zeroed. The output array must be at least as long as the input.
		/// </summary>
		private void FilterStatsUsingThreshold(double[] input, double thres, double[] output) {
			System.Threading.Tasks.Parallel.For(0, input.Length, idx => {
				if(input[idx] < thres) {
					output[idx] = 0;
					return;
				}
				output[idx] = input[idx];
			});
		}

		/// <summary>
		/// Per masked voxel, the time series is read, normalized, multiplied by the matrix W,
		/// filtered with the DCT, and fitted. Voxels outside the mask keep 0 in both outputs.
		/// </summary>
		private void ComputeStatsAndBetas_PerSlice(int sliceNum) {
			int h = FmriPars.Height;
			int w = FmriPars.Width;
			int betaCt = DMPars.DMColumnCount;

			// Flat index of the slice's first voxel; voxel (x, y) of this slice is at
			// sliceByteStart + y*w + x.
			int sliceByteStart = w * h * sliceNum;

			// Only a placeholder; the out parameter below replaces it for every fitted voxel.
			double[,] betas = new double[betaCt, 1];
			for(int y = 0; y < h; y += 1) {
				for(int x = 0; x < w; x += 1) {
					if(_thresholdVolMask[sliceByteStart + y * w + x] != 0) {
						// The float parameters receive exact integers here, so the truncation
						// inside GetTimeSeriesDataForVoxel changes nothing.
						double[] voxelValues = GetTimeSeriesDataForVoxel(x, y, sliceNum);
						double[] normalized = NormalizeVoxelData(voxelValues);
						double[,] filteredData = GetFilteredData(normalized, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.W);
						int idx = sliceByteStart + y * w + x;
						StatsVolume[idx] = ComputeStats_AndBetas_SingleVoxel(filteredData, out betas);
						for(int i = 0; i < betaCt; ++i) {
							BetasVolume[idx * betaCt + i] = betas[i, 0];
						}
					}
				}
			}
		}

		/// <summary>
		/// Copies a 1D series into an n-by-1 column, 8 bytes per double, then uses the 2D overload.
		/// </summary>
		private double ComputeStats_AndBetas_SingleVoxel(double[] voxelData, out double[,] betas) {
			double[,] filteredData = new double[voxelData.Length, 1];
			Buffer.BlockCopy(voxelData, 0, filteredData, 0, voxelData.Length * 8);
			return ComputeStats_AndBetas_SingleVoxel(filteredData, out betas);
		}
		/// <summary>
		/// Betas come from GLMSolver's single-voxel fit, and the statistic is computed from those
		/// betas, the unfiltered _designMatrix, the contrasts and GLMSolver.DoF.
		/// </summary>
		private double ComputeStats_AndBetas_SingleVoxel(double[,] voxelData, out double[,] betas) {
			betas = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeBetaWeightsSingleVoxel(voxelData);
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeStatsSingleVoxel_WithWeights( betas, _designMatrix, voxelData, _contrasts, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DoF );
		}
		
		/// <summary>
		/// Variant in which GLMSolver also returns a matrix matO; both X and Y are multiplied by
		/// matO before the statistic is computed, so the test runs on the transformed data.
		/// </summary>
		private double ComputeStats_And_Betas_SingleVoxel_HDT(double[,] Y, double[,] X, out double[,] betas) {
			double[,] matO;
			betas = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.CalculateBetaEstimation_HDT(FmriPars.NonIgnoredTotalCount, Y, X, out matO);

			// WMatrix wraps the arrays so the product can be written with the * operator and cast
			// back to double[,].
			double[,] designMatrix = (double[,])(new WMatrix(matO) * (WMatrix)X);
			double[,] observedData = (double[,])(new WMatrix(matO) * (WMatrix)Y);

			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeStatsSingleVoxel_WithWeights( betas, designMatrix, observedData, _contrasts, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DoF );
		}

		/// <summary>
		/// Runs preprocessing first if it has not run yet, then fits only the betas. On success the
		/// betas are saved to Betas_FilePath and the callback runs on the UI thread.
		/// Test_FindResiduals also runs after every fit and writes its test-voxel report.
		/// </summary>
		public void ComputeBetas_WholeVolume_Async(System.Action CallbackOnSuccess) {
			System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
			System.Threading.Tasks.ParallelOptions po = new System.Threading.Tasks.ParallelOptions();
			po.CancellationToken = cts.Token;
			// The token source is captured by the cancel handler below, so pressing Cancel stops
			// the Parallel.For through po.
			po.MaxDegreeOfParallelism = Environment.ProcessorCount;
			BGW = new System.ComponentModel.BackgroundWorker();
			this.RunCalculationProcess_Async( "",
				// Do the slow work here.
				new System.ComponentModel.DoWorkEventHandler( delegate( object s, System.ComponentModel.DoWorkEventArgs e ) {
					// Preprocessing uses dummy trackers here, so the progress bar reflects only
					// the beta fit.
					if( !FmriPars.PreProcessingDone) {
						RunPreprocessing(new DummyProgressTracker(), new DummyProgressTracker());
						CalculateImageScales(ImageDataPreprocessed, FmriPars.NonIgnoredTotalCount);
						FmriPars.PreProcessingDone = true;
					}
					// The tracker reports through BGW, whose ProgressChanged handler updates the
					// progress window.
					IProgressTracker progress = new ProgressTracker("Calculating...", BGW);
					ComputeBetas_WholeVolume(progress, po);
					if(_WriteDebugInfo) {
						WriteBetasToDisk(BetaTxt_FilePath, BetasVolume, FmriPars.Width, FmriPars.Height, FmriPars.Depth, DMPars.DMColumnCount);
						WriteRotatedBetasToDisk(BetasVolume, FmriPars.Width, FmriPars.Height, FmriPars.Depth, DMPars.DMColumnCount);
					}

					// Runs unconditionally after the fit and needs BetasVolume, _designMatrix and
					// ImageDataPreprocessed already set.
					Test_FindResiduals();
				} ),
				// When the async work is complete (or cancelled), this code
				// runs on the UI thread.
				new System.ComponentModel.RunWorkerCompletedEventHandler( delegate( object s, System.ComponentModel.RunWorkerCompletedEventArgs e ) {
					// Results are kept only when the run neither was cancelled nor threw.
					if( !e.Cancelled && e.Error == null ) {
						this.SerializeBetasWrapper();

						if( CallbackOnSuccess != null ) {
							CallbackOnSuccess();
						}
					}
				} ),
				// Runs on the UI thread when the user presses the "Cancel" button..
				new EventHandler( delegate( object s, EventArgs e ) {
					// Cancels the token shared with the parallel loop; the worker's own
					// cancellation request is made by RunCalculationProcess_Async.
					cts.Cancel();
				} ),
				// The argument passed through the "Run", available to the slow
				// parts of the run that happen in the BackgroundWorker.
				null
			);
		}

		/// <summary>
		/// Fits betas only. Cancellation is checked before each slice and progress is counted
		/// before the slice's work. On cancellation or error BetasVolume becomes null.
		/// </summary>
		private void ComputeBetas_WholeVolume(IProgressTracker progressTracker, System.Threading.Tasks.ParallelOptions po) {
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;
			int t = DMPars.DMColumnCount;

			BetasVolume = new double[w * h * d * t];
			progressTracker.AddWork(d);
			try {
				// Slices run in parallel and write disjoint parts of BetasVolume.
				System.Threading.Tasks.Parallel.For(0, d, po, sliceNum => {
					po.CancellationToken.ThrowIfCancellationRequested();
					progressTracker.AddDone(1);
					ComputeBetas_PerSlice(sliceNum);
				});
			} catch {
				BetasVolume = null;
			}
		}

		/// <summary>
		/// Same voxel pipeline as ComputeStatsAndBetas_PerSlice, without the statistic; unmasked
		/// voxels keep zero betas.
		/// </summary>
		private void ComputeBetas_PerSlice(int sliceNum) {
			int h = FmriPars.Height;
			int w = FmriPars.Width;
			int t = DMPars.RegressorCount;

			int sliceByteStart = sliceNum * w * h;
			for(int y = 0; y < h; y += 1) {
				for(int x = 0; x < w; x += 1) {
					if(_thresholdVolMask[sliceByteStart + y * w + x] != 0) {
						double[] voxelValues = GetTimeSeriesDataForVoxel(x, y, sliceNum);
						double[] normalizedVoxelValues = NormalizeVoxelData(voxelValues);
						double[,] filteredData = GetFilteredData(normalizedVoxelValues, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DCT, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.W);
						double[,] betas = ComputeBetas_SingleVoxel(filteredData);

						int idx = (sliceNum * w * h + y * w + x) * t;
						for(int i = 0; i < t; i++) {
							BetasVolume[idx + i] = betas[i, 0];
						}
					}
				}
			}
		}

		/// <summary>
		/// Thin wrapper so both fitting paths call the same GLMSolver entry point.
		/// </summary>
		private double[,] ComputeBetas_SingleVoxel(double[,] voxelData) {
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeBetaWeightsSingleVoxel(voxelData);
		}

		/// <summary>
		/// Splits progress between registration (20 percent), smoothing (10), statistics (50) and
		/// co-registration (20). Without loaded betas, betas and statistics are fitted together and
		/// saved on success; with loaded betas only the statistics are computed from them. On
		/// success the callback runs before the stats files are written.
		/// </summary>
		public void ComputeStats_WholeVolume_Async(System.Action CallbackOnSuccess) {
			System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
			System.Threading.Tasks.ParallelOptions po = new System.Threading.Tasks.ParallelOptions();
			po.CancellationToken = cts.Token;
			po.MaxDegreeOfParallelism = Environment.ProcessorCount;
			BGW = new System.ComponentModel.BackgroundWorker();
			this.RunCalculationProcess_Async("",
				// Do the slow work here.
				new System.ComponentModel.DoWorkEventHandler(delegate (object s, System.ComponentModel.DoWorkEventArgs e) {
					IProgressTracker pt = new ProgressTracker("Calculating...", BGW);
					// Child weights are fractions of the parent's range; here they add up to 1.0.
					IProgressTracker tracker_registration = pt.NewChild("Registration", 0.2);
					IProgressTracker tracker_smoothing = pt.NewChild("Smoothing", 0.1);
					IProgressTracker tracker_statCalc = pt.NewChild("Calculating Stats...", 0.5);
					IProgressTracker tracker_coreg = pt.NewChild("Coregistration", 0.2);

					if(!FmriPars.PreProcessingDone) {
						RunPreprocessing(tracker_registration, tracker_smoothing);
						CalculateImageScales(ImageDataPreprocessed, FmriPars.NonIgnoredTotalCount);
						FmriPars.PreProcessingDone = true;
					}
					// BetasWrapper is set by SerializeBetasWrapper or DeserializeBetasWrapper, so
					// a non-null value means BetasVolume already holds betas for this series.
					if(BetasWrapper == null) {
						ComputeStatsAndBetas_WholeVolume(tracker_statCalc, po);
					} else {
						ComputeStats_WholeVolume(tracker_statCalc, po);
					}
					// A null StatsVolume means the fit was cancelled or failed, so no threshold or
					// scaling is computed.
					if( StatsVolume != null )
						PostProcessStats();
					// Runs even when the statistics step failed.
					CoRegistration(tracker_coreg);
				}),
				// When the async work is complete (or cancelled), this code
				// runs on the UI thread.
				new System.ComponentModel.RunWorkerCompletedEventHandler(delegate (object s, System.ComponentModel.RunWorkerCompletedEventArgs e) {
					// A fresh fit is saved only when no betas had been loaded, so loaded betas are
					// not rewritten.
					if(!e.Cancelled && e.Error == null) {
						if(BetasWrapper == null) {
							SerializeBetasWrapper();
						}
						if(CallbackOnSuccess != null) {
							CallbackOnSuccess();
						}
						// Writes the template-space statistics when present, plus the native ones
						// in debug mode.
						WriteStatsResultsToDisk();
					}
				}),
				// Runs on the UI thread when the user presses the "Cancel" button..
				new EventHandler(delegate (object s, EventArgs e) {
					cts.Cancel();
				}),
				// The argument passed through the "Run", available to the slow
				// parts of the run that happen in the BackgroundWorker.
				null
			);
		}

		/// <summary>
		/// Registers the first kept BOLD volume to the T2 template, resamples the statistics into
		/// the T1 template's grid through that mapping, feeds history and statistics to the
		/// providers, then registers the T1 template to the anatomy to carry the atlas and brain
		/// mask into anatomic space. Both templates are removed from the scene at the end.
		/// </summary>
		private void CoRegistration(IProgressTracker tracker) {
			var boldIM = GetNonIgnoredImageModels().First();
			// The anatomic image is the first image model whose presentation id differs from the
			// active layer; it is null when none exists.
			var anatomicIM = Scene.GetAllDecendantsOfType<Image3DModel>().Where(m => m.PresentationId != Container.ActiveLayer).FirstOrDefault();
			// Each template is added to the scene by LoadTemplate and must be taken out by
			// RemoveTemplate; a missing template file shows a message and throws.
			var tempMNI_T1 = LoadTemplate(Scene, System.IO.Path.Combine(CommonDataPath, "template-t1.tex"));
			var tempMNI_T2 = LoadTemplate(Scene, System.IO.Path.Combine(CommonDataPath, "template-t2.tex"));

			// The returned transformer maps BOLD voxel coordinates to T2 template voxel
			// coordinates.
			var transformer = CoRegister(boldIM, tempMNI_T2, tracker.NewChild("Registration", 0.2));
			// Statistics are pulled into the T1 template's pixel region, so the result has that
			// region's size.
			var stats = TransformStats_WithReverse(this.StatsVolume, tempMNI_T1.PixelRegion, transformer, tracker.NewChild("Transforming stats", 0.1));
			if( _WriteDebugInfo )
				TransformVolume_WithReverse(boldIM, transformer, tempMNI_T2.PixelRegion, tempMNI_T2.ToWorldTransform);
			// History is read with the current slope and intercept before the new statistics are
			// appended; it is null when no history file exists.
			double[] history = LoadHistoryFile(FmriPars.HistoryFilePath, FmriResult.Slope, FmriResult.Intercept);
			// Providers must exist in Scene.NamedResources before CollectStats and TransformAtlas
			// look them up.
			InitializeProviders(tracker.NewChild("Initializing providers", 0.1));
			// The second registration moves the T1 template onto the anatomic image; its
			// transformer places the brain mask.
			var xformer2 = CoRegister(tempMNI_T1, anatomicIM, tracker.NewChild("Registration", 0.2));

			double[] statsFiltered = new double[stats.Length];
			// Negative statistics are zeroed before they are collected.
			this.FilterStatsUsingThreshold(stats, 0, statsFiltered);
			try {
				// A failure while collecting statistics is swallowed so the atlas and mask steps
				// still run.
				CollectStats(tempMNI_T2.ToWorldTransform, statsFiltered, history, tempMNI_T1.PixelRegion, tracker.NewChild("Collecting Stats", 0.1));
			} catch (Exception) { }

			// Matrix product of the T1 template's to-world and the anatomy's from-world
			// transforms, mapping template voxels to anatomic voxels.
			ICoordinateTransformer atlasXformer = new MatrixCoordinateTransformer(tempMNI_T1.ToWorldTransform * anatomicIM.FromWorldTransform);
			TransformAtlas(atlasXformer, tracker.NewChild("Transforming Atlas", 0.1));
			// Must run while both templates are still in the scene, since it reads their
			// transforms and registrations.
			CombineTransformations(boldIM, anatomicIM, tempMNI_T2, tempMNI_T1);
			this.FmriResult.StatsTransformed = stats;
			this.FmriResult.MNI_T2_Transform = tempMNI_T2.ToWorldTransform;
			this.FmriResult.MNI_T2_Region = tempMNI_T2.PixelRegion;
			// These three results are stored before SaveStatsToHistory runs, because it reads
			// them. History saving only happens when AddStatsToHistory is set, and its errors are
			// ignored.
			if (FmriPars.AddStatsToHistory) {
				try {
					this.SaveStatsToHistory(history);
				} catch { }
			}

			// Each nonzero template-mask voxel is placed at its rounded position in anatomic
			// space.
			var mask = LoadMask(System.IO.Path.Combine(CommonDataPath, "template-mask.tex"), xformer2);
			var bsm2 = mask.ConvertToBitStream(anatomicIM.PixelRegion);
			// The mask is converted into the anatomic region's bit stream, closed with parameter 1
			// and inverted before it becomes a highlight region.
			bsm2.Close(1);
			bsm2.InvertAll();
			mask = BitStreamSystem.ConvertFromBitStream(bsm2);
			// The inverted mask is shown as an enabled yellow highlight named "Brain Mask" on the
			// anatomic layer.
			Scene.Highlights.Add(new RegionHighlighting() {
				Color = HighlightColor.Yellow,
				Name = "Brain Mask",
				Enabled = true,
				PresentationID = anatomicIM.PresentationId,
				Region = mask,
			});
			// Disposes the subseries created by LoadTemplate for each template.
			RemoveTemplate(tempMNI_T1);
			RemoveTemplate(tempMNI_T2);
		}

		/// <summary>
		/// Reads the first image stack of a tex file into a byte buffer with one byte per voxel,
		/// and marks the rounded transformed position of every voxel above 0. A missing file shows
		/// a message box and then throws.
		/// </summary>
		private BitStreamSystem LoadMask(string path, ICoordinateTransformer transformer) {
			if (!System.IO.File.Exists(path)) {
				string msg = "Unable to find template file: " + path;
				System.Windows.Forms.MessageBox.Show(msg, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				throw new Exception(msg);
			}
			var ims = TexFile4D.Read(path).First();
			var tregion = ims.PixelRegion;
			int width = tregion.Width;
			int height = tregion.Height;
			int depth = tregion.Depth;
			byte[] data = new byte[tregion.Volume];

			// The MemoryStream writes straight into data, so after DistributePixels the loop below
			// reads the filled voxels.
			using (var ms = new MemoryStream(data)) {
				var pix = new PixelStream(ms, tregion);
				// The handler must be attached before DistributePixels, which is what delivers the
				// pixel sources.
				ims.PixelDistributer.PixelSourceReady +=
					delegate(Object src, PixelSourceArgs e) {
						e.PixelSource.Fill(pix);
					};
				ims.DistributePixels(new DummyProgressTracker());

				var bsm = new BitStreamSystem();
				for (int k = 0; k < depth; k++) {
					for (int j = 0; j < height; j++) {
						for (int i = 0; i < width; i++) {
							// data is indexed x-fastest, then y, then slice, matching the loop
							// order.
							if (data[k * width * height + j * width + i] > 0) {
								Vector3s region = Vector3s.Round(transformer.TransformCoordinate(i, j, k));
								bsm[region] = true;
							}
						}
					}
				}

				return bsm;
			}
		}

		/// <summary>
		/// Same loading as the overload above, but each voxel above 0 is marked at its own grid
		/// position, with no transform.
		/// </summary>
		private BitStreamSystem LoadMask(string path) {
			if (!System.IO.File.Exists(path)) {
				string msg = "Unable to find template file: " + path;
				System.Windows.Forms.MessageBox.Show(msg, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				throw new Exception(msg);
			}
			var ims = TexFile4D.Read(path).First();
			var tregion = ims.PixelRegion;
			int width = tregion.Width;
			int height = tregion.Height;
			int depth = tregion.Depth;
			byte[] data = new byte[tregion.Volume];

			using (var ms = new MemoryStream(data)) {
				var pix = new PixelStream(ms, tregion);
				ims.PixelDistributer.PixelSourceReady +=
					delegate(Object src, PixelSourceArgs e) {
						e.PixelSource.Fill(pix);
					};
				ims.DistributePixels(new DummyProgressTracker());

				var bsm = new BitStreamSystem();
				int dataIndex = 0;
				for (int k = 0; k < depth; k++) {
					for (int j = 0; j < height; j++) {
						for (int i = 0; i < width; i++) {
							// dataIndex advances in the same x-fastest order in which the buffer
							// was filled, so it equals k*width*height + j*width + i.
							if (data[dataIndex++] > 0) {
								bsm[(short)i, (short)j, (short)k] = true;
							}
						}
					}
				}

				return bsm;
			}
		}
		
		/// <summary>
		/// Copies only voxels set in keep into a zero-filled stream, writes that stream back into
		/// the texture, and turns on pixel padding for the model.
		/// </summary>
		private void PixelPadTemplate(Image3DModel im, BitStreamSystem keep) {
			var orig = im.Texture.LockForReading(0);
			var pixReg = orig.PixelRegion;
			// The MemoryStream is created at full volume size, so voxels that keep leaves unset
			// remain 0.
			var ps = new PixelStream(new MemoryStream(pixReg.Volume * Util.PixelSize(pixReg.PixelType)), pixReg);
			for (short k = 0; k < pixReg.Depth; k++) {
				for (short j = 0; j < pixReg.Height; j++) {
					for (short i = 0; i < pixReg.Width; i++) {
						if (keep[i, j, k]) {
							PixelValue val;
							orig.GetPixelValue(i, j, k, out val);
							ps.SetPixelValue(val, i, j, k);
						}
					}
				}
			}
			// The read lock is released before the write lock is taken below.
			im.Texture.UnlockAll();

			var pix = im.Texture.LockForWriting();
			ps.Fill(pix);
			im.Texture.UnlockAll();

			// Only the flag is set; the padding range keeps whatever values the pixel info already
			// had.
			im.PixelRegion.PixelInfo.HasPixelPadding = true;
		}

		/// <summary>
		/// Registers srcModel onto dstModel with an optional rigid pass (40 percent of the tracker)
		/// and an optional deformable pass (60 percent). The returned transformer is built from the
		/// two models after the passes have run, deformable if that pass ran and a matrix
		/// transformer otherwise.
		/// </summary>
		private ICoordinateTransformer CoRegister(Image3DModel srcModel, Image3DModel dstModel, IProgressTracker tracker) {
			// Only srcModel is movable; dstModel stays fixed in both passes.
			if (FmriPars.DoFixedMRIRegistraion) {
				var movableModels = new Image3DModel[] { srcModel };
				var settings = FmriPars.FixedRegistrationSettings;
				using( var registration = new FixedRegistration {
					FixedModel = dstModel,
					MovableModels = movableModels,
					Settings = settings
				} ) {
					int w = dstModel.Width;
					int h = dstModel.Height;
					int d = dstModel.Depth;
					// The registration works at the fixed model's resolution.
					registration.Initialize( _uiControl, _gfx, w, h, d );
					registration.Run( tracker.NewChild( "Ridgid Registration", 0.4 ) );
				}
			}

			if (FmriPars.DoDeformableRegistration) {
				var movableModels = new Image3DModel[] { srcModel };
				var settings = FmriPars.DeformableRegistrationSettings;
				using( var registration = new DeformableRegistration {
					FixedModel = dstModel,
					MovableModels = movableModels,
					Settings = settings
				} ) {
					int w = dstModel.Width;
					int h = dstModel.Height;
					int d = dstModel.Depth;
					registration.Initialize( _uiControl, _gfx, w, h, d );
					registration.Run( tracker.NewChild( "Deformable Registration", 0.6 ) );
				}
				// A DeformableTransformer is returned only when the deformable pass ran.
				return new DeformableTransformer( srcModel, dstModel );
			} else {
				return new MatrixCoordinateTransformer( srcModel, dstModel );
			}
		}

		/// <summary>
		/// Product of the lengths of the three transformed unit edges. Axes scaled to lengths 2, 2
		/// and 3 give 12. Shear is not taken into account, since this is not a determinant.
		/// </summary>
		private float EstimateTransformedUnitVolume(ICoordinateTransformer transformer) {
			Vector3 o = transformer.TransformCoordinate(Vector3.Zero);
			Vector3 x = transformer.TransformCoordinate(Vector3.UnitX);
			Vector3 y = transformer.TransformCoordinate(Vector3.UnitY);
			Vector3 z = transformer.TransformCoordinate(Vector3.UnitZ);
			return (x - o).Length * (y - o).Length * (z - o).Length;
		}

		/// <summary>
		/// Push resampling: each BOLD voxel's statistic is written to every destination voxel
		/// inside the box spanned by its transformed corners. If corners map to (2.3, 4.0, 1.7) and
		/// (3.6, 5.2, 2.9), floor and ceiling give (2,4,1) to (4,6,3), so 8 voxels receive the
		/// value. Later voxels overwrite earlier ones, and boxes outside the destination are
		/// skipped.
		/// </summary>
		private double[] TransformStats(Region3i region, ICoordinateTransformer transformer, IProgressTracker tracker) {
			int rw = region.Width;
			int rh = region.Height;
			int rd = region.Depth;
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;
			Region3i dstVolume = new Region3i(rw, rh, rd);
			double[] result = new double[rw * rh * rd];

			double[] stats = this.StatsVolume;
			tracker.AddWork(d);
			for (int k = 0; k < d; k++) {
				for (int j = 0; j < h; j++) {
					for (int i = 0; i < w; i++) {
						double value = stats[k * w * h + j * w + i];

						// Min and Max after Floor and Ceiling keep the box valid when the
						// transform flips an axis.
						Vector3i s1 = Vector3i.Floor(transformer.TransformCoordinate(i + 0, j + 0, k + 0));
						Vector3i s2 = Vector3i.Ceiling(transformer.TransformCoordinate(i + 1, j + 1, k + 1));
						Vector3i min = Vector3i.Min(s1, s2);
						Vector3i max = Vector3i.Max(s1, s2);

						for (int zi = min.Z; zi < max.Z; zi++) {
							for (int yi = min.Y; yi < max.Y; yi++) {
								for (int xi = min.X; xi < max.X; xi++) {
									// Writes outside the destination region are dropped rather
									// than wrapped.
									if (dstVolume.Contains(xi, yi, zi)) {
										result[zi * rw * rh + yi * rw + xi] = value;
									}
								}
							}
						}
					}
				}
				tracker.AddDone(1);
			}
			return result;
		}

		/// <summary>
		/// For each location in the target, this loads one value from the source
		/// and copies this source value to the location specified by the target field.
		/// </summary>
		private double[] TransformStats_WithReverse(double[] srcData, Region3i region, ICoordinateTransformer transformer, IProgressTracker tracker) {
			// srcData must be laid out with FmriPars' width, height and depth. Destination voxels
			// that map back outside that volume stay 0.
			int rw = region.Width;
			int rh = region.Height;
			int rd = region.Depth;
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;
			Region3i srcVolume = new Region3i(w, h, d);
			double[] result = new double[rw * rh * rd];

			tracker.AddWork(rd);
			for(int k = 0; k < rd; k++) {
				for(int j = 0; j < rh; j++) {
					for(int i = 0; i < rw; i++) {
						// Each destination voxel maps back to a BOLD position, which is sampled
						// with tricubic interpolation.
						Vector3 s = transformer.TransformCoordinateBack(i, j, k);
						if(srcVolume.Contains(s)) {
							result[k * rw * rh + j * rw + i] = Interpolation.SampleTriCubic(srcData, w, h, d, s);
						}
					}
				}
				tracker.AddDone(1);
			}
			return result;
		}

		#region History Loading/Saving
		/// <summary>
		/// Look up the history file in the FmriPars object. 
		/// </summary>
		public double[] LoadHistoryFile() {
			// Convenience overload that uses the current history path and FmriResult's scaling.
			return LoadHistoryFile( this.FmriPars.HistoryFilePath, this.FmriResult.Slope, this.FmriResult.Intercept );
		}

		/// <summary>
		/// Loads a history activation file. Every frame is read using the
		/// dimensions of the first frame.
		/// </summary>
		public static double[] LoadHistoryFile(string path, double slope, double intercept) {
			// Returns null when the file does not exist; an empty file makes ElementAt(0) throw.
			// Frames are placed back to back, reg0.Volume values each, so frame f starts at
			// f*reg0.Volume.
			if (!System.IO.File.Exists(path)) {
				return null;
			}

			IEnumerable<IImageStack> imageSeriesImages = TexFile4D.Read( path );

			// Count and ElementAt re-enumerate the sequence returned by TexFile4D.Read.
			int time_ct = imageSeriesImages.Count();
			PixelRegion reg0 = imageSeriesImages.ElementAt(0).PixelRegion;
			int j = 0;

			byte[] data = new byte[ reg0.Volume *
				Util.PixelSize(reg0.PixelType) ];
			double[] outdata = new double[reg0.Volume * time_ct];

			using( var ms = new System.IO.MemoryStream( data ) ) {
				using( var br = new System.IO.BinaryReader( ms ) ) {
					// The PixelStream writes into data through ms, and br reads the same bytes
					// back.
					var pix = new PixelStream( ms, reg0 );
					foreach( IImageStack img in imageSeriesImages ) {
						img.PixelDistributer.PixelSourceReady +=
							delegate( Object src, PixelSourceArgs e ) {
							e.PixelSource.Fill( pix );
						};
						img.DistributePixels( new DummyProgressTracker() );
						// Rewinding before reading means the next frame's fill also starts at
						// offset 0 and overwrites the shared buffer.
						ms.Seek( 0, System.IO.SeekOrigin.Begin );
						for( int i = 0; i < reg0.Volume; i++ ) {
							// Each stored ushort is turned back into a statistic: with slope 1000
							// and intercept 32768, a stored 35268 reads as 2.5. The result is
							// rounded to float precision.
							outdata[ j++ ] = (float)(( br.ReadUInt16() - intercept ) / slope );
						}
					}
				}
			}

			return outdata;
		}

		/// <summary>
		/// Inverse of LoadHistoryFile: every value is scaled with FmriResult's slope and intercept,
		/// truncated to ushort, and written as n frames of the region's size, each frame using the
		/// given transform.
		/// </summary>
		private void SaveHistoryFile(string path, PixelRegion region, Matrix transform, double[] history) {
			int rw = region.Width;
			int rh = region.Height;
			int rd = region.Depth;
			// Frame count from integer division; 3 volumes' worth of values gives n = 3.
			int n = history.Length / rw / rh / rd;

			byte[] data = new byte[history.Length * 2];
			using (var ms = new System.IO.MemoryStream(data)) {
				using (var bw = new System.IO.BinaryWriter(ms)) {
					for (int i = 0; i < history.Length; i++) {
						// With slope 1000 and intercept 32768, a statistic of 2.5 is stored as
						// 35268.
						bw.Write((ushort)(history[i] * FmriResult.Slope + FmriResult.Intercept));
					}

					TexFile4D.Write(path, rw, rh, rd, n, transform, data, PixelType.UnsignedShort);
				}
			}
		}
		#endregion

		/// <summary>
		/// Creates the activation and statistic providers and a test provider built on both, loads
		/// its tests, and publishes all three in Scene.NamedResources. CollectStats and
		/// TransformAtlas read them back under the same keys.
		/// </summary>
		private void InitializeProviders(IProgressTracker progressTracker) {
			Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationProvider activationProvider = new Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.ActivationProvider();
			progressTracker.SetProgress(33.33);
			Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationStatisticProvider statisticProvider = new Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.ActivationStatisticProvider();
			progressTracker.SetProgress(66.66);
			Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IfMriTestProvider testProvider = new Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.fMriTestProvider(statisticProvider, activationProvider);
			testProvider.LoadTests();
			progressTracker.SetProgress(1.0);
			// Later runs overwrite these entries with new providers.
			Scene.NamedResources["fMriActivationProvider"] = activationProvider;
			Scene.NamedResources["fMriStatisticProvider"] = statisticProvider;
			Scene.NamedResources["fMriTestProvider"] = testProvider;
		}

		/// <summary>
		/// History goes to the statistic provider and the thresholded statistics to the activation
		/// provider, both with the same test name, world transform and region.
		/// </summary>
		private void CollectStats(Matrix toMNI, double[] stats, double[] history, PixelRegion region, IProgressTracker progressTracker) {
			var statisticProvider = (Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationStatisticProvider)Scene.NamedResources["fMriStatisticProvider"];
			var activationProvider = (Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationProvider)Scene.NamedResources["fMriActivationProvider"];
			statisticProvider.GenerateStats("aTestName", toMNI, history, region, progressTracker);
			activationProvider.GenerateStats("aTestName", toMNI, stats, region, progressTracker);
		}

		/// <summary>
		/// Applies the same template-to-anatomy transformer to both providers' atlases, reporting
		/// half progress after the first.
		/// </summary>
		private void TransformAtlas(ICoordinateTransformer transformer, IProgressTracker progressTracker) {
			var statisticProvider = (Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationStatisticProvider)Scene.NamedResources["fMriStatisticProvider"];
			var activationProvider = (Meltavex.PACS.Graphics.Drawing.Modules.Activation.Infrastructure.Interfaces.IActivationProvider)Scene.NamedResources["fMriActivationProvider"];
			statisticProvider.TransformAtlas(transformer);
			progressTracker.SetProgress(0.5);
			activationProvider.TransformAtlas(transformer);
			progressTracker.SetProgress(1.0);
		}

		/// <summary>
		/// When both the BOLD and T1 registrations are found, their deformation fields are chained:
		/// each normalized texture point goes through the BOLD field, into T1 cube space, through
		/// the T1 field and back, and the total displacement is stored in the BOLD field. The BOLD
		/// subseries is then moved from T2 template space to T1 template space.
		/// </summary>
		private void CombineTransformations(Image3DModel bold, Image3DModel anatomic, Image3DModel t2, Image3DModel t1) {
			var boldReg = bold.TopModel.GetAllDecendantsOfType<IDeformableRegistration>().Where(g => g.PresentationId == bold.PresentationId).FirstOrDefault();
			var anatomicReg = bold.TopModel.GetAllDecendantsOfType<IDeformableRegistration>().Where(g => g.PresentationId == t1.PresentationId).FirstOrDefault();
			// Without both registrations the field composition is skipped, but the subseries
			// transform below is still updated.
			if (boldReg != null && anatomicReg != null) {
				// Maps BOLD cube coordinates into T1 cube coordinates; its inverse brings points
				// back after the T1 field is applied.
				Matrix toAnatomic = bold.Cube.ToWorldTransform * t1.Cube.FromWorldTransform;
				Matrix fromAnatomic = Matrix.Invert(toAnatomic);

				Vector3i dim = boldReg.GetTextureDim();
				Vector3[] texPts = new Vector3[dim.X * dim.Y * dim.Z];
				int q = 0;
				for (int k = 0; k < dim.Z; k++) {
					for (int j = 0; j < dim.Y; j++) {
						for (int i = 0; i < dim.X; i++) {
							// Grid points are normalized by the texture size, so with dim.X 4
							// index 2 becomes 0.5.
							Vector3 inPoint = new Vector3((float)i / (float)dim.X, (float)j / (float)dim.Y, (float)k / (float)dim.Z);
							Vector3 p = boldReg.TranslateForward(inPoint);
							p = Vector3.TransformCoordinate(p, toAnatomic);
							p = anatomicReg.TranslateForward(p);
							p = Vector3.TransformCoordinate(p, fromAnatomic);
							// Stored as displacement from the start point, not as an absolute
							// position.
							texPts[q++] = p - inPoint;
						}
					}
				}
				boldReg.SetTexturePoints(texPts);
			}

			var ss = bold.GetFirstAncestorsOfType<SubSeriesModel>();
			var parent = ss.Parent;
			// The new world transform is the old world transform times T2's from-world times T1's
			// to-world. Multiplying by the inverse parent world transform turns it back into a
			// parent-relative transform.
			ss.ToParentTransform = ss.ToWorldTransform * t2.FromWorldTransform * t1.ToWorldTransform * Matrix.Invert(parent.ToWorldTransform);
		}

		/// <summary>
		/// Sets DoF, threshold, display range and the scaled texture data. Storage scaling is fixed
		/// at slope 1000 and intercept 32768; the slope and intercept computed from the filtered
		/// range are used only for MinNormalized and MaxNormalized.
		/// </summary>
		private void PostProcessStats() {
			FmriPars.DoF = CalculateDoF();

			// Must follow the DoF assignment above, because the threshold reads FmriPars.DoF.
			FmriResult.ThresholdStats = CalculateStatsThreshold();
			StatsVolumeFiltered = new double[StatsVolume.Length];
			FilterStatsUsingThreshold(StatsVolume, FmriResult.ThresholdStats, StatsVolumeFiltered);

			double slope, intercept, min, max;
			CalculateStatsResultMinMax(StatsVolumeFiltered, out min, out max, out slope, out intercept);
			FmriResult.Min = min;
			FmriResult.Max = max;
			// With these fixed values a statistic s is stored as s*1000 + 32768, so s = 2.5
			// becomes 35268.
			FmriResult.Slope = 1000;
			FmriResult.Intercept = 32768;
			// With filtered min 0 and max 8, the computed slope is 65535/8 and the intercept 0,
			// giving MinNormalized 0 and MaxNormalized 1.
			FmriResult.MinNormalized = (FmriResult.Min * slope + intercept) / 65535;
			FmriResult.MaxNormalized = (FmriResult.Max * slope + intercept) / 65535;

			StatsVolumeScaled = new ushort[StatsVolume.Length];
			try {
				// The unfiltered statistics are scaled, so the texture still holds sub-threshold
				// values; the threshold travels separately in the padding range built by
				// CreatePixelInfoForStatsTexture.
				ScaleData(StatsVolume, FmriResult.Slope, FmriResult.Intercept, StatsVolumeScaled);

			} catch {
				StatsVolumeScaled = null;
			}
		}

		/// <summary>
		/// Computes statistics from betas already held in BetasVolume. On cancellation or error
		/// StatsVolume becomes null, which PostProcessStats' caller checks.
		/// </summary>
		private void ComputeStats_WholeVolume(IProgressTracker progressTracker, System.Threading.Tasks.ParallelOptions po) {
			int d = FmriPars.Depth;
			StatsVolume = new double[FmriPars.Width * FmriPars.Height * d];
			progressTracker.AddWork(d);
			try {
				System.Threading.Tasks.Parallel.For(0, d, po, sliceNum => {
					po.CancellationToken.ThrowIfCancellationRequested();
					progressTracker.AddDone(1);
					ComputeStats_WithBetas_PerSlice(sliceNum);
				});
			} catch {
				StatsVolume = null;
			}
		}

		/// <summary>
		/// For each masked voxel, the betas are copied out of BetasVolume at stride DMColumnCount
		/// and the statistic is computed from the normalized series. The result is rounded to float
		/// precision before it is stored.
		/// </summary>
		private void ComputeStats_WithBetas_PerSlice(int sliceNum) {
			int h = FmriPars.Height;
			int w = FmriPars.Width;

			int sliceByteStart = w * h * sliceNum;
			int t = DMPars.DMColumnCount;
			
			for(int y = 0; y < h; y += 1) {
				for(int x = 0; x < w; x += 1) {
					if(_thresholdVolMask[sliceByteStart + y * w + x] != 0) {
						double[] voxelValues = GetTimeSeriesDataForVoxel(x, y, sliceNum);
						int idx = sliceByteStart + y * w + x;
						int offset = idx * t;
						double[,] dataBetas = new double[t, 1];
						for(int i = 0; i < t; i++) {
							dataBetas[i, 0] = BetasVolume[offset + i];
						}

						// This path normalizes but does not apply W or the DCT, and the statistic
						// is taken against _designMatrix.
						StatsVolume[idx] = (float)ComputeStats_SingleVoxel(NormalizeVoxelData(voxelValues), dataBetas);
					}
				}
			}
		}

		/// <summary>
		/// Copies the series into an n-by-1 column, 8 bytes per double, as GLMSolver expects.
		/// </summary>
		private double ComputeStats_SingleVoxel(double[] voxelData, double[,] betas) {
			double[,] filteredVoxelData = new double[voxelData.Length, 1];
			Buffer.BlockCopy(voxelData, 0, filteredVoxelData, 0, voxelData.Length * 8);
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeStatsSingleVoxel_WithWeights( betas, _designMatrix, filteredVoxelData, _contrasts, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.DoF);
		}
		
		/// <summary>
		/// Upper t quantile at ConfidenceLevel, scaled by 1.75. With 98 degrees of freedom and
		/// 0.995 the quantile is about 2.63, giving a threshold near 4.6.
		/// </summary>
		private double CalculateStatsThreshold() {
			return alglib.invstudenttdistribution(FmriPars.DoF, FmriPars.ConfidenceLevel) * 1.75;
		}

		/// <summary>
		/// With 100 kept scans this gives 98.
		/// </summary>
		private int CalculateDoF() {
			return FmriPars.NonIgnoredTotalCount - 2;
		}
		
		/// <summary>
		/// Smooths the statistics by a round trip through ushort, keeps only masked voxels, and
		/// writes the result as rotated and flipped text.
		/// </summary>
		private unsafe void SmoothStatResult(double[] statsData) {
			// Skips when Min or Max exceeds 32 in magnitude, so s*Slope + Intercept stays within
			// ushort range: 32*1000 + 32768 = 64768.
			if (Math.Abs(FmriResult.Min) > 32 || Math.Abs(FmriResult.Max) > 32) {
				return;
			}
			int statsLength = statsData.Length;
			double[] result = new double[statsLength];
			ushort[] convert = new ushort[statsLength];
			ushort[] smoothed = new ushort[statsLength];

			int smoothedByteCt = smoothed.Length * 2;

			System.Threading.Tasks.Parallel.For( 0, convert.Length, i => {
				convert[ i ] = (ushort)( statsData[ i ] * FmriResult.Slope + FmriResult.Intercept );
			} );

			float sigma = 1f;
			int radius = 3;
			var kernel = ImageProcessingHelper.CreateGaussian1DKernel( sigma, radius );
			float kernelSum = kernel.Sum();
			// The kernel is renormalized when its sum is more than 1e-4 away from 1, so smoothing
			// keeps the overall level.
			if( Math.Abs( kernelSum - 1 ) > 0.0001 ) {
				for( int i = 0; i < kernel.Length; i++ ) {
					kernel[ i ] = kernel[ i ] / kernelSum;
				}
			}

			// Pinning keeps both arrays at fixed addresses while the pointer-based kernel reads
			// and writes them.
			fixed( ushort* pSrc = convert ) {
				fixed( ushort* pDest = smoothed ) {
					byte* psrc = (byte*)pSrc;
					byte* pdst = (byte*)pDest;

					Apply3DSeparableKernel( psrc, smoothedByteCt, pdst, smoothedByteCt, kernel, kernel, kernel, FmriPars );
				}
			}

			// Voxels outside the mask are forced to 0; the rest are unscaled with the same slope
			// and intercept used above.
			System.Threading.Tasks.Parallel.For( 0, smoothed.Length, i => {
				if( _thresholdVolMask[ i ] == 0 ) {
					result[ i ] = 0;
				} else {
					result[ i ] = ( smoothed[ i ] - FmriResult.Intercept ) / FmriResult.Slope;
				}
			} );

			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;
			// Rotated then flipped before writing; the text is laid out with the original w and h.
			double[] data_ccw = RotateData_1D_CounterClockwise( result, w, h, d, 1 );
			double[] data_ccw_flipped = FlipDataVertically( data_ccw, w, h, d, 1 );
			string statsStrVal = GenerateStringFromMatrix( data_ccw_flipped, w, h, d );
			using( var sw = new StreamWriter( System.IO.Path.Combine( System.Windows.Forms.Application.LocalUserAppDataPath, "stats-smoothed.txt" ) ) ) {
				sw.Write( statsStrVal );
			}
		}

		/// <summary>
		/// Zeros negative template-space statistics and writes them as a new frame after any
		/// existing history frames, or as the only frame when there is no history, then appends a
		/// meta entry. MNI_T2_Region, MNI_T2_Transform and StatsTransformed must already be set by
		/// CoRegistration.
		/// </summary>
		public void SaveStatsToHistory(double[] history) {
			var rg = this.FmriResult.MNI_T2_Region;
			var tx = this.FmriResult.MNI_T2_Transform;

			double[] statsFiltered = new double[FmriResult.StatsTransformed.Length];
			// Only statistics at or above 0 go into the history.
			this.FilterStatsUsingThreshold( this.FmriResult.StatsTransformed, 0, statsFiltered );
			
			try {
				// A null history means no file existed, so the file is created with just this
				// frame.
				if( history == null ) {
					SaveHistoryFile(FmriPars.HistoryFilePath, rg, tx, statsFiltered);
				} else {
					int statsLength = statsFiltered.Length;
					double[] historyWithStats = new double[history.Length + statsLength];
					Array.Copy( history, historyWithStats, history.Length );
					Array.Copy( statsFiltered, 0, historyWithStats, history.Length, statsLength );
					SaveHistoryFile(FmriPars.HistoryFilePath, rg, tx, historyWithStats);
				}
			} catch (Exception) {
				throw;
			}
			// The meta entry is appended only after the history file was written without error.
			this.AppendMetaInfo();
		}
		/// <summary>
		/// Loads the existing meta collection if the file exists, appends FmriMeta, and saves the
		/// whole collection again. A missing file starts a new collection; read and write errors
		/// propagate to the caller.
		/// </summary>
		private void AppendMetaInfo() {
			FmriMetaCollection metaCollection = null;
			string metaStr = "";
			try {
				if( System.IO.File.Exists( this.FmriPars.MetaInfoFilePath ) ) {
					using( System.IO.StreamReader sr = new System.IO.StreamReader( this.FmriPars.MetaInfoFilePath ) ) {
						// DTD processing is prohibited and no resolver is set, so the reader does
						// not fetch external entities while parsing.
						XmlReaderSettings readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
						using( XmlReader xr = XmlReader.Create( sr, readerSettings ) ) {
							XmlSerializer deserializer = new XmlSerializer( typeof( FmriMetaCollection ) );
							metaCollection = deserializer.Deserialize( xr ) as FmriMetaCollection;
						}
					}
				}
			} catch( Exception ) {
				throw;
			}
			// An empty or mistyped document deserializes to null and is replaced by an empty
			// collection.
			if( metaCollection == null ) {
				metaCollection = new FmriMetaCollection();
			}
			if( metaCollection.Metas == null ) {
				metaCollection.Metas = new List<FmriMetaInfo>();
			}
			metaCollection.Metas.Add( FmriMeta );
			// Serialized to a string first, then parsed into an XmlDocument, which writes the
			// file.
			metaStr = SerializingBase.SerializeToString( metaCollection );
			XmlDocument metaDoc = new XmlDocument();
			// No resolver, so loading the serialized text resolves no external references.
			metaDoc.XmlResolver = null;
			try {
				metaDoc.LoadXml( metaStr );
				metaDoc.Save( this.FmriPars.MetaInfoFilePath );
			} catch( Exception ) {
				throw;
			}
		}
		#endregion

		#region Private helpers
		/// <summary>
		/// Shifts each sample and multiplies by its time point's scale. Raw 33768 with shift -32768
		/// gives 1000; with scale 100/800 = 0.125 that becomes 125. The input may be no longer than
		/// ScalesVol.
		/// </summary>
		private double[] NormalizeVoxelData( double[] input ) {
			double[] normalized = new double[ input.Length ];
			for( int i = 0, j = normalized.Length; i < j; i++ ) {
				normalized[ i ] = ( input[i] + FmriPars.ShiftAmt ) * ScalesVol[i];
			}
			return normalized;
		}

		/// <summary>
		/// Turns the series into an n-by-1 column, multiplies by weight, then applies filter.
		/// </summary>
		private double[,] GetFilteredData(double[] data, double[,] filter, double[,] weight) {
			double[,] inputData = new double[data.Length, 1];

			for(int i = 0, j = data.Length; i < j; ++i) {
				inputData[i, 0] = data[i];
			}

			// The weight matrix is applied before the filter.
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ApplyFilter(filter, (double[,])(new WMatrix(weight) * (WMatrix)inputData));
		}
		
		/// <summary>
		/// Finds min and max and the linear map sending them to 0 and 65535. Min -2 and max 6 give
		/// slope 65535/8 = 8191.875 and intercept 16383.75. Equal min and max keep slope 1 and
		/// intercept 0.
		/// </summary>
		private void CalculateStatsResultMinMax( double[] data, out double min, out double max, out double slope, out double intercept ) {
			int numVals = data.Length;
			min = double.MaxValue;
			max = double.MinValue;
			for( int i = 0; i < numVals; ++i ) {
				double value = data[i];
				if( value > max )
					max = value;
				if( value < min )
					min = value;
			}
			slope = 1.0;
			intercept = 0.0;
			int floor = 0;
			// floor is 0, so the full ushort range is used and the intercept reduces to
			// -min*slope.
			if( max != min ) {
				slope = (ushort.MaxValue - floor * 2) / (max - min);
				intercept = -1.0 * (min) * slope + floor;
			}
		}

		/// <summary>
		/// Each value becomes value*slope + intercept, truncated toward zero by the cast, with
		/// iterations running in parallel over independent indices.
		/// </summary>
		private void ScaleData( double[] inData, double slope, double intercept, ushort[] scaledData ) {
			int imgVolMax = inData.Length;

			System.Threading.Tasks.Parallel.For( 0, imgVolMax, idx => {
				scaledData[ idx ] = (ushort)( inData[ idx ] * slope + intercept );
			} );
		}

		/// <summary>
		/// Appends each matching model's bytes back to back in list order; models of other loaders
		/// are skipped without leaving a gap. dstImageVol must be large enough for all of them.
		/// </summary>
		public void RetrieveImageTimeSeriesData(List<Image3DModel> i3ds, byte[] dstImageVol) {
			int offset = 0;
			foreach (Image3DModel im in i3ds) {
				// Filters again on the BOLD loader, even though callers already pass only BOLD
				// models.
				if (im.PresentationId == _loaderGuid) {
					byte[] imgData = im.GetImageData();
					Buffer.BlockCopy(imgData, 0, dstImageVol, offset, imgData.Length);
					offset += imgData.Length;
				}
			}
		}

		/// <summary>
		/// Reads the bytes as unsigned 16-bit values and divides by 65535, so 32768 becomes about
		/// 0.50001. Any other pixel type throws.
		/// </summary>
		public static unsafe double[] ConvertDataToFloatingPoint(byte[] data, PixelType pixType) {
			if (pixType != PixelType.UnsignedShort)
				throw new ArgumentException(Strings.PixeltypeMustBeOfTypeUnsignedshort);

			int bytesPerPix = Util.PixelSize(pixType);
			fixed (byte* pData = data) {
				ushort* pUS = (ushort*)pData;
				int count = data.Length / bytesPerPix;
				double[] converted = new double[count];
				double denom = ushort.MaxValue;
				// The parallel loop completes before the fixed block ends, so the pinned pointer
				// stays valid for every iteration.
				System.Threading.Tasks.Parallel.For(0, count, i => {
					converted[i] = pUS[i] / denom;
				});
				return converted;
			}
		}

		/// <summary>
		/// Returns a copy in which every ushort is moved by shiftAmt and cast back to ushort; only
		/// UnsignedShort data is accepted.
		/// </summary>
		private unsafe byte[] ShiftData(byte[] data, double shiftAmt) {
			if (FmriPars.PixelType != PixelType.UnsignedShort)
				throw new ArgumentException(Strings.PixeltypeMustBeOfTypeUnsignedshort);

			byte[] shifted = null;
			fixed (byte* pData = data) {
				ushort* pUS = (ushort*)pData;
				int count = data.Length / FmriPars.BytesPerPix;
				ushort[] tempData = new ushort[count];
				System.Threading.Tasks.Parallel.For(0, count, i => {
					tempData[i] = (ushort)(pUS[i] + shiftAmt);
				});
				shifted = new byte[data.Length];
				Buffer.BlockCopy(tempData, 0, shifted, 0, data.Length);
				return shifted;
			}
		}

		/// <summary>
		/// Reads one voxel's kept time series from ImageDataPreprocessed as ushort values,
		/// truncating the float coordinates.
		/// </summary>
		private unsafe double[] GetTimeSeriesDataForVoxel(float x, float y, float z) {
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int timeCt = FmriPars.NonIgnoredTotalCount;
			double[] values = new double[timeCt];
			fixed (byte* pData = ImageDataPreprocessed) {
				ushort* pUS = (ushort*)pData;
				// Voxel (10, 20, 5) in a 64x64 slice is 4096*5 + 64*20 + 10 = 21770.
				int voxelIdx = w * h * (int)z + w * (int)y + (int)x;
				for (int i = 0; i < timeCt; i++) {
					// Time point i of that voxel sits one full volume further per step: at i = 2
					// with 122880 voxels it is 267530.
					int idx = FmriPars.VolPixCount * i + voxelIdx;
					values[i] = pUS[idx];
				}
			}
			return values;
		}

		/// <summary>
		/// Computes the per-volume means once; they feed both the intensity scales and the mask
		/// thresholds.
		/// </summary>
		private unsafe void CalculateImageScales(byte[] imageVols, int seriesCt) {
			double[] means = new double[ seriesCt ];

			this.ScalesVol = new double[seriesCt];
			this.CalculateIntensityScales( imageVols, seriesCt, means, this.ScalesVol );
			this.CalculateMask( imageVols, seriesCt, means );
			if( _WriteDebugInfo )
				WriteThresholdMaskToDisk();
		}

		/// <summary>
		/// Computes each kept volume's foreground mean in parallel, then gives every time point the
		/// same scale, 100 divided by the average of those means. Means 790 and 810 average 800, so
		/// every scale is 0.125. A zero average leaves the scales at 0.
		/// </summary>
		private unsafe void CalculateIntensityScales( byte[] imageVols, int seriesCt, double[] means, double[] scalesVol ) {
			if( seriesCt < 1 )
				return;

			// Bytes per volume, assuming imageVols holds exactly seriesCt equal volumes.
			int volSize = imageVols.Length / seriesCt;

			System.Threading.Tasks.Parallel.For( 0, seriesCt, i => {
				fixed( byte* pImgVol = imageVols ) {
					means[ i ] = this.CalculateMean( pImgVol + volSize * i, volSize );
				}
			} );

			double meanOfAllMeans = means.Average();
			// With an average of 0 the freshly allocated scales stay 0, so normalized series
			// become all zeros.
			if( meanOfAllMeans == 0 )
				return;

			// A single global scale rather than one per volume: every entry gets the same value.
			for (int i = 0; i < seriesCt; i++)
				scalesVol[i] = 100.0/ meanOfAllMeans;
		}

		/// <summary>
		/// Marks a voxel when, in any kept volume, its shifted value reaches 80 percent of that
		/// volume's mean. Volumes are scanned in parallel, and they only ever write 1 into a new
		/// all-zero array.
		/// </summary>
		private unsafe void CalculateMask( byte[] imageVols, int seriesCt, double[] means ) {
			if( FmriPars.PixelType != PixelType.UnsignedShort )
				throw new ArgumentException( Strings.PixeltypeMustBeOfTypeUnsignedshort );

			double[] thresholds = new double[seriesCt];
			for (int i = 0; i < seriesCt; ++i) {
				// A volume mean of 800 gives a cutoff of 640.
				thresholds[i] = means[i] * 0.8;
			}

			_thresholdVolMask = new byte[ FmriPars.VolPixCount ];
			int volSize = imageVols.Length / seriesCt;
			System.Threading.Tasks.Parallel.For( 0, seriesCt, seriesIdx => {
				fixed( byte* pImgVol = imageVols ) {                    
					ushort* pVolImg = (ushort*)(pImgVol + volSize * seriesIdx);
					for( int pixIdx = 0; pixIdx < volSize / FmriPars.BytesPerPix; pixIdx++ ) {
						// The shift is applied before the comparison, matching how CalculateMean
						// computed the mean.
						if( (int)pVolImg[ pixIdx ] + FmriPars.ShiftAmt >= thresholds[seriesIdx] )
							_thresholdVolMask[ pixIdx ] = (byte)1;
					}
				}
			} );
		}

		/// <summary>
		/// Writes the mask as a one-frame byte tex file with the BOLD world transform, and also as
		/// rotated, flipped text through WriteBetasToDisk.
		/// </summary>
		private unsafe void WriteThresholdMaskToDisk() {
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;
			TexFile4D.Write( ThresholdFilePath,
				w,
				h,
				d,
				1,
				FmriPars.BaseTx,
				_thresholdVolMask,
				PixelType.UnsignedByte );
			
			double[] thresholdVolMask = new double[_thresholdVolMask.Length];
			fixed (byte* pThresh = _thresholdVolMask) {
				fixed (double* pDData = thresholdVolMask) {
					for (int i = 0; i < _thresholdVolMask.Length; i++) {
						pDData[i] = pThresh[i];
					}
				}
			}

			// Rotated then flipped into the same layout used for the beta text files.
			double[] thresholdVolMask_ccw = RotateData_1D_CounterClockwise(thresholdVolMask, w, h, d, 1);
			double[] thresholdVolMask_ccw_flip = FlipDataVertically(thresholdVolMask_ccw, w, h, d, 1);
			WriteBetasToDisk(Threshold_Text_Filepath, thresholdVolMask_ccw_flip, w, h, d, 1);
		}

		/// <summary>
		/// Pins the array and forwards its byte length to the pointer overload.
		/// </summary>
		private unsafe void CalculateMean( byte[] imageVol, out double mean ) {
			fixed( byte* pImgVol = imageVol ) {
				int len = imageVol.Length;
				mean = this.CalculateMean( pImgVol, len );
			}
		}

		/// <summary>
		/// Two-pass foreground mean. A cutoff is the plain shifted mean over the whole volume
		/// divided by 8, and the result is the mean of shifted values above that cutoff, so dark
		/// background drops out. Returns 0 when no voxel exceeds the cutoff, and throws for pixel
		/// types other than UnsignedShort.
		/// </summary>
		private unsafe double CalculateMean( byte* pImageVol, int len ) {
			int numSlices = FmriPars.Depth;
			int width = FmriPars.Width;
			int height = FmriPars.Height;
			
			double sum = 0;
			double backgroundSum = 0;

			double mean;
			if( FmriPars.PixelType == PixelType.UnsignedShort ) {
				ushort* pImagePtr = (ushort*)pImageVol;
				for( int i = 0; i < len / 2; i++ ) {
					sum += pImagePtr[ i ];
				}
				// len is in bytes, so len/2 ushorts are summed, while the divisor is the FmriPars
				// voxel count.
				mean = ( sum / (double)( numSlices * width * height ) ) + FmriPars.ShiftAmt;
				// A plain shifted mean of 400 gives a cutoff of 50.
				mean /= 8;
				int validPixCt = 0;
				// The second pass averages only voxels strictly above the cutoff.
				for( int i = 0; i < len / 2; i++ ) {
					double pixVal = (double)pImagePtr[ i ] + FmriPars.ShiftAmt;
					if( pixVal > mean ) {
						backgroundSum += pixVal;
						validPixCt++;
					}
				}
				if( validPixCt > 0 )
					mean = backgroundSum / validPixCt;
				else
					mean = 0;
			} else {
				throw new ArgumentException( Strings.PixeltypeMustBeOfTypeUnsignedshort );
			}
			return mean;
		}

		/// <summary>
		/// Shows the current design matrix, or a message when none has been built. The matrix is
		/// flattened row by row and shown with columns as width and scans as height.
		/// </summary>
		public void DisplayDesignMatrix() {
			if(_designMatrix == null) {
				System.Windows.Forms.MessageBox.Show(Strings.TimingDescriptionHasNotBeenCreated);
				return;
			}
			int numRows = _designMatrix.GetLength(0);
			int numCols = _designMatrix.GetLength(1);
			int designMatrixCount = numRows * numCols;
			double[] dsnMatrixTyped = new double[designMatrixCount];
			// BlockCopy copies a rectangular array in row-major order, 8 bytes per value.
			Buffer.BlockCopy( _designMatrix, 0, dsnMatrixTyped, 0, designMatrixCount * 8 );
			DisplayDesignMatrixDialog(dsnMatrixTyped, numCols, numRows);
		}

		/// <summary>
		/// Opens a non-modal matrix viewer over the given values.
		/// </summary>
		public void DisplayDesignMatrixDialog(IList<double> values, int w, int h) {
			var matrixWindow = new DesignMatrix.MatrixDisplay(values, w, h);
			matrixWindow.Show();
		}

		/// <summary>
		/// Delegates filtering to TimingDescription.FilterTimingDescData.
		/// </summary>
		public double[] FilterDataByTiming(double[] original, Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimingDescription td) {
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimingDescription.FilterTimingDescData(original, td);
		}

		/// <summary>
		/// Copies a 1D array into an n-by-1 column, 8 bytes per double.
		/// </summary>
		private double[,] ConvertToColumnArray(double[] original) {
			int len = original.Length;
			double[,] converted = new double[len, 1];
			int byteCt = len * 8;
			Buffer.BlockCopy( original, 0, converted, 0, byteCt );
			return converted;
		}

		/// <summary>
		/// Splits a ushort volume into slices and builds a DICOM image for each, placing slice i at
		/// (0,0,i) transformed by the reference coordinate system, then hands each image to the
		/// container's capture on the UI thread.
		/// </summary>
		private void ExportToDicom(ushort[] data) {
			int width = FmriPars.Width;
			int height = FmriPars.Height;
			int depth = FmriPars.Depth;
			int sliceByteCt = width * height * FmriPars.BytesPerPix;
			IImageLoader loader = this.Scene.ImageLoaders.Where(il => il.PresentationId == _loaderGuid).FirstOrDefault();
			PixelOrientation orientation = loader.Stacks[0].PixelOrientation;
			Matrix rcsTx = orientation.ReferenceCoordinateSystemTransform;
			// Only the first slice is created with storing enabled; the flag is cleared after it.
			bool shouldStoreDicoms = true;
			for(int i = 0; i < depth; ++i) {
				byte[] sliceData = new byte[sliceByteCt];
				// BlockCopy offsets are in bytes, so slice i starts at i*width*height*BytesPerPix.
				Buffer.BlockCopy(data, i * sliceByteCt, sliceData, 0, sliceByteCt);
				using(MemoryStream m = new MemoryStream(sliceData)) {
					PixelRegion reg = new PixelRegion(0, 0, 0, width, height, 1, new PixelInfo(PixelType.UnsignedShort));
					PixelStream imgStream = new PixelStream(m, reg);
					PixelOrientation newOrientation = orientation.Clone();
					newOrientation.ImagePosition = Vector3.TransformCoordinate(new Vector3(0, 0, i), rcsTx);
					byte[] image = loader.CreateDicomImage(imgStream, newOrientation, "-stats", false, shouldStoreDicoms, true);
					shouldStoreDicoms = false;
					// Invoke runs the capture on the control's UI thread and waits for it.
					_uiControl.Invoke(new System.Windows.Forms.MethodInvoker(() => {
						Container.DoImageCapture(image);
					}));
				}
			}
		}
		#endregion

		#region Transformations
		/// <summary>
		/// Push resampling of the raw BOLD volume, like TransformStats, on data scaled to 0..1. The
		/// result is stored as value*65535 in ushort and written to the BOLD transformed image
		/// path.
		/// </summary>
		private void TransformVolume(Image3DModel bold, ICoordinateTransformer transformer, PixelRegion transformedRegion, Matrix txMatrix) {
			bold.LockForReading();
			byte[] imageData = bold.GetImageData();
			bold.UnlockForReading();

			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;

			int tw = transformedRegion.Width;
			int th = transformedRegion.Height;
			int td = transformedRegion.Depth;
			double[] floatingData = ConvertDataToFloatingPoint(imageData, FmriPars.PixelType);
			double[] outputData = new double[tw * th * td];

			for (int k = 0; k < d; k++) {
				for (int j = 0; j < h; j++) {
					for (int i = 0; i < w; i++) {
						double value = floatingData[k * w * h + j * w + i];

						// Floor and Ceiling of the two transformed corners bound the destination
						// voxels covered by this source voxel.
						Vector3i s1 = Vector3i.Floor(transformer.TransformCoordinate(i + 0, j + 0, k + 0));
						Vector3i s2 = Vector3i.Ceiling(transformer.TransformCoordinate(i + 1, j + 1, k + 1));
						Vector3i min = Vector3i.Min(s1, s2);
						Vector3i max = Vector3i.Max(s1, s2);

						for (int zi = min.Z; zi < max.Z; zi++) {
							for (int yi = min.Y; yi < max.Y; yi++) {
								for (int xi = min.X; xi < max.X; xi++) {
									if (transformedRegion.Contains(xi, yi, zi)) {
										outputData[zi * tw * th + yi * tw + xi] = value;
									}
								}
							}
						}
					}
				}
			}

			ushort[] ushortImageData = new ushort[outputData.Length];
			for (int i = 0, j = ushortImageData.Length; i < j; i++) {
				// Data in 0..1 maps back to 0..65535; 0.5 becomes 32767.
				ushortImageData[i] = (ushort)(outputData[i] * ushort.MaxValue);
			}

			TexFileStack.Write(BoldMNITransformedImage_Path, tw, th, td, txMatrix, ushortImageData);
		}

		/// <summary>
		/// Pull resampling: each destination voxel maps back into the BOLD volume and takes a
		/// tricubic sample when it lands inside. It is written to the same path as TransformVolume.
		/// </summary>
		private void TransformVolume_WithReverse(Image3DModel bold, ICoordinateTransformer transformer, PixelRegion transformedRegion, Matrix txMatrix) {
			bold.LockForReading();
			byte[] imageData = bold.GetImageData();
			bold.UnlockForReading();

			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int d = FmriPars.Depth;

			int tw = transformedRegion.Width;
			int th = transformedRegion.Height;
			int td = transformedRegion.Depth;
			double[] floatingData = ConvertDataToFloatingPoint(imageData, FmriPars.PixelType);
			double[] outputData = new double[tw * th * td];

			for(int k = 0; k < td; k++) {
				for(int j = 0; j < th; j++) {
					for(int i = 0; i < tw; i++) {
						// Destination voxels that map outside the BOLD region stay 0.
						Vector3 s = transformer.TransformCoordinateBack(i, j, k);
						if(bold.PixelRegion.Contains(s)) {
							outputData[k * tw * th + j * tw + i] = Interpolation.SampleTriCubic(floatingData, w, h, d, s);
						}
					}
				}
			}

			ushort[] ushortImageData = new ushort[outputData.Length];
			for(int i = 0, j = ushortImageData.Length; i < j; i++) {
				ushortImageData[i] = (ushort)(outputData[i] * ushort.MaxValue);
			}

			TexFileStack.Write(BoldMNITransformedImage_Path, tw, th, td, txMatrix, ushortImageData);
		}

		/// <summary>
		/// Loads the first stack of a tex file as a new subseries with an identity transform under
		/// the scene root, positioned by the file's reference coordinate transform, and returns its
		/// first image model. A missing file shows a message box and throws. Callers must pass the
		/// result to RemoveTemplate.
		/// </summary>
		public static Image3DModel LoadTemplate(SceneModel scene, string path) {
			if (!System.IO.File.Exists(path)) {
				string msg = "Unable to find template file: " + path;
				System.Windows.Forms.MessageBox.Show(msg, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				throw new Exception(msg);
			}
			var file = TexFile4D.Read(path).First();
			// A separate subseries lets RemoveTemplate drop the whole template with one removal.
			var ss = new SubSeriesModel();
			ss.ToParentTransform = Matrix.Identity;
			scene.Children.Add(ss);
			var grid = new Image3DGrid(file.PixelDistributer);
			// The grid is placed by the file's reference coordinate transform, so the template
			// sits at its own world position.
			grid.ToParentTransform = file.PixelOrientation.ReferenceCoordinateSystemTransform;
			ss.Children.Add(grid);
			file.DistributePixels(new DummyProgressTracker());
			// Pixels are distributed before the model is returned, so its texture already holds
			// data.
			return grid.GetAllDecendantsOfType<Image3DModel>().First();
		}

		/// <summary>
		/// Removes and disposes the subseries that LoadTemplate created around the template.
		/// </summary>
		public static void RemoveTemplate(Image3DModel template) {
			var ss = template.GetFirstAncestorsOfType<SubSeriesModel>();
			ss.RemoveFromParent();
			ss.Dispose();
		}
		#endregion

		#region Show/Hide Dialogs
		/// <summary>
		/// Shows the shared time series window and starts background preprocessing when it has not
		/// run yet. A new close handler is attached on every call.
		/// </summary>
		public void ShowTimeSeriesDialog() {
			Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimeSeriesToolWindow singleton = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.TimeSeriesToolWindow.DefaultInstance;
			// Closing the window restores the left-click mode stored in the constructor.
			singleton.FormClosed += delegate(object sender, System.Windows.Forms.FormClosedEventArgs e) {
				Scene.AnnotationSettings.LeftClickMode = LeftClickModeOriginal;
			};
			singleton.Show(this._uiControl);

			// RunPreProcessingAsync returns as soon as the worker starts; the flag is set right
			// after that call.
			if (!FmriPars.PreProcessingDone) {
				RunPreProcessingAsync( null );
				FmriPars.PreProcessingDone = true;
			}
		}

		/// <summary>
		/// Called with a volume voxel position; truncates it, normalizes that voxel's series, and
		/// raises TimeSeriesDataAvailable. Preprocessing and scaling must have run so
		/// ImageDataPreprocessed and ScalesVol exist.
		/// </summary>
		public void LeftClickMouseCoordinateModeCallback( Vector3 location ) {
			double[] timeSeriesData = GetTimeSeriesDataForVoxel((int)location.X, (int)location.Y, (int)location.Z);
			double[] normalized = NormalizeVoxelData(timeSeriesData);
			OnMouseCoordinateDataAvailable(new FmriHelper.TimeSeriesDataEventArgs(normalized) { Location = location });
		}

		private void OnMouseCoordinateDataAvailable( FmriHelper.TimeSeriesDataEventArgs e ) {
			TimeSeriesDataAvailable( null, e );
		}
		/// <summary>
		/// Returns the model's fitted series for one voxel. Betas come from BetasVolume when
		/// available; otherwise they are fitted directly from measuredData.
		/// </summary>
		public double[] ComputeEstimatedValues( Vector3 loc, double[] measuredData ) {
			double[] estimatedVals = new double[DMPars.ScansCount];
			double[,] dataBetas;
			// Stored betas are read at stride DMColumnCount from the voxel's flat index.
			if( this.BetasVolume != null ) {
				dataBetas = new double[this.DMPars.DMColumnCount, 1];
				// With 5 columns and a 64x64 slice, voxel (10, 20, 5) starts at 5*21770 = 108850.
				int offset = this.DMPars.DMColumnCount * ( (int)loc.Z * FmriPars.Width * FmriPars.Height + (int)loc.Y * FmriPars.Width + (int)loc.X );
				for( int i = 0; i < this.DMPars.DMColumnCount; i++ ) {
					dataBetas[ i, 0 ] = this.BetasVolume[ offset + i ];
				}				
			} else {
				// The fallback fits measuredData as given, with no normalization, whitening or DCT
				// filtering.
				dataBetas = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.ComputeBetaWeightsSingleVoxel(this.ConvertToColumnArray(measuredData));
			}
			
			return Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMFunctions.ComputeEstimatedValues( this._designMatrix, dataBetas, estimatedVals, DMPars.ScansCount, DMPars.DMColumnCount );
		}
		/// <summary>
		/// Scans the fitted series of every voxel, masked or not, for the overall min and max.
		/// Unfitted voxels have zero betas and so zero estimates. When BetasVolume is null, max
		/// stays double.MinValue and min double.MaxValue.
		/// </summary>
		private void ComputeEstimatedMaxMin(out double max, out double min) {
			double[] estimatedVals = new double[this.DMPars.ScansCount];
			max = double.MinValue;
			min = double.MaxValue;
			if( this.BetasVolume != null ) {
				double[,] dataBetas = new double[this.DMPars.DMColumnCount, 1];
				for( int sliceNum = 0; sliceNum < this.FmriPars.Depth; sliceNum++ ) {
					for( int y = 0; y < this.FmriPars.Height; y++ ) {
						for( int x = 0; x < this.FmriPars.Width; x++ ) {

							// Same interleaved offset as in ComputeEstimatedValues.
							int offset = (int)(this.DMPars.DMColumnCount * ( sliceNum * this.FmriPars.Width * this.FmriPars.Height + y * FmriPars.Width + x ));
							for( int i = 0; i < this.DMPars.DMColumnCount; i++ ) {
								dataBetas[ i, 0 ] = this.BetasVolume[ offset + i ];
							}
							double[] retVals = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMFunctions.ComputeEstimatedValues( this._designMatrix, dataBetas, estimatedVals, DMPars.ScansCount, DMPars.DMColumnCount );
							for( int i = 0, j = retVals.Length; i < j; i++ ) {
								double est = retVals[ i ];
								if( est < min )
									min = est;
								if( est > max )
									max = est;
							}
						}
					}
				}
			}

		}
	
		/// <summary>
		/// Saves BetasVolume with a header of W, H, D, BetasCount and TypeByteSize (int32),
		/// EstimatedMax and EstimatedMin (double), and the data length (int32), followed by the raw
		/// bytes. Does nothing when there are no betas, and overwrites Betas_FilePath otherwise.
		/// </summary>
		private void SerializeBetasWrapper() {
			if( this.BetasVolume == null )
				return;

			int w = this.FmriPars.Width;
			int h = this.FmriPars.Height;
			int d = this.FmriPars.Depth;
			int bc = this.DMPars.DMColumnCount;
			// TypeByteSize is 8 because the betas are doubles.
			BetasWrapper = new BetasDataWrapper() {
				W = w,
				H = h,
				D = d,
				BetasCount = bc,
				TypeByteSize = 8,
			};
			try {
				// This can fail non-deterministically; it must not crash the app.
				double max, min;
				// If the range scan fails, the estimated max and min keep their default 0.
				this.ComputeEstimatedMaxMin(out max, out min);
				this.BetasWrapper.EstimatedMax = max;
				this.BetasWrapper.EstimatedMin = min;
			} catch {
				
			}
			
			// Byte length of the whole beta array; 64x64x30 voxels with 5 betas gives 4915200
			// bytes.
			int len = w * h * d * bc * this.BetasWrapper.TypeByteSize;
			this.BetasWrapper.Data = new byte[len];
			Buffer.BlockCopy( this.BetasVolume, 0, this.BetasWrapper.Data, 0, len );

			// FileMode.Create truncates any earlier betas file.
			using( System.IO.FileStream fs = new System.IO.FileStream( FmriHelper.Betas_FilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None ) ) {
				using( System.IO.BinaryWriter bw = new System.IO.BinaryWriter( fs ) ) {
					bw.Write( BetasWrapper.W );
					bw.Write( BetasWrapper.H );
					bw.Write( BetasWrapper.D );
					bw.Write( BetasWrapper.BetasCount );
					bw.Write( BetasWrapper.TypeByteSize );
					bw.Write( BetasWrapper.EstimatedMax );
					bw.Write( BetasWrapper.EstimatedMin );
					bw.Write( BetasWrapper.Data.Length );
					bw.Write( BetasWrapper.Data );
				}
			}
		}

		/// <summary>
		/// Reads the header and data in the order SerializeBetasWrapper wrote them and rebuilds
		/// BetasVolume from the header's dimensions. A missing file throws from the FileStream.
		/// Once BetasWrapper is set, ComputeStats_WholeVolume_Async computes statistics from these
		/// betas without fitting.
		/// </summary>
		public void DeserializeBetasWrapper(string filePath) {
			BetasDataWrapper dsrBetasWrapper = null;
			using( System.IO.FileStream fs = new System.IO.FileStream( filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read ) ) {
				using( System.IO.BinaryReader br = new System.IO.BinaryReader( fs ) ) {
					dsrBetasWrapper = new BetasDataWrapper();
					dsrBetasWrapper.W = br.ReadInt32();
					dsrBetasWrapper.H = br.ReadInt32();
					dsrBetasWrapper.D = br.ReadInt32();
					dsrBetasWrapper.BetasCount = br.ReadInt32();
					dsrBetasWrapper.TypeByteSize = br.ReadInt32();
					dsrBetasWrapper.EstimatedMax = br.ReadDouble();
					dsrBetasWrapper.EstimatedMin = br.ReadDouble();
					int dataLen = br.ReadInt32();
					dsrBetasWrapper.Data = br.ReadBytes( dataLen );
				}
			}

			if (dsrBetasWrapper != null) {
				BetasWrapper = dsrBetasWrapper;
				// The header's size is used and not compared with the current FmriPars.
				BetasVolume = new double[BetasWrapper.W * BetasWrapper.H * BetasWrapper.D * BetasWrapper.BetasCount];
				BetasWrapper.CopyData(BetasVolume);
			}
		}
		#endregion

		#region PreProcessing and Asynchronous Callbacks
		/// <summary>
		/// Runs preprocessing and image scaling in the background, with 90 percent of progress for
		/// motion correction and 10 for smoothing. It does not set PreProcessingDone itself.
		/// </summary>
		public void RunPreProcessingAsync(System.Action CallbackOnSuccess) {
			System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
			System.Threading.Tasks.ParallelOptions po = new System.Threading.Tasks.ParallelOptions();
			po.CancellationToken = cts.Token;
			po.MaxDegreeOfParallelism = Environment.ProcessorCount;
			BGW = new System.ComponentModel.BackgroundWorker();
			this.RunCalculationProcess_Async( "",
				// Do the slow work here.
				new System.ComponentModel.DoWorkEventHandler( delegate( object s, System.ComponentModel.DoWorkEventArgs e ) {
					IProgressTracker reg = new ProgressTracker("Running...", BGW);
					// The child trackers are passed on to DoMotionCorrection and Apply3DSmooth.
					IProgressTracker tracker_registration = reg.NewChild("Running Motion Correction...", 0.9);
					IProgressTracker tracker_Smoothing = reg.NewChild("Running Image Smooth ...", 0.1);
					this.RunPreprocessing(tracker_registration, tracker_Smoothing);
					CalculateImageScales(ImageDataPreprocessed, FmriPars.NonIgnoredTotalCount);
				} ),
				// When the async work is complete (or cancelled), this code
				// runs on the UI thread.
				new System.ComponentModel.RunWorkerCompletedEventHandler( delegate( object s, System.ComponentModel.RunWorkerCompletedEventArgs e ) {
					if( !e.Cancelled && e.Error == null ) {
						if( CallbackOnSuccess != null )
							CallbackOnSuccess();
					}
				} ),
				// Runs on the UI thread when the user presses the "Cancel" button..
				new EventHandler( delegate( object s, EventArgs e ) {
					cts.Cancel();
				} ),
				// The argument passed through the "Run", available to the slow
				// parts of the run that happen in the BackgroundWorker.
				null
			);
		}
		/// <summary>
		/// Either motion correction or a plain copy fills ImageData. Smoothing then writes a new
		/// ImageDataPreprocessed, or that field becomes the same array as ImageData.
		/// </summary>
		private void RunPreprocessing(IProgressTracker mcTracker, IProgressTracker smoothTracker) {
			if(this.PreProcPars.DoMotionCorrection) {
				DoMotionCorrection(mcTracker);
			} else {
				GetInitImageData();
			}
			if(this.PreProcPars.DoSmoothing) {
				Apply3DSmooth(smoothTracker);
			} else {
				// Without smoothing both fields refer to one array, so later writes to either are
				// seen by the other.
				ImageDataPreprocessed = ImageData;
			}
		}
		/// <summary>
		/// Registers every kept volume rigidly to the first kept volume, then resamples them all
		/// into its grid to replace ImageData.
		/// </summary>
		void DoMotionCorrection(IProgressTracker tracker) {
			var IMs = GetNonIgnoredImageModels();
			// The first kept volume stays fixed; removing it leaves only the movable volumes.
			var baseIM = IMs[0];
			IMs.RemoveAt(0);

			using(var registration = new FixedRegistration {
				FixedModel = baseIM,
				MovableModels = IMs.ToArray(),
				Settings = PreProcPars.MotionCorrectionSettings
			}) {
				registration.Initialize(_uiControl, _gfx, FmriPars.Width, FmriPars.Height, FmriPars.Depth);
				registration.Run(tracker.NewChild("Registration", 0.5));
			}

			if(_WriteDebugInfo) WriteMotionCorrectionResultsToFile(baseIM, IMs);

			// Half of the tracker goes to registration and half to resampling.
			ImageData = ResampleMotionCorrectedData(tracker.NewChild("Resampling", 0.5));
		}

		/// <summary>
		/// Writes each movable image's transform into the base image's space as one line of 16
		/// values, each in an 8-character field with three decimals.
		/// </summary>
		void WriteMotionCorrectionResultsToFile(Image3DModel baseIM, List<Image3DModel> movableIMs) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder(movableIMs.Count * 4 * 4 * 8);

			Matrix baseFromWorld = baseIM.FromWorldTransform;
			foreach(Image3DModel im in movableIMs) {
				Matrix imageMoveToBase = im.ToWorldTransform * baseFromWorld;
				foreach(float f in imageMoveToBase.ToArray()) {
					sb.AppendFormat("{0,8:0.000 }", f);
				}
				sb.AppendLine();
			}
			using(System.IO.StreamWriter sw = new System.IO.StreamWriter(FmriHelper.MotionCorrectionResults_FilePath, append: false)) {
				sw.Write(sb.ToString());
			}
		}

		/// <summary>
		/// Pins both arrays and forwards them with their byte lengths to the pointer overload.
		/// </summary>
		public static unsafe void Apply3DSeparableKernel( byte[] sourceBuffer, byte[] destBuffer,
			float[] rowkernel, float[] colkernel, float[] depthKernel, FmriHelper.FmriParams fmriParams ) {
			int srcByteCount = sourceBuffer.Length;
			int destByteCount = destBuffer.Length;
			fixed( byte* pSrc = sourceBuffer ) {
				fixed( byte* pDest = destBuffer ) {
					Apply3DSeparableKernel( pSrc, srcByteCount, pDest, destByteCount,
						rowkernel, colkernel, depthKernel, fmriParams );
				}
			}
		}

		/// <summary>
		/// Applies a separable 3D kernel to an unsigned short volume: each slice is
		/// convolved by rows and columns, then the slices are combined along the depth.
		/// </summary>
		/// <exception cref="System.ArgumentException"></exception>
		public static unsafe void Apply3DSeparableKernel( byte* psourceBuffer, int srcByteCount, byte* pdestBuffer, int destByteCount, float[] rowkernel, float[] colkernel, float[] depthKernel, FmriHelper.FmriParams fmriParams ) {

			// Kernels must have odd length and be no longer than the matching dimension. Works as
			// a sliding window in z: slice z is filtered in-plane into intermediateResult, and
			// once z reaches the half-width, output slice z minus half-width is formed from
			// filtered slices z minus twice the half-width up to z.
			Type fmriPixType = typeof( System.UInt16 );
			int width = fmriParams.Width;
			int height = fmriParams.Height;
			int depth = fmriParams.Depth;
			int fmriBytesPerPix = fmriParams.BytesPerPix;
			int wh = width * height;
			int imageByteCt = wh * fmriBytesPerPix;
			ImageProcessingHelper.ImageParams imgP = new ImageProcessingHelper.ImageParams();
			imgP.Width = width;
			imgP.Height = height;
			imgP.Bpp = fmriBytesPerPix * 8;
			imgP.IsColorImage = false;
			imgP.Signed = false;
			
			// An odd length gives the kernel a centre tap.
			if( rowkernel.Length % 2 == 0 || colkernel.Length % 2 == 0 || depthKernel.Length % 2 == 0 ) {
				throw new System.ArgumentException( Strings.FilterKernelsMustBeOddDimensions );
			}
			// Larger kernels are rejected before any buffer is allocated.
			if( rowkernel.Length > width || colkernel.Length > height || depthKernel.Length > depth ) {
				throw new System.ArgumentException( Strings.FilterKernalMustBeSmallerThanTheImage );
			}

			byte[] convolvedRow = new byte[imageByteCt];
			byte[] intermediateResult = new byte[srcByteCount];
			// Holds one output slice as ushort values; imageByteCt/2 is the voxel count per slice.
			ushort[] smoothedResult = new ushort[imageByteCt / 2];
			
			// Half-width of the depth kernel: a 7-tap kernel gives 3.
			int depthKernelStart = ( depthKernel.Length - 1 ) / 2;
			// The loop runs half-width iterations past depth so that the last output slices are
			// still emitted.
			for( int z = 0; z < depth + depthKernelStart; z++ ) {
				if( z < depth ) {
					int startOffset = wh * fmriBytesPerPix * z;
					// Perform a horizontal and vertical 1D convolution on this slice.
					fixed( byte* convArrPtr = convolvedRow ) {
						Meltavex.PACS.Graphics.Drawing.ImageProcessingHelper.ApplySeparableKernel( psourceBuffer + startOffset, convArrPtr, rowkernel, colkernel, null, imgP );
					}
					Buffer.BlockCopy(convolvedRow, 0, intermediateResult, imageByteCt * z, imageByteCt);
				}
				// From here on every slice the output needs has been filtered, or will be clamped
				// to one that has.
				if( z >= depthKernelStart ) { // Handle this for the end-1 cases.
					int rowByteCt = width * fmriBytesPerPix;
					float[] rowFloat = new float[ width ];
					
					fixed( byte* pIntermediate = intermediateResult ) {
						fixed( float* pRowFloat = rowFloat ) {
							for(int y = 0; y < height; y++) {
								for( int i = 0; i < width; i++ ) {
									rowFloat[ i ] = 0;
								}
								for( int i = 0; i < depthKernel.Length; i++ ) {
									// Slice indices are clamped to the volume: with half-width 3,
									// z = 3 and i = 0 the index is -3, which becomes slice 0.
									int clamp = Math.Min( Math.Max( 0, ( z - depthKernelStart + ( i - depthKernelStart ) ) ), depth - 1 );
									int start = imageByteCt * clamp + fmriBytesPerPix * y * width;
									byte* convArrPtr = pIntermediate + start;

									// Each tap adds its weighted row from a neighbouring filtered
									// slice into rowFloat.
									Meltavex.PACS.Graphics.Drawing.ImageProcessingHelper.AddLinearScalar( fmriPixType, convArrPtr, width, depthKernel[ i ], pRowFloat );
								}

								ushort[] ushortConvRow = new ushort[ width ];
								for( int i = 0; i < width; i++ ) {
									// The cast truncates toward zero, so 12.9 becomes 12.
									ushortConvRow[ i ] = (ushort)(int)rowFloat[ i ];
								}
								Buffer.BlockCopy( ushortConvRow, 0, smoothedResult, y * rowByteCt, rowByteCt );
							}

							fixed( ushort* convArray = smoothedResult ) {
								byte* ptrTo = (byte*)convArray;
								// The finished slice belongs at z minus half-width in the
								// destination.
								byte* destByteArr = pdestBuffer + imageByteCt * ( z - depthKernelStart );
								
								for(int i = 0; i < imageByteCt; ++i) {
									*( destByteArr + i ) = *( ptrTo + i );
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Smooths every kept volume separately with a normalized 3D Gaussian of sigma 1 and radius
		/// 7, writing each result at the same offset in a new ImageDataPreprocessed.
		/// </summary>
		private unsafe void Apply3DSmooth( IProgressTracker progressTracker) {
			float sigma = 1f;
			int radius = 7;
			var kernel = ImageProcessingHelper.CreateGaussian1DKernel( sigma, radius );
			float kernelSum = kernel.Sum();
			// The kernel is renormalized when its sum drifts from 1 by more than 1e-4.
			if( Math.Abs( kernelSum - 1 ) > 0.0001 ) {
				for( int i = 0; i < kernel.Length; i++ ) {
					kernel[ i ] = kernel[ i ] / kernelSum;
				}
			}

			// A new buffer, so ImageData keeps the unsmoothed data.
			ImageDataPreprocessed = new byte[ImageData.Length];

			int imageVolumeBytes = FmriPars.VolPixCount * FmriPars.BytesPerPix;
			if(progressTracker != null) {
				progressTracker.AddWork(FmriPars.NonIgnoredTotalCount);
			}
			fixed( byte* pSrc = ImageData ) {
				fixed( byte* pDest = ImageDataPreprocessed ) {
					for(int imageIndex = 0; imageIndex < FmriPars.NonIgnoredTotalCount; ++imageIndex) {
						// Each call sees exactly one volume, so the z-window never crosses into
						// the next time point.
						Apply3DSeparableKernel( pSrc + imageIndex * imageVolumeBytes, imageVolumeBytes, pDest + imageIndex * imageVolumeBytes, imageVolumeBytes, kernel, kernel, kernel, FmriPars);
						if(progressTracker != null) progressTracker.AddDone(1);
					}
				}
			}
		}
		
		/// <summary>
		/// Resamples each kept volume into the first kept volume's grid using that volume's
		/// transform into the base, then stores the 0..1 result as ushort scaled by 65535. Volumes
		/// run in parallel, each writing its own slot of the output.
		/// </summary>
		byte[] ResampleMotionCorrectedData(IProgressTracker tracker) {
			var IMs = GetNonIgnoredImageModels();
			int nonIgnoCt = FmriPars.NonIgnoredTotalCount;
			int motionCorrectedDataLen = nonIgnoCt * FmriPars.VolPixCount;
			byte[] motionCorrectedData = new byte[motionCorrectedDataLen * FmriPars.BytesPerPix];
			int byteCount = FmriPars.VolPixCount * FmriPars.BytesPerPix;
			Matrix[] moveToBaseTxs = new Matrix[nonIgnoCt];
			// Each volume's to-world transform times the base's from-world maps it into the base
			// grid; the base itself gets an identity-like matrix.
			Matrix IM0FromWorld = IMs[0].FromWorldTransform;
			for( int i = 0; i < nonIgnoCt; ++i ) {
				moveToBaseTxs[i] = IMs[i].ToWorldTransform * IM0FromWorld;
			}
			tracker.AddWork(nonIgnoCt);
			System.Threading.Tasks.Parallel.For( 0, nonIgnoCt, idx => {
				// The resampled values are expected in 0..1, as the scaling below assumes.
				double[] imgTransformed = Registration3DHelper.ComputeImageTransformed(IMs[idx], moveToBaseTxs[idx]);
				ushort[] imgUnipolar = new ushort[imgTransformed.Length];
				for(int i = 0, j = imgUnipolar.Length; i < j; ++i) {
					// 0.5 becomes 32767 after truncation.
					imgUnipolar[i] = (ushort)(imgTransformed[i] * ushort.MaxValue);
				}
				Buffer.BlockCopy(imgUnipolar, 0, motionCorrectedData, byteCount * idx, byteCount);
				tracker.AddDone(1);
			} );
			return motionCorrectedData;
		}

		/// <summary>
		/// Same resampling as ResampleMotionCorrectedData, but the doubles are copied directly,
		/// volume idx starting at byte offset idx*VolPixCount*8.
		/// </summary>
		double[] ResampleMotionCorrectedData_FloatingPt(IProgressTracker tracker) {
			var IMs = GetNonIgnoredImageModels();
			int nonIgnoCt = FmriPars.NonIgnoredTotalCount;
			int motionCorrectedDataLen = nonIgnoCt * FmriPars.VolPixCount;
			double[] motionCorrectedData = new double[motionCorrectedDataLen * 8];
			int singleSeriesByteCt = FmriPars.VolPixCount * 8;
			Matrix[] moveToBaseTxs = new Matrix[nonIgnoCt];
			Matrix IM0FromWorld = IMs[0].FromWorldTransform;
			for( int i = 0; i < nonIgnoCt; ++i ) {
				moveToBaseTxs[i] = IMs[i].ToWorldTransform * IM0FromWorld;
			}
			tracker.AddWork(nonIgnoCt);
			System.Threading.Tasks.Parallel.For( 0, nonIgnoCt, idx => {
				Buffer.BlockCopy( Registration3DHelper.ComputeImageTransformed( IMs[idx], moveToBaseTxs[idx] ), 0,
					motionCorrectedData, singleSeriesByteCt * idx, singleSeriesByteCt );
				tracker.AddDone(1);
			} );
			return motionCorrectedData;
		}
		
		/// <summary>
		/// Shows the thresholded statistics texture and color bars. If no scaled statistics exist
		/// yet, it starts the whole pipeline and returns; on success the completion callback calls
		/// this method again to display the results, then the caller's callback.
		/// </summary>
		public void DisplayStatsResult(System.Action callBackOnStatsCalcSuccess) {
			// If we havent calculated this series, make sure we do it now, as a prerequisite

			if( StatsVolumeScaled == null ) {
				// The nested call finds StatsVolumeScaled set by PostProcessStats and takes the
				// display path.
				this.ComputeStats_WholeVolume_Async( delegate {
					this.DisplayStatsResult(null);
					if (callBackOnStatsCalcSuccess != null)
						callBackOnStatsCalcSuccess.Invoke();
				} ); // Callback is recursive

				return;
			}

			// The same pixel info, with the threshold padding range, is shared by the texture and
			// every color bar.
			PixelInfo modifiedPixInfo = this.CreatePixelInfoForStatsTexture();
			this.DisplayStatsResultTexture( modifiedPixInfo );

			// Finds all containers showing the BOLD loader.
			var containers = DrawingContainerBaseExtensions.FindAllContainersByGuid( this.Container as Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainerBase, this._loaderGuid );
			if( containers != null ) {
				// Linear filtering is switched on only for containers showing the tool's active
				// layer.
				ChangeInterpolationTechnique( containers );

				if( _colorBars == null ) {
					_colorBars = new List<Meltavex.PACS.Graphics.Drawing.Controls.ColorBar>();
				}

				// Display the colorbar on all the containers
				foreach( var dc in containers ) {
					// Gets the VolumeSettings attached to the container.
					VolumeSettings dcVolSet = dc.GetVolumeSettings( _loaderGuid );
					// Adds the color bars to the container and then returns them. 
					Meltavex.PACS.Graphics.Drawing.Controls.ColorBar colBar = AddColorBarToContainer( dc, dcVolSet, this.FmriResult, modifiedPixInfo );
					// If the color bar was successfully added then add it to our own list of color bars.
					if( colBar != null ) {
						// The bars are kept so ApplyNewThreshold can update them later.
						_colorBars.Add( colBar );
					}
				}

				// Only fire a change to a single container.
				this.Scene.ChangeSignal.Fire( containers.First(), false, DrawStage.Stage1_PreImage, DrawType.Image, null );
			}
		}

		/// <summary>
		/// Builds the statistics texture and puts it on the first BOLD image model. Image3ds still
		/// lists the other models after their subseries have been disposed.
		/// </summary>
		private void DisplayStatsResultTexture( PixelInfo pixInfo ) {
			// Create a texture from the FMRI stats result volume.
			// Provide a Histogram so that generating a default window/level is painless.
			var hist = new Histogram(this.FmriPars.PixelType, this._loaderGuid);

			// hist is filled from the statistics stream while the textures are built, and is used
			// for window/level afterwards.
			var textures = CreateTexturesFromResult( pixInfo, ref hist);
			if( textures == null )
				return;

			// Find all the image 3D models besides the first one, remove the first
			// sub series model we find after the 1st Image3dModel.
			foreach (var image in Image3ds.Skip(1)) {
				// Each model's subseries is removed and disposed, so only the first time point
				// remains in the scene to display the statistics.
				var subSeries = image.GetFirstAncestorsOfType<SubSeriesModel>();
				subSeries.RemoveFromParent();
				subSeries.Dispose();
			}

			// Set the first Image3DModel's texture to the New stats texture we just created.
			Image3ds.First().Texture = textures.First();

			// hist was created above and is not null at this point.
			if(hist != null) {
				this.UpdateWindowLevelForStats(hist);
			}
		}

		/// <summary>
		/// Sets window and level from the normalized display range: MinNormalized 0 and
		/// MaxNormalized 1 give width 1 and level 0.5. The rainbow map is applied to the BOLD
		/// layer, and any fusion container shows BOLD in rainbow and the other image in grayscale.
		/// </summary>
		private void UpdateWindowLevelForStats( Histogram hist ) {
			float histMin = (float)FmriResult.MinNormalized;
			float histMax = (float)FmriResult.MaxNormalized;
			VolumeSettings vs = this.Container.GetVolumeSettings( this._loaderGuid );
			vs.PreferredWLSource = WindowLevelSource.Histogram;
			// The window is max minus min and the level their midpoint.
			vs.UpdateWindowLevelSource(WindowLevelSource.Histogram, histMax - histMin, (histMax + histMin) / 2);

			// The statistics histogram replaces the scene's histogram.
			this.Scene._histogram = hist;
			vs.Inverted = false;
			vs.ColorMap = ColorMap.GetNamedColorMap(Strings.MenuItemColor_Rainbow_2);

			string boldGuid = _loaderGuid;
			string otherGuid = Scene.ImageGuids.Where(guid => !String.Equals(boldGuid, guid)).FirstOrDefault();
			
			// Only the first fusion container gets the fusion color maps.
			var fuserDrawer = FindFusionContainers().FirstOrDefault();
			if (fuserDrawer != null) {
				fuserDrawer.GetVolumeSettings(boldGuid).FusionColorMap = ColorMap.GetNamedColorMap(Strings.MenuItemColor_Rainbow_2);
				fuserDrawer.GetVolumeSettings(otherGuid).FusionColorMap = ColorMap.GetNamedColorMap(Strings.MenuItemColor_Grayscale);
			}
		}

		/// <summary>
		/// Lazily yields those peer containers that are FusionContainer3D.
		/// </summary>
		private IEnumerable<Meltavex.PACS.Graphics.Drawing.Controls.FusionContainer3D> FindFusionContainers() {
			var fuserDrawers = DrawingContainerBaseExtensions.FindPeerContainers(this.Container as DrawingContainerBase);
					
			if (fuserDrawers != null)
				foreach(var dc in fuserDrawers) {
					if(dc is Meltavex.PACS.Graphics.Drawing.Controls.FusionContainer3D)
						yield return (dc as Meltavex.PACS.Graphics.Drawing.Controls.FusionContainer3D);
				}
		}

		/// <summary>
		/// Copies the scaled statistics into a byte buffer of VolPixCount*BytesPerPix bytes, fills
		/// the histogram, and builds the textures. ToList forces the lazy texture sequence while
		/// the MemoryStream is still open.
		/// </summary>
		private IEnumerable<ITexture3D> CreateTexturesFromResult( PixelInfo pixInfo, ref Histogram hist ) {
			byte[] data = new byte[FmriPars.VolPixCount * FmriPars.BytesPerPix];
			// With 2-byte pixels this copies the whole ushort array.
			Buffer.BlockCopy(StatsVolumeScaled, 0, data, 0, data.Length);

			int w = this.FmriPars.Width;
			int h = this.FmriPars.Height;
			int d = this.FmriPars.Depth;
			PixelRegion pixReg = new PixelRegion(w, h, d, pixInfo);
			using(var ms = new System.IO.MemoryStream(data)) {
				PixelStream pix = new PixelStream(ms, pixReg);
				pix.Fill(hist);
				// Without ToList, the textures would be filled after the using block had closed
				// the stream.
				return CreateTexturesFromStream( pix ).ToList();
			}
		}

		/// <summary>
		/// Lazily creates the textures for the region, filling each from the stream and unlocking
		/// it before it is yielded.
		/// </summary>
		private IEnumerable<ITexture3D> CreateTexturesFromStream( PixelStream pixStream ) {
			foreach( ITexture3D tex in _gfx.CreateTextures3D( pixStream.PixelRegion, 0 ) ) {
				pixStream.Fill( tex.LockForWriting() );
				tex.UnlockAll();
				yield return tex;
			}
		}

		#region Color Bar
		/// <summary>
		/// Adds the color bars to the drawing container and then computes all of the information that
		/// is needed for the color bar to display properly, including the VolumeSettings and PixelInfo.
		/// </summary>
		/// <param name="dc">The drawing container we add the color bar to.</param>
		/// <returns>ColorBar or NULL if failed.</returns>
		public static Meltavex.PACS.Graphics.Drawing.Controls.ColorBar AddColorBarToContainer( Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainer3D dc, VolumeSettings volSettings, FmriHelper.FMRIResult fmriResult, PixelInfo pixInfo ) {
			// The bar is 24 pixels wide and one third of the container's height, placed 2.5 bar
			// widths from the right edge and anchored bottom-right. For a 600x480 container this
			// gives height 160, x 540 and y 280.
			if (dc != null) {
				int h = dc.Height / 3;
				int w = 24;
				int x = (int)( dc.Width - 2.5 * w );
				int y = (int)(dc.Height * 0.5833333333333334);
				var colBar = new Meltavex.PACS.Graphics.Drawing.Controls.ColorBar( w, h, x, y );
				colBar.Anchor = ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right );
				colBar.OrientHorizontal = false;
				colBar.DrawingContainer = dc;
				colBar.VolumeSettings = volSettings;
                
				// Fusion containers take the bar's color map from the fusion setting, others from
				// the plain color map.
				if( dc is Meltavex.PACS.Graphics.Drawing.Controls.FusionContainer3D)
					colBar.ColorMap = colBar.VolumeSettings.FusionColorMap;
				else
					colBar.ColorMap = colBar.VolumeSettings.ColorMap;
                
				// Only the red channel of the padding maximum becomes the bar's padding value.
				if(pixInfo.HasPixelPadding) {
					colBar.HasPixelPadding = pixInfo.HasPixelPadding;
					colBar.PixelPaddingValue = pixInfo.PixelPaddingMax.R;
				}
				colBar.LabelMax = (float)fmriResult.Max;
				colBar.LabelMin = (float)fmriResult.Min;
				colBar.ThresholdValue = (float)fmriResult.ThresholdStats;
				dc.Controls.Add( colBar );
				colBar.LoadTexture();
				return colBar;
			}
			return null;
		}

		/// <summary>
		/// Sets linear filtering on those containers whose active layer matches this tool's
		/// container.
		/// </summary>
		private void ChangeInterpolationTechnique(IEnumerable<Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainer3D> containers) {
			if (containers != null) {
				foreach (Meltavex.PACS.Graphics.Drawing.Controls.DrawingContainer3D dc in containers) {
					if (dc.ActiveLayer == this.Container.ActiveLayer)
						dc.ViewSettings.FilteringTechnique = FilteringTechnique.Linear;
				}	
			}			
		}
		
		/// <summary>
		/// Maps a new threshold onto the texture's 0..1 scale with the stored slope and intercept,
		/// updates the first model's padding maximum and every color bar, then redraws. With
		/// threshold 5, slope 1000 and intercept 32768 the texture value is 37768/65535, about
		/// 0.576.
		/// </summary>
		public void ApplyNewThreshold( double newTh ) {
			// Apply to discrete Texture3D/Image3DModel.PixelRegion.PixelInfo.PixelPaddingMax
			float thU = (float)( ( newTh * this.FmriResult.Slope + FmriResult.Intercept ) / ushort.MaxValue );
			// Only the first model's texture is updated, since DisplayStatsResultTexture put the
			// statistics there.
			this.Image3ds.First().Texture.PixelRegion.PixelInfo.PixelPaddingMax = PixelValue.FromFloat( thU );
			if( this._colorBars != null )
				foreach( Meltavex.PACS.Graphics.Drawing.Controls.ColorBar cbar in this._colorBars ) {
					cbar.PixelPaddingValue = thU;
					cbar.ThresholdValue = (float)newTh;
				}

			// A null target fires the change for every container.
			Scene.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image, null);
		}
		#endregion
		#endregion

		#region Write To Disk
		/// <summary>
		/// Formats a 2D array as text, one line per first-index row, each value in an 8-character
		/// field with up to three decimals followed by two spaces. A null array throws.
		/// </summary>
		private string GenerateStringFromMatrix<T>( T[,] data ) {
			if( data == null ) {
				throw new InvalidDataException();
			}
			StringBuilder strOut = new StringBuilder();
			int width = data.GetLength( 0 );
			int height = data.GetLength( 1 );
			for( int y = 0; y < width; y++ ) {
				for( int x = 0; x < height; x++ ) {
					// Despite their names, width is the row count and height the column count
					// here.
					strOut.Append( String.Format( "{0,8:0.###}", data[ y, x ] ) + "  " );
				}
				strOut.Append( System.Environment.NewLine );
			}
			return strOut.ToString();
		}

		/// <summary>
		/// Formats a flat volume slice by slice, x-fastest, with a blank line after each slice. A
		/// null array throws.
		/// </summary>
		private string GenerateStringFromMatrix<T>(T[] data, int w, int h, int d) {
			if(data == null) {
				throw new InvalidDataException();
			}
			StringBuilder strOut = new StringBuilder();
			int sliceLen = w * h;
			for(int k = 0; k < d; ++k) {
				for(int y = 0; y < h; y++) {
					for(int x = 0; x < w; x++) {
						int dataIdx = sliceLen * k + y * w + x;
						strOut.Append(String.Format("{0,8:0.###}", data[dataIdx]) + "  ");
					}
					strOut.Append(System.Environment.NewLine);
				}
				strOut.Append(System.Environment.NewLine);
			}
			return strOut.ToString();
		}

		/// <summary>
		/// Writes GLMSolver's W, V and R matrices as text, overwriting earlier files.
		/// </summary>
		private void WriteSharedMatrixDataToDisk() {
			var str = GenerateStringFromMatrix(Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.W);

			using( System.IO.StreamWriter sw = new System.IO.StreamWriter( WhiteningMatrix_FilePath, false ) ) {
				sw.Write( str );
			}

			var str2 = GenerateStringFromMatrix(Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.V);

			using( System.IO.StreamWriter sw = new System.IO.StreamWriter( ErrCorrelationMatrix_FilePath, false ) ) {
				sw.Write( str2 );
			}

			var str3 = GenerateStringFromMatrix(Meltavex.PACS.Graphics.Drawing.Modules.FMRI.GLMSolver.R);

			using( System.IO.StreamWriter sw = new System.IO.StreamWriter( ResidualMatrix_FilePath, false ) ) {
				sw.Write( str3 );
			}
		}

		/// <summary>
		/// In debug mode it writes the native scaled statistics as a tex stack. When template-space
		/// statistics exist, they are scaled with the stored slope and intercept and written with
		/// the T2 template geometry, and errors there are ignored.
		/// </summary>
		private void WriteStatsResultsToDisk() {
			int w = FmriPars.Width;
			int h = FmriPars.Height;
			int depth = FmriPars.Depth;

			if (_WriteDebugInfo) {
				if (StatsVolume != null)
					RotateData_1D_CounterClockwise(StatsVolume, w, h, depth, 1);
				if (StatsVolumeScaled != null)
					TexFileStack.Write(Stats_Tex_FilePath, w, h, depth, FmriPars.BaseTx, StatsVolumeScaled);
			}

			// StatsTransformed is set only after CoRegistration has completed its resampling.
			if(FmriResult.StatsTransformed != null) {
				ushort[] statsTransformedScaled = new ushort[FmriResult.StatsTransformed.Length];
				try {
					ScaleData(FmriResult.StatsTransformed, FmriResult.Slope, FmriResult.Intercept, statsTransformedScaled);
					
					TexFileStack.Write(Stats_MNI_Tex_FilePath, FmriResult.MNI_T2_Region.Width, FmriResult.MNI_T2_Region.Height, FmriResult.MNI_T2_Region.Depth, FmriResult.MNI_T2_Transform, statsTransformedScaled);
				} catch (Exception) {}
			}
		}

		/// <summary>
		/// Splits interleaved betas into one text file per beta: file i holds entry j*t + i of
		/// every voxel j. With t = 5 this writes base_00.txt through base_04.txt. The array length
		/// must equal t*w*h*d or it throws.
		/// </summary>
		private void WriteBetasToDisk(string filepath, double[] betas, int w, int h, int d, int t) {
			if(betas == null || betas.Length != t * w * h * d) {
				throw new ArgumentException(Strings.MismatchDataSize);
			}
			double[] filteredBetas = new double[w * h * d];
			for(int i = 0; i < t; ++i) {
				for(int j = 0; j < filteredBetas.Length; ++j) {
					// Picks beta i of voxel j from the interleaved layout.
					filteredBetas[j] = betas[j * t + i];
				}
				// The index is formatted with two digits and appended to the base path.
				string path = string.Format("{0}_{1:00}.txt", filepath, i);
				string str = GenerateStringFromMatrix(filteredBetas, w, h, d);
				using(StreamWriter sw = new StreamWriter(path, append: false)) {
					sw.Write(str);
				}
			}
		}

		/// <summary>
		/// Rotates and flips the betas before writing them as text.
		/// </summary>
		private void WriteRotatedBetasToDisk(double[] betas, int w, int h, int d, int betaCt) {
			double[] rButasVarianceTmp1 = RotateData_1D_CounterClockwise(betas, w, h, d, betaCt);
			double[] rButasVarianceTmp2 = FlipDataVertically(rButasVarianceTmp1, w, h, d, betaCt);
			// Width and height are swapped here because the rotation turns rows of length w into
			// rows of length h.
			WriteBetasToDisk(BetaRotatedTxt_FilePath, rButasVarianceTmp2, h, w, d, betaCt);
		}

		/// <summary>
		/// Rotates each slice clockwise into rows of length h: (x, y) moves to row x, column h-1-y.
		/// With w 4 and h 3, voxel (0,0) lands at index 2. The numPerElement values of a voxel stay
		/// together.
		/// </summary>
		private double[] RotateData_1D_Clockwise(double[] data, int w, int h, int d, int numPerElement) {
			double[] outData = new double[w * h * d * numPerElement];
			int refIdx, rotIdx;
			int wh = w * h;
			for (int beta_idx = 0; beta_idx < numPerElement; ++beta_idx) {
				for (int slice = 0; slice < d; ++slice) {
					for (int y = 0; y < h; ++y) {
						for (int x = 0; x < w; ++x) {
							refIdx = numPerElement * (slice * wh + w*y + x) + beta_idx;
							// Index within the rotated slice is h*x + (h-1-y).
							rotIdx = numPerElement * (slice * wh + h*x + (h - 1 - y)) + beta_idx;
							outData[rotIdx] = data[refIdx];
						}
					}
				}
			}
			return outData;
		}
		
		/// <summary>
		/// Rotates each slice counter-clockwise into rows of length h: (x, y) moves to row w-1-x,
		/// column y. With w 4 and h 3, voxel (0,0) lands at index 9.
		/// </summary>
		private double[] RotateData_1D_CounterClockwise(double[] data, int w, int h, int d, int numPerElement) {
			double[] outData = new double[w * h * d * numPerElement];
			int refIdx, rotIdx;
			int wh = w * h;
			for(int beta_idx = 0; beta_idx < numPerElement; ++beta_idx) {
				for(int slice = 0; slice < d; ++slice) {
					for(int y = 0; y < h; ++y) {
						for(int x = 0; x < w; ++x) {
							refIdx = numPerElement * (slice * wh + w * y + x) + beta_idx;
							// Index within the rotated slice is h*(w-1-x) + y.
							rotIdx = numPerElement * (slice * wh + h * (w - 1 - x) + y) + beta_idx;
							outData[rotIdx] = data[refIdx];
						}
					}
				}
			}
			return outData;
		}
		
		/// <summary>
		/// Copies interleaved betas into a 4D array indexed [x, y, slice, beta], mirroring y so
		/// that row 0 becomes row h-1.
		/// </summary>
		private double[,,,] RotateBetaData_4D(double[] betas, int w, int h, int d, int betaCt) {
			double[,,,] rotatedArray = new double[w, h, d, betaCt];
			int flatIdx;
			int wh = w * h;
			for(int beta_idx = 0; beta_idx < betaCt; ++beta_idx) {
				for(int slice = 0; slice < d; ++slice) {
					for(int y = 0; y < h; ++y) {
						for(int x = 0; x < w; ++x) {
							flatIdx = betaCt * (slice * wh + w * y + x) + beta_idx;
							// Same interleaved index as BetasVolume, with y mirrored in the
							// target.
							rotatedArray[x, h-1-y, slice, beta_idx] = betas[flatIdx];
						}
					}
				}
			}
			return rotatedArray;
		}
		
		/// <summary>
		/// Mirrors rows within each slice: row y moves to row h-1-y, keeping each voxel's values
		/// together.
		/// </summary>
		private double[] FlipDataVertically(double[] data, int w, int h, int d, int numPerElement) {
			double[] outData = new double[w * h * d * numPerElement];
			int refIdx, rotIdx;
			int wh = w * h;
			for(int beta_idx = 0; beta_idx < numPerElement; ++beta_idx) {
				for(int slice = 0; slice < d; ++slice) {
					for(int y = 0; y < h; ++y) {
						for(int x = 0; x < w; ++x) {
							refIdx = numPerElement * (slice * wh + w * y + x) + beta_idx;
							// Uses w as the row length and h as the row count.
							rotIdx = numPerElement * (slice * wh + w * (h - 1 - y) + x) + beta_idx;
							outData[rotIdx] = data[refIdx];
						}
					}
				}
			}
			return outData;
		}

		/// <summary>
		/// Writes a 2D matrix as text, overwriting the file.
		/// </summary>
		private void WriteMatrixDataToDisk(string filePath, double[,] dsnMtxData) {
			string dsnMtx2DStrXtXGlm = GenerateStringFromMatrix(dsnMtxData);
			using( System.IO.StreamWriter sw = new System.IO.StreamWriter( filePath, false ) ) {
				sw.Write( dsnMtx2DStrXtXGlm );
			}
		}
		#endregion
		#region DEBUG, GIS
		/// <summary>
		/// Writes a header of total byte length, bytes per pixel, width, height, depth and kept
		/// count (all int32), followed by the preprocessed bytes.
		/// </summary>
		public void WriteImageAsBinaryToDisk() {
			using( System.IO.Stream stream = System.IO.File.Open( FmriHelper.SmoothedImageBinary_Path, System.IO.FileMode.Create ) ) {
				using( System.IO.BinaryWriter bw = new BinaryWriter( stream ) ) {
					bw.Write( this.ImageDataPreprocessed.Length );
					bw.Write( FmriPars.BytesPerPix );
					bw.Write( FmriPars.Width );
					bw.Write( FmriPars.Height );
					bw.Write( FmriPars.Depth );
					bw.Write( this.FmriPars.NonIgnoredTotalCount );                    
					bw.Write( ImageDataPreprocessed );
				}
			}
		}

		/// <summary>
		/// Writes each kept volume of the preprocessed data as its own tex file, shifting every
		/// sample by ShiftAmt first; 40000 becomes 7232.
		/// </summary>
		public void WriteSmoothedImageToDisk() {
			int singleVolLen = FmriPars.VolPixCount * FmriPars.BytesPerPix;
			int offset = 0;
			for( int i = 0; i < FmriPars.NonIgnoredTotalCount; ++i ) {
				ushort[] singleImgUshort = new ushort[FmriPars.VolPixCount];
				Buffer.BlockCopy( ImageDataPreprocessed, offset, singleImgUshort, 0, singleVolLen );
				offset += singleVolLen;
				System.Threading.Tasks.Parallel.For( 0, singleImgUshort.Length, idx => {
					// The shifted sum is cast back to ushort before it is written.
					singleImgUshort[ idx ] = (ushort)( singleImgUshort[ idx ] + FmriPars.ShiftAmt );
				} );
				TexFile4D.Write( String.Format( FmriHelper.SmoothedImage_Path, i ), FmriPars.Width, FmriPars.Height, FmriPars.Depth, 1, FmriPars.BaseTx, singleImgUshort );
			}
		}

		/// <summary>
		/// Takes the middle slice of the raw data, writes it, applies a 2D Gaussian with sigma 3
		/// and spread 5 through ImageProcessingHelper, and writes the result.
		/// </summary>
		public void TestSmoothSlice() {
			int width = FmriPars.Width;
			int height = FmriPars.Height;
			int depth = FmriPars.Depth;
			int bppMin = Util.PixelSize(FmriPars.PixelType);
			int wh_bpp = width * height * bppMin;
			byte[] origSliceArr = new byte[wh_bpp];
			byte[] convolvedRow = new byte[wh_bpp];

			ushort[] convertUShort = new ushort[convolvedRow.Length / 2];

			// depth/2 picks slice 15 for a depth of 30.
			int imageSliceNum = depth / 2;
			Buffer.BlockCopy(ImageData, wh_bpp * imageSliceNum, origSliceArr, 0, origSliceArr.Length);
			Buffer.BlockCopy(origSliceArr, 0, convertUShort, 0, origSliceArr.Length);
			TexFileStack.Write(System.IO.Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "original.tex"), FmriPars.Width, FmriPars.Height, 1, FmriPars.BaseTx, convertUShort);

			float sigma = 3f;
			int spreadCt = 5;
			var kernel = ImageProcessingHelper.CreateGaussian1DKernel( sigma, spreadCt );
			Meltavex.PACS.Graphics.Drawing.ImageProcessingHelper.ImageParams imgP = new Meltavex.PACS.Graphics.Drawing.ImageProcessingHelper.ImageParams();
			imgP.Width = width;
			imgP.Height = height;
			imgP.Bpp = bppMin * 8;
			imgP.IsColorImage = false;
			imgP.Signed = false;
			ImageProcessingHelper.ApplySeparableKernel(origSliceArr, convolvedRow, kernel, kernel, null, imgP);
					
			Buffer.BlockCopy( convolvedRow, 0, convertUShort, 0, convolvedRow.Length );
			TexFileStack.Write( SmoothedImage_Path, FmriPars.Width, FmriPars.Height, 1, FmriPars.BaseTx, convertUShort );
		}

		/// <summary>
		/// Asks the registration helper to write its realignment results to RealignmentFilePath.
		/// </summary>
		public void WriteRealignmentResultsToDisk() {
			Reg3DHelper.SaveRealignmentsToDisk( FmriHelper.RealignmentFilePath );
		}

		/// <summary>
		/// For ten fixed voxels in slice 11, writes observed series, fitted series and their
		/// differences as text. The coordinates must lie inside the volume; the observed series are
		/// raw, not normalized.
		/// </summary>
		private void Test_FindResiduals() {
			const int voxelCt = 10;
			Vector3[] testVoxels = new Vector3[voxelCt];
			testVoxels[0] = new Vector3((float)32, (float)32, (float)11);
			testVoxels[1] = new Vector3((float)20, (float)50, (float)11);
			testVoxels[2] = new Vector3((float)15, (float)20, (float)11);
			testVoxels[3] = new Vector3((float)40, (float)33, (float)11);
			testVoxels[4] = new Vector3((float)33, (float)30, (float)11);
			testVoxels[5] = new Vector3((float)25, (float)25, (float)11);
			testVoxels[6] = new Vector3((float)36, (float)32, (float)11);
			testVoxels[7] = new Vector3((float)18, (float)32, (float)11);
			testVoxels[8] = new Vector3((float)20, (float)40, (float)11);
			testVoxels[9] = new Vector3((float)28, (float)50, (float)11);
			List<double[]> observedTimeSeries = new List<double[]>();
			for(int i = 0; i < voxelCt; ++i) {
				// Vector components are truncated back to integer coordinates.
				observedTimeSeries.Add(GetTimeSeriesDataForVoxel((int)testVoxels[i].X, (int)testVoxels[i].Y, (int)testVoxels[i].Z));
			}
			int timeDim = observedTimeSeries[0].Length;
			var estimated = new List<double[]>();
			for(int i = 0; i < voxelCt; ++i) {
				estimated.Add(ComputeEstimatedValues(testVoxels[i], observedTimeSeries[i]));
			}
			var residuals = new List<double[]>();
			for(int i = 0; i < voxelCt; ++i) {
				double[] res = new double[timeDim];
				for(int j = 0; j < timeDim; ++j) {
					res[j] = observedTimeSeries[i][j] - estimated[i][j];
				}
				residuals.Add(res);
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine("Observed data");
			for(int i = 0; i < voxelCt; ++i) {
				sb.Append(i.ToString() + ": ");
				for(int j = 0; j < timeDim; ++j) {
					sb.Append(string.Format("{0:0.###}", observedTimeSeries[i][j]) + " ");
				}
				sb.AppendLine();
			}
			sb.AppendLine("Predicted data");
			for(int i = 0; i < voxelCt; ++i) {
				sb.Append(i.ToString() + ": ");
				for(int j = 0; j < timeDim; ++j) {
					sb.Append(string.Format("{0:0.###}", estimated[i][j]) + " ");
				}
				sb.AppendLine();
			}
			sb.AppendLine("Observed - Predicted");
			for(int i = 0; i < voxelCt; ++i) {
				sb.Append(i.ToString() + ": ");
				for(int j = 0; j < timeDim; ++j) {
					sb.Append(string.Format("{0:0.###}", residuals[i][j]) + " ");
				}
				sb.AppendLine();
			}
			string str = sb.ToString();
			using(StreamWriter sw = new StreamWriter(TestVoxels_FilePath, append: false)) {
				sw.Write(str);
			}
		}

		/// <summary>
		/// Fits the centre voxel after timing filtering; the statistic and betas are computed but
		/// not kept.
		/// </summary>
		public void TestComputeStatsSingleVoxel() {
			var voxelData = TestGetVoxelTimeSeries();
			var voxelFiltered = FilterDataByTiming(voxelData, TimingDescription);
			double[,] betas;
			ComputeStats_AndBetas_SingleVoxel( voxelFiltered, out betas );
		}

		/// <summary>
		/// Returns the raw series of the voxel at half width, height and depth.
		/// </summary>
		private double[] TestGetVoxelTimeSeries() {
			int x = FmriPars.Width / 2;
			int y = FmriPars.Height / 2;
			int z = FmriPars.Depth / 2;
			return GetTimeSeriesDataForVoxel(x, y, z);
		}

		/// <summary>
		/// Shows the test design matrix that DesignMatrixHelper builds from DMPars, flattened row
		/// by row.
		/// </summary>
		public void TestDisplayDesignMatrix() {
			double[,] testMatrix = Meltavex.PACS.Graphics.Drawing.Modules.FMRI.DesignMatrixHelper.TestGetDesignMatrix(DMPars);
			int numRows = testMatrix.GetLength(0);
			int numCols = testMatrix.GetLength(1);
			int numItems = numRows * numCols;
			double[] testMatrixDbl = new double[numItems];
			Buffer.BlockCopy(testMatrix, 0, testMatrixDbl, 0, numItems * 8);
			DisplayDesignMatrixDialog(testMatrixDbl, numCols, numRows);
		}

		/// <summary>
		/// Averages all history frames voxel by voxel and writes the mean as a tex file with the T2
		/// template geometry. Nothing is written when there is no history.
		/// </summary>
		public void WriteHistoryMeanToFile() {
			var history = LoadHistoryFile(FmriPars.HistoryFilePath, FmriResult.Slope, FmriResult.Intercept);
			double[] actMean = GetActivationHistoryMean( history );

			if(actMean != null) {
				int dataCt = actMean.Length;
				int width = FmriResult.MNI_T2_Region.Width;
				int height = FmriResult.MNI_T2_Region.Height;
				int depth = FmriResult.MNI_T2_Region.Depth;
				// The mean has exactly one volume of data, so this is 1.
				int imageCt = dataCt / ( width * height * depth );

				byte[] data = new byte[dataCt * 2];
				using( var ms = new System.IO.MemoryStream( data ) ) {
					using( var bw = new System.IO.BinaryWriter( ms ) ) {
						for( int i = 0; i < dataCt; i++ ) {
							bw.Write( (ushort)( actMean[ i ] * FmriResult.Slope + FmriResult.Intercept ) );
						}
						TexFile4D.Write(FmriPars.HistoryMeanFilePath, width, height, depth, imageCt, FmriResult.MNI_T2_Transform, data, PixelType.UnsignedShort);
					}
				}
			}
		}

		/// <summary>
		/// Per voxel, averages the value across frames; frame count is the history length
		/// integer-divided by the region volume. Values 0, 2 and 4 in three frames give 2. A null
		/// history returns null.
		/// </summary>
		private double[] GetActivationHistoryMean( 
			double[] historyData ) {
			double[] histMean = null;
			int width = FmriResult.MNI_T2_Region.Width; 
			int height = FmriResult.MNI_T2_Region.Height; 
			int depth = FmriResult.MNI_T2_Region.Depth;
			int vol = width * height * depth;
			
			if( historyData != null ) {
				// MNI_T2_Region must already be set, or the volume is 0 and the division throws.
				int histItemCt = historyData.Length / vol;
				histMean = new double[vol];
				
				System.Threading.Tasks.Parallel.For( 0, vol, i => {
					double sum = 0;
					for(int j = 0; j < histItemCt; ++j){
						sum += historyData[ vol * j + i ];
					}
					histMean[i] = sum / histItemCt;
				} );
			}
			return histMean;
		}
		#endregion

		#region MetaInfo and Activation History Paths
		/// <summary>
		/// Builds meta info from the first image of the BOLD loader, stamped with the current time.
		/// FmriMeta stays null when the loader or image is not found.
		/// </summary>
		private void RetrieveMetaInfo() {
			FmriMeta = null;
			var imgLoader = this.Scene.ImageLoaders.Where(il => il.PresentationId == _loaderGuid).FirstOrDefault();
			if(imgLoader != null) {
				var img = imgLoader.Images.FirstOrDefault();
				if(img != null) {
					FmriMeta = new FmriMetaInfo {
						StudyID = img.PixelInfo.StudyID,
						PatientID = img.PixelInfo.PatientID,
						SeriesDescription = img.PixelInfo.SeriesDescription,
						SaveTime = DateTime.Now,
					};
				}
			}
		}

		/// <summary>
		/// Builds the history, meta and mean file names under the common data folder from the
		/// series description, falling back to the task name, else leaves them empty. At
		/// construction TaskName has not yet been set by
		/// UpdateDesignMatrixDataFromTimingDescription.
		/// </summary>
		private void InitHistoryFilePaths() {
			FmriPars.HistoryFilePath = "";
			FmriPars.MetaInfoFilePath = "";
			FmriPars.HistoryMeanFilePath = "";
			// A description of "Motor Task" gives history-motor_task.tex,
			// history-motor_task-meta.xml and history-motor_task-mean.tex.
			if(!String.IsNullOrEmpty(FmriMeta.SeriesDescription)) {
				string serDescFormat = FormatHistoryName(FmriMeta.SeriesDescription);
				FmriPars.HistoryFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}.tex", serDescFormat));
				FmriPars.MetaInfoFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}-meta.xml", serDescFormat));
				FmriPars.HistoryMeanFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}-mean.tex", serDescFormat));
			} else if( !String.IsNullOrEmpty( FmriPars.TaskName ) ) {
				// Same naming scheme as above, based on the task name.
				string serDescFormat = FormatHistoryName(FmriPars.TaskName);
				FmriPars.HistoryFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}.tex", serDescFormat));
				FmriPars.MetaInfoFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}-meta.xml", serDescFormat));
				FmriPars.HistoryMeanFilePath = Path.Combine(CommonDataPath, string.Format("history-{0}-mean.tex", serDescFormat));
			}
		}

		/// <summary>
		/// Replaces spaces with underscores, lower-cases the text, then turns each invalid
		/// file-name character into an underscore. "Finger Tap: L" becomes "finger_tap__l".
		/// </summary>
		private static string FormatHistoryName(string name) {
			char[] chars = name.Replace(" ", "_").ToLower().ToCharArray();
			char[] invalid = Path.GetInvalidFileNameChars();
			for(int i = 0; i < chars.Length; i++) {
				if(Array.IndexOf(invalid, chars[i]) >= 0)
					chars[i] = '_';
			}
			return new string(chars);
		}

		/// <summary>
		/// Points history at a chosen file and derives the sibling paths: history-a.tex gives
		/// history-a-meta.xml and history-a-mean.tex in the same folder.
		/// </summary>
		public void UpdateHistoryFilePath(string newPath) {
			FmriPars.HistoryFilePath = newPath;
			string filenameNoExt = Path.GetFileNameWithoutExtension( newPath );
			string directory = Path.GetDirectoryName( newPath );
			FmriPars.MetaInfoFilePath = Path.Combine( directory, string.Format( "{0}-meta.xml", filenameNoExt ) );
			FmriPars.HistoryMeanFilePath = Path.Combine( directory, string.Format( "{0}-mean.tex", filenameNoExt ) );
		}
		#endregion

		#region FMRI Result
		/// <summary>
		/// A value type held directly in the FmriResult field, so assignments through that field
		/// update the helper's own copy.
		/// </summary>
		public struct FMRIResult {
			public double Min, Max;
			public double MinNormalized, MaxNormalized;
			/// <summary>
			/// Statistics are stored as s*Slope + Intercept and read back as (stored -
			/// Intercept)/Slope.
			/// </summary>
			public double Slope, Intercept;
			public double ThresholdStats;
			public PixelRegion MNI_T2_Region;
			public Matrix MNI_T2_Transform;
			public double[] StatsTransformed;
		}
		#endregion

		#region Singleton Code
		/// <summary>
		/// Starts as an empty instance; GetAllCommands replaces it with a fully built helper.
		/// </summary>
		private static FmriHelper _defaultInstance = new FmriHelper();
		public static FmriHelper DefaultInstance {
			set { _defaultInstance = value; }
			get { return _defaultInstance; }
		}
		#endregion

		/// <summary>
		/// Raised with a null sender by LeftClickMouseCoordinateModeCallback.
		/// </summary>
		public event TimeSeriesDataAvailableHandler TimeSeriesDataAvailable;
		/// <summary>
		/// The arguments carry the clicked location and its normalized series.
		/// </summary>
		public delegate void TimeSeriesDataAvailableHandler(object sender, TimeSeriesDataEventArgs e);
	}
}
