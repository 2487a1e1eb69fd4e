using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Meltavex.Libraries.Dicom
{
	/// <summary>
	/// A histogram which doesn't use an array for it's data storage.  
	/// Instead a dictionary is used for it's internal storage.
	/// The dictionaries key is the intensity and the value is the number of times this 
	/// intensity occurred.
	/// 
	/// The storage of this object is therefore only related to the intensity range in the
	/// data, and not to the actual number of possible intensities.
	/// i.e. if you only have a CT (2-byte pixels), you won't need to allocate an array of
	///      1meg entries, but instead will only allocate just what is required for the
	///      histogram.
	/// </summary>
	public class SparseHistogram : IHistogram
	{
		/// <summary>
		/// Key is the intensity, value the number of pixels with it; memory grows with the distinct
		/// intensities seen, not with the possible range.
		/// </summary>
		private readonly Dictionary<int, int> histogram = new Dictionary<int, int>();

		/// <summary>
		/// Starts at the opposite extreme so the first added intensity replaces both bounds; on an
		/// empty histogram MinValue is Int32.MaxValue and MaxValue is Int32.MinValue.
		/// </summary>
		private int maxValue = Int32.MinValue;

		private int minValue = Int32.MaxValue;

		public int MinValue
		{
			get { return minValue; }
		}

		public int MaxValue
		{
			get { return maxValue; }
		}

		private int count;

		public long Count
		{
			get { return this.count; }
		}

		private long total;
		public double Mean
		{
			get
			{
				return this.count > 0 ? (double)this.total / this.count : 0;
			}
		}
		public int Range
		{
			get { return Math.Abs(maxValue - minValue); }
		}

		private List<int> keys; 
		/// <summary>
		/// Median of the distinct intensities in keys, ignoring how often each occurs; keys is
		/// filled only by ListCreation, so reading this before that throws on a null list.
		/// </summary>
		public int Median
		{
			get
			{
				if (keys.Count > 0)
				{
					if ((keys.Count % 2) == 1)
					{
						return keys[keys.Count / 2];
					}
					// Even case averages the two middle keys with integer division, e.g. keys 3
					// and 6 give 4.
					return (keys[keys.Count / 2] + keys[(keys.Count / 2) - 1]) / 2;
				}
				return 0;
			}
		}

		private int stdDev;
		public double StdDev
		{
			get
			{
				// Zero doubles as "not yet computed", so a histogram whose real deviation
				// truncates to 0 recomputes on every read.
				if (this.stdDev == 0)
				{
					this.CalculateStdDev();
				}
				return this.stdDev;
			}
		}

		private int occurrenceMean;
		public int OccurrenceMean
		{
			get
			{
				if (this.occurrenceMean == 0)
				{
					this.CalculateOccurrenceStdDev();
				}
				return this.occurrenceMean;
			}
		}

		private double occurrenceStdDev;
		public double OccurrenceStdDev
		{
			get
			{
				// A true occurrence deviation of 0, as when every intensity occurs equally often,
				// is also recomputed on each read.
				if (Math.Abs(this.occurrenceStdDev) < double.Epsilon)
				{
					this.CalculateOccurrenceStdDev();
				}
				return this.occurrenceStdDev;
			}
		}

		public void AddIntensity(ushort intensity)
		{
			this.Add(intensity);
		}

		public void AddIntensity(short intensity)
		{
			this.Add(intensity);
		}

		/// <summary>
		/// A function to add intensities to this histogram.
		/// This function assumes that the input type is of type unsigned short or signed short,
		/// any primary intensities outside this range will just be ignored.
		/// </summary>
		/// <param name="p">Pointer to first intensity</param>
		/// <param name="len">number of intensities, note this is not the number of bytes of
		/// data which are pointed to.</param>
		public unsafe void AddIntensities(short* p, int len)
		{
		    // Pre-decrement stops after exactly len reads; a len of zero or below adds nothing.
		    while ((--len) >= 0)
			{
				this.Add((int)*(p++));
			}
		}

		/// <summary>
		/// A function to add intensities to this histogram.
		/// This function assumes that the input type is of type unsigned short or signed short,
		/// any primary intensities outside this range will just be ignored.
		/// </summary>
		/// <param name="p">Pointer to first intensity</param>
		/// <param name="len">number of intensities, note this is not the number of bytes of
		/// data which are pointed to.</param>
		public unsafe void AddIntensities(ushort* p, int len)
		{
		    while ((--len) >= 0)
			{
				this.Add((int)*(p++));
			}
		}

		/// <summary>
		/// Increment the dictionary entry for this intensity, create a new dictionary entry if necessary.
		/// </summary>
		/// <param name="s">intensity</param>
		private void Add(int s)
		{
			int val;
			if (histogram.TryGetValue(s, out val))
			{
				histogram[s] = val + 1;
			}
			else
			{
				histogram[s] = 1;
			}
			if (s < minValue)
			{
				minValue = s;
			}
			if (s > maxValue)
			{
				maxValue = s;
			}
			// total and count only grow here, so Mean stays total / count; count is an int and
			// wraps past Int32.MaxValue pixels.
			total += s;
			count++;
		}

		private void ListCreation()
		{
			List<int> temp = histogram.Keys.ToList();
			keys = temp.OrderBy(x => x).ToList();
		}
		/// <summary>
		/// Returns a histogram without the lowest and highest 2.5% of the intensities.
		/// </summary>
		public IHistogram FilterOutliers()
		{
			if (keys == null || keys.Count == 0)
			{
				this.ListCreation();
			}
			// The computed value is passed on but CreateTempObject trims by key position only.
			double stdDev = this.CalculateOccurrenceStdDev();
			SparseHistogram temp = new SparseHistogram();
			this.CreateTempObject(temp, stdDev);
			return temp;
		}

		public double PercentageAboveoccurrenceStdDev()
		{
			// Compares occurrence counts per intensity, not intensities, against mean plus one
			// deviation of those counts.
			double highBar = this.OccurrenceStdDev + this.OccurrenceMean;

			var values = this.keys.Select(x => histogram[x]).Count(y => y > highBar);
			return this.keys.Count == 0 ? 0 : (double)values / this.keys.Count * 100;
		}

		public double PercentageBelowoccurrenceStdDev()
		{
			double lowBar = this.OccurrenceStdDev *-1  + this.OccurrenceMean;

			var values = this.keys.Select(x => histogram[x]).Count(y => y < lowBar);
			return this.keys.Count == 0 ? 0 : (double)values / this.keys.Count * 100;
		}

		public double PercentageRightOfMean(int mean, double segment)
		{
			double rightBar;
			rightBar = segment + mean;

			// Both bounds are exclusive, so pixels exactly at mean or at mean + segment are not
			// counted; result is a percentage of all pixels.
			var values = keys.Select(key => key).
			Where(y => y < rightBar && y > mean).
			Aggregate(0.0, (s, i) => s + histogram[i]);
			double divisible = this.count;
			return this.count != 0 ? values / divisible * 100 : 0;
		}

		public double PercentageLeftOfMean(int mean, double segment)
		{
			double leftBar;
			leftBar = mean -segment;

			var values = keys.Select(key => key).
			Where(y => y > leftBar && y < mean).
			Aggregate(0.0, (s, i) => s + histogram[i]);
			double divisible = this.count;
			return this.count != 0 ? values / divisible * 100 : 0;
		}

		private void CreateTempObject(SparseHistogram temp, double stdDev)
		{
			int counter = 0;
			foreach (int key in keys)
			{
				counter++;

				// With fewer than 40 keys lowbar is 0 and nothing is skipped at the low end; e.g.
				// 200 keys give lowbar 5 and highBar 195.
				int lowbar = (int)(keys.Count * 0.025);
				int highBar = (int)(keys.Count * 0.975);

				if (counter < lowbar)
					continue;
				// With 20 keys or fewer no keys are dropped at the high end.
				if (counter > highBar && keys.Count > 20)
					break;

				temp.histogram[key] = histogram[key];
				if (key < temp.minValue)
				{
					temp.minValue = key;
				}
				if (key > temp.maxValue)
				{
					temp.maxValue = key;
				}
				// Weighted by occurrence so the trimmed Mean matches one built by adding each
				// pixel.
				temp.total += key * histogram[key];
				temp.count += histogram[key];
			}
			//Keys need to be updated.
			temp.ListCreation();
		}

		private double CalculateOccurrenceStdDev()
		{
			long TotalMeanOccurrences;
			int size = this.CalculateOccurrenceMean(out TotalMeanOccurrences);
			if (size == 0) return 0;

			// Integer division, so the mean occurrence used for variance is truncated, e.g. 10
			// pixels over 4 keys gives 2.
			long meanTotal = TotalMeanOccurrences / size;
			var variance = keys.Select(key => meanTotal - histogram[key]).Select(z => z * z);

			//Finally, determines square root.
			double stdDev = Math.Sqrt((float)variance.Sum() / size);
			this.occurrenceStdDev = stdDev;
			return stdDev;
		}

		private int CalculateOccurrenceMean(out long TotalMeanOccurrences)
		{
			int size = 0;
			TotalMeanOccurrences = 0;
			//Determines mean.
			foreach (int key in keys)
			{
				TotalMeanOccurrences += histogram[key];
				size++;
			}

			// Also caches the truncated mean, so OccurrenceMean can be 0 for sparse data and then
			// recompute on every read.
			occurrenceMean = size > 0 ? (int)(TotalMeanOccurrences / size) : 0;
			return size;
		}

		private void AddSingleValue(int[] values)
		{
			foreach (int key in values)
			{
				int val;
				if (histogram.TryGetValue(key, out val))
				{
					histogram[key] = val + 1;
				}
				else
				{
					histogram[key] = 1;
				}
				if (key < minValue)
				{
					minValue = key;
				}
				if (key > maxValue)
				{
					maxValue = key;
				}
				total += key;
				count++;
			}
		}

		/// <summary>
		/// Calculate the StdDev for all data.
		/// </summary>
		private void CalculateStdDev()
		{
			if (this.count == 0) return;

			int count = 0;
			double mean = 0.0;
			double sum = 0.0;

			// Weighted running update: each key adds histogram[key] samples at once, keeping mean
			// and the sum of squared deviations without a second pass.
			foreach (int key in keys)
			{
				if (histogram.ContainsKey(key))
				{
					int temp = histogram[key] + count;
					double delta = key - mean;
					double rRvalue = delta * count / temp;
					mean += rRvalue;
					sum += count * delta * rRvalue;
					count = temp; 
				}	
			}
			// sum is truncated to an int before dividing, so the stored value is an integer
			// variance, not its square root.
			stdDev = Math.Abs((int)sum / count);
		}

		/// <summary>
		/// Dump this histogram data out to a file, one line per intensity in ascending
		/// order, holding the number of pixels of that intensity.
		/// </summary>
		/// <param name="fileName">name of file to dump out</param>
		public void DataDump(string fileName)
		{
			using (StreamWriter writetext = new StreamWriter(fileName))
			{
				foreach (int key in keys)
				{
					// Only counts are written; intensities are implied by ascending order and gaps
					// between them are lost.
					writetext.WriteLine("{0}", histogram[key]);
				}
			}
		}

		/// <summary>
		/// This function returns an enumerator (i.e. you can use foreach()), which 
		/// returns all the non-zero bins from the histogram.  Note this automatically deals
		/// with negative and positive indices.
		/// </summary>
		/// <returns></returns>
		public void GetWindowLevel(out int windowCenter, out int windowWidth)
		{
			windowCenter = Median;
			windowWidth = (int)(StdDev * 2);
		}

		public IEnumerable<KeyValuePair<int, uint>> GetBins()
		{
		    foreach (KeyValuePair<int, int> pair in histogram)
			{
				// Counts are cast to uint; all stored counts are positive, so nothing changes
				// sign.
				yield return new KeyValuePair<int, uint>(pair.Key, (uint)pair.Value);
			}
		}

		public void AddHistogram(IHistogram histogram)
		{
			foreach (KeyValuePair<int, uint> pair in histogram.GetBins())
			{
				int key = pair.Key;
				int val = (int)pair.Value;
				if (this.histogram.ContainsKey(key))
				{
					this.histogram[key] = this.histogram[key] + val;
				}
				else
				{
					this.histogram[key] = val;
				}
				if (key < minValue)
				{
					minValue = key;
				}
				if (key > maxValue)
				{
					maxValue = key;
				}
				total += key * val;
				// Weighted like CreateTempObject so Mean stays valid after merging; keys is not
				// rebuilt, so Median and the percentage methods still use the old key list.
				count += val;
				//Since the histogram changed, these needs to be recalculated.
				this.stdDev = 0;
				this.occurrenceMean = 0;
				this.occurrenceStdDev = 0.0;
			}
		}

		/// <summary>
		/// This adds up all bins between the min and max values (inclusive)
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public long CountRange(int min, int max)
		{
			long count = 0;

			foreach (var pair in histogram)
			{
				int key = pair.Key;
				if (key >= min && key <= max)
				{
					// Both ends inclusive; a min above max returns 0.
					count += pair.Value;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns a filtered histogram based on the min and max intensity
		/// </summary>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <returns></returns>
		public IHistogram FilterRange(int min, int max)
		{
			SparseHistogram newHistogram = new SparseHistogram();

			foreach (var pair in histogram)
			{
				int key = pair.Key;
				if (key >= min && key <= max)
				{
					// Only the bins are copied; min, max, total, count and keys of the result stay
					// at their empty values.
					newHistogram.histogram[key] = pair.Value;
				}
			}
			return newHistogram;
		}
	}
}
