using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    public class GLMFunctions
    {

        /// <summary>
        /// Returns a list of t-stats for a single slice
        /// </summary>
        private static List<double> processSingleSlice(double[,] X, List<double[,]> Y2, int k, double[,] contrasts, double dof)
        {
            List<double> t_vals = new List<double>(k);
            double t;
            int N = X.GetLength(0);
            int r = X.GetLength(1);
            double[,] V = new double[N, N];
            double[,] R = new double[N, N];
            double[,] W = new double[N, N];
            OneTimeCalculations(X, N, r, out R, out V, out W);
            for (int i = 0; i < k; i++)
            {
                t = singleVoxelGLM(X, Y2[i], contrasts, R, V, W, dof);
                t_vals.Add(t);
            }
            Console.WriteLine("Single slice t-Statistics calculated.");

            return t_vals;
        }



        /// <summary>
        /// Calculates the t-stat for a single voxel
        /// </summary>
        public static double singleVoxelGLM(double[,] X, double[,] Y, double[,] contrasts, double[,] V, double[,] R, double[,] W, double dof)
        {
            int N = X.GetLength(0);
            int r = X.GetLength(1);

            double[] errors = new double[N];
            double t;

            t = TTest(CalculateBeta(X, Y, W), contrasts, X, Y, V, R, dof, N, r);
            return t;
        }



        /// <summary>
        /// Computes the matrices shared by all voxels: the autocorrelation matrix V, the residual forming matrix R and the whitening matrix W
        /// </summary>
        public static void OneTimeCalculations(double[,] X, int N, int r, out double[,] V, out double[,] R, out double[,] W)
        {
            // V and W are the identity, which assumes white noise. Whitening with W is then a
            // no-op, and only R depends on X.
            V = (double[,])WMatrix.Identity(N);
            R = CreateR(N, X, r);
            W = (double[,])WMatrix.Identity(N);
        }



        /// <summary>
        /// Calculates the estimated values
        /// </summary>
        public static double[] ComputeEstimatedValues(double[,] X, double[,] B, double[] e, int N, int r)
        {
            double[,] result = (double[,])(new WMatrix(X) * (WMatrix)B);
            double[] yHat = new double[N];
            for (int i = 0; i < N; i++)
            {
                // The supplied errors are added to the fitted values X*B.
                yHat[i] = result[i, 0] + e[i];
            }

            return yHat;
        }



        /// <summary>
        /// Computes the ratio of the data to its deviation from the estimated values
        /// </summary>
        private static double[] compareY(double[,] Y, double[,] X, double[,] B, double[] e, int N, int r)
        {
            double[,] result = new double[N, 1];
            double[] yHat = new double[N];
            double[] ySub = new double[N];
            double[] yRelRes = new double[N];
            alglib.rmatrixgemm(N, 1, r, 1, X, 0, 0, 0, B, 0, 0, 0, 0, ref result, 0, 0);
            for (int i = 0; i < N; i++)
            {
                yHat[i] = result[i, 0] + e[i];
            }
            for (int i = 0; i < N; i++)
            {
                ySub[i] = Y[i,0] - yHat[i];
                // Where Y equals the fitted value, this divides by zero and gives infinity or NaN.
                yRelRes[i] = Y[i, 0] / ySub[i];
            }
            
            return yRelRes;
        }



        /// <summary>
        /// Creates the design matrix from the tasks, each convolved with the HRF. 
        /// </summary>
        public static void CreateDesignMatrix(double TR, double[] p, int N, double[,] tasks, out double[,] X)
        {

            int r = tasks.GetLength(1);
            double[][] convolvedJaggedTasks = new double[r][];
            double[][] unconvolvedTasks = ConvertToJagged(tasks); //Tasks are stored as columns in the normal array
            for (int i = 0; i < r; i++)
            {
                convolvedJaggedTasks[i] = CreateConvolvedTaskColumn(N, TR, unconvolvedTasks[i], p);
            }

            // ConvertToNormal gives an N x r matrix with one convolved task per column.
            X = ConvertToNormal(convolvedJaggedTasks);
            for (int i = 0; i < N; i++)
            {
                // Column 1 is overwritten with a constant intercept, replacing whatever convolved
                // task was there. The tasks matrix therefore needs at least two columns.
                X[i, 1] = 1;

            }
        }




        /// <summary>
        /// Runs a test of the design matrix without having to launch the DICOM reader
        /// </summary>
        private static void testDesignMatrix(double TR, double[] p, int N, int K)
        {
            //Create the two tasks
            double[] taskOne = new double[N];
            double[] taskTwo = new double[N];
            double[] convA = new double[N];
            double[] convB = new double[N];
            double[,] X = new double[N, 1];
            for (int i = 0; i < N; i++)
            {
                // Test pattern: task one at scans 0, 100, 200…, and task two at 25 and 75 of each
                // 100.
                if (i % 100 == 0)
                {
                    taskOne[i] = 1;
                }
                if (i % 100 == 25 || i % 100 == 75)
                {
                    taskTwo[i] = 1;
                }
            }
            convA = CreateConvolvedTaskColumn(N, TR, taskOne, p);
            convB = CreateConvolvedTaskColumn(N, TR, taskTwo, p);

            //Convert to normal
            for (int i = 0; i < N; i++)
            {
                X[i, 0] = convA[i];
            }

            X = concatenateColumn(X, convB, "convB");
            Console.WriteLine("Added Task Columns.");
            X = concatenateMatrix(X, GenerateDctMatrix1D(N, K), "Discrete Cosine Transform");
            Console.WriteLine("Added DCT Matrix.");


            Console.WriteLine("Design Matrix Created.");

        }


        /// <summary>
        /// Takes an unconvolved task waveform (as a function of t) and convolves it with the HRF function
        /// </summary>
        private static double[] CreateConvolvedTaskColumn(int N, double TR, double[] task, double[] p)
        {
            int i, j, k;
            // Each scan is split into 16 sub-samples. HRF uses the same value, so both must change
            // together.
            int res = 16;
            // For example, N = 100 gives 1600 sub-samples.
            int reshape = N * res;
            double[] hrf = HRF(TR, p);

            double[] task2 = new double[reshape];
            double[] buffer1 = new double[reshape];
            double[] buffer = new double[N];

            //Vectorize the task coefficents (0, 1) to represent task/no task
            for (j = 0; j < N; j++)
            {
                for (k = 0; k < res; k ++)
                {
                    task2[(j*res) + k] = task[j];
                }
                
            }



            //Convolve 
            for (j = 0; j < reshape; j++)
            {
                // Only an exact value of 1 starts an HRF. Any other amplitude is treated as no
                // task.
                if (task2[j] == 1)
                {
                    // The response is cut off at the end of the run instead of wrapping round.
                    for (i = 0; i < hrf.Length && j + i < reshape; i++)
                    {
                        buffer1[j + i] += hrf[i];
                    }

                }

            }
            //Sample to get back to number of volumes (vtcLength)
            for (j = 0; j < N; j++)
            {
                // Keeps the first sub-sample of each scan to return to N values.
                buffer[j] = buffer1[j * res];

            }


            return buffer;
        }



        /// <summary>
        /// Returns the HRF sampled once per TR and normalised to a sum of one.  
        /// </summary>
        public static double[] HRF(double TR, double[] p)
        {
            int i, j;
            double dt;
            int res = 16; 


            dt = TR / res;
            // Example: TR = 2 s and p[6] = 32 s give dt = 0.125 s and 256 samples.
            i = (int)(p[6] / dt); // hrf length in units of dt (samples).  hrf length is in seconds and dt has seconds as units


            //Allocate size
            double[] buffer = new double[i];
            double[] prePDF1 = new double[i];
            double[] prePDF2 = new double[i];
            double[] prePDF3 = new double[i];
            double[] prePDF4 = new double[i];

            for (j = 0; j < i; j++)
            {
                // Shifts time by the onset p[5]. Samples before the onset are negative, and their
                // log gives NaN, which PdfGamma2 turns into 0.
                prePDF4[j] = j - (p[5] / dt);
            }


            // The first gamma is the peak, with shape p[0]/p[2] and rate dt/p[2]. The second is
            // the undershoot, later divided by p[4] and subtracted.
            prePDF1 = PdfGamma2(prePDF4, p[0] / p[2], dt / p[2]);
            prePDF2 = PdfGamma2(prePDF4, p[1] / p[3], dt / p[3]);


            for (j = 0; j < i; j++)
            {
                buffer[j] = prePDF1[j] - prePDF2[j] / p[4];

            }

            // Keeps one value per TR by taking every 16th sample. Example: p[6] = 32, TR = 2 give
            // l = 16 and indices 0..240 of the 256 samples.
            int l = (int)(p[6] / TR);

            prePDF3 = new double[l];
            for (j = 0; j < l; j++)
            {

                prePDF3[j] = buffer[j * (int)res];

            }

            double integral = 0f;
            for (j = 0; j < l; j++)
            {
                integral += prePDF3[j];
            }

            for (j = 0; j < l; j++)
            {
                // Normalises to unit sum so that task amplitude is not scaled by the HRF. A zero
                // sum would make every value NaN or infinity.
                prePDF3[j] = prePDF3[j] / integral;

            }

            return prePDF3;
        }



        /// <summary>
        /// Calculates the PDF for time series modeling
        /// </summary>
        private static double PdfGamma(double x, double h, double l)
        {

            double p = 0f;
            if (h <= 0 || l <= 0)
            {
                Console.WriteLine("pdfGamma ---------- Invalid arguments.  h={0} and l={1}", h, l);
                return p;
                
                
            }

            // Evaluates the gamma density in log form so that large powers and LnGamma do not
            // overflow before the exp.
            p = (Math.Exp((h - 1) * Math.Log(x) + h * Math.Log(l) - l * x - LnGamma(h)));

            return p;
        }



        /// <summary>
        /// Calculates the PDF for time series modeling
        /// </summary>
        private static double[] PdfGamma2(double[] x, double h, double l)
        {
            int N = x.Length;
            double[] p = new double[N];
            if (h <= 0 || l <= 0)
            {
                Console.WriteLine("pdfGamma ---------- Invalid arguments.  h={0} and l={1}", h, l);
            }
            // Computed even when the arguments are invalid; the loop then produces NaN values that
            // are set to 0.
            double lnGam = LnGamma(h);

            for (int i = 0; i < N; i++)
            {
                //LnGamma pulled out of loop to save time since it's the same for all i.
                p[i] = (Math.Exp((h - 1) * Math.Log(x[i]) + h * Math.Log(l) - l * x[i] - lnGam));
                // Negative x gives NaN from Math.Log. Zeroing it makes the curve 0 before the
                // onset.
                if (Double.IsNaN(p[i]))
                {
                    p[i] = 0;
                }
                
            }

            return p;
        }



        /// <summary>
        /// Calculates the Log of the gamma function
        /// </summary>
        private static double LnGamma(double xx)
        {
            int j;
            double x, tmp, ser;
            double[] cof = new double[6];
                cof[0] = 76.18009172947146;
                cof[1] = -86.50532032941678;
                cof[2] = 24.01409824083091;
                cof[3] = -1.231739572450155;
                cof[4] = 0.001208650973866179;
                cof[5] = -5.395239384953e-06;



            x = tmp = xx;

            // Lanczos-style series for ln Γ(xx). It is only meaningful for xx > 0.
            tmp = xx + 5.5 - (xx + 0.5) * Math.Log(xx + 5.5);
            ser = 1.000000000190015;
            for (j = 0; j <= 5; j++)
            {
                ser += cof[j] / (++x);
            }
            return Math.Log(2.5066282746310007 * ser / xx) - tmp;
        }



        /// <summary>
        /// Convolves a timeseries with the HRF function
        /// </summary>
        private static double[] convolve1D(double[] taskArray, double[] hrf)
        {
            int i, j, k;
            int m = hrf.Length;
            int N = taskArray.Length;
            double[] ans = new double[N];

            // Positions with a full window of m past samples.
            for (i = m - 1; i < N; i++)
            {
                ans[i] = 0;
                j = i;
                for (k = 0; k < m; k++)
                {
                    ans[i] += taskArray[j] * hrf[k];
                    j--;
                }
            }

            // The first m-1 positions use only the samples that exist. N must be at least m-1, or
            // ans is indexed out of range.
            for (i = 0; i < m - 1; i++)
            {
                ans[i] = 0;
                j = i;
                k = 0;
                while (j >= 0)
                {
                    ans[i] += taskArray[j] * hrf[k];
                    j--;
                    k++;

                }

            }
            return ans;
        }



        /// <summary>
        /// Generates a DCT Matrix based on the discrete cosine transform formula, without the constant column
        /// </summary>
        public static double[,] GenerateDctMatrix1D(int N, int K)
        {
            int i, j;

            double[,] DCT1 = new double[N, K];
            // The sqrt(2/N) and 1/sqrt(N) scalings make the columns orthonormal, as ApplyFilter
            // requires.
            double c = Math.Sqrt(2.0 / N);
            double temp;
            double constant = 1 / Math.Sqrt(N);
            for (i = 0; i < N; i++)
            {
                DCT1[i, 0] = constant;
            }

            for (i = 0; i < N; i++)
            {
                for (j = 1; j < K; j++)
                {
                    temp = (Math.PI) * (2 * i + 1) * j / (2 * N);
                    DCT1[i, j] = c * Math.Cos(temp);
                }

            }

            // The constant column is dropped because the design matrix already carries an
            // intercept. K = 1 gives an N x 0 matrix. Example: N = 100, K = 3 keeps the j = 1 and
            // j = 2 cosines.
            double[,] DCT2 = new double[N, K-1];
            for (i = 0; i < N; i++)
            {
                for (j = 1; j < K; j++)
                {
                    DCT2[i, j - 1] = DCT1[i, j];
                }
            }

            return DCT2;
        }

        private static double[,] IterateV(int N)
        {
            double[] lambda = new double[2] { 1, 0 };
            double[,] Q1 = (double[,])WMatrix.Identity(N);
            double[,] Q2 = new double[N, N];
            double[,] V;
            CreateQ(N, out Q2);
            double[,] res = new double[N, N];


            int iterCount = 32;
            double V_Rank = 0;
            double V_Trace = 1;

            // Steps up to 32 times, moving weight 1/32 from Q1 to Q2 each time, until V's rank
            // equals its truncated trace. Otherwise it falls back to equal weights.
            for (int i = 0; i < iterCount; i++)
            {
                V = CalculateV(N, Q1, Q2, lambda); 
                V_Rank = V.Rank; 
                V_Trace = CalculateTrace(V);
                if ((int)V_Rank == (int)V_Trace)
                {
                    return CalculateV(N, Q1, Q2, lambda);
                }
                else
                {
                    lambda[0] -= 1 / (double)iterCount;
                    lambda[1] += 1 / (double)iterCount;
                }

            }
            lambda[0] = 0.5;
            lambda[1] = 0.5;
            return CalculateV(N, Q1, Q2, lambda);
        }

        /// <summary>
        /// Calculates the auto-correlation matrix
        /// </summary>
        private static double[,] CalculateV(int N, double[,] Q1, double[,] Q2, double[] lambda)
        {
            int i, j;
            double[,] V0 = new double[N, N];

            for (i = 0; i < N; i++)
            {
                for (j = 0; j < N; j++)
                {
                    // Scales Q1 and Q2 in place, so every call's lambda stays in the caller's
                    // matrices and compounds across calls.
                    Q1[i, j] *= lambda[0];
                    Q2[i, j] *= lambda[1];
                    V0[i, j] = Q1[i, j] + Q2[i, j];

                }
            }
            return V0;
        }

        private static void CreateQ(int N, out double[,] Q2)
        {
            Q2 = new double[N, N];
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    if (i != j)
                    {
                        // Off-diagonal correlation decays as exp(-|i-j|); for example, neighbours
                        // get 0.368 and a lag of 2 gets 0.135. The diagonal stays 0 and comes from
                        // Q1.
                        Q2[i, j] = Math.Exp(-Math.Abs((double)i - (double)j));
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the variance.
        /// </summary>
        private static double CalculateVariance(int N, double[,] R, double[,] V, double[,] Y)
        {
            double sigmaHatSquared;
            WMatrix Y_T = new WMatrix(Y);
            WMatrix R_WMtx = new WMatrix(R);
            WMatrix var_numerator = ~Y_T * R_WMtx * Y_T;
            sigmaHatSquared = CalculateTrace(WMatrix.Multiply(R, V, 1, false, false));
            // Variance estimate y'Ry / trace(RV).
            return var_numerator[0, 0] / sigmaHatSquared;
        }



        /// <summary>
        /// Creates a multiplier matrix used in calculating parameters like the variance
        /// R = I - X(X^(T)X)^(-1)X^(T)
        /// </summary>
        private static double[,] CreateR(int N, double[,] X, int r)
        {
            //Compute R=I1-X*inv(X'*X)*X'
            //Rather than using custom array functions here, I'm going to use my custom class because multiplication is valid for WMatrix Type.

            WMatrix X_Mtx = new WMatrix(X);
            WMatrix X_T = new WMatrix((double[,])~X_Mtx);

            // The operator ! inverts X'X. X needs full column rank.
            WMatrix innerRight = ! ((WMatrix)X_T * X_Mtx);// Inverse of (X-Transposed * X)
            WMatrix right = X_Mtx * innerRight * X_T;
            // X * inv(X' * X) * X'


            return (double[,])(WMatrix.Identity(N) - right);
        }


        /// <summary>
        /// Calculates the standard deviation
        /// </summary>
        private static double CalculateStdDev(double variance)
        {
            return Math.Sqrt(variance);
        }




        /// <summary>
        /// calculates the residual variance for t-testing
        /// </summary>
        private static double CalculateResidualVariance(double DOF, double[,] y, double[,] X, double[,] B, int N, int r)
        {
            WMatrix y_M = new WMatrix(X) * (WMatrix)B;

            WMatrix e = new WMatrix(y) - y_M;
            // Residual sum of squares e'e divided by the supplied degrees of freedom.
            return (~e * e)[0,0] / DOF;
        }




        /// <summary>
        /// Estimate the time series covariance 
        ///    Cov = Var*V;
        /// </summary>
        private static double[,] calculateCov(int N, double variance, double[,] V)
        {
            double[,] result = new double[N, N];
            for (int i = 0; i < N; i++)
            {
                for (int j = 0; j < N; j++)
                {
                    result[i, j] = variance * V[i, j];
                }
            }
            return result;
        }



        /// <summary>
        /// Creates the whitening matrix W
        /// </summary>
        private static double[,] CreateW(double[,] V)
        {
            int N = V.GetLength(0);

            double[,] sqrtW = new double[N, N];
            double[,] invV = new double[N, N];

            // Whitening matrix (V+)^(1/2), taken through the pseudo-inverse so that a singular V
            // is still accepted.
            return SquareRootMtx(Pseudoinverse(V));

            
        }



        /// <summary>
        /// Calculates the parameter estimates
        /// </summary>
        public static double[,] CalculateBeta(double[,] Y, double[,] W, double[,] X_scaled)
        {
            WMatrix W_hat = new WMatrix(W);
            WMatrix y_hat = new WMatrix(Y);
            WMatrix bTemp = W_hat * y_hat;
            WMatrix X_M = (WMatrix)X_scaled;
            WMatrix Betas = (WMatrix)X_M * (WMatrix)bTemp;

            return (double[,])Betas;
           

        }



        /// <summary>
        /// Whitens the data so that it can be used in OLS regression.
        /// </summary>
        private static double[,] WhitenData(double[,] W, double[,] data)
        {
            return (WMatrix.Multiply(W, data, 1, false, false));
        }



        /// <summary>
        /// Conducts a t-test on the contrast of the parameter estimates
        /// </summary>
        public static double TTest(double[,] B, double[,] c, double[,] X, double[,] Y,
            double[,] V, double[,] R, double dof, int N, int r)
        {
            double[,] variance = new double[1, 1];
            double[,] t = new double[1, 1];

            WMatrix contrast = new WMatrix(c);
            double contrastBeta = ((double[,])(contrast * ((WMatrix)B)))[0,0];

            double sigmaHatSquared = CalculateResidualVariance(dof, Y, X, B, N, r);

            WMatrix X_M = new WMatrix(X);
            WMatrix X_P = (WMatrix)((~X_M * X_M));
            // c (X'X)^-1 c' with c as a 1 x r row. This gives the variance factor of the contrast.
            WMatrix s1 = contrast * ! (X_P) * ~contrast;

            double denomSquared = sigmaHatSquared * ((double[,])s1)[0, 0];

            double denom = Math.Sqrt(denomSquared);
            double t_val = 0;
            // A zero denominator yields t = 0 rather than infinity or NaN.
            if (denom != 0)
            {
                t_val = contrastBeta / denom;
            }
            return t_val;
        }



        /// <summary>
        /// F-test placeholder; always returns 0.
        /// </summary>
        private static double fTest()
        {
            return 0;
        }



        /// <summary>
        /// Computes the degrees of freedom
        /// </summary>
        public static double CalculateDOF(double[,] R, double[,] V, int N)
        {
            //RV = R*V;
            //DOF = trace(RV)^2/trace(RV*RV);
            double[,] RV = WMatrix.Multiply(R, V, 1, false, false);
            double trace = CalculateTrace(WMatrix.Multiply(RV, RV, 1, false, false));
            return Math.Pow(CalculateTrace(RV), 2) / trace;
        }




        /// <summary>
        /// Creates an x by x identity matrix
        /// </summary>
        private static int[,] CreateIdentityMatrix(int x)
        {
            int[,] a = new int[x, x];
            {
                for (int i = 0; i < x; i++)
                {
                    a[i, i] = 1;
                }
                return a;
            }
        }




        /// <summary>
        /// Creates a guassian 1-D Kernel;
        /// </summary>
        private static double[] createGaussian1DKernel(double sigma, int size)
        {
            double sig_square = sigma * sigma;
            double pi_term = 1.0 / (Math.Sqrt(2 * Math.PI) * sigma);
            double[] buffer = new double[size];

            for (int i = 0; i < size; i++)
            {
                // Integer division centres the kernel. Example: size 5 gives offsets -2..2.
                double temp = (i - size / 2);
                buffer[i] = Math.Exp(-temp * temp / (2 * sig_square)) * pi_term;
            }

            return buffer;
        }




        /// <summary>
        /// Concatenates a column to an array (represented as a double[,])
        /// </summary>
        private static double[,] concatenateColumn(double[,] X, double[] newColumn, string name)
        {
            int i, j;
            int rows = X.GetLength(0);
            int oldColumns = X.GetLength(1);
            int newColumns = oldColumns + 1;
            double[,] X2 = new double[rows, newColumns];
            for (i = 0; i < rows; i++)
            {
                for (j = 0; j < oldColumns; j++)
                {
                    X2[i, j] = X[i, j];
                }
            }

            for (i = 0; i < rows; i++)
            {
                X2[i, oldColumns] = newColumn[i];
            }



            return X2;


        }




        /// <summary>
        /// Concatenates the columns of a matrix to an array (represented as a double[,])
        /// </summary>
        private static double[,] concatenateMatrix(double[,] X, double[,] newColumn, string name)
        {
            int i, j;

            int oldColumns = X.GetLength(1);
            int newColumnCount = newColumn.GetLength(1);
            int totalColumns = oldColumns + newColumnCount;
            int rows = X.GetLength(0);
            double[,] X2 = new double[rows, totalColumns];
            for (i = 0; i < rows; i++)
            {
                for (j = 0; j < oldColumns; j++)
                {
                    X2[i, j] = X[i, j];
                }
            }

            for (i = 0; i < rows; i++)
            {
                for (j = oldColumns; j < totalColumns; j++)
                {
                    X2[i, j] = newColumn[i, j - oldColumns];
                }
            }



            return X2;
        }



        /// <summary>
        /// Calculates the pseudoinverse; Uses the SVD and the Moore-Penrose Method 
        /// </summary>
        /// <param name="input_matrix">The input matrix (dimension M by N)</param>
        /// <returns>Returns the pseudo-inverse of the input matrix</returns>
        private static double[,] Pseudoinverse(double[,] input_matrix)
        {
            int inputM = input_matrix.GetLength(0); // Row Count
            int inputN = input_matrix.GetLength(1); // Column Count
            double[] ComputedArray = new double[inputN];
            double[,] VT = new double[inputM, inputM];
            double[,] UT = new double[inputN, inputN];
            double[,] SigmaMatrix = new double[inputM, inputN];


            double[,] sigmaInvertResult = new double[inputN, inputM];
            double[,] tmpMatrix2 = new double[inputN, inputM];
            alglib.svd.rmatrixsvd(input_matrix, inputM, inputN, 2, 2, 2, ref ComputedArray, ref VT, ref UT);
            
            double firstSigValue = ComputedArray[0];

            double maxEigenValueDimension = 0;
            if (inputM > inputN) { maxEigenValueDimension = inputM; }
            else { maxEigenValueDimension = inputN; }
            

            // The threshold is relative to the largest sigma value
            double precision;

            precision = Math.Pow(11.100000000000001, -16);
            // Singular values at or below this level, relative to the largest one and the larger
            // dimension, are treated as zero, and their reciprocals are set to 0.
            double threshold = firstSigValue * maxEigenValueDimension * precision;
           
            for (int m = 0; m < inputM; m++)
            {
                for (int n = 0; n < inputN; n++)
                {
                    if (n == m)
                    {
                        if (Math.Abs(ComputedArray[n]) > threshold)
                        {
                            SigmaMatrix[m, n] = 1 / ComputedArray[n];
                            
                        }
                        else 
                        {

                            SigmaMatrix[m, n] = 0;
                        };
        
                    }
                    else
                    {                   
                        SigmaMatrix[m, n] = 0;

                    }

                }
            }
            
            WMatrix U = new WMatrix((double[,])UT);
            WMatrix SigmaInvert = new WMatrix((double[,])SigmaMatrix);
            WMatrix V = new WMatrix((double[,])VT);
            // UT and VT hold ALGLIB's right and left factors respectively. The product therefore
            // forms V Σ+ U'. Σ+ is stored M x N, so it is transposed here to N x M.
            WMatrix result = ~U * ~SigmaInvert * ~V;

            return (double[,])result;

        }



        /// <summary>
        /// Calculates the trace;  Uses a double because this will be used in multiplications
        /// </summary>
        private static double CalculateTrace(double[,] input_matrix)
        {
            double trace = 0;
            int inputM = input_matrix.GetLength(0); // Row Count
            int inputN = input_matrix.GetLength(1); // Column Count

            // A non-square input returns 0 instead of throwing. Any caller dividing by the trace
            // then gets infinity or NaN.
            if (inputM != inputN) { return 0; }
            else
            {
                for (int i = 0; i < inputM; i++)
                {

                    trace += input_matrix[i, i];
                }



                return trace;

            }
        }


        /// <summary>
        /// Calculates the square root of a matrix
        /// </summary>
        private static double[,] SquareRootMtx(double[,] inMtx)
        {
            /* The algorithm here uses the eigen decomposition of the matrix D = V L V^(-1).
             * The square root of the matrix is therefore D^(1/2) = V (sqrt(L)) V^(-1) 
             */
            
            int dimension = inMtx.GetLength(0);
            double[] p = new double[dimension];
            double[] p_error = new double[dimension];
            double[,] V = new double[dimension, dimension];
            double[,] V_transpose = new double[dimension, dimension];
            double[,] lambda = new double[dimension, dimension];
            double[,] lambdaSqrt = new double[dimension, dimension];
            double[,] result = new double[dimension, dimension];
            // The square root uses the right eigenvectors. A negative eigenvalue gives NaN on the
            // diagonal.
            alglib.rmatrixevd(inMtx, dimension, 1, out p, out p_error, out V, out V_transpose);
            for (int i = 0; i < dimension; i++)
            {
                lambdaSqrt[i, i] = Math.Sqrt(p[i]); //Calculate the sqrt of each diagonal entry (only diagonal entries in matrix)
            }
            WMatrix VSqrt = new WMatrix(V_transpose);
                    

            return (double[,])(VSqrt * (WMatrix)lambdaSqrt * !VSqrt); //Returns the matrix square root
        }






        /// <summary>
        /// Helper function to transpose a matrix
        /// </summary>
        private static double[,] transpose2D(double[,] array)
        {
            int xFrames = array.GetLength(0);
            int yFrames = array.GetLength(1);
            double[,] tArray = new double[yFrames, xFrames];
            for (int i = 0; i < xFrames; i++)
                for (int j = 0; j < yFrames; j++)
                    tArray[j, i] = array[i, j];
            return tArray;
        }




        /// <summary>
        /// Helper function to flatten an image into a column
        /// i.e. IMAGE = [ [1,2], [3,4] ]
        /// FLATTENED = [1 , 2, 3, 4]
        /// </summary>
        private static double[] flattenImage(double[,] image)
        {
            int i, j;
            int height = image.GetLength(0);
            int width = image.GetLength(1);
            double[] tArray = new double[height * width];
            for (i = 0; i < height; i++)
            {
                for (j = 0; j < width; j++)
                {
                    tArray[(i * width) + j] = image[i, j];
                }
            }

            return tArray;
        }



        /// <summary>
        /// Converts a jagged array to a normal 2-D array
        /// </summary>
        private static double[,] ConvertToNormal(double[][] inputArray)
        {
            // Needs at least one inner array. All inner arrays must be as long as the first; the
            // result has that many rows.
            int width = inputArray[0].Length;
            int height = inputArray.Length;

            double[,] result = new double[width, height];

            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    result[i, j] = inputArray[j][i];
                }
            }
            return result;
        }



        /// <summary>
        /// Converts a normal 2-D array to a jagged array
        /// </summary>
        private static double[][] ConvertToJagged(double[,] inputArray)
        {
            int width = inputArray.GetLength(0);
            int height = inputArray.GetLength(1);

            double[][] result = new double[height][];
            for (int col = 0; col < height; col++)
            {
                result[col] = new double[width];
                for (int row = 0; row < width; row++)
                {
                    result[col][row] = inputArray[row, col];
                }
            }
            return result;
        }


        /// <summary>
        /// Converts a 1-D Matrix to a List of doubles
        /// </summary>
        private static List<double> convertToList(double[] matrix)
        {
            List<double> result = new List<double>(matrix.GetLength(0));
            for (int i = 0; i < matrix.GetLength(0); i++)
            {
                result.Add(matrix[i]);
            }
            return result;
        }


        /// <summary>
        /// Converts a list to an array
        /// </summary>
        private static double[] convertToArray(List<double> list)
        {
            double[] result = new double[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result[i] = list[i];
            }
            return result;
        }




        /// <summary>
        /// Creates a list of dummy voxel time series
        /// </summary>
        private static List<double[,]> dummyY(int N, int k)
        {
            int i, j;
            double[,] y1_up = new double[N, 1];
            double[,] y1_down = new double[N, 1];
            double[,] y2_up = new double[N, 1];
            double[,] y2_down = new double[N, 1];
            List<double[,]> temp = new List<double[,]>(k);
            for (i = 0; i < N; i++)
            {
                y1_up[i, 0] = (double)i / (double)N;
                y1_down[i, 0] = ((double)N - ((double)i / (double)2)) / ((double)N);
                y2_up[i, 0] = ((double)i / (double)2) / ((double)N);
                y2_down[i, 0] = ((double)N - (double)i) / (double)N;
            }

            for (i = 0; i < k; i++)
            {
                // Residues 2 and 4 both fall to y2_down, so for k ≥ 5 it appears twice as often as
                // the others.
                if (i % 5 == 0)
                {
                    temp.Add(y1_up);
                }
                else if (i % 5 == 1)
                {
                    temp.Add(y1_down);
                }
                else if (i % 5 == 3)
                {
                    temp.Add(y2_up);
                }
                else
                {
                    temp.Add(y2_down);
                }
            }
            Console.WriteLine("\t Using dummy Y.");
            return temp;
        }



        /// <summary>
        /// Creates an N x 2 array of two dummy tasks.  The first is active every 10th scan, the second at scans 1 and 4 of every 10.
        /// </summary>
        private static double[,] dummyTasks(int N)
        {
            int i;

            double[,] task1 = new double[N, 1];
            double[] task2 = new double[N];
            for (i = 0; i < N; i++)
            {
                if (i % 10 == 0)
                {
                    task1[i, 0] = 1;
                }
                if (i % 10 == 1 || i % 10 == 4)
                {
                    task2[i] = 1;
                }
            }
            double[,] tests = concatenateColumn(task1, task2, "test");
            Console.WriteLine("\t Using dummy tasks.");
            return tests;
        }



        /// <summary>
        /// Creates a quick contrast matrix for debug purposes.
        /// </summary>
        public static double[,] dummyC(int r)
        {
            double[,] c1 = new double[1, r];
            // Puts a weight of 1 on regressor 1, so r must be at least 2.
            c1[0, 1] = 1;
            Console.WriteLine("\t Using dummy contrasts.");
            return c1;

        }




        /// <summary>
        /// Calculates the smoothness-corrected threshold for a t-stat image cluster
        /// </summary>
        private static double CalculateCorrectedThreshold(double a, int dof, double[] R, int n = 1)
        {
            // Starts Newton's method from the uncorrected threshold at alpha (a / max R)^(1/n).
            // The slope is a forward difference with step 1e-6.
            double z = CalculateUncorrectedThreshold(Math.Pow(a/R.Max(), 1.0/n), dof);
            double tolerance = 1e-6;
            double step = 1e-6;
            double derror = 1;

            while (Math.Abs(derror) > tolerance) {
                double p1 = CalculateCorrectedPValue(1, 0, z, dof, R, n);
                double p2 = CalculateCorrectedPValue(1, 0, z + step, dof, R, n);
                derror = (a - p1) / ((p2 - p1) / step);
                z += derror;

                // A flat p-curve makes the Newton step infinite. In that case the threshold is
                // reported as +infinity.
                if (Double.IsInfinity(z)) {
                    z = double.PositiveInfinity;
                    return z;
                }
            }

            // Runs the same Newton iteration again, starting from the converged z.
            derror = 1;

            while (Math.Abs(derror) > tolerance) {
                double p1 = CalculateCorrectedPValue(1, 0, z, dof, R, n);
                double p2 = CalculateCorrectedPValue(1, 0, z + step, dof, R, n);
                derror = (a - p1) / ((p2 - p1) / step);
                z += derror;

                if (Double.IsInfinity(z)) {
                    z = double.PositiveInfinity;
                    return z;
                }
            }

            return z;
        }






        /// <summary>
        /// Calculates the expected Euler characteristic densities at height t
        /// </summary>
        public static double[] CalculateECDensity(double t, int dof)
        {
            
            int df = dof;
            double temp = 4.0f * Math.Log(2);
            // Γ((df+1)/2) / Γ(df/2) is taken through logs so that the ratio is formed from log
            // values rather than dividing the two gammas directly.
            double a = Math.Exp(Math.Log((alglib.gammafunction((df+1)/2.0))) - Math.Log(alglib.gammafunction(df / 2.0)));
            double b = Math.Pow(1.0f + t * t / df, (1 - df) / 2.0);

            // Upper-tail probability of t, which is the zero-dimensional density.
            double c = 1.00000f -alglib.studenttdistribution(dof, t);  //CDF of t-distribution with df degrees of freedom
            double d = Math.Sqrt(temp) / (2 * Math.PI) * b;
            double e =  temp / Math.Pow(2 * Math.PI, 1.5) * b * t / Math.Sqrt(df / 2) * a;
            double f = Math.Pow(temp, 1.5) / Math.Pow(2 * Math.PI, 2) * b * ((df - 1) * (t*t) / df - 1);

            double[] EC = new double[4] { c, d, e, f };
           
            return EC;
           
        }



        /// <summary>
        /// Calculates the corrected cluster P-value
        /// </summary>
        private static double CalculateCorrectedPValue(double c, double k, double Z, int dof, double[] R, double n)
	    {
            double[] EC = CalculateECDensity(Z, dof);
            int index = 4; //Number of Resels
            double[] Elh = new double[index];

            double gammaIndex = Math.Sqrt(Math.PI);
            for (int i = 0; i < Elh.Length; i++) {

                // Values of sqrt(pi)/Γ((i+1)/2): i = 0 gives 1, i = 1 gives about 1.772, and i = 2
                // gives 2.
                double tempGam = gammaIndex / alglib.gammafunction((i + 1) / 2.0);

                // Floored at Double.Epsilon so that the later division by Elh never divides by
                // zero.
                Elh[i] = Math.Max(tempGam, Double.Epsilon);
            }

            double[] temp = new double[EC.Length];

            for (int i = 0; i < temp.Length; i++) {
                temp[i] = EC[i] * Elh[i];
            }

            // Row 0 of the upper Toeplitz matrix is temp itself, so Fz[i] = temp[i].
            double[,] Mtx = ToeplitzUpper(temp);

            // Use the upper triangular matrix to calculate equation 55.
            double[] Q = new double[index];
            double[] Fz = new double[index];
            for (int i = 0; i < Fz.Length; i++) {
                Fz[i] = Mtx[0, i];
                // R must hold at least 4 resel counts, one for each dimension 0..3.
                Q[i] = (R[i] / Elh[i]) * Fz[i];
            }

            double P = Q.Sum();

            double cPow = Fz[0] * R[index - 1] / Q[index - 1];
            index -= 1;
            double P_Random = Math.Exp(-Math.Pow(alglib.gammafunction(index / 2.0 + 1) / (cPow), 2.0 / (index)) * (Math.Pow(k, (2.0 / (index)))));
            alglib.poissondistribution((int)(c - 1), (P + Double.Epsilon) * P_Random);
            return P;
	    }



        /// <summary>
        /// Calculates the uncorrected Z value for a given alpha
        /// </summary>
        private static double CalculateUncorrectedThreshold(double a, int dof)
	    {
            return alglib.invstudenttdistribution(dof, 1 - a);
            
	    }



        /// <summary>
        /// Helper function to produce a Toeplitz matrix
        /// </summary>
        public static double[,] ToeplitzUpper(double[] a)
        {
            if (a == null)
                throw new ArgumentException();

            int n = a.Length;
            // Fewer than two coefficients is rejected.
            if (n < 2)
                throw new ArgumentException();

            double[,] d = new double[n, n];
            for (int r = 0; r < n; r++)
                for (int c = r; c < n; c++)
                    d[r, c] = a[(c - r)];

            return d;
        }
    }
}
