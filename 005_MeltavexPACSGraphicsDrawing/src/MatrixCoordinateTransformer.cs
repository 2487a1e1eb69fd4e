/*
 * Maps coordinates by one fixed matrix conjugated with half-unit translations on every axis, which
 * shifts the point the matrix pivots about. The backward mapping uses the inverse, computed on
 * first use and cached because the matrix never changes.
 */
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class MatrixCoordinateTransformer : ICoordinateTransformer
    {
        public MatrixCoordinateTransformer(Matrix transform)
        {
            _transform = Matrix.Translation(0.5f, 0.5f, 0.5f) * transform * Matrix.Translation(-0.5f, -0.5f, -0.5f);
        }

        /// <summary>
        /// Builds the source-to-destination mapping by going through world space.
        /// </summary>
        public MatrixCoordinateTransformer(Image3DModel src, Image3DModel dst) :
            this(src.ToWorldTransform * dst.FromWorldTransform)
        {

        }

        #region ICoordinateTransformer Members

        private Matrix _transform;
        public Vector3 TransformCoordinate(Vector3 v)
        {
            return Vector3.TransformCoordinate(v, _transform);
        }

        public Vector3 TransformCoordinate(int x, int y, int z)
        {
            return TransformCoordinate(new Vector3(x, y, z));
        }

        bool _inverseComputed = false;
        Matrix _inverse;

        public Vector3 TransformCoordinateBack(Vector3 v)
        {
            if (!_inverseComputed)
            {
                _inverse = Matrix.Invert(_transform);
                _inverseComputed = true;
            }
            return Vector3.TransformCoordinate(v, _inverse);
        }

        public Vector3 TransformCoordinateBack(int x, int y, int z)
        {
            return TransformCoordinateBack(new Vector3(x, y, z));
        }

        #endregion

    }
}
