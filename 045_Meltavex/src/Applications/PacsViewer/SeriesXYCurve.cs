using System.Drawing;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// A graph series drawn as a smooth curve through all of its points, with a symbol on each
	/// point when DoDrawSymbols is set.
	/// </summary>
	public class SeriesXYCurve : SeriesXYLines
	{
		public SeriesXYCurve()
		{
			UseCutoffs = false;
		}

		public override void Draw(Graphics g, Rectangle rect, RectangleF rectG)
		{
			PointF[] points = Points.Select(p => Convert(p, rect, rectG)).ToArray();
			// DrawCurve needs two points or more.
			if (points.Length > 1)
			{
				using (Pen pen = new Pen(Color))
					g.DrawCurve(pen, points);
			}
			if (DoDrawSymbols)
				DrawSymbols(g, points, Symbol);
		}
	}
}
