/*
 * Holds the pens, brushes and fonts used to draw annotation graphics and text. The defaults are a
 * white fill and white text, a black outline pen, and the system default font.
 */
using System.Drawing;

namespace Meltavex.Pacs.ViewerDicomImaging
{
  public class DrawingProperties
  {
    public DrawingProperties()
    {
      // The white brush and the default font are shared static instances, while each object gets
      // its own new pens.
      this.GraphicBrush = (SolidBrush)_WhiteBrush;
      this.GraphicOutlinePen = new Pen(Brushes.Black);
      this.GraphicPen = new Pen(Brushes.White);
      this.TextBrush = (SolidBrush)_WhiteBrush;
      this.TextFont = _DefaultFont;
      this.WarningTextBrush = (SolidBrush)_WhiteBrush;
      this.WarningTextFont = _DefaultFont;
    }

    public Font TextFont { get; set; }
    public SolidBrush TextBrush { get; set; }

    public Font WarningTextFont { get; set; }
    public SolidBrush WarningTextBrush { get; set; }

    public Pen GraphicPen { get; set; }
    public SolidBrush GraphicBrush { get; set; }

    /// <summary>
    /// Used for the border of ExtraPoints on overlay annotations while their IPointerReceiver is being dragged
    /// </summary>
    public Pen GraphicOutlinePen { get; set; }

    /// <summary>
    /// Only references are copied, so the copy shares the same Pen, Brush and Font objects as the
    /// original.
    /// </summary>
    public DrawingProperties Clone()
    {
      return new DrawingProperties()
        {
          GraphicBrush = this.GraphicBrush,
          GraphicPen = this.GraphicPen,
          GraphicOutlinePen = this.GraphicOutlinePen,
          TextBrush = this.TextBrush,
          TextFont = this.TextFont,
          WarningTextBrush = this.WarningTextBrush,
          WarningTextFont = this.WarningTextFont
        };
    }

    private static readonly Brush _WhiteBrush = Brushes.White;
    private static readonly Font _DefaultFont = SystemFonts.DefaultFont;
  }
}
