/*
 * Maps coordinates through a deformable registration placed between two matrices. The forward
 * mapping applies the pre-matrix, then the registration's forward translation, then the
 * post-matrix. The backward mapping undoes each step in the opposite order. The three constructors
 * differ only in how they build the two matrices and find the registration. Nothing changes after
 * construction, which is what lets the inverse matrices be computed once and cached.
 */
using System.Linq;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class DeformableTransformer : ICoordinateTransformer
    {
        public DeformableTransformer(Matrix preTransform, Matrix postTransform, Image3DModel deformedImage)
        {
            _preTransform = preTransform;
            _postTransform = postTransform;

            // Picks the first registration under the top model whose PresentationId matches the
            // image; First throws InvalidOperationException when none matches.
            _deformer = 
                deformedImage.TopModel
                .GetAllDecendantsOfType<IDeformableRegistration>()
                .Where(
                g => g.PresentationId == deformedImage.PresentationId).First();
        }

        public DeformableTransformer(Matrix transform, int w, int h, int d, IDeformableRegistration deformer)
        {
            // Normalises voxel indices to the unit cube, e.g. x = 128 with w = 256 becomes 0.5.
            _preTransform = Matrix.Scaling(1.0f / w, 1.0f / h, 1.0f / d);
            _postTransform = transform;
            _deformer = deformer;
        }

        public DeformableTransformer(Image3DModel src, Image3DModel dst)
        {
            // Goes from src through world space into dst, with a -0.5 shift that offsets the +0.5
            // shift in the pre-matrix below.
            _postTransform = src.Cube.ToWorldTransform * dst.FromWorldTransform * 
                Matrix.Translation(-0.5f, -0.5f, -0.5f);
            _preTransform = Matrix.Translation(0.5f, 0.5f, 0.5f) * Matrix.Scaling(1.0f / src.Width, 1.0f / src.Height, 1.0f / src.Depth);

            _deformer =
                src.TopModel
                .GetAllDecendantsOfType<IDeformableRegistration>()
                .Where(
                g => g.PresentationId == src.PresentationId).First();
        }

        #region ICoordinateTransformer Members

        private Matrix _preTransform;

        private Matrix _postTransform;

        private IDeformableRegistration _deformer;
        /// <summary>
        /// Used to transform coordinate so MPR rendering will hit moving images
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public Vector3 TransformCoordinate(Vector3 v)
        {
            return Vector3.TransformCoordinate(_deformer.TranslateForward(Vector3.TransformCoordinate(v, _preTransform)), _postTransform);
        }

        public Vector3 TransformCoordinate(int x, int y, int z)
        {
            return TransformCoordinate(new Vector3(x, y, z));
        }

        bool _inverseComputed = false;
        Matrix _preInverse;
        Matrix _postInverse;

        public Vector3 TransformCoordinateBack(Vector3 v)
        {
            // Both inverses are computed on the first backward call and reused; this holds because
            // the two matrices are fixed after construction.
            if (!_inverseComputed)
            {
                _preInverse = Matrix.Invert(_preTransform);
                _postInverse = Matrix.Invert(_postTransform);
                _inverseComputed = true;
            }

            return Vector3.TransformCoordinate(_deformer.TranslateBackward(Vector3.TransformCoordinate(v, _postInverse)), _preInverse);
        }

        public Vector3 TransformCoordinateBack(int x, int y, int z)
        {
            return TransformCoordinateBack(new Vector3(x, y, z));
        }

        #endregion
    }
}
