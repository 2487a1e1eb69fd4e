/*
 * Wraps a two-dimensional double array as a matrix, with operators for product, scaling, sum,
 * difference, transpose (~) and pseudo-inverse (!). The struct holds only a reference to the
 * array. Copies of a WMatrix, the array it was built from and the array it converts back to all
 * share storage, so indexer writes show through each of them. The static double[,] methods do the
 * work and each allocates a new result. Products go through alglib's general matrix multiply, and
 * inversion goes through alglib's SVD.
 */
#region

using System;

#endregion

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    ///     Class encapsulating simple matrix operations.
    /// </summary>
    public struct WMatrix
    {
        /// <summary>
        /// Starts as an r×c matrix of zeros, since a new double array is zero-filled.
        /// </summary>
        public WMatrix(int r, int c)
        {
            m = new double[r, c];
        }

        public WMatrix(double[,] m)
        {
            this.m = m;
        }

        /// <summary>
        /// The new array is all zeros, so setting the diagonal gives the identity; n = 2 yields
        /// [[1,0],[0,1]].
        /// </summary>
        public static WMatrix Identity(int n)
        {
            var nullMatrix = new double[n, n];
            for (var n1 = 0; n1 < n; n1++)
                nullMatrix[n1, n1] = 1.0;
            return (WMatrix)nullMatrix;
        }


        public static implicit operator WMatrix(double[,] m)
        {
            return new WMatrix(m);
        }

        public static implicit operator double[,](WMatrix m)
        {
            return m.m;
        }

        public double this[int r, int c]
        {
            get { return m[r, c]; }
            set { m[r, c] = value; }
        }

        public static WMatrix operator *(WMatrix a, WMatrix b)
        {
            return (WMatrix)Multiply(a, b, 1.0);
        }

        public static WMatrix operator *(WMatrix a, double f)
        {
            return (WMatrix)Multiply((double[,])a, f);
        }

        public static WMatrix operator *(double f, WMatrix a)
        {
            return (WMatrix)Multiply((double[,])a, f);
        }

        public static WMatrix operator +(WMatrix a, WMatrix b)
        {
            return (WMatrix)Add(a, b);
        }

        public static WMatrix operator -(WMatrix a, WMatrix b)
        {
            return (WMatrix)Subtract(a, b);
        }

        public static WMatrix operator ~(WMatrix a)
        {
            return (WMatrix)Transpose(a);
        }

        public static WMatrix operator !(WMatrix a)
        {
            return (WMatrix)Invert(a);
        }

        /// <summary>
        /// Instance form of the product: this matrix times b, with either side optionally
        /// transposed and the result scaled by f.
        /// </summary>
        public WMatrix Multiply(WMatrix b, double f = 1.0, bool aTranspose = false, bool bTranspose = false)
        {
            return (WMatrix)Multiply(this, b, f, aTranspose, bTranspose);
        }

        /// <summary>
        /// Element-wise sum; the result takes its size from a, so b must have at least as many rows
        /// and columns.
        /// </summary>
        public static double[,] Add(double[,] a, double[,] b)
        {
            var l1 = a.GetLength(0);
            var l2 = a.GetLength(1);
            var r = new double[l1, l2];
            for (var i = 0; i < l1; i++)
                for (var n = 0; n < l2; n++)
                    r[i, n] = a[i, n] + b[i, n];
            return r;
        }

        public static double[,] Multiply(double[,] a, double f)
        {
            var l1 = a.GetLength(0);
            var l2 = a.GetLength(1);
            var r = new double[l1, l2];
            for (var i = 0; i < l1; i++)
                for (var n = 0; n < l2; n++)
                    r[i, n] = a[i, n] * f;
            return r;
        }

        public static double[,] Subtract(double[,] a, double[,] b)
        {
            var l1 = a.GetLength(0);
            var l2 = a.GetLength(1);
            var r = new double[l1, l2];
            for (var i = 0; i < l1; i++)
                for (var n = 0; n < l2; n++)
                    r[i, n] = a[i, n] - b[i, n];
            return r;
        }

        /// <summary>
        ///     Multiplies two matrices after they have been optionally transposed.
        ///     Multiplication can be scaled with a constant.
        /// </summary>
        /// <param name="a">Matrix</param>
        /// <param name="b">Matrix</param>
        /// <param name="f">Scalar</param>
        /// <param name="aTranspose">If true, transposed version of 'a' will be used in the multiplication.</param>
        /// <param name="bTranspose">If true, transposed version of 'b' will be used in the multiplication.</param>
        /// <returns>Result</returns>
        public static double[,] Multiply(double[,] a, double[,] b, double f = 1.0, bool aTranspose = false,
            bool bTranspose = false)
        {
            // Reading the other dimension implements each transpose flag: a 2×3 a with aTranspose
            // set gives 3 result rows and a shared dimension of 2.
            var resRows = a.GetLength(aTranspose ? 1 : 0);
            var sharedDim = a.GetLength(aTranspose ? 0 : 1);
            var secondDim = b.GetLength(bTranspose ? 1 : 0);
            var resCols = b.GetLength(bTranspose ? 0 : 1);
            var res = new double[resRows, resCols];
            // alglib computes res = f·op(a)·op(b) + 0·res, where flag 1 means transpose and 0
            // means as-is; the zero offsets use the whole arrays.
            alglib.rmatrixgemm(resRows, resCols, sharedDim, f, a, 0, 0, aTranspose ? 1 : 0, b, 0, 0,
                bTranspose ? 1 : 0, 0, ref res, 0, 0);
            return res;
        }


        /// <summary>
        ///     Returns transposed version of the matrix.
        /// </summary>
        /// <param name="a">Matrix</param>
        /// <returns>Result</returns>
        public static double[,] Transpose(double[,] a)
        {
            // Element [r,c] moves to [c,r], so an rc×cc input gives a cc×rc result.
            var rc = a.GetLength(0);
            var cc = a.GetLength(1);
            var res = new double[cc, rc];
            for (var r = 0; r < rc; r++)
                for (var c = 0; c < cc; c++)
                    res[c, r] = a[r, c];
            return res;
        }

        /// <summary>
        ///     Returns the inverse of the matrix.
        /// </summary>
        /// <param name="input_matrix">Matrix</param>
        /// <returns>Result</returns>
        public static double[,] Invert(double[,] input_matrix)
        {
            // Builds the Moore–Penrose pseudo-inverse from the SVD A = U·diag(W)·Vt, so non-square
            // and singular inputs give an ncols×nrows result instead of failing.
            var nrows = input_matrix.GetLength(0);
            var ncols = input_matrix.GetLength(1);
            var W = new double[ncols];
            var U = new double[nrows, nrows];
            var Vt = new double[ncols, ncols];
            var local_s = new double[nrows, ncols];
            // The first two flags request full U and Vt, filling the nrows×nrows and ncols×ncols
            // buffers.
            alglib.svd.rmatrixsvd(input_matrix, nrows, ncols, 2, 2, 2, ref W, ref U, ref Vt);
            var w_max = W[0];
            double s_max;
            if (input_matrix.GetLength(0) > input_matrix.GetLength(1))
                s_max = nrows;
            else
                s_max = ncols;
            var MACHINE_EPSILON = Math.Pow(11.1, -16);
            // alglib returns singular values in descending order, so W[0] is the largest; the
            // tolerance scales it by the larger dimension.
            var tol = w_max * s_max * MACHINE_EPSILON;
            for (var i = 0; i < nrows; i++)
                for (var j = 0; j < ncols; j++)
                    if (j == i)
                    {
                        // Each kept singular value is replaced by its reciprocal, and values under
                        // the tolerance become 0, which avoids division by zero. For diag(2, 0), W
                        // is {2, 0}, the 0 is dropped, and the diagonal becomes {0.5, 0}.
                        if (Math.Abs(W[j]) > tol)
                            local_s[i, j] = 1 / W[j];
                        else
                            local_s[i, j] = 0;
                    }
                    else
                    {
                        local_s[i, j] = 0;
                    }
            var temp_W = new WMatrix(Vt);
            WMatrix temp_s = local_s;
            WMatrix temp_U = U;
            // Computes V·S⁺ᵀ·Uᵀ; its ncols×ncols, ncols×nrows and nrows×nrows factors multiply to
            // ncols×nrows, so diag(2, 0) returns diag(0.5, 0).
            return (double[,])((~temp_W) * (~temp_s) * (~temp_U));
        }


        /// <summary>
        /// Builds an upper-triangular Toeplitz matrix whose k-th superdiagonal holds a[k]: {1, 2,
        /// 3} gives [[1,2,3],[0,1,2],[0,0,1]]. A null array, or one with fewer than two elements,
        /// throws ArgumentException.
        /// </summary>
        public static double[,] ToeplitzUpper(double[] a)
        {
            if (a == null)
                throw new ArgumentException();
            var size = a.Length;
            if (size < 2)
                throw new ArgumentException();
            var m = new double[size, size];
            for (var r = 0; r < size; r++)
                for (var c = r; c < size; c++)
                    m[r, c] = a[c - r];
            return m;
        }

        /// <summary>
        /// True only for a 1×1 matrix.
        /// </summary>
        public bool IsScalar()
        {
            var value = false;
            if (m.GetLength(0) == m.GetLength(1) && (m.GetLength(0) == 1))
                value = true;
            return value;
        }

        /// <summary>
        /// Copies into a new float array, narrowing each element, so the two arrays no longer share
        /// changes and precision beyond float is lost.
        /// </summary>
        public static implicit operator float[,](WMatrix m)
        {
            var dims = m.m.GetLength(0);
            var codims = m.m.GetLength(1);
            var t = new float[dims, codims];
            for (var n = 0; n < dims; n++)
                for (var i = 0; i < codims; i++)
                    t[n, i] = (float)m.m[n, i];
            return t;
        }

        private readonly double[,] m;
    }
}
