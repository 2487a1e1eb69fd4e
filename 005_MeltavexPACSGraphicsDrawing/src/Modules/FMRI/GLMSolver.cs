using System;
using System.Threading.Tasks;
using System.Windows;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    public class GLMSolver
    {
        public static double[,] W;              // Whitening Matrix
        public static double[,] V;              // Pre-Calculated Estimation of Autocorrelations
        public static double[,] R;              // Hat Matrix
        public static double[,] DCT;            // DCT Filter Matrix
        public static double[,] DsnMtx_scaled;  // Design Matrix Regressors Scaled by Whitening Matrix
        public static double[,] DesignMtxFiltered;  // Design Matrix Regressors Scaled and Filtered
        public static double DoF;               // Degrees of Freedom


        /// <summary>
        /// Fills the static V, R and W shared by every voxel call. It must run once per design
        /// matrix before ComputeStatsSingleVoxel, because those calls read the static fields. The
        /// arrays allocated first are replaced by the out parameters.
        /// </summary>
        public static void ComputeSharedMatrices(DesignMatrixHelper.DMParams dmPars, double[,] designMatrix)
        {
            int numVTCs = dmPars.ScansCount;
            int numDesignMtxRegressors = dmPars.DMColumnCount;
            W = new double[numVTCs, numVTCs];
            V = new double[numVTCs, numVTCs];
            R = new double[numVTCs, numVTCs];

            GLMFunctions.OneTimeCalculations(designMatrix, numVTCs, numDesignMtxRegressors,
                out V, out R, out W);
        }


        public static double ComputeStatsSingleVoxel(double[,] designMatrix, double[,] actualData, double[,] contrasts, double dof)
        {
            return GLMFunctions.singleVoxelGLM(designMatrix, actualData, contrasts, V, R, W, dof);
        }


        public static double ComputeStatsSingleVoxel_WithWeights(double[,] betas, double[,] X, double[,] Y, double[,] contrasts,double dof)
        { 
            return GLMFunctions.TTest(betas, contrasts, X, Y, V, R, dof, X.GetLength(0), X.GetLength(1));
        }


        public static double[,] ComputeBetaWeightsSingleVoxel(double[,] actualData)
        {
            return GLMFunctions.CalculateBeta(actualData, W, DsnMtx_scaled);
        }

        public static void SetDesignMatrixScaled(double[,] dsnMtx, double[,] filter, double[,] weights)
        {
            WMatrix Mtx = new WMatrix(weights);
            // Stores the inverse of the weighted and drift-filtered design matrix, not the matrix
            // itself. CalculateBeta multiplies this stored matrix by W*Y to get the betas, so
            // SetDesignMatrixScaled must run before ComputeBetaWeightsSingleVoxel.
            DsnMtx_scaled = (double[,])!new WMatrix(ApplyFilter(filter, (double[,])(Mtx * (WMatrix)dsnMtx)));
        }

        public static double[,] ApplyFilter(double[,] filter, double[,] data)
        {
            WMatrix WM = new WMatrix(data);
            WMatrix WMFilter = new WMatrix(filter);
            // Removes from data every component lying in the span of the filter columns: data -
            // F(F'data). This is a true projection only when F has orthonormal columns, as the DCT
            // columns from GenerateDctMatrix1D do.
            return (double[,])(WM - WMFilter * (~WMFilter * WM));
        }

        public static double CalculateDoF(DesignMatrixHelper.DMParams dmPars)
        {
            // Plain count of degrees of freedom. For example, 200 scans and 5 regressors give 195.
            return dmPars.ScansCount - dmPars.RegressorCount;
        }

        /// <summary>
        /// Computes least squares estimates for pre-whitening values p in [-0.975, 0.975] (step 0.025)
        /// and returns the estimates with the smallest sum of squares.
        /// </summary>
        /// <remarks>Mimics an algorithm for this HDT functionality in SPM that is also used as the basis of the improved algorithm.</remarks>
        /// <param name="n">Size of data vector y</param>
        /// <param name="Y">Data vector</param>
        /// <param name="X">Design matrix</param>
        /// <param name="B_pmin">(out) by-product Bp matrix that had the minimum sum of squares</param>
        /// <returns>Computed best least-squares estimates</returns>
        public static double[,] CalculateBetaEstimation_HDT(int n, double[,] Y, double[,] X, out double[,] B_pmin)
        {
            float min_p = -0.975f;
            float max_p = 0.975f;
            float step_size = 0.025f;
            // Both ends are included. (0.975 - -0.975) / 0.025 = 78 steps, so there are 79 p
            // values.
            int len_pVals = (int)((max_p - min_p) / step_size) + 1;
            double[] pVals = new double[len_pVals];
            for (int i = 0; i < len_pVals; i++)
                pVals[i] = min_p + step_size * i;

            double[] sVals, beta1_Vals, beta2_Vals;
            return CalculateBetaEstimation_HDT(n, Y, X, pVals,
                                                        out sVals, out beta1_Vals, out beta2_Vals, out B_pmin);
        }

        /// <summary>
        /// Computes least squares estimates for each of the given pre-whitening values p
        /// and returns the estimates with the smallest sum of squares.
        /// </summary>
        /// <remarks>Mimics an algorithm for this HDT functionality in SPM that is also used as the basis of the improved algorithm.</remarks>
        /// <param name="n">Size of data vector y</param>
        /// <param name="Y">Data vector</param>
        /// <param name="X">Design matrix</param>
        /// <param name="pVals">The set of 'p' values for produce the 'B_p' matrix for pre-whitening.</param>
        /// <param name="sVals">(out) corresponding least squares estimates for the 'B_p' matrix in 'pVals'.</param>
        /// <param name="beta1Vals">(out) corresponding least squares estimate - Beta 1 (the Activation) - for the 'B_p' matrix in 'pVals'.</param>
        /// <param name="beta2Vals">(out) corresponding least squares estimate - Beta 2 (Modulatory Influence) - for the 'B_p' matrix in 'pVals'.</param>
        /// <param name="B_pmin">(out) by-product Bp matrix that had the minimum sum of squares</param>
        /// <returns>Computed least-squares estimates, that is a vector of parameters</returns>
        public static double[,] CalculateBetaEstimation_HDT(int n, double[,] Y, double[,] X, double[] pVals,
                                  out double[] sVals, out double[] beta1Vals, out double[] beta2Vals, out double[,] B_pmin)
        {
            int len_pVals = pVals.Length;
            double[] sValsTemp = new double[len_pVals], beta1ValsTemp = new double[len_pVals], beta2ValsTemp = new double[len_pVals];

            // Each iteration writes only its own index i, so the three arrays need no locking. An
            // exception leaves that slot at its default of 0.
            System.Threading.Tasks.Parallel.For(0, len_pVals, i =>
            {
                double p_i = pVals[i];
                double[,] B_p = GenerateBpMatrix(n, p_i);
                try
                {
                    WMatrix betas_hat_tmp;
                    double s_i_temp = CalculateS((WMatrix)B_p, (WMatrix)X, (WMatrix)Y, out betas_hat_tmp);
                    sValsTemp[i] = s_i_temp;
                    beta1ValsTemp[i] = betas_hat_tmp[0, 0];
                    beta2ValsTemp[i] = betas_hat_tmp[1, 0];
                }
                catch (Exception) { }
            });
            sVals = sValsTemp;
            beta1Vals = beta1ValsTemp;
            beta2Vals = beta2ValsTemp;

            // find the p with the minimum sum of squares
            double p_min = pVals[0];
            // Starting at MaxValue lets the first s value win. On ties the earlier, lower p is
            // kept because the comparison is strict.
            double s_min = Double.MaxValue;
            for (int i = 0; i < len_pVals; i++)
            {
                if (sVals[i] < s_min)
                {
                    s_min = sVals[i];
                    p_min = pVals[i];
                }
            }

            // recompute the parameters for the B_p with the minimum sum of squares
            WMatrix Wftemp_minimum_sum_sq;
            // Recomputed because the parallel loop kept only the first two betas for each p, not
            // the full estimate vector.
            B_pmin = GenerateBpMatrix(n, p_min);
            CalculateS((WMatrix)B_pmin, (WMatrix)X, (WMatrix)Y, out Wftemp_minimum_sum_sq);
            return (double[,])Wftemp_minimum_sum_sq;
        }

        /// <summary>
        /// Generate the matrix to be used for pre-whitening
        /// </summary>
        /// <remarks>Refer to the Pre-Whitening section in the HDT paper.</remarks>
        /// <param name="n">length of x-axis</param>
        /// <param name="p">a pre-whitening value</param>
        /// <returns>Pre-Whitening Matrix</returns>
        private static double[,] GenerateBpMatrix(int n, double p)
        {
            // Builds an (n-1) x n matrix. Row i yields y[i+1] - p*y[i], so whitened data has one
            // sample fewer. With p = 0 it only drops the first sample.
            int rowSize = n - 1;
            int colSize = n;
            double[,] B_p = new double[rowSize, colSize];

            for (int i = 0; i < rowSize; i++)
            {
                B_p[i, i] = -p;
                B_p[i, i + 1] = 1;
            }
            return B_p;
        }

        /// <summary>
        /// Computes the least-squares estimates for the pre-whitened data and returns the residual sum of squares
        /// </summary>
        /// <remarks>Refer to the Pre-Whitening section in the HDT paper.</remarks>
        /// <param name="B_p">The pre-whitening matrix generated using p</param>
        private static double CalculateS(WMatrix B_p, WMatrix X, WMatrix Y, out WMatrix betas_hat)
        {
            double s_i = 0;
            WMatrix y_scaled = B_p * Y;
            WMatrix X_scaled = B_p * X;

            WMatrix X_scaledTransposed = ~X_scaled;
            // Ordinary least squares on the whitened data via the normal equations. X_scaled must
            // have full column rank for the inverse to exist.
            betas_hat = !(X_scaledTransposed * X_scaled) * X_scaledTransposed * y_scaled;



            WMatrix residual = y_scaled - X_scaled * betas_hat;
            WMatrix residualTransposed = ~residual;
            WMatrix residualMulti = residualTransposed * residual;

            // With Y as a single column the residual is (n-1) x 1, so r'r is 1 x 1. A multi-column
            // Y reaches the throw.
            if (residualMulti.IsScalar())
            {
                s_i = residualMulti[0,0];
            }
            else
            {
                throw new ArgumentException("Final result is not a scalar value!");
            }
            return s_i;
        }

    }
}
