using System;

namespace Meltavex.PACS.Graphics.Drawing
{
    // Setting up parameters.      //alglib - open source library for curve fitting
    public static class CurveFitting
    {
        /// <summary>
        /// The model parameters below are public mutable statics. Changing them affects every fit
        /// and every generated curve that runs afterwards.
        /// </summary>
        public static double a_1 = 3.99;
        public static double a_2 = 4.78;
        public static double m_1 = 0.1440;
        public static double m_2 = 0.0111;
        public static double R10 = 0.008;
        public static double r1 = 0.0045;
        public static double D = 0.1; //in mol/kg
        public static double TR = 4.47; //ms
        public static double TE = 1.8; //ms
        /// <summary>
        /// The flip angle is stored in radians: 15 degrees is about 0.2618.
        /// </summary>
        public static double alpha = 15 * (Math.PI / 180);
        public static double S0 = 4;
        public static double K_trans_max = 1.0;
        public static double K_trans_min = 0.1;
        public static double K_trans = 0.3;
        public static double k_ep = 2.0;

        /// <summary>
        /// Initial guesses for both fits, shared by them: pars[0] starts at 2.5 and pars[1] at 5.0.
        /// In the model, pars[0] takes the role of K_trans and pars[1] the role of k_ep.
        /// </summary>
        private static double[] _startPts = { 2.5, 5.0 };
        // using simple model to fit data, corresponds to the first figure
        public static void DoCurveFit_Simple(double[] timeFromFile, double[] F_t, out double[] pars)
        {
            int datalength = timeFromFile.Length;
            // The ALGLIB fitter expects one row per sample and one column per independent
            // variable; here there is one, time.
            double[,] x = new double[datalength, 1];
            // configure termination condition
            double epsx = 0.001;

            // prepare input arrays for lsfitcreatef()
            for (int i = 0; i < datalength; i++)
                x[i, 0] = timeFromFile[i];

            // create fitting object with non-linear solver,  using function above
            alglib.lsfitstate state;
            // timeFromFile and F_t must have equal length. The fitter reads one sample from each
            // for every row.
            alglib.lsfitcreatef(x, F_t, _startPts, epsx, out state);

            // stopping condition setup, it is not recommended to use
            // MaxIts as the single stopping condition by itself
            double diffstep = 0d;
            double epsf = 0.00001;
            int maxits = 0;
            alglib.lsfitsetcond(state, diffstep, epsf, maxits);

            // perform optimization
            alglib.lsfitfit(state, CallbackFunc_Simple, null, null);

            // after completion, retrieve results and call rep termination code
            int retCode;
            alglib.lsfitreport rep;
            // retCode and rep are not passed back; callers receive only the fitted parameters.
            alglib.lsfitresults(state, out retCode, out pars, out rep);
            return;
        }

        // using standard model to fit data
        public static void DoCurveFit_Standard(double[] timeFromFile, double[] F_t, out double[] pars)
        {
            int datalength = timeFromFile.Length;
            double[,] x = new double[datalength, 1];
            // configure termination condition
            double epsx = 0.001;

            // prepare input arrays for lsfitcreatef()
            for (int i = 0; i < datalength; i++)
                x[i, 0] = timeFromFile[i];

            // create fitting object with non-linear solver,  using function above
            alglib.lsfitstate state;
            alglib.lsfitcreatef(x, F_t, _startPts, epsx, out state);

            // stopping condition setup, it is not recommended to use
            // MaxIts as the single stopping condition by itself
            double diffstep = 0d;
            double epsf = 0.00001d;
            int maxits = 0;
            alglib.lsfitsetcond(state, diffstep, epsf, maxits);

            // perform optimization
            alglib.lsfitfit(state, CallbackFunc_Standard, null, null);

            // after completion, retrieve results and call rep termination code
            int retCode;
            alglib.lsfitreport rep;
            alglib.lsfitresults(state, out retCode, out pars, out rep);
            return;
        }

        #region Callback Functions
        // fitting function under standard model
        private static void CallbackFunc_Standard(double[] pars, double[] t, ref double func, object obj)
        {
            // This is the spoiled gradient-echo signal for a relaxation rate R1 = R10 + r1 * C(t).
            // For example, with C = 0, R1*TR = 0.008 * 4.47, which is about 0.0358.
            func = S0 * (1 - Math.Exp(-Relaxation(t[0], pars) * TR)) * Math.Sin(alpha) / (1 - Math.Cos(alpha) * Math.Exp(-Relaxation(t[0], pars) * TR));
        }

        // fitting function under simple model
        private static void CallbackFunc_Simple(double[] pars, double[] t, ref double func, object obj)
        {
            // Concentration from a two-exponential input function, scaled by the dose D. The terms
            // for a_1/m_1 and a_2/m_2 are added together.
            func = D * pars[0] * (FuncHelper(pars[1], t[0], a_1, m_1) + FuncHelper(pars[1], t[0], a_2, m_2));
        }
        #endregion

        // calculate relaxation
        private static double Relaxation(double t, double[] pars)
        {
            return R10 + r1 * Concentration(t, pars);
        }

        // calculate concetration
        private static double Concentration(double t, double[] pars)
        {
            return D * pars[0] * (FuncHelper(pars[1], t, a_1, m_1) + FuncHelper(pars[1], t, a_2, m_2));
        }

        // calculate SPGR signals under Simple model
        public static double[] CalculateFunction_Simple(double[] time)
        {
            double[] F_t = new double[time.Length];
            for (int i = 0; i < time.Length; i++)
            {
                F_t[i] = D * K_trans * (FuncHelper(k_ep, time[i], a_1, m_1) + FuncHelper(k_ep, time[i], a_2, m_2));
            }
            return F_t;
        }

        // calculate SPGR signals under Standard model
        public static double[] CalculateFunction_Standard(double[] time)
        {
            double[] F_t = new double[time.Length];
            // The forward model uses the fixed K_trans and k_ep, so its output can serve as known
            // data for testing the fit.
            double[] pars = { K_trans, k_ep };
            for (int i = 0; i < time.Length; i++)
            {
                F_t[i] = S0 * (1 - Math.Exp(-Relaxation(time[i], pars) * TR)) * Math.Sin(alpha) / (1 - Math.Cos(alpha) * Math.Exp(-Relaxation(time[i], pars) * TR));
            }
            return F_t;
        }

        /// <summary>
        /// The result is undefined when kep equals m: the denominator becomes zero. At t = 0 the
        /// result is 0.
        /// </summary>
        private static double FuncHelper(double kep, double t, double a, double m)
        {
            return a * (Math.Exp(-kep * t) - Math.Exp(-m * t)) / (m - kep);
        }

        // write calculated signals into a file, this is used as the baseline
        public static void OutputToFile(string path, double[] time, double[] func)
        {
            // Errors are only written to the console; the caller is not told that the write
            // failed. Writes one "time value" line per entry of func.
            try
            {
                using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(path))
                {
                    for (int i = 0; i < func.Length; i++)
                    {
                        outfile.WriteLine(string.Format("{0} {1}", time[i], func[i]));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }
}
