/*
 * Describes a deformable registration stored as a grid of doubles with a world spacing; points
 * translate forward and backward, and the deformation can be returned as a 3D texture for a
 * min/max box.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
	public interface IDeformableRegistration : IDrawingModel
	{
		string PresentationId { get; }
		ITexture3D GetTranslationTexture( Vector3 min, Vector3 max );
		double[] GridData { get; set; }
		float WorldSpacing { get; set; }
		void InitializeGrid();
		string ToTraceString();
		Vector3 TranslateForward( Vector3 v01space );
		Vector3 TranslateBackward( Vector3 v01space );
		Vector3i GetTextureDim();
		void SetTexturePoints( Vector3[] points );
	}
}
