/*
 * Declares the contract for one displayed DICOM image. It covers zoom and pan, mapping points
 * between client and image space, and window level. It also covers drawing the image, overlays,
 * scale, findings and annotations, and loading or unloading display data. Processing steps such as
 * subtraction, smoothing, sharpening and equalization each pair a void call with a matching bool
 * property, such as Smoothed for Smooth. GSDFType selects a display category for the view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Meltavex.Dicom;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using System.Windows.Forms;

namespace Meltavex.Pacs.ViewerDicomImaging
{
	public enum GSDFType
	{
		Emissive = 0,
		Reflective,
		Transmissive,
		/// <summary>
		/// NumTypes equals 3, the count of the members above it; None is declared after it, so it
		/// takes value 4 and lies outside that count.
		/// </summary>
		NumTypes,
		None,
	}

	public interface IDicomImageView : IDisposable
	{
		event EventHandler ZoomChanged;
        event EventHandler Redraw;
        event EventHandler Reload;
		/// <summary>
		/// SetZoom takes type, level and center together. CommitZoom is a separate call, and
		/// callers can listen to ZoomChanged.
		/// </summary>
		void SetZoom(ZoomType zoomType, float zoomLevel, Point zoomCenter);
		Point ZoomCenter { get; }
		ZoomType ZoomType { get; }
		void CommitZoom();

		bool Stretch { get; set; }
		ImageDicomFileDocumentViewModel DicomImage { get; }

        /// <summary>
        /// Each conversion has an int and a float overload, alongside the ClientToImageTransformer
        /// and ImageToClientTransformer matrices.
        /// </summary>
        Point ConvertPointToImageSpace(Point p);
        PointF ConvertPointToImageSpace(PointF p);

		/// <summary>
		/// Returns its result through the out parameter rather than a return value, taking the
		/// client area and a default ZoomProperties as input.
		/// </summary>
		void CalculateDestinationClientRect(Rectangle clientRect, out Rectangle clientLocation, ZoomProperties defaultZoom);

        void AdjustZoom(float zoomChange, Point zoomCenter);
        void AdjustPan(Point panDeltas);
        void AdjustWindowLevel(Point deltas);

		/// <summary>
		/// The type parameter is constrained to IDicomImageView implementations, with separate size
		/// limits for textures and for the screen.
		/// </summary>
		void UpdateMaxInterpolationSize<T>(Size maxForTextures, Size maxForScreen) where T : IDicomImageView;
		GSDFType GSDF { get; set; }

		/// <summary>
		/// These draw calls take an optional Matrix that defaults to null, so callers may omit the
		/// transform.
		/// </summary>
		void DrawScale(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null);
		void DrawFindings(IGraphicsRenderer graphics, Rectangle imageRect, Rectangle clientRect, Matrix transform = null);
		void DrawOverlays(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null, LabelsPadding labelsPadding = null);
		void DrawSpecializedTools(IGraphicsRenderer graphics, RenderImageParameters renderParams);
		void DrawImage(IGraphicsRenderer renderer, Rectangle destinationRect, Matrix renderTransform = null);
		void DrawAnnotationReferences(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null);

		Rectangle SourceRect { get; set; }

		void UpdateAnnotationReferences();
		Annotation AnnotationInProgress { get; set; }
		TabarFilter TabarFilter { get; }
		float ZoomLevel { get; }

		void CopyZoomFromView(IDicomImageView view);
		int FrameNumber { get; }
		int OriginalFrameNumber { get; }

        void SetAnnotationInProgressAsCompleted();

		Matrix RenderTransformer { get; }

		void Reset();
		void UnloadDicomImage();
		void UnloadDisplayData();
		/// <summary>
		/// PreloadDisplayData, LoadDisplayData and UnloadDisplayData act on display data, with
		/// DisplayDataLoaded and HasDisplayDataChanged as its status flags.
		/// </summary>
		void PreloadDisplayData();

		int PixelRepresentation { get; }
		PixelPadding PixelPadding { get; }

		bool Inverted { get; set; }

		bool Subtracted { get; }
        void Subtract(IDicomImageView reference);

		bool Smoothed { get; }
		void Smooth();

        bool Sharpened { get; }
        void Sharpen();

        void SaveViewSettings(Rectangle viewRect);

		Matrix ImageToClientTransformer { get; }

        void GetXFormedWindowWidthCenter(out int windowWidth, out int windowCenter);
        Size GetImageDisplaySize();

        bool UndoAnnotation();
        bool CanUndoAnnotation();
        bool RedoAnnotation();
		bool CanRedoAnnotation();
		void EraseAnnotations();

        List<DicomImageView.OverlayView> OverlayViews { get; }
        Annotation LastAnnotation { get; }
        Point ConvertPointToClientSpace(Point p);
        PointF ConvertPointToClientSpace(PointF p);
		Matrix ClientToImageTransformer { get; }

        int WindowCenter { get; set; }
        int WindowWidth { get; set; }
        float RescaleSlope { get; }
        float RescaleIntercept { get; }
        /// <summary>
        /// useSuppliedValuesIfAvailable defaults to true, so a call with no argument passes true.
        /// </summary>
        DicomImageView.WindowLevelValueType CalculateWindowLevel(bool useSuppliedValuesIfAvailable = true);

        string WindowLevelInfo { get; set; }
        void UpdateWindowLevelInfo();

        PointF GetRendererOffset();

        string OriginalSeriesUID { get; }
        string ColorMapName { get; set; }

        /// <summary>
        /// Returns the concrete DicomImageView type rather than the interface.
        /// </summary>
        DicomImageView Clone();

        void LoadDisplayData();

		/// <summary>
		/// Minimum and Maximum take a list of other views as input.
		/// </summary>
		void Minimum(List<IDicomImageView> list);
		void Maximum(List<IDicomImageView> list);

		bool LocalContrastEnhanced { get; }
		void LocalContrastEnhancement();

		bool Equalized { get; }
		void EqualizeHistogram();

		bool HasAnnotations { get; }
		bool HasVoiceAnnotation { get; }

		IImageViewSettingsProvider SettingsProvider { get; set; }
		IFindingsProvider FindingsProvider { get; set; }

		void CopyDisplayToDicomImage(ImageDicomFileDocumentViewModel image, int frame);

        DrawingProperties ScaleDrawingProperties { get; set; }

		bool DisplayDataLoaded { get; }
		bool HasDisplayDataChanged { get; }

		List<AnnotationReference> AnnotationReferences { get; }

		List<Annotation> ConvertAnnotationReferencesToAnnotations();
		IAnnotationReferencesProvider AnnotationReferencesProvider { get; set; }

		void AddAnnotations(List<Annotation> annotationList);

        /// <summary>
        /// The unwrapping and computation calls take other views or view models as inputs. They
        /// also take integer or delegate parameters such as radius, thresholdPct and a value
        /// filter.
        /// </summary>
        void TryUnwrap(IDicomImageView phaseImage, IDicomImageView magImage, int radius, int thresholdPct, int idx);
        void UnwrapPhase(AnnotationDrawing annotation, ImageDicomFileDocumentViewModel phaseImage, ImageDicomFileDocumentViewModel magnitudeImage, int frameNumber,
			Predicate<float> valueFilter, float vencScale, DicomImageView.CheckPhaseAliasingDelegate checkPhaseAliasingDel);

        void SusceptibilityComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index);
		void MagnitudeComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index, int method);
        void SaveReferenceWindowLevelValues();
        void ResetPosition();
	}
}
