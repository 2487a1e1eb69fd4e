/*
 * Runs ALGLIB's Levenberg–Marquardt minimizer on a vector function with numerical differentiation
 * and keeps running totals across calls. Each Run reads the public Stop fields, GradientCalcStep
 * and MaxTotalStep, so these must be set first. It can box each parameter near its start,
 * optimizes, and then adds the report counts to the counters. It also tallies the termination code
 * and can pass a text summary to OnSummary. This class never resets its counters.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class LevenbergMarquardt
    {
        // Termination codes:
        //   -9 derivative correctness check failed;
        //      see Rep.WrongNFunc, Rep.WrongNJac, Rep.WrongNGrad, Rep.WrongNHess for
        //      more information.
        //    1 relative function improvement is no more than EpsF.
        //    2 relative step is no more than EpsX.
        //    4 gradient is no more than EpsG.
        //    5 MaxIts steps was taken
        //    7 stopping conditions are too stringent,
        //      further improvement is impossible
        public int[] TerminationTypes = new int[10];

        /// <summary>
        /// The four Stop fields go to minlmsetcond in the order gradient, change, step, iterations.
        /// </summary>
        public int StopMaxIterations;
        public double StopMinGradient;
        public double StopMinStep;
        public double StopMinChange;
        /// <summary>
        /// Step size that minlmcreatev uses for its numerical derivatives.
        /// </summary>
        public double GradientCalcStep;
        /// <summary>
        /// Zero or less leaves parameters unbounded; a positive value limits each coordinate to
        /// start ± MaxTotalStep, so a start of 2.0 with 0.5 allows 1.5 to 2.5.
        /// </summary>
        public double MaxTotalStep;

        /// <summary>
        /// These totals add up over every Run on this instance.
        /// </summary>
        public int Runs = 0;
        public int FunctionCalcs = 0;
        public int CholeskyDecomps = 0;
        public int GradientCalcs = 0;
        public int HessianCalcs = 0;
        public int JacobiCalcs = 0;
        public int Iterations = 0;

        /// <summary>
        /// Optional; when set, it gets a text summary after each run.
        /// </summary>
        public Action<string> OnSummary;

        // for scalar loss, just use a single dimension function, don't bother with faking the vector loss function
        public double[] Run(double[] start, Func<double[], double> doTest)
        {
            // The optimizer minimizes the sum of squares of the result vector, so with one
            // component it minimizes the square of doTest.
            return Run(start, (xs, rs) => { rs[0] = doTest(xs); }, 1);
        }

        public double[] Run(double[] start, Action<double[], double[]> doTest, int resultDim)
        {
            double[] vals;
            global::alglib.minlmstate minlm;
            // resultDim is the number of entries doTest must fill in its second array.
            global::alglib.minlmcreatev(resultDim, start, GradientCalcStep, out minlm);
            global::alglib.minlmsetcond(minlm, StopMinGradient, StopMinChange, StopMinStep, StopMaxIterations);

            if (MaxTotalStep > 0)
            {
                global::alglib.minlmsetbc(
                    minlm,
                    start.Select(d => d - MaxTotalStep).ToArray(),
                    start.Select(d => d + MaxTotalStep).ToArray()
                );
            }
            // Exceptions from the optimizer are swallowed, and minlmresults is still read below.
            try
            {
                global::alglib.minlmoptimize(
                    minlm,
                    (double[] xV, double[] fi, Object obj) => doTest(xV, fi),
                    rep: null,
                    obj: null
                );
            }
            catch (Exception)
            {
                // if parameters are out-of-bounds it can throw an exception
            }

            global::alglib.minlmreport rep;
            global::alglib.minlmresults(minlm, out vals, out rep);

            Runs++;
            FunctionCalcs += rep.nfunc;
            CholeskyDecomps += rep.ncholesky;
            GradientCalcs += rep.ngrad;
            HessianCalcs += rep.nhess;
            JacobiCalcs += rep.njac;
            Iterations += rep.iterationscount;

            // Clamps the code into the array's 0..9 range, so -9 is counted in slot 0 and code 7
            // in slot 7.
            var ttIndex = Math.Max(0, Math.Min(9, rep.terminationtype)); // 9 = last index of TerminationTypes
            TerminationTypes[ttIndex]++;

            if (OnSummary != null)
            {
                OnSummary(String.Format(
                    "Levenberg-Marquardt finished with result: {0}\n\tFunction calcs: {1}\n\tCholesky decomps: {2}\n\tGradient calcs: {3}\n\tHessian calcs: {4}\n\tJacobi calcs: {5}\n\tIterations: {6}",
                    LookupTerminationType(rep.terminationtype),
                    rep.nfunc,
                    rep.ncholesky,
                    rep.ngrad,
                    rep.nhess,
                    rep.njac,
                    rep.iterationscount
                ));
            }

            return vals;
        }

        /// <summary>
        /// Unknown codes get a generic message that includes the number; the dictionary is rebuilt
        /// on every call.
        /// </summary>
        static string LookupTerminationType(int t)
        {
            string result;
            var values = new Dictionary<int, string>
            {
                { -9, "derivative correctness check failed" },
                { +1, "relative function improvement is no more than EpsF" },
                { +2, "relative step is no more than EpsX" },
                { +4, "gradient is no more than EpsG" },
                { +5, "MaxIts steps was taken" },
                { +7, "stopping conditions are too stringent, further improvement is impossible" }
            };
            if (!values.TryGetValue(t, out result))
                result = "unknown termination code: " + t.ToString();
            return result;
        }
    }
}
