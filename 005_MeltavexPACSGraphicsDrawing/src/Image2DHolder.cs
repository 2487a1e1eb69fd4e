/*
 * Gives the scene a model, named "Texture2D", whose parent transform is the image orientation's
 * reference coordinate system transform, placing image pixels in the scene.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using Vector3 = Meltavex.PACS.Graphics.Vector3;
    using Vector4 = Meltavex.PACS.Graphics.Vector4;

    public class Image2DHolder : DummyModel
    {
        public override string Name
        {
            get { return "Texture2D"; }
        }

        public void SetImage(IImage image)
        {
            ToParentTransform = image.PixelOrientation.ReferenceCoordinateSystemTransform;
        }
    }
}
