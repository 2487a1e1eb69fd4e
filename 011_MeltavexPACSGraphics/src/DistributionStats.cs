/*
 * Collects the count, range, median, mean, standard deviation and skew of a distribution into a
 * serializable record. The record is filled either from a raw list of values or from the
 * statistics a Histogram already holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.PACS.Graphics
{
	[Serializable]
	public class DistributionStats
	{
		public int Count;
		public double Min, Max;
		public double Median;
		public double Mean, Stdev, Skew;

		/// <summary>
		/// The mean is computed once and passed to both the deviation and skew helpers.
		/// Enumerable.Average throws on an empty list. Util.Select is asked for index Count / 2,
		/// which is 2 for both 4 and 5 values.
		/// </summary>
		public static DistributionStats FromList(IList<double> list)
		{
			var average = list.Average();
			var stdev = Util.StDev(list, average);
			var stats = new DistributionStats
			{
				Count = list.Count,
				Min = list.Min(),
				Max = list.Max(),
				Mean = average,
				Stdev = stdev,
				Skew = Util.Skew(list, average, stdev),
				Median = Util.Select(list, list.Count / 2)
			};
			return stats;
		}

		/// <summary>
		/// The histogram's sample count is narrowed to int.
		/// </summary>
		public static DistributionStats FromHistogram(Histogram histo)
		{
			HistogramStats stats = histo.Stats;
			var dstats = new DistributionStats
			{
				Count = (int)stats.Samples,
				Min = stats.Min,
				Max = stats.Max,
				Mean = stats.Average,
				Stdev = stats.StDev,
				Skew = histo.Skew,
				Median = histo.Median
			};
			return dstats;
		}
	}
}
