/*
 * Carries the inputs for one image draw: the image object, source and destination rectangles,
 * source unit, transform, pixel padding and image attributes. The constructor fixes these and
 * substitutes a new ImageAttributes when none is given. Colour map, highlight threshold and
 * maximum intensity stay settable afterwards.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  public class DrawImageParameters
  {
    public DrawImageParameters(object image, Rectangle destRect, Rectangle srcRectangle,
      GraphicsUnit srcUnit, Matrix transformationMatrix, PixelPadding pp, ImageAttributes imageAttributes = null)
    {
      Image = image;
      DestinationRectangle = destRect;
      SourceRectangle = srcRectangle;
      SourceUnit = srcUnit;
      TransformationMatrix = transformationMatrix;
      PixelPadding = pp;
      ImageAttributes = imageAttributes ?? new ImageAttributes();

      // Highlighting starts off with a zero threshold; callers turn it on by setting both
      // properties.
      HasHighlightThreshold = false;
      HighlightThreshold = 0;
    }

    public object Image { get; private set; }
    public Rectangle DestinationRectangle { get; private set; }
    public Rectangle SourceRectangle { get; private set; }
    public GraphicsUnit SourceUnit { get; private set; }
    public ColorMap[] ColorMap { get; set; }
    public bool HasHighlightThreshold { get; set; }
    public float HighlightThreshold { get; set; }
    public float MaxIntensity { get; set; }
    public Matrix TransformationMatrix { get; private set; }
    public ImageAttributes ImageAttributes { get; private set; }
    public PixelPadding PixelPadding { get; private set; }
  }
}
