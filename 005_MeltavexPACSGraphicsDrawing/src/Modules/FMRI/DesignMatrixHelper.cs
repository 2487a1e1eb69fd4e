using System;
using System.Linq;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
	/// <summary>
	/// Builds the GLM inputs of an fMRI analysis from a timing description: the task regressors,
	/// the design matrix (tasks convolved with the HRF), the DCT drift filter and the contrast.
	/// </summary>
	public static class DesignMatrixHelper
	{
		/// <summary>
		/// Sizes and settings of a design matrix.
		/// </summary>
		public class DMParams
		{
			/// <summary>
			/// Scans used (IGNORE scans left out).
			/// </summary>
			public int ScansCount;

			/// <summary>
			/// Columns of the task data.
			/// </summary>
			public int RegressorCount;

			/// <summary>
			/// Columns of the design matrix.
			/// </summary>
			public int DMColumnCount;

			/// <summary>
			/// Repetition time in seconds.
			/// </summary>
			public double TR;

			/// <summary>
			/// HRF parameters as GLMFunctions.HRF reads them (delays and dispersions of response
			/// and undershoot, their ratio, onset, length in seconds).
			/// </summary>
			public double[] HrfParameters;

			/// <summary>
			/// Drifts slower than this period (seconds) are filtered out by the DCT.
			/// </summary>
			public double HighPassCutoff;
		}

		/// <summary>
		/// TR 2 s, the canonical double-gamma HRF (6, 16, 1, 1, 6, 0, 32) and a 128 s high-pass.
		/// </summary>
		public static DMParams GetDefaultDMParams()
		{
			return new DMParams
			{
				TR = 2.0,
				HrfParameters = new double[] { 6, 16, 1, 1, 6, 0, 32 },
				HighPassCutoff = 128
			};
		}

		/// <summary>
		/// One row per scan that is not IGNORE; a column per TASK description (1 during that task),
		/// then one for REST. CreateDesignMatrix puts the constant in the second column, so there
		/// are always at least two.
		/// </summary>
		public static double[,] GetTasksData(TimingDescription td)
		{
			var scans = td.Lists.TestList.SelectMany(b => Enumerable.Repeat(b, Math.Max(0, b.Duration)))
				.Where(b => b.Type != TaskType.IGNORE).ToList();
			var tasks = td.Lists.TestList.Where(b => b.Type == TaskType.TASK).Select(b => b.Description).Distinct().ToList();
			int columns = Math.Max(tasks.Count + 1, 2);
			var data = new double[scans.Count, columns];
			for (int i = 0; i < scans.Count; i++)
			{
				int column = scans[i].Type == TaskType.TASK ? tasks.IndexOf(scans[i].Description) : columns - 1;
				data[i, column] = 1;
			}
			return data;
		}

		public static double[,] CreateDesignMatrix(DMParams dmPars, double[,] taskData)
		{
			double[,] x;
			GLMFunctions.CreateDesignMatrix(dmPars.TR, dmPars.HrfParameters, dmPars.ScansCount, taskData, out x);
			return x;
		}

		/// <summary>
		/// The DCT drift basis: the cosines with periods longer than the high-pass cutoff over the
		/// run, as ScansCount x K (at least one).
		/// </summary>
		public static double[,] CreateDCT(DMParams dmPars)
		{
			int k = Math.Max(1, (int)Math.Floor(2 * dmPars.ScansCount * dmPars.TR / dmPars.HighPassCutoff));
			return GLMFunctions.GenerateDctMatrix1D(dmPars.ScansCount, k);
		}

		/// <summary>
		/// The contrast as a row: the first task regressor against the rest.
		/// </summary>
		public static double[,] CreateContrastVector(int columnCount)
		{
			var c = new double[1, columnCount];
			c[0, 0] = 1;
			return c;
		}

		/// <summary>
		/// A design matrix of two test tasks over ScansCount scans (the first at every 100th scan,
		/// the second at scans 25 and 75 of every 100), for checking the display.
		/// </summary>
		public static double[,] TestGetDesignMatrix(DMParams dmPars)
		{
			int n = dmPars.ScansCount;
			var tasks = new double[n, 2];
			for (int i = 0; i < n; i++)
			{
				if (i % 100 == 0)
					tasks[i, 0] = 1;
				if (i % 100 == 25 || i % 100 == 75)
					tasks[i, 1] = 1;
			}
			return CreateDesignMatrix(dmPars, tasks);
		}
	}
}
