/*
 * Presents a fixed, non-empty group of image views as one IDicomImageView, so callers can treat a
 * slab of frames as a single image. Most commands and setters are forwarded to every view in the
 * group in list order, while most getters and queries read only the first view, which acts as the
 * reference for geometry, zoom, window level and annotation state. After zoom changes the slab
 * raises ZoomChanged once, and after pan, window-level and display-setting changes it raises
 * Redraw once, with the slab itself as sender. It also draws a tomosynthesis navigation icon sized
 * by the slab thickness, and throws for image-processing operations it does not support.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Meltavex.Dicom;
using Meltavex.Pacs.ViewerDicomImaging;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer.DicomViewer.Views
{
    /// <summary>
    /// Composite view: the child views are held in a private list fixed at construction, and
    /// nothing in this class adds or removes entries afterwards.
    /// </summary>
    public sealed class SlabImageView : IDicomImageView, System.IDisposable
    {
        /// <summary>
        /// Order matters: entry 0 is the reference view read by FirstView, and the other members
        /// forward to the views in this order.
        /// </summary>
        private List<IDicomImageView> _imagesInSlab;
        /// <summary>
        /// Created from the slab's image in the constructor and used only by DrawSpecializedTools;
        /// Dispose sets it to null.
        /// </summary>
        private MammoTomosynthesisNavigationIcon _mammoTomoNavIcon;

        /// <summary>
        /// The image backs DicomImage and the navigation icon. The views become the slab members.
        /// Thickness is stored for the icon.
        /// </summary>
        public SlabImageView(ImageDicomFileDocumentViewModel image, IEnumerable<IDicomImageView> views, bool throwException, uint thickness)
        {
            // A null image is rejected before any state is set, so a constructed slab always has
            // an image and an icon.
            if (image == null)
            {
                throw new System.NullReferenceException("image cannot be null");
            }

            // Rejecting an empty sequence is what lets FirstView index entry 0 without a bounds
            // check anywhere else in the class. Count() enumerates the sequence, and the copy
            // below enumerates it again.
            if (views == null || views.Count() == 0)
            {
                throw new System.NullReferenceException("views cannot be null or empty");
            }

            DicomImage = image;
            _mammoTomoNavIcon = new MammoTomosynthesisNavigationIcon(image);

            // Create a copy of the list passed.
            _imagesInSlab = new List<IDicomImageView>(views.Count());
            foreach (IDicomImageView view in views)
            {
                // GetType on a null element throws NullReferenceException, so a null entry stops
                // construction here before it can be added.
                view.GetType();
                _imagesInSlab.Add(view);
            }
            Thickness = thickness;
        }

        /// <summary>
        /// Set only by the constructor. It is passed to the navigation icon so the icon can show
        /// how many frames the slab spans.
        /// </summary>
        public uint Thickness
        {
            get;
            private set;
        }

        /// <summary>
        /// Safe to index because the constructor guarantees at least one view. Every read-only
        /// property that does not combine results uses this view alone.
        /// </summary>
        private IDicomImageView FirstView { get { return _imagesInSlab[0]; } }

        #region Zoom

        /// <summary>
        /// Event triggered when zoom has changed.
        /// </summary>
        public event System.EventHandler ZoomChanged;
        /// <summary>
        /// Event triggered when viewer should repaint to draw changes internally made.
        /// </summary>
        public event System.EventHandler Redraw;

        /// <summary>
        /// Event fired when the view has been reloaded following an unloaddisplaydata call
        /// </summary>
        public event System.EventHandler Reload;

        /// <summary>
        /// Sets the zoom level of the view and specifies the ZoomCenter for the zoom operation. 
        /// </summary>
        public void SetZoom(ZoomType zoomType, float zoomLevel, Point zoomCenter)
        {
            // Every view gets the same zoom type, level and center so the members stay aligned.
            // One ZoomChanged is raised after all of them are updated, not one per view.
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.SetZoom(zoomType, zoomLevel, zoomCenter);
            }
            FireZoomChangedEvent();
        }

        ///<summary>
        /// Gets the current ZoomCenter which points to the center of focus during a Zoom operation. 
        /// Used when zooming but not changing the ZoomLevel.
        ///</summary>
        public Point ZoomCenter
        {
            // Read from the first view only, on the assumption that SetZoom has kept all members
            // equal.
            get { return FirstView.ZoomCenter; }
        }

        ///<summary>
        /// Gets the current ZoomType. 
        ///</summary>
        public ZoomType ZoomType
        {
            get { return FirstView.ZoomType; }
        }

        /// <summary>
        /// Applies the zoom level.
        /// </summary>
        public void CommitZoom()
        {
            // Forwarded to all members. No event is raised here, unlike SetZoom and AdjustZoom.
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.CommitZoom();
            }
        }
        #endregion

        ///<summary>
        ///Gets or sets whether the image should be stretched for cross-aspect display.
        ///</summary>
        public bool Stretch
        {
            // The setter updates all members but raises no Redraw.
            get { return FirstView.Stretch; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.Stretch = value;
                }
            }
        }

        ///<summary>
        ///Gets the image being displayed.
        ///</summary>
        public ImageDicomFileDocumentViewModel DicomImage { get; private set; }

        /// <summary>
        /// Coordinate conversions use only the first view's transform, so a point maps the same way
        /// whatever member it came from.
        /// </summary>
        public Point ConvertPointToImageSpace(Point p)
        {
            return FirstView.ConvertPointToImageSpace(p);
        }

        public PointF ConvertPointToImageSpace(PointF p)
        {
            return FirstView.ConvertPointToImageSpace(p);
        }


        /// <summary>
        /// The caller receives only the first view's rectangle. The other views are still called
        /// with the same inputs, but their output is discarded.
        /// </summary>
        public void CalculateDestinationClientRect(Rectangle clientRect, out Rectangle clientLocation, ZoomProperties defaultZoom)
        {
            FirstView.CalculateDestinationClientRect(clientRect, out clientLocation, defaultZoom);

            Rectangle temp;
            // The comparison below is reference equality on the interface. Any entry that is the
            // same instance as entry 0 is skipped, including a duplicate appearing later in the
            // list.
            foreach (IDicomImageView view in _imagesInSlab)
            {
                if (view != FirstView)
                {
                    view.CalculateDestinationClientRect(clientRect, out temp, defaultZoom);
                }
            }
        }

        /// <summary>
        /// The same relative change and center go to each view. For example, a zoomChange of 0.5 is
        /// applied once per member, then ZoomChanged fires once.
        /// </summary>
        public void AdjustZoom(float zoomChange, Point zoomCenter)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.AdjustZoom(zoomChange, zoomCenter);
            }
            FireZoomChangedEvent();
        }

        /// <summary>
        /// Pan deltas are applied to every member so they move together. This is a Redraw, not
        /// ZoomChanged, because the zoom level does not change.
        /// </summary>
        public void AdjustPan(Point panDeltas)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.AdjustPan(panDeltas);
            }
            FireRedrawEvent();
        }

        /// <summary>
        /// Each member applies the same deltas to its own current window level, so members that
        /// started at different levels stay offset from each other.
        /// </summary>
        public void AdjustWindowLevel(Point deltas)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.AdjustWindowLevel(deltas);
            }
            FireRedrawEvent();
        }

        /// <summary>
        /// The generic type argument is passed through unchanged to every member.
        /// </summary>
        public void UpdateMaxInterpolationSize<T>(Size maxForTextures, Size maxForScreen) where T : IDicomImageView
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.UpdateMaxInterpolationSize<T>(maxForTextures, maxForScreen);
            }
        }

        /// <summary>
        /// The setter pushes the display function to all members and requests a repaint.
        /// </summary>
        public GSDFType GSDF
        {
            get { return FirstView.GSDF; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.GSDF = value;
                }
                FireRedrawEvent();
            }
        }

        /// <summary>
        /// The scale is drawn once, from the first view, so it is not repeated per member.
        /// </summary>
        public void DrawScale(
            IGraphicsRenderer graphics,
            Rectangle imageRect,
            Matrix transform = null)
        {
            FirstView.DrawScale(graphics, imageRect, transform);
        }

        /// <summary>
        /// Every member draws its findings onto the same renderer and rectangles, in list order.
        /// </summary>
        public void DrawFindings(
            IGraphicsRenderer graphics,
            Rectangle imageRect,
            Rectangle clientRect,
            Matrix transform = null)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.DrawFindings(graphics, imageRect, clientRect, transform);
            }
        }

        public void DrawOverlays(IGraphicsRenderer graphics, Rectangle imageRect, Matrix transform = null, LabelsPadding labelsPadding = null)
        {
            // Every member draws its overlays onto the same renderer, in list order.
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.DrawOverlays(graphics, imageRect, transform, null);
            }
        }

        /// <summary>
        /// The navigation icon is the only drawing the slab adds itself. It is skipped when the
        /// render parameters ask to hide overlays.
        /// </summary>
        public void DrawSpecializedTools(
            IGraphicsRenderer graphics,
            RenderImageParameters renderParams)
        {
            if (!renderParams.HideOverlays)
            {
                // FrameNumber comes from the first view and is one-based, and Thickness is the
                // value given to the constructor.
                _mammoTomoNavIcon.Render(
                    graphics,
                    FrameNumber,
                    renderParams.SurfaceRectangle,
                    Thickness,
                    renderParams.LabelsPadding);
            }
        }

        /// <summary>
        /// Every member draws into the same destination rectangle with the same transform, in list
        /// order.
        /// </summary>
        public void DrawImage(
            IGraphicsRenderer renderer,
            Rectangle destinationRect,
            Matrix renderTransform = null)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.DrawImage(renderer, destinationRect, renderTransform);
            }
        }

        public void DrawAnnotationReferences(
            IGraphicsRenderer graphics,
            Rectangle imageRect,
            Matrix transform = null)
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.DrawAnnotationReferences(graphics, imageRect, transform);
            }
        }

        /// <summary>
        /// The setter gives every member the same source rectangle and then requests a repaint.
        /// </summary>
        public Rectangle SourceRect
        {
            get { return FirstView.SourceRect; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.SourceRect = value;
                }
                FireRedrawEvent();
            }
        }

        /// <summary>
        /// Forwarded to all members, with no Redraw raised.
        /// </summary>
        public void UpdateAnnotationReferences()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.UpdateAnnotationReferences();
            }
        }

        /// <summary>
        /// Gets or sets annotation in progress.
        /// Must be called from the UI thread, and only set when the cursor is over the primary view.
        /// </summary> 
        public Annotation AnnotationInProgress
        {
            // Both get and set touch only the first view. Annotations being drawn live there, not
            // on the other members.
            get { return FirstView.AnnotationInProgress; }
            set
            {
                FirstView.AnnotationInProgress = value;
            }
        }

        /// <summary>
        /// Read from the first view only. There is no setter.
        /// </summary>
        public TabarFilter TabarFilter
        {
            get { return FirstView.TabarFilter; }
        }

        ///<summary>
        ///Gets zoom level. This is the scale at which the staging matrix is applied to the image.
        ///</summary>
        public float ZoomLevel
        {
            get { return FirstView.ZoomLevel; }
        }

        /// <summary>
        /// Routed through SetZoom so the copied state reaches every member and ZoomChanged fires
        /// once.
        /// </summary>
        public void CopyZoomFromView(IDicomImageView view)
        {
            SetZoom(view.ZoomType, view.ZoomLevel, view.ZoomCenter);
        }

        ///<summary>
        /// The number of the frame being displayed on one-based index.
        ///</summary>
        public int FrameNumber
        {
            // Reports the first view's frame, which the navigation icon also uses as the slab
            // position.
            get { return FirstView.FrameNumber; }
        }

        ///<summary>
        /// The number of the frame being displayed on zero-based index.
        ///</summary>
        public int OriginalFrameNumber
        {
            get { return FirstView.OriginalFrameNumber; }
        }

        ///<summary>
        /// Mark the current annotation as completed.
        /// Must be called from the UI thread, and only set when the cursor is over the primary view.
        ///</summary>
        public void SetAnnotationInProgressAsCompleted()
        {
            // Every member is told to complete its annotation, then one Redraw is raised.
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.SetAnnotationInProgressAsCompleted();
            }
            FireRedrawEvent();
        }

        ///<summary>
        /// Returns the transformer used for rendering the overlays.  Contains offset
        /// back into client space after rendering into the image space
        ///</summary>
        public Matrix RenderTransformer
        {
            get { return FirstView.RenderTransformer; }
        }

        /// <summary>
        /// Forwarded to all members. No event is raised, so any repaint must be requested by the
        /// caller.
        /// </summary>
        public void Reset()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.Reset();
            }
        }

        /// <summary>
        /// Forwarded to all members.
        /// </summary>
        public void UnloadDicomImage()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.UnloadDicomImage();
            }
        }

        /// <summary>
        /// Forwarded to all members. Reload is not raised by this class at any point.
        /// </summary>
        public void UnloadDisplayData()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.UnloadDisplayData();
            }
        }

        /// <summary>
        /// Forwarded to all members.
        /// </summary>
        public void PreloadDisplayData()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.PreloadDisplayData();
            }
        }

        ///<summary>
        /// Gets the pixel representation (signed/unsigned) of the currently rendered image.
        ///</summary>
        public int PixelRepresentation
        {
            get { return FirstView.PixelRepresentation; }
        }

        ///<summary>
        /// Gets the pixel padding settings of the currently rendered image.
        ///</summary>
        public PixelPadding PixelPadding
        {
            get { return FirstView.PixelPadding; }
        }

        ///<summary>
        /// Gets and Sets the Inverted state of the image. if true, window level is inverted.
        ///</summary>
        public bool Inverted
        {
            // Setting inversion updates every member so the slab stays consistent, then requests a
            // repaint.
            get { return FirstView.Inverted; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.Inverted = value;
                }
                FireRedrawEvent();
            }
        }

        ///<summary>
        ///Gets whether the image is subtracted.
        ///</summary>
        public bool Subtracted
        {
            // The slab always reports false here, which matches Subtract throwing.
            get { return false; }
        }

        public void Subtract(IDicomImageView reference)
        {
            // Subtraction is refused for the whole slab. Callers should check Subtracted or avoid
            // calling this on a slab.
            throw new System.InvalidOperationException("Slabs cannot be subtracted.");
        }

        ///<summary>
        ///Gets whether the image is smooth.
        ///</summary>
        public bool Smoothed
        {
            // The slab always reports false here, which matches Smooth throwing.
            get { return false; }
        }

        public void Smooth()
        {
            throw new System.InvalidOperationException("Slabs cannot be smoothed.");
        }

        ///<summary>
        ///Gets whether the image is sharp.
        ///</summary>
        public bool Sharpened
        {
            // The slab always reports false here, which matches Sharpen throwing.
            get { return false; }
        }

        public void Sharpen()
        {
            throw new System.InvalidOperationException("Slabs cannot be smoothed.");
        }

        /// <summary>
        /// Intentionally a no-op, so a slab keeps no saved view settings.
        /// </summary>
        public void SaveViewSettings(System.Drawing.Rectangle viewRect)
        {
            //  Do Nothing for Slab.
        }

        ///<summary>
        /// Returns the transformer used for converting from Image Buffer Space (pan/zoom/staging)
        /// to client space.  This is not typically used since annotations are drawn in image buffer space.
        ///</summary>
        public Matrix ImageToClientTransformer
        {
            get { return FirstView.ImageToClientTransformer; }
        }

        ///<summary>
        /// Gets the original window width and center as specified in DICOM image.
        ///</summary>
        public void GetXFormedWindowWidthCenter(out int windowWidth, out int windowCenter)
        {
            // Window values come from the first view only, on the assumption that the members
            // share a window level.
            FirstView.GetXFormedWindowWidthCenter(out windowWidth, out windowCenter);
        }

        public Size GetImageDisplaySize()
        {
            return FirstView.GetImageDisplaySize();
        }

        /// <summary>
        /// Undo and redo act on the first view only, the same view that holds AnnotationInProgress.
        /// </summary>
        public bool UndoAnnotation()
        {
            return FirstView.UndoAnnotation();
        }

        public bool CanUndoAnnotation()
        {
            return FirstView.CanUndoAnnotation();
        }

        public bool RedoAnnotation()
        {
            return FirstView.RedoAnnotation();
        }

        public bool CanRedoAnnotation()
        {
            return FirstView.CanRedoAnnotation();
        }

        /// <summary>
        /// Only the first view's annotations are erased, although HasAnnotations checks every
        /// member.
        /// </summary>
        public void EraseAnnotations()
        {
            FirstView.EraseAnnotations();
        }

        public List<DicomImageView.OverlayView> OverlayViews
        {
            get { return FirstView.OverlayViews; }
        }

        public Annotation LastAnnotation
        {
            get { return FirstView.LastAnnotation; }
        }

        ///<summary>
        /// Returns a transformed point from the Image buffer space to client space screen coordinate.  
        /// Does not clip to client bounds.
        ///</summary>
        public Point ConvertPointToClientSpace(Point p)
        {
            return FirstView.ConvertPointToClientSpace(p);
        }

        public PointF ConvertPointToClientSpace(PointF p)
        {
            return FirstView.ConvertPointToClientSpace(p);
        }

        ///<summary>
        ///Returns the transformer used for mapping from client space to image buffer space.
        ///This is used to map mouse coordinates from client space back to Image space and accounts for pan,zoom and staging.
        ///</summary>
        public Matrix ClientToImageTransformer
        {
            get { return FirstView.ClientToImageTransformer; }
        }

        /// <summary>
        /// The setter writes the same center to every member and then requests a repaint.
        /// </summary>
        public int WindowCenter
        {
            get { return FirstView.WindowCenter; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.WindowCenter = value;
                }
                FireRedrawEvent();
            }
        }

        /// <summary>
        /// The setter writes the same width to every member and then requests a repaint.
        /// </summary>
        public int WindowWidth
        {
            get { return FirstView.WindowWidth; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.WindowWidth = value;
                }
                FireRedrawEvent();
            }
        }
        public float RescaleSlope
        {
            get { return FirstView.RescaleSlope; }
        }

        public float RescaleIntercept
        {
            get { return FirstView.RescaleIntercept; }
        }


        /// <summary>
        /// Calculated from the first view alone. The result is not pushed to the other members.
        /// </summary>
        public DicomImageView.WindowLevelValueType CalculateWindowLevel(bool useSuppliedValuesIfAvailable = true)
        {
            return FirstView.CalculateWindowLevel(useSuppliedValuesIfAvailable);
        }

        public string WindowLevelInfo
        {
            get { return FirstView.WindowLevelInfo; }
            // The setter copies the text to all members without raising Redraw.
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.WindowLevelInfo = value;
                }
            }
        }

        /// <summary>
        /// Each member refreshes its own info text, so the text can differ between members
        /// afterwards.
        /// </summary>
        public void UpdateWindowLevelInfo()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.UpdateWindowLevelInfo();
            }
        }

        public PointF GetRendererOffset()
        {
            return FirstView.GetRendererOffset();
        }

        public string OriginalSeriesUID
        {
            get { return FirstView.OriginalSeriesUID; }
        }

        /// <summary>
        ///  Gets and Sets Color-LUT Map used for Colored Images.
        /// </summary>
        public string ColorMapName
        {
            // The setter applies the color map to all members and then requests a repaint.
            get { return FirstView.ColorMapName; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.ColorMapName = value;
                }
                FireRedrawEvent();
            }
        }


        /// <summary>
        /// Returns a clone of the first view only, not a slab, so the other members and the
        /// navigation icon are not included.
        /// </summary>
        public DicomImageView Clone()
        {
            return FirstView.Clone();
        }

        /// <summary>
        /// Forwarded to all members. DisplayDataLoaded is true only when every member reports it is
        /// loaded.
        /// </summary>
        public void LoadDisplayData()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.LoadDisplayData();
            }
        }

        public void Minimum(List<IDicomImageView> list)
        {
            // Not supported for slabs: both Minimum and Maximum throw NotSupportedException.
            throw new System.NotSupportedException("Unable to do determine minimum in slabs.");
        }

        public void Maximum(List<IDicomImageView> list)
        {
            throw new System.NotSupportedException("Unable to do determine maximum in slabs.");
        }

        public bool LocalContrastEnhanced
        {
            // The slab always reports false here, which matches LocalContrastEnhancement throwing.
            get { return false; }
        }

        public void LocalContrastEnhancement()
        {
            throw new System.NotSupportedException("Unable to do local contrast enhancement in slabs.");
        }

        public bool Equalized
        {
            // The slab always reports false here, which matches EqualizeHistogram throwing.
            get { return false; }
        }

        public void EqualizeHistogram()
        {
            throw new System.NotSupportedException("Unable to equalize histogram in slabs.");
        }

        public bool HasAnnotations
        {
            // True if any member has annotations. For example, with members [false, true, false]
            // the loop stops at the second member and returns true.
            get
            {
                bool result = false;

                foreach (IDicomImageView view in _imagesInSlab)
                {
                    result = result || view.HasAnnotations;
                    if (result)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        public bool HasVoiceAnnotation
        {
            // True if any member has a voice annotation, stopping at the first member that does.
            get
            {
                bool result = false;

                foreach (IDicomImageView view in _imagesInSlab)
                {
                    result = result || view.HasVoiceAnnotation;
                    if (result)
                    {
                        break;
                    }
                }

                return result;
            }
        }

        public IImageViewSettingsProvider SettingsProvider
        {
            // The setter shares one provider among all members.
            get { return FirstView.SettingsProvider; }
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.SettingsProvider = value;
                }
            }
        }

        public IFindingsProvider FindingsProvider
        {
            get { return FirstView.FindingsProvider; }
            // The setter shares one provider among all members.
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.FindingsProvider = value;
                }
            }
        }

        public void CopyDisplayToDicomImage(ImageDicomFileDocumentViewModel image, int frame)
        {
            // Refused, so a slab's combined display cannot be written back to a single image
            // frame.
            throw new System.NotSupportedException("Unable to copy the display data of a slab.");
        }

        public DrawingProperties ScaleDrawingProperties
        {
            get { return FirstView.ScaleDrawingProperties; }
            // The setter gives all members the same scale style, although only the first view
            // draws the scale.
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.ScaleDrawingProperties = value;
                }
            }
        }

        public bool DisplayDataLoaded
        {
            // True only if every member has loaded its display data. For example, members [true,
            // false, true] give false as soon as the second member is checked.
            get
            {
                bool result = true;
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    result = result && view.DisplayDataLoaded;
                    if (!result)
                    {
                        break;
                    }
                }
                return result;
            }
        }

        public bool HasDisplayDataChanged
        {
            // True if any member's display data has changed, stopping at the first member that
            // has.
            get
            {
                bool result = false;
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    result = result || view.HasDisplayDataChanged;
                    if (result)
                    {
                        break;
                    }
                }
                return result;
            }
        }

        public List<AnnotationReference> AnnotationReferences
        {
            get
            {
                // Read from the first view only.
                return FirstView.AnnotationReferences;
            }
        }

        public List<Annotation> ConvertAnnotationReferencesToAnnotations()
        {
            // Always returns a new empty list, so callers get no annotations from a slab and can
            // safely modify the result.
            return new List<Annotation>();
        }

        public IAnnotationReferencesProvider AnnotationReferencesProvider
        {
            get { return FirstView.AnnotationReferencesProvider; }
            // The setter shares one provider among all members.
            set
            {
                foreach (IDicomImageView view in _imagesInSlab)
                {
                    view.AnnotationReferencesProvider = value;
                }
            }
        }

        public void AddAnnotations(List<Annotation> annotationList)
        {
            // New annotations are added to the first view only.
            FirstView.AddAnnotations(annotationList);
        }

        public void TryUnwrap(
            IDicomImageView phaseImage,
            IDicomImageView magImage,
            int radius,
            int thresholdPct,
            int idx)
        {
            // Every phase, susceptibility and magnitude computation throws for slabs.
            throw new System.NotSupportedException("Unwrapping not supported in slab view.");
        }

        public void UnwrapPhase(
            AnnotationDrawing annotation,
            Meltavex.Pacs.ViewerDicomImaging.ImageDicomFileDocumentViewModel phaseImage,
            Meltavex.Pacs.ViewerDicomImaging.ImageDicomFileDocumentViewModel magnitudeImage,
            int frameNumber,
            System.Predicate<float> valueFilter,
            float vencScale,
            DicomImageView.CheckPhaseAliasingDelegate checkPhaseAliasingDel)
        {
            throw new System.NotSupportedException("Unwrapping not supported in slab view.");
        }

        public void SusceptibilityComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index)
        {
            throw new System.NotSupportedException("Susceptibility computation not supported in slab view.");
        }

        public void MagnitudeComputation(IDicomImageView reImage, IDicomImageView imImage, int fsize, int m, int index, int method)
        {
            throw new System.NotSupportedException("Magnitude computation not supported in slab view.");
        }

        /// <summary>
        /// Each member saves its own current window-level values as its reference.
        /// </summary>
        public void SaveReferenceWindowLevelValues()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.SaveReferenceWindowLevelValues();
            }
        }

        /// <summary>
        /// Forwarded to all members, with no event raised.
        /// </summary>
        public void ResetPosition()
        {
            foreach (IDicomImageView view in _imagesInSlab)
            {
                view.ResetPosition();
            }
        }

        /// <summary>
        /// Only the navigation icon reference is cleared here. The member views are not disposed by
        /// this method.
        /// </summary>
        public void Dispose()
        {
            _mammoTomoNavIcon = null;
        }

        #region Events

        private void FireZoomChangedEvent()
        {
            // Raising an event that has no subscribers would throw NullReferenceException, hence
            // the check. The sender is the slab, not a member view.
            if (ZoomChanged != null)
            {
                ZoomChanged(this, System.EventArgs.Empty);
            }
        }

        private void FireRedrawEvent()
        {
            // Same null guard as above. Every setter or adjust method that changes display state
            // routes its repaint request through here.
            if (Redraw != null)
            {
                Redraw(this, System.EventArgs.Empty);
            }
        }

        ///<summary> Fires the ReloadedEvent when the view has been reloaded after an UnloadDisplayData() call.
        /// </summary>
        private void FireReloadedEvent()
        {
            // Same null guard. Listeners receive the slab as the sender.
            if (Reload != null)
            {
                Reload(this, System.EventArgs.Empty);
            }
        }

        #endregion
    }
}
