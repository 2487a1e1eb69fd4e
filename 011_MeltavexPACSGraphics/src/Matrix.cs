/*
 * Builds and combines 4x4 float transforms for row vectors. Factory members fill the sixteen
 * fields for translations, scalings, rotations, view and orthographic projection matrices, and
 * object or image frames, and the * operator chains them so that the left operand acts first.
 * Every frame builder (Billboard, FromPositionTangentUp and its right-handed form, both
 * ReferenceCoordinateSystemTransform overloads) ends in FromRows, which lays three axes and an
 * origin out as rows. Determinant and both Invert members share Cofactors, which works on the flat
 * sixteen-value array that ToArray produces and FromArray reads back. Equality compares every
 * field exactly.
 */
using System;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    /// <summary>
    /// A 4x4 float matrix for row vectors (v * M): the translation sits in M41..M43 and A * B
    /// applies A first.
    /// </summary>
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        /// <summary>
        /// Fields are named row then column, so M41..M43 is the bottom row. The factories below
        /// leave the fourth column at 0, 0, 0, 1; only FromFloats, FromArray, Transpose, Invert and
        /// products of such matrices can fill it.
        /// </summary>
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity
        {
            // Struct fields default to zero, so only the diagonal needs setting.
            get { return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 }; }
        }

        /// <summary>
        /// Swaps the X and Z axes.
        /// </summary>
        public static Matrix SwapXZ
        {
            // A row vector (x, y, z, w) comes out as (z, y, x, w), because M13 carries input x
            // into output z and M31 carries z into x. Applying it twice gives Identity, and its
            // determinant is -1, which makes it a mirror rather than a rotation.
            get { return new Matrix { M13 = 1, M22 = 1, M31 = 1, M44 = 1 }; }
        }

        /// <summary>
        /// Swaps the Y and Z axes.
        /// </summary>
        public static Matrix SwapYZ
        {
            // As SwapXZ, with M23 and M32 trading y and z; it is also its own inverse.
            get { return new Matrix { M11 = 1, M23 = 1, M32 = 1, M44 = 1 }; }
        }

        /// <summary>
        /// MNI (ICBM152) to Talairach coordinates in millimetres, the affine icbm_spm2tal
        /// transform of Lancaster et al. 2007.
        /// </summary>
        public static Matrix MNI2Talairach
        {
            get
            {
                // The upper 3x3 is the linear part and the last row the translation in
                // millimetres; the fourth column stays 0, 0, 0, 1.
                return FromFloats(
                    0.9254f, -0.0048f, 0.0152f, 0,
                    0.0024f, 0.9316f, 0.0883f, 0,
                    -0.0118f, -0.0871f, 0.8924f, 0,
                    -1.0207f, -1.7667f, 4.0926f, 1);
            }
        }

        /// <summary>
        /// The cube root of the volume scale of the upper 3x3: the scale a uniform scaling with
        /// the same volume change would have.
        /// </summary>
        public float UniformScaleComponent
        {
            get
            {
                // This is the determinant of the upper 3x3 only, by expansion along its first row,
                // so translation plays no part. For example, Scaling(2, 4, 1) gives det 8 and a
                // result of 2. Abs keeps a mirrored matrix (negative det) from sending Math.Pow to
                // NaN.
                float det = M11 * (M22 * M33 - M23 * M32) - M12 * (M21 * M33 - M23 * M31) + M13 * (M21 * M32 - M22 * M31);
                return (float)Math.Pow(Math.Abs(det), 1.0 / 3.0);
            }
        }

        /// <summary>
        /// The sixteen values row by row.
        /// </summary>
        public static Matrix FromFloats(float m11, float m12, float m13, float m14,
                                        float m21, float m22, float m23, float m24,
                                        float m31, float m32, float m33, float m34,
                                        float m41, float m42, float m43, float m44)
        {
            return new Matrix
                   {
                       M11 = m11, M12 = m12, M13 = m13, M14 = m14,
                       M21 = m21, M22 = m22, M23 = m23, M24 = m24,
                       M31 = m31, M32 = m32, M33 = m33, M34 = m34,
                       M41 = m41, M42 = m42, M43 = m43, M44 = m44,
                   };
        }

        /// <summary>
        /// Sixteen values row by row, as ToArray gives them.
        /// </summary>
        public static Matrix FromArray(float[] a)
        {
            // Only a[0]..a[15] are read; a shorter array throws IndexOutOfRangeException and extra
            // elements are ignored.
            return FromFloats(a[0], a[1], a[2], a[3], a[4], a[5], a[6], a[7],
                              a[8], a[9], a[10], a[11], a[12], a[13], a[14], a[15]);
        }

        public float[] ToArray()
        {
            // Returns a new array on each call, in the order FromArray reads, so Cofactors and
            // Invert can work on it without touching this matrix.
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            // The translation goes in the bottom row because a row vector (x, y, z, 1) picks it up
            // through its fourth component; a direction with w = 0 is not moved.
            m.M41 = x; m.M42 = y; m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 v)
        {
            return Translation(v.X, v.Y, v.Z);
        }

        public static Matrix Scaling(float x, float y, float z)
        {
            return new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };
        }

        public static Matrix Scaling(Vector3 v)
        {
            return Scaling(v.X, v.Y, v.Z);
        }

        /// <summary>
        /// Mirrors y within the range bottom..top, so y becomes bottom + top - y.
        /// </summary>
        public static Matrix InvertY(float bottom, float top)
        {
            // Scaling acts first. With bottom 0 and top 10, y = 2 becomes -2 and then -2 + 10 = 8,
            // while 0 and 10 trade places.
            return Scaling(1, -1, 1) * Translation(0, bottom + top, 0);
        }

        public static Matrix RotationX(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            // Positive angles turn +Y toward +Z: (0, 1, 0) comes out as (0, c, s).
            return new Matrix { M11 = 1, M22 = c, M23 = s, M32 = -s, M33 = c, M44 = 1 };
        }

        public static Matrix RotationY(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            // (0, 0, 1) comes out as (s, 0, c), so positive angles turn +Z toward +X.
            return new Matrix { M11 = c, M13 = -s, M22 = 1, M31 = s, M33 = c, M44 = 1 };
        }

        public static Matrix RotationZ(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            // (1, 0, 0) comes out as (c, s, 0), so positive angles turn +X toward +Y.
            return new Matrix { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1, M44 = 1 };
        }

        /// <summary>
        /// Rotation by angle (radians) about the axis through the origin.
        /// </summary>
        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            // The axis is normalized first, so only its direction counts; with axis (0, 0, 1) the
            // entries reduce to those of RotationZ.
            Vector3 a = Vector3.Normalize(axis);
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle), t = 1 - c;
            return new Matrix
                   {
                       M11 = t * a.X * a.X + c, M12 = t * a.X * a.Y + s * a.Z, M13 = t * a.X * a.Z - s * a.Y,
                       M21 = t * a.X * a.Y - s * a.Z, M22 = t * a.Y * a.Y + c, M23 = t * a.Y * a.Z + s * a.X,
                       M31 = t * a.X * a.Z + s * a.Y, M32 = t * a.Y * a.Z - s * a.X, M33 = t * a.Z * a.Z + c,
                       M44 = 1,
                   };
        }

        /// <summary>
        /// Roll about Z, then pitch about X, then yaw about Y.
        /// </summary>
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll)
        {
            return RotationZ(roll) * RotationX(pitch) * RotationY(yaw);
        }

        /// <summary>
        /// A right-handed view matrix: the camera at eye looks toward target along -Z.
        /// </summary>
        public static Matrix LookAtRH(Vector3 eye, Vector3 target, Vector3 up)
        {
            // z points from target back to eye, so the camera looks along -z. up must not be
            // parallel to eye - target, or the cross product is zero and x has no direction.
            Vector3 z = Vector3.Normalize(eye - target);
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            // The axes go in as columns, the transpose of FromRows. The last row is minus their
            // dot products with eye, so eye maps to the origin: its x output is dot(x, eye) -
            // dot(x, eye) = 0.
            return new Matrix
                   {
                       M11 = x.X, M12 = y.X, M13 = z.X,
                       M21 = x.Y, M22 = y.Y, M23 = z.Y,
                       M31 = x.Z, M32 = y.Z, M33 = z.Z,
                       M41 = -Vector3.Dot(x, eye), M42 = -Vector3.Dot(y, eye), M43 = -Vector3.Dot(z, eye), M44 = 1,
                   };
        }

        public static Matrix OrthoRH(float width, float height, float znear, float zfar)
        {
            // The volume is centred on the axis: width 4 gives left -2 and right 2.
            return OrthoOffCenterRH(-width / 2, width / 2, -height / 2, height / 2, znear, zfar);
        }

        /// <summary>
        /// Maps left..right and bottom..top to -1..1 and znear..zfar to 0..1 (left-handed).
        /// </summary>
        public static Matrix OrthoOffCenterLH(float left, float right, float bottom, float top, float znear, float zfar)
        {
            Matrix m = OrthoOffCenterRH(left, right, bottom, top, znear, zfar);
            // Negating M33 alone flips the depth direction. With M43 kept at znear / (znear -
            // zfar), z = znear now gives 0 and z = zfar gives 1.
            m.M33 = -m.M33;
            return m;
        }

        /// <summary>
        /// Maps left..right and bottom..top to -1..1 and -znear..-zfar to 0..1 (right-handed).
        /// </summary>
        public static Matrix OrthoOffCenterRH(float left, float right, float bottom, float top, float znear, float zfar)
        {
            // For example, left 0 and right 4 give M11 = 0.5 and M41 = -1, so x = 0 maps to -1 and
            // x = 4 maps to 1. Equal left and right, bottom and top, or znear and zfar divide by
            // zero.
            return new Matrix
                   {
                       M11 = 2 / (right - left),
                       M22 = 2 / (top - bottom),
                       M33 = 1 / (znear - zfar),
                       M41 = (left + right) / (left - right),
                       M42 = (top + bottom) / (bottom - top),
                       M43 = znear / (znear - zfar),
                       M44 = 1,
                   };
        }

        /// <summary>
        /// Turns an object at objectPosition to face the camera, its up as close to cameraUp as
        /// the facing allows; cameraForward serves when the camera sits on the object.
        /// </summary>
        public static Matrix Billboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUp, Vector3 cameraForward)
        {
            Vector3 z = objectPosition - cameraPosition;
            // A squared length under 1e-8 means the camera is within 1e-4 units of the object,
            // where the difference has no usable direction.
            z = z.LengthSquared < 1e-8f ? -cameraForward : z;
            z = Vector3.Normalize(z);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUp, z));
            Vector3 y = Vector3.Cross(z, x);
            // The object's local axes become rows, so the result takes local coordinates to world
            // ones and places the local origin at objectPosition.
            return FromRows(x, y, z, objectPosition);
        }

        /// <summary>
        /// A frame at position whose Z axis runs along tangent and whose Y axis is up made square
        /// to it.
        /// </summary>
        public static Matrix FromPositionTangentUp(Vector3 position, Vector3 tangent, Vector3 up)
        {
            Vector3 z = Vector3.Normalize(tangent);
            // x is square to both up and tangent, and y = z × x completes the frame. up need not
            // be square to tangent, since it only fixes the roll, but it must not be parallel to
            // it.
            Vector3 x = Vector3.Normalize(Vector3.Cross(up, z));
            Vector3 y = Vector3.Cross(z, x);
            return FromRows(x, y, z, position);
        }

        /// <summary>
        /// The right-handed frame: like a right-handed camera it looks along -Z, so Z runs
        /// against tangent.
        /// </summary>
        public static Matrix FromPositionTangentUpRH(Vector3 position, Vector3 tangent, Vector3 up)
        {
            return FromPositionTangentUp(position, -tangent, up);
        }

        /// <summary>
        /// Pixel (column, row, slice) to patient coordinates, as DICOM's image position,
        /// orientation and spacings describe it.
        /// </summary>
        public static Matrix ReferenceCoordinateSystemTransform(Vector3 imagePosition, Vector3 orientationX, Vector3 orientationY, Vector3 orientationZ,
                                                                float colSpacing, float rowSpacing, float sliceSpacing)
        {
            // A pixel (i, j, k) lands at imagePosition + i * colSpacing * orientationX + j *
            // rowSpacing * orientationY + k * sliceSpacing * orientationZ. With colSpacing 0.5,
            // column 10 lies 5 units along orientationX.
            return FromRows(orientationX * colSpacing, orientationY * rowSpacing, orientationZ * sliceSpacing, imagePosition);
        }

        /// <summary>
        /// As above for a single slice: the slice axis is the normal of X and Y, one unit long.
        /// </summary>
        public static Matrix ReferenceCoordinateSystemTransform(Vector3 imagePosition, Vector3 orientationX, Vector3 orientationY,
                                                                float colSpacing, float rowSpacing)
        {
            // With slice spacing 1, slice index 1 lands one unit from the image plane along this
            // normal.
            Vector3 z = Vector3.Normalize(Vector3.Cross(orientationX, orientationY));
            return ReferenceCoordinateSystemTransform(imagePosition, orientationX, orientationY, z, colSpacing, rowSpacing, 1);
        }

        private static Matrix FromRows(Vector3 x, Vector3 y, Vector3 z, Vector3 position)
        {
            // A row vector (a, b, c, 1) becomes a * x + b * y + c * z + position; the fourth
            // column stays 0, 0, 0, 1.
            return FromFloats(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, position.X, position.Y, position.Z, 1);
        }

        public static Matrix Transpose(Matrix m)
        {
            return FromFloats(m.M11, m.M21, m.M31, m.M41, m.M12, m.M22, m.M32, m.M42,
                              m.M13, m.M23, m.M33, m.M43, m.M14, m.M24, m.M34, m.M44);
        }

        public float Determinant()
        {
            float[] a = ToArray();
            float[] inv = Cofactors(a);
            // This is expansion along the first row. inv holds the adjugate, so inv[0], inv[4],
            // inv[8] and inv[12] are the cofactors of a[0]..a[3].
            return a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
        }

        public void Invert()
        {
            // Replaces this value in place; called on a copy, such as a Matrix read from a
            // property, the change is lost.
            this = Invert(this);
        }

        /// <summary>
        /// The inverse by cofactors; a singular matrix gives non-finite values.
        /// </summary>
        public static Matrix Invert(Matrix m)
        {
            float[] a = m.ToArray();
            float[] inv = Cofactors(a);
            // Uses the same first-row expansion as Determinant; scaling the adjugate by 1 / det
            // then gives the inverse.
            float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
            float f = 1f / det;
            for (int i = 0; i < 16; i++)
                inv[i] *= f;
            return FromArray(inv);
        }

        /// <summary>
        /// The adjugate (transposed cofactors), row by row.
        /// </summary>
        private static float[] Cofactors(float[] m)
        {
            // Each entry is a signed 3x3 minor written out in full. The array is indexed as the
            // adjugate, so for example inv[4] holds the cofactor of m[1]. m is only read, and a
            // new array is returned.
            var inv = new float[16];
            inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
            inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
            inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
            inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
            inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
            inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
            inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
            inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
            inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
            inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
            inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
            inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
            inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
            inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
            inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
            inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
            return inv;
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return a * b;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            // Entry (r, c) is row r of a times column c of b, so v * (a * b) equals (v * a) * b.
            // Order matters: Translation(1, 0, 0) * Scaling(2, 2, 2) takes the origin to 2, while
            // the reverse order takes it to 1.
            return new Matrix
                   {
                       M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                       M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                       M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                       M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                       M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                       M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                       M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                       M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                       M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                       M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                       M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                       M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                       M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                       M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                       M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                       M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44,
                   };
        }

        public static bool operator ==(Matrix a, Matrix b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Matrix a, Matrix b)
        {
            return !a.Equals(b);
        }

        public bool Equals(Matrix other)
        {
            // Floats are compared exactly, with no tolerance. A NaN field makes a matrix unequal
            // even to itself, so a singular Invert result never compares equal.
            return M11 == other.M11 && M12 == other.M12 && M13 == other.M13 && M14 == other.M14 &&
                   M21 == other.M21 && M22 == other.M22 && M23 == other.M23 && M24 == other.M24 &&
                   M31 == other.M31 && M32 == other.M32 && M33 == other.M33 && M34 == other.M34 &&
                   M41 == other.M41 && M42 == other.M42 && M43 == other.M43 && M44 == other.M44;
        }

        public override bool Equals(object obj)
        {
            return obj is Matrix && Equals((Matrix)obj);
        }

        public override int GetHashCode()
        {
            // Only the diagonal and the translation are hashed, so matrices that differ only in
            // other fields share a hash.
            return M11.GetHashCode() ^ M22.GetHashCode() ^ M33.GetHashCode() ^ M44.GetHashCode() ^
                   M41.GetHashCode() ^ M42.GetHashCode() ^ M43.GetHashCode();
        }
    }
}
