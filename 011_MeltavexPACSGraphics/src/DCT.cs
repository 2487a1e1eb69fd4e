/*
 * Builds discrete cosine transform tables for the four standard DCT types, each in a raw form and
 * an orthonormal form. It applies them to 1-, 2- or 3-dimensional grids of doubles or Vector3
 * values stored with x varying fastest. The DCT1D/2D/3D entry points pass a full N×N table to
 * ApplyMatrix, which transforms one strided line per call, so larger grids run as separable passes
 * along x, then y, then z. Sample generators return one row for a possibly fractional index, so
 * the Sample methods can evaluate a coefficient grid at any point. Resize truncates or zero-pads a
 * coefficient grid and rescales it to the new size.
 */
using System;
using System.Threading.Tasks;

namespace Meltavex.PACS.Graphics
{
	public static class DCT
	{
		/// <summary>
		/// Square root of 2; the orthonormal generators divide endpoint and zero-index terms by it
		/// so their tables come out orthonormal.
		/// </summary>
		static readonly double dj = System.Math.Sqrt(2);
		/// <summary>
		/// Returns an N×N table in row-major order: entry k * N + n weights input sample n for
		/// output index k.
		/// </summary>
		public delegate double[] DCTMatrix(int N);
		/// <summary>
		/// Returns one table row of length dim for index k; because k is a double, rows between
		/// integer indices can be evaluated.
		/// </summary>
		public delegate double[] DCTSample(int dim, double k);

		/// <summary>
		/// Raw DCT-I: cos(pi·n·k/(N-1)) with the first and last input samples halved. The division
		/// by N - 1 needs N of at least 2.
		/// </summary>
		public static double[] DCTMatrix1f(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / (N - 1);
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * n * k);
					if (n == 0 || n == N - 1)
						cosBase *= 0.5;
					coef[k * N + n] = cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Orthonormal DCT-I: the cosine times sqrt(2/(N-1)), with both endpoint columns and both
		/// endpoint rows divided by sqrt(2), so a corner entry is divided by 2. For N = 3 the
		/// centre entry (k = 1, n = 1) is sqrt(2/2)·cos(pi/2) = 0.
		/// </summary>
		public static double[] DCTMatrix1n(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / (N - 1);
			double precalc2 = System.Math.Sqrt(2.0 / (N - 1));
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * n * k);
					if (n == 0 || n == N - 1)
						cosBase /= dj;
					if (k == 0 || k == N - 1)
						cosBase /= dj;
					coef[k * N + n] = precalc2 * cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Row k of the raw DCT-I table, also defined for fractional k; for integer k it equals row
		/// k of DCTMatrix1f.
		/// </summary>
		public static double[] DCTSample1f(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / (N - 1);
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * n * k);
				if (n == 0 || n == N - 1)
					cosBase *= 0.5;
				coef[n] = cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Row k of the orthonormal DCT-I table. The row endpoint division only applies when k is
		/// exactly 0 or N - 1, so a fractional k near an end gets no division.
		/// </summary>
		public static double[] DCTSample1n(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / (N - 1);
			double precalc2 = System.Math.Sqrt(2.0 / (N - 1));
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * n * k);
				if (n == 0 || n == N - 1)
					cosBase /= dj;
				if (k == 0 || k == N - 1)
					cosBase /= dj;
				coef[n] = precalc2 * cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Raw DCT-II: cos(pi·(n + 0.5)·k/N), with no endpoint weighting.
		/// </summary>
		public static double[] DCTMatrix2f(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * k);
					coef[k * N + n] = cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Orthonormal DCT-II: scale sqrt(2/N), and row k = 0 is divided by sqrt(2). For N = 4 the
		/// DC row is 0.5 in every column, since sqrt(2/4)/sqrt(2) = 0.5.
		/// </summary>
		public static double[] DCTMatrix2n(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * k);
					if (k == 0)
						cosBase /= dj;
					coef[k * N + n] = precalc2 * cosBase;
				}
			return coef;
		}

		public static double[] DCTSample2f(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * k);
				coef[n] = cosBase;
			}
			return coef;
		}

		public static double[] DCTSample2n(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * k);
				if (k == 0)
					cosBase /= dj;
				coef[n] = precalc2 * cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Raw DCT-III: cos(pi·n·(k + 0.5)/N) with the n = 0 column halved; the half-sample shift
		/// sits on the row index, so apart from that halving this is the transpose of DCTMatrix2f.
		/// </summary>
		public static double[] DCTMatrix3f(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * n * (k + 0.5));
					if (n == 0)
						cosBase *= 0.5;
					coef[k * N + n] = cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Orthonormal DCT-III, the exact transpose of DCTMatrix2n and therefore its inverse: the
		/// sqrt(2) division moves from row 0 to column 0.
		/// </summary>
		public static double[] DCTMatrix3n(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * n * (k + 0.5));
					if (n == 0)
						cosBase /= dj;
					coef[k * N + n] = precalc2 * cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Row k of DCTMatrix3f, with k allowed to be fractional.
		/// </summary>
		public static double[] DCTSample3f(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * n * (k + 0.5));
				if (n == 0)
					cosBase *= 0.5;
				coef[n] = cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Row k of DCTMatrix3n. That table inverts DCTMatrix2n, so Sample1D with this generator on
		/// DCTMatrix2n coefficients gives the signal at fractional position k; at integer k it
		/// returns the original sample.
		/// </summary>
		public static double[] DCTSample3n(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * n * (k + 0.5));
				if (n == 0)
					cosBase /= dj;
				coef[n] = precalc2 * cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Raw DCT-IV: half-sample shift on both indices, so the table is symmetric.
		/// </summary>
		public static double[] DCTMatrix4f(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * (k + 0.5));
					coef[k * N + n] = cosBase;
				}
			return coef;
		}

		/// <summary>
		/// Orthonormal DCT-IV: symmetric and orthonormal, so the same table is its own inverse.
		/// </summary>
		public static double[] DCTMatrix4n(int N)
		{
			double[] coef = new double[N * N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int k = 0; k < N; k++)
				for (int n = 0; n < N; n++)
				{
					double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * (k + 0.5));
					coef[k * N + n] = precalc2 * cosBase;
				}
			return coef;
		}

		public static double[] DCTSample4f(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * (k + 0.5));
				coef[n] = cosBase;
			}
			return coef;
		}

		public static double[] DCTSample4n(int N, double k)
		{
			double[] coef = new double[N];
			double precalc1 = System.Math.PI / N;
			double precalc2 = System.Math.Sqrt(2.0 / N);
			for (int n = 0; n < N; n++)
			{
				double cosBase = System.Math.Cos(precalc1 * (n + 0.5) * (k + 0.5));
				coef[n] = precalc2 * cosBase;
			}
			return coef;
		}

		/// <summary>
		/// Transforms the N values at src[start], src[start + stride], ... and writes them to the
		/// same positions in dst. Stride 1 walks a row, stride w a column, and stride w*h a depth
		/// line.
		/// </summary>
		private delegate void MatrixKernel<T0>(double[] matrix, T0[] src, T0[] dst, int start, int stride, int N);

		/// <summary>
		/// One pass over the first w elements; any elements past w stay at their default value in
		/// dst.
		/// </summary>
		private static T[] DCT1D<T>(DCTMatrix matrixGen, T[] src, int w, MatrixKernel<T> dct)
		{
			var dst = new T[src.Length];
			var matrix = matrixGen(w);
			dct(matrix, src, dst, 0, 1, w);
			return dst;
		}

		/// <summary>
		/// Separable 2-D transform: each of the h rows (start j*w, stride 1) goes into tmp, then
		/// each of the w columns of tmp (start i, stride w, length h) goes into dst. When h == w
		/// the w-sized table is reused. For w = 4, h = 3, column 2 reads tmp[2], tmp[6], tmp[10].
		/// </summary>
		private static T[] DCT2D<T>(DCTMatrix matrixGen, T[] src, int w, int h, MatrixKernel<T> dct)
		{
			var tmp = new T[src.Length];
			var dst = new T[src.Length];
			var matrix = matrixGen(w);
			for (int j = 0; j < h; j++)
				dct(matrix, src, tmp, j * w, 1, w);
			if (h != w)
				matrix = matrixGen(h);
			for (int i = 0; i < w; i++)
				dct(matrix, tmp, dst, i, w, h);
			return dst;
		}

		/// <summary>
		/// Three passes alternate buffers: rows src→tmp, columns tmp→dst, depth lines dst→tmp, so
		/// the result ends up in tmp. Within each Parallel.For the iterations write disjoint lines
		/// and only read the shared table. Each pass finishes before the next table is generated. A
		/// table is regenerated only when the next dimension differs from the previous one.
		/// </summary>
		private static T[] DCT3D<T>(DCTMatrix matrixGen, T[] src, int w, int h, int d, MatrixKernel<T> dct)
		{
			var tmp = new T[src.Length];
			var dst = new T[src.Length];
			var matrix = matrixGen(w);
			Parallel.For(0, d, l =>
			{
				for (int j = 0; j < h; j++)
					dct(matrix, src, tmp, l * w * h + j * w, 1, w);
			});
			if (h != w)
				matrix = matrixGen(h);
			Parallel.For(0, d, k =>
			{
				for (int i = 0; i < w; i++)
					dct(matrix, tmp, dst, k * w * h + i, w, h);
			});
			if (d != h)
				matrix = matrixGen(d);
			// Depth lines start at j*w + i and step by one whole slice (w*h), so each crosses all
			// d slices; this pass is parallel over rows j instead of slices.
			Parallel.For(0, h, j =>
			{
				for (int i = 0; i < w; i++)
					dct(matrix, dst, tmp, j * w + i, w * h, d);
			});
			return tmp;
		}

		/// <summary>
		/// Keeps the overlapping low-index block: copies min(w, nw) values from each of the first
		/// min(h, nh) rows of the first min(d, nd) slices. The rest of the new grid stays at
		/// default, which is zero for numbers. Row and slice offsets are computed separately for
		/// the old and new sizes.
		/// </summary>
		private static T[] Resize<T>(T[] pts, int w, int h, int d, int nw, int nh, int nd)
		{
			T[] dst = new T[nw * nh * nd];
			int wlen = System.Math.Min(w, nw);
			for (int k = 0; k < d && k < nd; k++)
				for (int j = 0; j < h && j < nh; j++)
					Array.Copy(pts, k * w * h + j * w, dst, k * nw * nh + j * nw, wlen);
			return dst;
		}

		/// <summary>
		/// Multiplies the table by one strided line. currmatrix runs straight through all N*N
		/// entries, so output i pairs entry i*N + k with input k. Every output reads the whole
		/// input line, so the result has to go to a separate array.
		/// </summary>
		private static void ApplyMatrix(double[] matrix, double[] src, double[] dst, int start, int stride, int N)
		{
			int currmatrix = 0;
			for (int i = 0; i < N; i++)
			{
				double freq = 0;
				int currsrc = start;
				for (int k = 0; k < N; k++)
				{
					freq += matrix[currmatrix++] * src[currsrc];
					currsrc += stride;
				}
				dst[start + i * stride] = freq;
			}
		}

		/// <summary>
		/// Binds the generic passes to the double ApplyMatrix overload.
		/// </summary>
		public static double[] DCT1D(DCTMatrix matrixGen, double[] points, int w)
		{
			return DCT1D<double>(matrixGen, points, w, ApplyMatrix);
		}

		public static double[] DCT2D(DCTMatrix matrixGen, double[] points, int w, int h)
		{
			return DCT2D<double>(matrixGen, points, w, h, ApplyMatrix);
		}

		public static double[] DCT3D(DCTMatrix matrixGen, double[] points, int w, int h, int d)
		{
			return DCT3D<double>(matrixGen, points, w, h, d, ApplyMatrix);
		}

		/// <summary>
		/// Dot product of one generator row at position px with the first w coefficients; what the
		/// result means depends on which generator is passed (see DCTSample3n).
		/// </summary>
		public static double Sample1D(DCTSample sampleGen, double[] matrix, double px, int w)
		{
			double freq = 0;
			double[] coef = sampleGen(w, px);
			for (int i = 0; i < w; i++)
				freq += coef[i] * matrix[i];
			return freq;
		}

		/// <summary>
		/// Separable 2-D evaluation: coefficient (i, j) is weighted by coefx[i]·coefy[j] and summed
		/// over the full w×h grid, so each call costs w·h multiplications.
		/// </summary>
		public static double Sample2D(DCTSample sampleGen, double[] matrix, double px, double py, int w, int h)
		{
			double freq = 0;

			double[] coefx = sampleGen(w, px);
			double[] coefy = sampleGen(h, py);
			for (int j = 0; j < h; j++)
			{
				double tcoef = coefy[j];
				for (int i = 0; i < w; i++)
					freq += tcoef * coefx[i] * matrix[j * w + i];
			}

			return freq;
		}

		/// <summary>
		/// Same as Sample2D, with a third factor coefz[k] for slice k at offset k*w*h.
		/// </summary>
		public static double Sample3D(DCTSample sampleGen, double[] matrix, double px, double py, double pz, int w, int h, int d)
		{
			double freq = 0;

			double[] coefx = sampleGen(w, px);
			double[] coefy = sampleGen(h, py);
			double[] coefz = sampleGen(d, pz);
			for (int k = 0; k < d; k++)
			{
				double tcoefz = coefz[k];
				for (int j = 0; j < h; j++)
				{
					double tcoefy = coefy[j];
					for (int i = 0; i < w; i++)
						freq += tcoefz * tcoefy * coefx[i] * matrix[k * w * h + j * w + i];
				}
			}

			return freq;
		}

		/// <summary>
		/// Resizes a coefficient grid. When func is not formal, every value is multiplied by the
		/// ratio of source to destination per-axis scales: sqrt(2/(n-1)) for DCT1n and sqrt(2/n)
		/// otherwise. Axes of length 1 add no factor. Example: w = 8 to nw = 16 with all other
		/// sizes 1 gives sqrt(2/8)/sqrt(2/16) = sqrt(2) ≈ 1.414.
		/// </summary>
		public static double[] Resize(DFunc func, double[] points, int w, int h, int d, int nw, int nh, int nd)
		{
			double[] dst = Resize(points, w, h, d, nw, nh, nd);
			if (!func.IsFormal())
			{
				// compensate for the interpolation scale
				bool isOrtho1 = func == DFunc.DCT1n;
				double djCoeffS = 1;
				double djCoeffD = 1;
				if (w > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? w - 1 : w));
				if (h > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? h - 1 : h));
				if (d > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? d - 1 : d));
				if (nw > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nw - 1 : nw));
				if (nh > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nh - 1 : nh));
				if (nd > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nd - 1 : nd));

				double compensate = djCoeffS / djCoeffD;
				for (int i = 0; i < dst.Length; i++)
					dst[i] *= compensate;
			}
			return dst;
		}

		/// <summary>
		/// Vector3 version of ApplyMatrix: X, Y and Z are transformed independently, summed in
		/// double and narrowed to float once per output.
		/// </summary>
		private static void ApplyMatrix(double[] matrix, Vector3[] src, Vector3[] dst, int start, int stride, int N)
		{
			int currmatrix = 0;
			for (int i = 0; i < N; i++)
			{
				double freqX = 0, freqY = 0, freqZ = 0;
				int currsrc = start;
				for (int k = 0; k < N; k++)
				{
					Vector3 s = src[currsrc];
					double m = matrix[currmatrix++];
					freqX += m * s.X;
					freqY += m * s.Y;
					freqZ += m * s.Z;
					currsrc += stride;
				}
				dst[start + i * stride] = new Vector3((float)freqX, (float)freqY, (float)freqZ);
			}
		}

		/// <summary>
		/// Binds the generic passes to the Vector3 ApplyMatrix overload.
		/// </summary>
		public static Vector3[] DCT1D(DCTMatrix matrixGen, Vector3[] points, int w)
		{
			return DCT1D<Vector3>(matrixGen, points, w, ApplyMatrix);
		}

		public static Vector3[] DCT2D(DCTMatrix matrixGen, Vector3[] points, int w, int h)
		{
			return DCT2D<Vector3>(matrixGen, points, w, h, ApplyMatrix);
		}

		public static Vector3[] DCT3D(DCTMatrix matrixGen, Vector3[] points, int w, int h, int d)
		{
			return DCT3D<Vector3>(matrixGen, points, w, h, d, ApplyMatrix);
		}

		/// <summary>
		/// Each weight is narrowed to float before it scales a Vector3, so the sum is kept in
		/// single precision, unlike the double overload.
		/// </summary>
		public static Vector3 Sample1D(DCTSample sampleGen, Vector3[] matrix, double px, int w)
		{
			var freq = default(Vector3);
			double[] coef = sampleGen(w, px);
			for (int i = 0; i < w; i++)
				freq += (float)coef[i] * matrix[i];
			return freq;
		}

		public static Vector3 Sample2D(DCTSample sampleGen, Vector3[] matrix, double px, double py, int w, int h)
		{
			var freq = default(Vector3);

			double[] coefx = sampleGen(w, px);
			double[] coefy = sampleGen(h, py);
			for (int j = 0; j < h; j++)
			{
				double tcoef = coefy[j];
				for (int i = 0; i < w; i++)
					freq += (float)(tcoef * coefx[i]) * matrix[j * w + i];
			}

			return freq;
		}

		public static Vector3 Sample3D(DCTSample sampleGen, Vector3[] matrix, double px, double py, double pz, int w, int h, int d)
		{
			var freq = default(Vector3);

			double[] coefx = sampleGen(w, px);
			double[] coefy = sampleGen(h, py);
			double[] coefz = sampleGen(d, pz);
			for (int k = 0; k < d; k++)
			{
				double tcoefz = coefz[k];
				for (int j = 0; j < h; j++)
				{
					double tcoefy = coefy[j];
					for (int i = 0; i < w; i++)
						freq += (float)(tcoefz * tcoefy * coefx[i]) * matrix[k * w * h + j * w + i];
				}
			}

			return freq;
		}

		/// <summary>
		/// Same rescaling as the double Resize, with the ratio narrowed to float before it is
		/// applied.
		/// </summary>
		public static Vector3[] Resize(DFunc func, Vector3[] points, int w, int h, int d, int nw, int nh, int nd)
		{
			Vector3[] dst = Resize(points, w, h, d, nw, nh, nd);
			if (!func.IsFormal())
			{
				// compensate for the interpolation scale
				bool isOrtho1 = func == DFunc.DCT1n;
				double djCoeffS = 1;
				double djCoeffD = 1;
				if (w > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? w - 1 : w));
				if (h > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? h - 1 : h));
				if (d > 1)
					djCoeffS *= System.Math.Sqrt(2.0 / ((isOrtho1) ? d - 1 : d));
				if (nw > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nw - 1 : nw));
				if (nh > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nh - 1 : nh));
				if (nd > 1)
					djCoeffD *= System.Math.Sqrt(2.0 / ((isOrtho1) ? nd - 1 : nd));

				float compensate = (float)(djCoeffS / djCoeffD);
				for (int i = 0; i < dst.Length; i++)
					dst[i] *= compensate;
			}
			return dst;
		}
	}
}
