/*
 * Adds retrieval of a layer's image grids for a given frame.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IDrawingContainer2D : IDrawingContainer
	{
		List<Image2DGrid> GetImage( string layer, int frame );
	}
}
