using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Parameters for when extra drawing is done in the renderer to allow clients outside this layer to have enough
  /// context in this class to do their own drawing
  /// </summary>
  public class ExtraDrawParameters
  {
    /// <summary>
    /// Renderer the extra-draw callback must use, so its output lands on the same surface as the
    /// image.
    /// </summary>
    public IGraphicsRenderer GraphicsRenderer { get; set; }

    public Rectangle SurfaceRectangle { get; set; }

    public Rectangle ImageRectangle { get; set; }

    /// <summary>
    /// False when overlays are hidden, so the callback should skip its own overlay drawing too.
    /// </summary>
    public bool DrawOverlays { get; set; }

    /// <summary>
    /// The same instance the renderer fills in, so the callback can place its text after the labels
    /// already drawn.
    /// </summary>
    public LabelsPadding LabelPadding { get; set; }
  }
}
