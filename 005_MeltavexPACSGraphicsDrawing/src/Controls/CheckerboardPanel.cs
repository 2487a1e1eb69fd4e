/*
 * Draws a checkerboard with white and black squares of CheckSize pixels, by one of two paths:
 * OnPaintGDI fills the squares directly, while OnRenderScene draws a cached texture of the pattern
 * stretched over the control. The texture is held in _textureCheckers between frames and released
 * in Dispose.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
  /// <summary>
  /// Draws a checkerboard pattern (alpha test)
  /// </summary>
  [DefaultProperty("CheckSize")]
  public class CheckerboardPanel : DrawingControl
  {
    private int _checkSize = 10;
    private ITexture2D _textureCheckers;

    [DefaultValue(10), Category("Appearance"), Description("Size of checks in pixels.")]
    public int CheckSize
    {
      get { return _checkSize; }
      set { _checkSize = value; }
    }

    protected override void Dispose(bool disposing)
    {
      if (_textureCheckers != null)
      {
        _textureCheckers.Dispose();
        // Clearing the field means a later render builds a new texture instead of using the
        // disposed one.
        _textureCheckers = null;
      }
      base.Dispose(disposing);
    }

    protected override void OnPaintGDI(PaintEventArgs e)
    {
      e.Graphics.Clear(Color.Black);
      List<Rectangle> rectangles = new List<Rectangle>();
      for (int y = 0; y < Height; y += _checkSize)
      {
        for (int x = 0; x < Width; x += _checkSize)
        {
          // x and y step in multiples of the check size, so this is column plus row; with size 10,
          // (10,0) gives 1 and stays black, while (10,10) gives 2 and is filled white.
          if ((((x + y) / _checkSize) % 2) == 0)
            rectangles.Add(new Rectangle(x, y, _checkSize, _checkSize));
        }
      }
      e.Graphics.FillRectangles(Brushes.White, rectangles.ToArray());
    }

    protected override void OnRenderScene(IRenderer renderer)
    {
      // The texture is rebuilt only when it is missing or smaller than the control, so shrinking
      // the control keeps the larger one.
      if (_textureCheckers == null || _textureCheckers.PixelRegion.Width < Width || _textureCheckers.PixelRegion.Height < Height)
      {
        if (_textureCheckers != null)
        {
          _textureCheckers.Dispose();
        }

        PixelRegion region = new PixelRegion(Width, Height, PixelType.UnsignedByte);
        TestPatterns.CheckerboardPattern checkers = new TestPatterns.CheckerboardPattern(region, PixelValue.White, PixelValue.Black, _checkSize);
        _textureCheckers = GraphicsProvider.CreateSingleTexture2D(region, 1);
        checkers.Fill(_textureCheckers.LockForWriting());
        _textureCheckers.UnlockAll();
      }

      Texture2DParams p = new Texture2DParams();
      // The unit rectangle is scaled to the control's pixel size, and the projection puts top at 0
      // and bottom at Height so y grows downward as in window coordinates.
      p.Renderer.WorldTransform = Matrix.Scaling(Width, Height, 1);
      p.Renderer.ViewTransform = Matrix.Identity;
      p.Renderer.ProjectionTransform = Matrix.OrthoOffCenterLH(0, Width, Height, 0, 0, 10);
      p.Blending.BlendingTechnique = BlendingTechnique.None;
      p.Image.Intercept = 0;
      p.Image.Slope = 1;
      p.Image.Texture = _textureCheckers;
      p.Image.MagFilter = FilteringTechnique.Nearest;
      p.Vertices3D = GraphicsProvider.UnitRectangle;
      renderer.Draw(p);
    }
  }
}
