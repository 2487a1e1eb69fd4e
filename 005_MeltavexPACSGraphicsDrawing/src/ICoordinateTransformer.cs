/*
 * Maps points forward and back between two coordinate spaces; integer overloads take x, y and z
 * directly.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface ICoordinateTransformer
	{
		Vector3 TransformCoordinate( Vector3 v );
		Vector3 TransformCoordinate( int x, int y, int z );
		Vector3 TransformCoordinateBack( Vector3 v );
		Vector3 TransformCoordinateBack( int x, int y, int z );
	}
}
