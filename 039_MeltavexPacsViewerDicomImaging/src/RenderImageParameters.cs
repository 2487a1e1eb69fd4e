using System;
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Input parameters for rendering DICOM image with annotations
  /// </summary>
  public class RenderImageParameters
  {
    public RenderImageParameters()
    {
      // With this constructor SurfaceHandle stays zero and ImageView stays null, which the other
      // constructor rejects.
      this.DataReady = false;
    }

    public RenderImageParameters(IntPtr surfaceHandle, Rectangle surfaceRectangle, IDicomImageView imageView, Rectangle imageRectangle, Action<ExtraDrawParameters> extraDraw = null, LabelsPadding labelsPadding = null)
    {
      // A zero handle is rejected because drawing needs a real window surface.
      if (surfaceHandle == IntPtr.Zero)
      {
        throw new ArgumentException("surfaceHandle must be assigned a valid value.");
      }
      if (imageView == null)
      {
        // The argument given here is the message text rather than a parameter name.
        throw new ArgumentNullException("imageView cannot be null.");
      }
      this.SurfaceHandle = surfaceHandle;
      this.ImageView = imageView;
      this.ImageRectangle = imageRectangle;
      this.SurfaceRectangle = surfaceRectangle;
      this._extraDraw = extraDraw;
      this.DrawAnnotationReferences = true;

      if (labelsPadding == null)
      {
        // Defaults to zero padding, so labels start right at the image edges.
        labelsPadding = new LabelsPadding(0);
      }
      this.LabelsPadding = labelsPadding;
    }

    /// <summary>
    /// Handle of window surface used for drawing
    /// </summary>
    public IntPtr SurfaceHandle { get; private set; }

    /// <summary>
    /// Area of surface used for drawing
    /// </summary>
    public Rectangle SurfaceRectangle { get; private set; }

    /// <summary>
    /// DICOM image and annotations
    /// </summary>
    public IDicomImageView ImageView { get; private set; }

    /// <summary>
    /// Area of surface to display DICOM image
    /// </summary>
    public Rectangle ImageRectangle { get; private set; }

    /// <summary>
    /// This keeps track of how much padding is used for the different corners of the DICOM image.
    /// </summary>
    public LabelsPadding LabelsPadding { get; private set; }

    /// <summary>
    /// Draw image with no annotations (mouse cross-hairs, measurement tools, etc.)
    /// </summary>
    public bool HideOverlays;

    /// <summary>
    /// Defaults to true only through the full constructor; the parameterless one leaves it false.
    /// </summary>
    public bool DrawAnnotationReferences;

    public Point CursorPosition;

    public bool MagnifyMode;

    public float MagnifyWindowSize;

    public float Magnification;

    public AnimatedCursor AnimatedCursor;

    public bool DataReady;

    public Size ScreenSize;

    public Size RecommendedInterpolationLimit;

    public bool DrawZoomMap;

    public bool IsCinePlaying;

    private Action<ExtraDrawParameters> _extraDraw;

    /// <summary>
    /// Does nothing without a callback; otherwise a new parameter object is built on each call,
    /// sharing this LabelsPadding instance.
    /// </summary>
    public void ExtraDraw(IGraphicsRenderer renderer, bool drawOverlays)
    {
      if (_extraDraw != null)
      {
        _extraDraw(new ExtraDrawParameters()
                     {
                       GraphicsRenderer = renderer,
                       SurfaceRectangle = this.SurfaceRectangle,
                       ImageRectangle = this.ImageRectangle,
                       DrawOverlays = drawOverlays,
                       LabelPadding = this.LabelsPadding,
                     });
      }
    }
  }
}
