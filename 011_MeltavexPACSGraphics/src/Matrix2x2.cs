/*
 * Provides a 2x2 float matrix with arithmetic, inversion and comparison, plus helpers that split a
 * 4x4 Matrix into its four 2x2 quadrants and join them back. Several operations come in two forms:
 * an operator or method that returns a new value, and a static method that writes into an out
 * parameter. The out forms assign every field of the result, which C# requires before they return.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    public struct Matrix2x2:IEquatable<Matrix2x2>, IEquatableAlmost<Matrix2x2>
    {
        public float M11, M12;
        public float M21, M22;

        /// <summary>
        /// Computes ad - bc; zero means the matrix has no inverse.
        /// </summary>
        public float Determinant()
        {
            return M11*M22 - M12*M21;
        }

        /// <summary>
        /// Computes the inverse as the adjugate divided by the determinant. Example: diag(2, 4) has
        /// determinant 8 and inverse diag(0.5, 0.25). A zero determinant gives infinite or NaN
        /// entries rather than an exception, because this is float division.
        /// </summary>
        public static Matrix2x2 Inverse( Matrix2x2 m )
        {
            var det = m.M11*m.M22 - m.M12*m.M21;
            return new Matrix2x2 { M11 = m.M22 / det, M12 = -m.M12 / det,
                                   M21 = -m.M21 / det, M22 = m.M11 / det };
        }

        /// <summary>
        /// Takes the determinant from the caller, so a caller that already has it does not compute
        /// it again.
        /// </summary>
        public static void Inverse(Matrix2x2 m, float determinant, out Matrix2x2 r )
        {
            r.M11 = m.M22 / determinant; r.M12 = -m.M12 / determinant;
            r.M21 = -m.M21 / determinant; r.M22 = m.M11 / determinant;
        }

        /// <summary>
        /// Swaps the diagonal and negates the off-diagonal; m times this gives det(m) times the
        /// identity.
        /// </summary>
        public static Matrix2x2 Adjugate( Matrix2x2 m )
        {
            return new Matrix2x2 { M11 = m.M22, M12 = -m.M12,
                                   M21 = -m.M21, M22 = m.M11 };
        }

        public static void Adjugate( Matrix2x2 m, out Matrix2x2 r )
        {
            r.M11 = m.M22; r.M12 = -m.M12;
            r.M21 = -m.M21; r.M22 = m.M11;
        }

        public static Matrix2x2 operator +( Matrix2x2 a, Matrix2x2 b )
        {
            return new Matrix2x2 { M11 = a.M11 + b.M11, M12 = a.M12 + b.M12,
                                   M21 = a.M21 + b.M21, M22 = a.M22 + b.M22 };
        }

        public static Matrix2x2 operator -( Matrix2x2 a, Matrix2x2 b )
        {
            return new Matrix2x2 { M11 = a.M11 - b.M11, M12 = a.M12 - b.M12,
                                   M21 = a.M21 - b.M21, M22 = a.M22 - b.M22 };
        }

        public static void Subtract( Matrix2x2 a, Matrix2x2 b, out Matrix2x2 r)
        {
            r.M11 = a.M11 - b.M11; r.M12 = a.M12 - b.M12;
            r.M21 = a.M21 - b.M21; r.M22 = a.M22 - b.M22;
        }

        public static Matrix2x2 operator -( Matrix2x2 a )
        {
            return new Matrix2x2 { M11 = -a.M11, M12 = -a.M12,
                                   M21 = -a.M21, M22 = -a.M22 };
        }

        public static Matrix2x2 operator *( Matrix2x2 a, float s )
        {
            return new Matrix2x2 { M11 = a.M11*s, M12 = a.M12*s,
                                   M21 = a.M21*s, M22 = a.M22*s };
        }

        /// <summary>
        /// Row-by-column product; a * b and b * a generally differ.
        /// </summary>
        public static Matrix2x2 operator *( Matrix2x2 a, Matrix2x2 b )
        {
            return new Matrix2x2 { M11 = a.M11*b.M11 + a.M12*b.M21, M12 = a.M11*b.M12 + a.M12*b.M22,
                                   M21 = a.M21*b.M11 + a.M22*b.M21, M22 = a.M21*b.M12 + a.M22*b.M22 };
        }

        public static void Multiply( Matrix2x2 a, Matrix2x2 b, out Matrix2x2 result )
        {
            result.M11 = a.M11*b.M11 + a.M12*b.M21; result.M12 = a.M11*b.M12 + a.M12*b.M22;
            result.M21 = a.M21*b.M11 + a.M22*b.M21; result.M22 = a.M21*b.M12 + a.M22*b.M22;
        }

        /// <summary>
        /// Computes the negated product -(a * b) in one pass.
        /// </summary>
        public static void MultiplyNeg( Matrix2x2 a, Matrix2x2 b, out Matrix2x2 result )
        {
            result.M11 = -(a.M11*b.M11 + a.M12*b.M21); result.M12 = -(a.M11*b.M12 + a.M12*b.M22);
            result.M21 = -(a.M21*b.M11 + a.M22*b.M21); result.M22 = -(a.M21*b.M12 + a.M22*b.M22);
        }

        public static Matrix2x2 operator /( Matrix2x2 a, float s )
        {
            return new Matrix2x2 { M11 = a.M11 / s, M12 = a.M12 / s,
                                   M21 = a.M21 / s, M22 = a.M22 / s };
        }

        /// <summary>
        /// Top-left quadrant: rows 1 and 2, columns 1 and 2 of the 4x4 matrix.
        /// </summary>
        public static void Quad11(Matrix m, out Matrix2x2 r)
        {
            r.M11 = m.M11; r.M12 = m.M12;
            r.M21 = m.M21; r.M22 = m.M22;
        }

        /// <summary>
        /// Top-right quadrant: rows 1 and 2, columns 3 and 4.
        /// </summary>
        public static void Quad12(Matrix m, out Matrix2x2 r)
        {
            r.M11 = m.M13; r.M12 = m.M14;
            r.M21 = m.M23; r.M22 = m.M24;
        }

        /// <summary>
        /// Bottom-left quadrant: rows 3 and 4, columns 1 and 2.
        /// </summary>
        public static void Quad21(Matrix m, out Matrix2x2 r)
        {
            r.M11 = m.M31; r.M12 = m.M32;
            r.M21 = m.M41; r.M22 = m.M42;
        }

        /// <summary>
        /// Bottom-right quadrant: rows 3 and 4, columns 3 and 4.
        /// </summary>
        public static void Quad22(Matrix m, out Matrix2x2 r)
        {
            r.M11 = m.M33; r.M12 = m.M34;
            r.M21 = m.M43; r.M22 = m.M44;
        }

        /// <summary>
        /// Reverses the Quad helpers: each quadrant goes back into the block it was read from.
        /// </summary>
        public static void JoinQuads( Matrix2x2 quad11, Matrix2x2 quad12, Matrix2x2 quad21, Matrix2x2 quad22, out Matrix r )
        {
            r.M11 = quad11.M11; r.M12 = quad11.M12; r.M13 = quad12.M11; r.M14 = quad12.M12;
            r.M21 = quad11.M21; r.M22 = quad11.M22; r.M23 = quad12.M21; r.M24 = quad12.M22;
            r.M31 = quad21.M11; r.M32 = quad21.M12; r.M33 = quad22.M11; r.M34 = quad22.M12;
            r.M41 = quad21.M21; r.M42 = quad21.M22; r.M43 = quad22.M21; r.M44 = quad22.M22;
        }

        public bool Equals(Matrix2x2 other)
        {
            // Exact float comparison; a NaN element makes a matrix unequal even to itself.
            return M11 == other.M11 && M12 == other.M12 && M21 == other.M21 && M22 == other.M22;
        }

        public bool EqualsAlmost( Matrix2x2 other, float epsilon )
        {
            // True only when every element differs by strictly less than epsilon, so an epsilon of
            // 0 never matches.
            return Math.Abs(M11-other.M11) < epsilon && Math.Abs(M12-other.M12) < epsilon &&
                   Math.Abs(M21-other.M21) < epsilon && Math.Abs(M22-other.M22) < epsilon;
        }
    }
}
