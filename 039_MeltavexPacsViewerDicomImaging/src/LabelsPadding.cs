using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  /// <summary>
  /// Keeps track of how much padding is used for the different corners of the DICOM image.      
  /// </summary>
  public class LabelsPadding
  {
    private int _padding;

    public LabelsPadding(int padding)
    {
      this._padding = padding;
      // Reset sets every corner and edge back to the base padding, so a new instance starts as if
      // nothing had been drawn yet.
      this.Reset();
    }

    /// <summary>
    /// Call before each render pass; the fields grow as labels are placed, and without a reset they
    /// would keep moving inward across frames.
    /// </summary>
    public void Reset()
    {
      // With padding 5 every corner starts at (5,5) and every edge at 5, so the first label is
      // drawn 5 pixels in from the image border.
      this.TopLeft = new Point(this._padding, this._padding);
      this.TopRight = new Point(this._padding, this._padding);
      this.TopCenter = this._padding;
      this.RightCenter = this._padding;
      this.BottomCenter = this._padding;
      this.LeftCenter = this._padding;
      this.BottomLeft = new Point(this._padding, this._padding);
      this.BottomRight = new Point(this._padding, this._padding);
    }

    /// <summary>
    /// This is the top-left corner the DICOM image.   
    /// The y value is how far down towards the bottom corner the label has drawn (measured in client)
    /// The x value is how far over towards the right corner the label has drawn (measured in client).
    /// </summary>
    public Point TopLeft;

    /// <summary>
    /// This is the top-right corner the DICOM image.   
    /// The y value is how far down towards the bottom corner the label has drawn (measured in client)
    /// The x value is how far over towards the left corner the label has drawn (measured in client).
    /// </summary>
    public Point TopRight;

    /// <summary>
    /// This is the center of the top edge of the DICOM image.
    /// The y value is how far down the label draws towards the bottom edge (measured in client).
    /// </summary>
    public int TopCenter;

    /// <summary>
    /// This is the center of the right edge of the DICOM image.
    /// The x value is how far over the label draws towards the left edge (measured in client).
    /// </summary>
    public int RightCenter;

    /// <summary>
    /// This is the center of the left edge of the DICOM image.
    /// The x value is how far over the label draws towards the right edge (measured in client).
    /// </summary>
    public int LeftCenter;

    /// <summary>
    /// This is the center of the bottom edge of the DICOM image.
    /// The y value is how far down the label draws towards the top edge (measured in client).
    /// </summary>
    public int BottomCenter;

    /// <summary>
    /// This is the bottom-left corner the DICOM image.   
    /// The y value is how far down towards the top corner the label has drawn (measured in client)
    /// The x value is how far over towards the right corner the label has drawn (measured in client).
    /// </summary>
    public Point BottomLeft;

    /// <summary>
    /// This is the bottom-right corner the DICOM image.   
    /// The y value is how far down towards the top corner the label has drawn (measured in client)
    /// The x value is how far over towards the left corner the label has drawn (measured in client).
    /// </summary>
    public Point BottomRight;
  }
}
