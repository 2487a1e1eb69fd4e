/*
 * Declares a point transformer with integer bounds, plus a three-step progress status.
 */
namespace Meltavex.PACS.Graphics.Drawing.Modules.Atlas
{
	internal interface IAtlasPointTransformer
	{
		Region3i Bounds { get; }
		Vector3 GetTransformedPoint( Vector3 v );
	}

	internal enum ProgressStatus
	{
		Starting,
		Update,
		Complete
	}
}
