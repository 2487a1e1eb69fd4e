/*
 * Lets an object draw itself when given drawing arguments, tagged by draw type.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IDrawable
	{
		DrawType DrawType { get; }
		void OnDraw( ImageDrawingArgs e );
	}
}
