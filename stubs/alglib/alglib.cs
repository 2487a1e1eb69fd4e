// Stand-in for ALGLIB (alglib.net), the numerical library 005's fMRI statistics, curve fitting,
// Levenberg-Marquardt searches, matrix helpers and neural networks call. Only the routines they
// call are here, with ALGLIB's signatures; the linear algebra and special functions hand on to
// MathNet.Numerics, the least-squares fitters and the perceptron are written out.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using MathNet.Numerics;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;
using Complex = System.Numerics.Complex;

public partial class alglib
{
    #region Complex numbers

    /// <summary>
    /// ALGLIB's complex number: real part x, imaginary part y.
    /// </summary>
    public struct complex
    {
        public double x;
        public double y;

        public complex(double _x)
        {
            x = _x;
            y = 0;
        }

        public complex(double _x, double _y)
        {
            x = _x;
            y = _y;
        }

        internal Complex ToComplex()
        {
            return new Complex(x, y);
        }

        internal static complex FromComplex(Complex c)
        {
            return new complex(c.Real, c.Imaginary);
        }
    }

    #endregion

    #region Special functions and distributions

    public static double gammafunction(double x)
    {
        return SpecialFunctions.Gamma(x);
    }

    /// <summary>
    /// Student's t distribution function with k degrees of freedom: P(T &lt; t).
    /// </summary>
    public static double studenttdistribution(double k, double t)
    {
        return StudentT.CDF(0, 1, k, t);
    }

    /// <summary>
    /// The t with studenttdistribution(k, t) = p.
    /// </summary>
    public static double invstudenttdistribution(double k, double p)
    {
        return StudentT.InvCDF(0, 1, k, p);
    }

    /// <summary>
    /// Poisson distribution function: the probability of k or fewer events at mean m.
    /// </summary>
    public static double poissondistribution(int k, double m)
    {
        return Poisson.CDF(m, k);
    }

    #endregion

    #region Matrices

    /// <summary>
    /// c[ic.., jc..] = alpha * op(a) * op(b) + beta * c for the m x n block of c, where op(x) is x
    /// (optype 0) or its transpose (optype 1) and k is the shared dimension.
    /// </summary>
    public static void rmatrixgemm(int m, int n, int k, double alpha, double[,] a, int ia, int ja, int optypea,
        double[,] b, int ib, int jb, int optypeb, double beta, ref double[,] c, int ic, int jc)
    {
        for (int i = 0; i < m; i++)
        {
            for (int j = 0; j < n; j++)
            {
                double sum = 0;
                for (int l = 0; l < k; l++)
                {
                    double av = optypea == 0 ? a[ia + i, ja + l] : a[ia + l, ja + i];
                    double bv = optypeb == 0 ? b[ib + l, jb + j] : b[ib + j, jb + l];
                    sum += av * bv;
                }
                // With beta 0 the old content of c is not read, as in ALGLIB.
                c[ic + i, jc + j] = alpha * sum + (beta == 0 ? 0 : beta * c[ic + i, jc + j]);
            }
        }
    }

    public static class svd
    {
        /// <summary>
        /// Singular value decomposition a = u * diag(w) * vt of the m x n matrix a. w gets the
        /// min(m, n) singular values in descending order; uneeded/vtneeded 0 skip u/vt, 1 give
        /// the first min(m, n) columns of u / rows of vt, 2 give all of them.
        /// </summary>
        public static bool rmatrixsvd(double[,] a, int m, int n, int uneeded, int vtneeded, int additionalmemory,
            ref double[] w, ref double[,] u, ref double[,] vt)
        {
            var matrix = Matrix<double>.Build.Dense(m, n, (i, j) => a[i, j]);
            var result = matrix.Svd(uneeded > 0 || vtneeded > 0);
            int min = Math.Min(m, n);
            w = new double[min];
            for (int i = 0; i < min; i++)
            {
                w[i] = result.S[i];
            }
            if (uneeded > 0)
            {
                int cols = uneeded == 1 ? min : m;
                u = new double[m, cols];
                for (int i = 0; i < m; i++)
                    for (int j = 0; j < cols; j++)
                        u[i, j] = result.U[i, j];
            }
            if (vtneeded > 0)
            {
                int rows = vtneeded == 1 ? min : n;
                vt = new double[rows, n];
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < n; j++)
                        vt[i, j] = result.VT[i, j];
            }
            return true;
        }
    }

    /// <summary>
    /// Eigenvalues (real parts wr, imaginary parts wi) and eigenvectors of a general n x n matrix.
    /// vneeded 1 gives the right eigenvectors in the columns of vr, 2 the left ones in vl, 3 both.
    /// </summary>
    public static bool rmatrixevd(double[,] a, int n, int vneeded, out double[] wr, out double[] wi, out double[,] vl, out double[,] vr)
    {
        var matrix = Matrix<double>.Build.Dense(n, n, (i, j) => a[i, j]);
        var evd = matrix.Evd();
        wr = new double[n];
        wi = new double[n];
        for (int i = 0; i < n; i++)
        {
            wr[i] = evd.EigenValues[i].Real;
            wi[i] = evd.EigenValues[i].Imaginary;
        }
        vl = new double[0, 0];
        vr = new double[0, 0];
        if ((vneeded & 1) != 0)
        {
            vr = evd.EigenVectors.ToArray();
        }
        if ((vneeded & 2) != 0)
        {
            // Left eigenvectors of a are the right eigenvectors of its transpose.
            vl = matrix.Transpose().Evd().EigenVectors.ToArray();
        }
        return true;
    }

    /// <summary>
    /// Eigenvalues d (ascending) and, for zneeded 1, eigenvectors z (in columns) of a Hermitian
    /// n x n matrix, of which the upper (isupper) or lower triangle is read.
    /// </summary>
    public static bool hmatrixevd(complex[,] a, int n, int zneeded, bool isupper, out double[] d, out complex[,] z)
    {
        var matrix = Matrix<Complex>.Build.Dense(n, n, (i, j) =>
        {
            bool stored = isupper ? j >= i : j <= i;
            return stored ? a[i, j].ToComplex() : Complex.Conjugate(a[j, i].ToComplex());
        });
        var evd = matrix.Evd(Symmetricity.Hermitian);
        d = new double[n];
        for (int i = 0; i < n; i++)
        {
            d[i] = evd.EigenValues[i].Real;
        }
        z = new complex[0, 0];
        if (zneeded != 0)
        {
            z = new complex[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    z[i, j] = complex.FromComplex(evd.EigenVectors[i, j]);
        }
        return true;
    }

    #endregion

    #region Least squares (Levenberg-Marquardt with a numerical Jacobian)

    public delegate void ndimensional_pfunc(double[] c, double[] x, ref double func, object obj);
    public delegate void ndimensional_fvec(double[] arg, double[] fi, object obj);
    public delegate void ndimensional_rep(double[] arg, double func, object obj);

    /// <summary>
    /// Finds x that minimises the sum of squares of residuals(x), starting at x. Steps of a
    /// coordinate smaller than epsx, a relative change of the sum below epsf or a gradient below
    /// epsg end the search, as does maxits (0: no limit). Bounds (null: none) clamp every step.
    /// </summary>
    static double[] LevenbergMarquardt(double[] x, int m, Action<double[], double[]> residuals, double diffstep,
        double epsg, double epsf, double epsx, int maxits, double[] lower, double[] upper, LMCounts counts)
    {
        Action<double[], double[]> counted = residuals;
        residuals = (a, r) => { counts.nfunc++; counted(a, r); };
        int n = x.Length;
        // As in ALGLIB, no stopping condition at all means a small step limit.
        if (epsg == 0 && epsf == 0 && epsx == 0 && maxits == 0)
            epsx = 1e-6;
        var current = (double[])x.Clone();
        Clamp(current, lower, upper);
        var f = new double[m];
        residuals(current, f);
        double cost = f.Sum(v => v * v);
        double lambda = 1e-3;
        double step = diffstep > 0 ? diffstep : 1e-6;
        int iterations = 0;
        int limit = maxits > 0 ? maxits : 1000;
        // ALGLIB's termination codes: 1 small change of the sum, 2 small step, 4 small gradient,
        // 5 iteration limit, 7 no step lowers the sum.
        counts.terminationtype = 5;
        var trial = new double[n];
        var ft = new double[m];
        while (iterations < limit)
        {
            iterations++;
            counts.iterations = iterations;
            counts.njac++;
            // Jacobian by forward differences, step relative to each coordinate.
            var jac = Matrix<double>.Build.Dense(m, n);
            for (int j = 0; j < n; j++)
            {
                double h = step * Math.Max(1.0, Math.Abs(current[j]));
                Array.Copy(current, trial, n);
                trial[j] += h;
                residuals(trial, ft);
                for (int i = 0; i < m; i++)
                    jac[i, j] = (ft[i] - f[i]) / h;
            }
            var fv = Vector<double>.Build.DenseOfArray(f);
            var jt = jac.Transpose();
            var g = jt * fv;
            if (g.InfinityNorm() <= epsg)
            {
                counts.terminationtype = 4;
                break;
            }
            var jtj = jt * jac;
            bool improved = false;
            double[] delta = null;
            while (lambda < 1e12)
            {
                var a = jtj.Clone();
                for (int j = 0; j < n; j++)
                    a[j, j] += lambda * Math.Max(jtj[j, j], 1e-12);
                delta = a.Solve(-g).ToArray();
                counts.ncholesky++;
                for (int j = 0; j < n; j++)
                    trial[j] = current[j] + delta[j];
                Clamp(trial, lower, upper);
                residuals(trial, ft);
                double trialCost = ft.Sum(v => v * v);
                if (!double.IsNaN(trialCost) && trialCost < cost)
                {
                    double change = cost - trialCost;
                    for (int j = 0; j < n; j++)
                        delta[j] = trial[j] - current[j];
                    Array.Copy(trial, current, n);
                    Array.Copy(ft, f, m);
                    cost = trialCost;
                    lambda = Math.Max(lambda / 10, 1e-12);
                    improved = true;
                    if (change <= epsf * Math.Max(1.0, cost))
                    {
                        counts.terminationtype = 1;
                        return current;
                    }
                    break;
                }
                lambda *= 10;
            }
            if (!improved)
            {
                counts.terminationtype = 7;
                break;
            }
            if (delta.All(d => Math.Abs(d) <= epsx))
            {
                counts.terminationtype = 2;
                break;
            }
        }
        return current;
    }

    /// <summary>
    /// What one search did, for the reports.
    /// </summary>
    internal class LMCounts
    {
        public int iterations;
        public int nfunc;
        public int njac;
        public int ncholesky;
        public int terminationtype;
    }

    static void Clamp(double[] x, double[] lower, double[] upper)
    {
        for (int j = 0; j < x.Length; j++)
        {
            if (lower != null && x[j] < lower[j]) x[j] = lower[j];
            if (upper != null && x[j] > upper[j]) x[j] = upper[j];
        }
    }

    public class lsfitstate
    {
        internal double[,] x;
        internal double[] y;
        internal double[] c;
        internal double diffstep;
        internal double epsf;
        internal double epsx;
        internal int maxits;
        internal LMCounts counts = new LMCounts();
    }

    public class lsfitreport
    {
        public int iterationscount;
        public double rmserror;
    }

    /// <summary>
    /// Fits f(c, x) to the points (x[i, ..], y[i]) from the start c; the Jacobian is taken by
    /// differences of size diffstep.
    /// </summary>
    public static void lsfitcreatef(double[,] x, double[] y, double[] c, double diffstep, out lsfitstate state)
    {
        state = new lsfitstate { x = x, y = y, c = (double[])c.Clone(), diffstep = diffstep };
    }

    public static void lsfitsetcond(lsfitstate state, double epsf, double epsx, int maxits)
    {
        state.epsf = epsf;
        state.epsx = epsx;
        state.maxits = maxits;
    }

    public static void lsfitfit(lsfitstate state, ndimensional_pfunc func, ndimensional_rep rep, object obj)
    {
        int points = state.y.Length;
        int dims = state.x.GetLength(1);
        var xi = new double[dims];
        Action<double[], double[]> residuals = (c, r) =>
        {
            for (int i = 0; i < points; i++)
            {
                for (int d = 0; d < dims; d++)
                    xi[d] = state.x[i, d];
                double value = 0;
                func(c, xi, ref value, obj);
                r[i] = value - state.y[i];
            }
        };
        state.c = LevenbergMarquardt(state.c, points, residuals, state.diffstep, 0, state.epsf, state.epsx,
            state.maxits, null, null, state.counts);
    }

    /// <summary>
    /// info is the termination code of the search (see LevenbergMarquardt).
    /// </summary>
    public static void lsfitresults(lsfitstate state, out int info, out double[] c, out lsfitreport rep)
    {
        info = state.counts.terminationtype;
        c = (double[])state.c.Clone();
        rep = new lsfitreport { iterationscount = state.counts.iterations };
    }

    public class minlmstate
    {
        internal int m;
        internal double[] x;
        internal double diffstep;
        internal double epsg;
        internal double epsf;
        internal double epsx;
        internal int maxits;
        internal double[] lower;
        internal double[] upper;
        internal LMCounts counts = new LMCounts();
    }

    public class minlmreport
    {
        public int iterationscount;
        public int terminationtype;
        public int nfunc;
        public int njac;
        public int ngrad;
        public int nhess;
        public int ncholesky;
    }

    /// <summary>
    /// Minimises the sum of squares of the m functions that fvec fills, from x, with a Jacobian
    /// by differences of size diffstep.
    /// </summary>
    public static void minlmcreatev(int m, double[] x, double diffstep, out minlmstate state)
    {
        state = new minlmstate { m = m, x = (double[])x.Clone(), diffstep = diffstep };
    }

    public static void minlmsetcond(minlmstate state, double epsg, double epsf, double epsx, int maxits)
    {
        state.epsg = epsg;
        state.epsf = epsf;
        state.epsx = epsx;
        state.maxits = maxits;
    }

    public static void minlmsetbc(minlmstate state, double[] bndl, double[] bndu)
    {
        state.lower = bndl;
        state.upper = bndu;
    }

    public static void minlmoptimize(minlmstate state, ndimensional_fvec fvec, ndimensional_rep rep, object obj)
    {
        state.x = LevenbergMarquardt(state.x, state.m, (x, fi) => fvec(x, fi, obj), state.diffstep,
            state.epsg, state.epsf, state.epsx, state.maxits, state.lower, state.upper, state.counts);
    }

    public static void minlmresults(minlmstate state, out double[] x, out minlmreport rep)
    {
        x = (double[])state.x.Clone();
        var c = state.counts;
        rep = new minlmreport
        {
            iterationscount = c.iterations,
            terminationtype = c.terminationtype,
            nfunc = c.nfunc,
            njac = c.njac,
            ncholesky = c.ncholesky
        };
    }

    #endregion

    #region Multilayer perceptron

    /// <summary>
    /// Feed-forward network: tanh hidden layers, linear outputs, as ALGLIB's mlpcreate0/1/2 build.
    /// Weights of layer l are stored row by row, each row ending with the bias.
    /// </summary>
    public class multilayerperceptron
    {
        internal int[] sizes;
        internal double[][] weights;

        internal multilayerperceptron(int[] layerSizes)
        {
            sizes = layerSizes;
            weights = new double[sizes.Length - 1][];
            var random = new Random(1);
            for (int l = 0; l < weights.Length; l++)
            {
                weights[l] = new double[sizes[l + 1] * (sizes[l] + 1)];
                double scale = 1.0 / Math.Sqrt(sizes[l] + 1);
                for (int i = 0; i < weights[l].Length; i++)
                    weights[l][i] = (random.NextDouble() * 2 - 1) * scale;
            }
        }

        internal int WeightCount
        {
            get { return weights.Sum(w => w.Length); }
        }

        /// <summary>
        /// Outputs of every layer for input x (layer 0 is x itself).
        /// </summary>
        internal double[][] Forward(double[] x)
        {
            var outputs = new double[sizes.Length][];
            outputs[0] = x;
            for (int l = 0; l < weights.Length; l++)
            {
                int nin = sizes[l], nout = sizes[l + 1];
                var o = new double[nout];
                for (int j = 0; j < nout; j++)
                {
                    int row = j * (nin + 1);
                    double sum = weights[l][row + nin];
                    for (int i = 0; i < nin; i++)
                        sum += weights[l][row + i] * outputs[l][i];
                    o[j] = l == weights.Length - 1 ? sum : Math.Tanh(sum);
                }
                outputs[l + 1] = o;
            }
            return outputs;
        }
    }

    public class mlptrainer
    {
        internal int nin;
        internal int nout;
        internal double[,] xy;
        internal int npoints;
        internal double decay = 1e-3;
        internal double wstep = 0.005;
        internal int maxits;
    }

    public class mlpreport
    {
        public double relclserror;
        public double avgce;
        public double rmserror;
        public double avgerror;
        public double avgrelerror;
        public int ngrad;
        public int nhess;
        public int ncholesky;
    }

    public static void mlpcreate0(int nin, int nout, out multilayerperceptron network)
    {
        network = new multilayerperceptron(new[] { nin, nout });
    }

    public static void mlpcreate1(int nin, int nhid, int nout, out multilayerperceptron network)
    {
        network = new multilayerperceptron(new[] { nin, nhid, nout });
    }

    public static void mlpcreate2(int nin, int nhid1, int nhid2, int nout, out multilayerperceptron network)
    {
        network = new multilayerperceptron(new[] { nin, nhid1, nhid2, nout });
    }

    /// <summary>
    /// Trainer for regression networks with nin inputs and nout outputs.
    /// </summary>
    public static void mlpcreatetrainer(int nin, int nout, out mlptrainer trainer)
    {
        trainer = new mlptrainer { nin = nin, nout = nout };
    }

    /// <summary>
    /// xy holds one sample a row: nin inputs, then nout outputs; the first npoints rows are used.
    /// </summary>
    public static void mlpsetdataset(mlptrainer trainer, double[,] xy, int npoints)
    {
        trainer.xy = xy;
        trainer.npoints = npoints;
    }

    public static void mlpsetdecay(mlptrainer trainer, double decay)
    {
        trainer.decay = decay;
    }

    /// <summary>
    /// Training stops when a step changes the weights by less than wstep, or after maxits
    /// iterations (0: no limit); both 0 gives ALGLIB's default wstep of 0.005.
    /// </summary>
    public static void mlpsetcond(mlptrainer trainer, double wstep, int maxits)
    {
        trainer.wstep = wstep == 0 && maxits == 0 ? 0.005 : wstep;
        trainer.maxits = maxits;
    }

    /// <summary>
    /// Trains the network with weight decay by BFGS from nrestarts random starts (at least one)
    /// and keeps the weights with the lowest error.
    /// </summary>
    public static void smp_mlptrainnetwork(mlptrainer trainer, multilayerperceptron network, int nrestarts, out mlpreport rep)
    {
        int count = network.WeightCount;
        var random = new Random(1);
        double[] best = null;
        double bestError = double.MaxValue;
        int gradients = 0;
        for (int r = 0; r < Math.Max(1, nrestarts); r++)
        {
            var start = Vector<double>.Build.Dense(count, i => r == 0 ? Flatten(network)[i] : (random.NextDouble() * 2 - 1) * 0.5);
            var objective = ObjectiveFunction.Gradient(w =>
            {
                gradients++;
                Vector<double> grad;
                double e = ErrorAndGradient(trainer, network, w.ToArray(), out grad);
                return (e, grad);
            });
            var minimizer = new BfgsMinimizer(1e-8, trainer.wstep, 1e-12, trainer.maxits > 0 ? trainer.maxits : 1000);
            Vector<double> found;
            try
            {
                found = minimizer.FindMinimum(objective, start).MinimizingPoint;
            }
            catch (Exception)
            {
                // Iteration limit or a failed line search: this start gives no result.
                found = start;
            }
            Vector<double> unused;
            double error = ErrorAndGradient(trainer, network, found.ToArray(), out unused);
            if (error < bestError)
            {
                bestError = error;
                best = found.ToArray();
            }
        }
        Unflatten(network, best);
        rep = new mlpreport { ngrad = gradients, rmserror = RmsError(trainer, network) };
    }

    static double[] Flatten(multilayerperceptron network)
    {
        return network.weights.SelectMany(w => w).ToArray();
    }

    static void Unflatten(multilayerperceptron network, double[] w)
    {
        int k = 0;
        foreach (var layer in network.weights)
        {
            Array.Copy(w, k, layer, 0, layer.Length);
            k += layer.Length;
        }
    }

    static double[] Input(mlptrainer trainer, int row)
    {
        var x = new double[trainer.nin];
        for (int i = 0; i < trainer.nin; i++)
            x[i] = trainer.xy[row, i];
        return x;
    }

    /// <summary>
    /// Half the summed squared error plus decay/2 times the squared weights, and its gradient by
    /// back-propagation.
    /// </summary>
    static double ErrorAndGradient(mlptrainer trainer, multilayerperceptron network, double[] w, out Vector<double> gradient)
    {
        Unflatten(network, w);
        int layers = network.weights.Length;
        var grads = network.weights.Select(l => new double[l.Length]).ToArray();
        double error = 0;
        for (int p = 0; p < trainer.npoints; p++)
        {
            var outputs = network.Forward(Input(trainer, p));
            var delta = new double[trainer.nout];
            for (int j = 0; j < trainer.nout; j++)
            {
                delta[j] = outputs[layers][j] - trainer.xy[p, trainer.nin + j];
                error += 0.5 * delta[j] * delta[j];
            }
            for (int l = layers - 1; l >= 0; l--)
            {
                int nin = network.sizes[l], nout = network.sizes[l + 1];
                var below = new double[nin];
                for (int j = 0; j < nout; j++)
                {
                    int row = j * (nin + 1);
                    for (int i = 0; i < nin; i++)
                    {
                        grads[l][row + i] += delta[j] * outputs[l][i];
                        below[i] += delta[j] * network.weights[l][row + i];
                    }
                    grads[l][row + nin] += delta[j];
                }
                if (l > 0)
                {
                    // Through the tanh of the layer below: d tanh = 1 - tanh^2.
                    for (int i = 0; i < nin; i++)
                        below[i] *= 1 - outputs[l][i] * outputs[l][i];
                }
                delta = below;
            }
        }
        var flat = grads.SelectMany(g => g).ToArray();
        for (int i = 0; i < w.Length; i++)
        {
            error += 0.5 * trainer.decay * w[i] * w[i];
            flat[i] += trainer.decay * w[i];
        }
        gradient = Vector<double>.Build.DenseOfArray(flat);
        return error;
    }

    static double RmsError(mlptrainer trainer, multilayerperceptron network)
    {
        double sum = 0;
        for (int p = 0; p < trainer.npoints; p++)
        {
            var y = network.Forward(Input(trainer, p))[network.sizes.Length - 1];
            for (int j = 0; j < trainer.nout; j++)
            {
                double d = y[j] - trainer.xy[p, trainer.nin + j];
                sum += d * d;
            }
        }
        return trainer.npoints == 0 ? 0 : Math.Sqrt(sum / (trainer.npoints * trainer.nout));
    }

    /// <summary>
    /// Outputs y of the network for input x.
    /// </summary>
    public static void mlpprocessi(multilayerperceptron network, double[] x, out double[] y)
    {
        y = (double[])network.Forward(x)[network.sizes.Length - 1].Clone();
    }

    /// <summary>
    /// Text form of the network: the layer sizes, then every weight, separated by spaces.
    /// </summary>
    public static void mlpserialize(multilayerperceptron network, out string s)
    {
        var sb = new StringBuilder();
        sb.Append(network.sizes.Length);
        foreach (int size in network.sizes)
            sb.Append(' ').Append(size.ToString(CultureInfo.InvariantCulture));
        foreach (double w in Flatten(network))
            sb.Append(' ').Append(w.ToString("R", CultureInfo.InvariantCulture));
        s = sb.ToString();
    }

    public static void mlpunserialize(string s, out multilayerperceptron network)
    {
        var parts = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int layers = int.Parse(parts[0], CultureInfo.InvariantCulture);
        var sizes = new int[layers];
        for (int i = 0; i < layers; i++)
            sizes[i] = int.Parse(parts[1 + i], CultureInfo.InvariantCulture);
        network = new multilayerperceptron(sizes);
        var w = parts.Skip(1 + layers).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
        Unflatten(network, w);
    }

    #endregion
}
