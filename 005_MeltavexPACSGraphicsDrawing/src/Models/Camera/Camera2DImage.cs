/*
 * Camera model that wraps its stored transform with a mapping between a unit square centred on the
 * origin and the image's pixel grid. Unlike the 2D camera, it also flips Y, so normalized +Y lands
 * on row 0. The setter strips the mapping that the getter adds, using the inverse.
 */
using System.Windows.Media.Media3D;


namespace Meltavex.PACS.Graphics.Drawing.Models.Camera
{
    public class Camera2DImage : CameraModel
    {
        private IImage _image;

        public IImage Image
        {
            get { return _image; }
            set { _image = value; }
        }

        public override Matrix ToParentTransform
        {
            get
            {
                return base.ToParentTransform * NormalizedToImageTransform;
            }
            set
            {
                base.ToParentTransform = value * ImageToNormalizedTransform;
            }
        }

        /// <summary>
        /// The flip is applied first. E.g. with height 512, normalized y 0.5 flips to -0.5, shifts
        /// to 0 and scales to row 0, while y -0.5 ends at 512. ImageToNormalizedTransform undoes
        /// these steps in reverse order.
        /// </summary>
        public Matrix NormalizedToImageTransform
        {
            get
            {
                if (_image == null)
                    return Matrix.Identity;
                return 
                    Matrix.Scaling(1,-1,1)
                    *Matrix.Translation(0.5f, 0.5f, 0) 
                    * Matrix.Scaling(_image.PixelRegion.Width, _image.PixelRegion.Height, 1);
            }
        }

        public Matrix ImageToNormalizedTransform
        {
            get
            {
                if (_image == null)
                    return Matrix.Identity;
                return 
                    Matrix.Scaling(1f / _image.PixelRegion.Width, 1f / _image.PixelRegion.Height, 1) 
                    *Matrix.Translation(-0.5f, -0.5f, 0)*
                    Matrix.Scaling(1, -1, 1);
            }
        }
    }
}
