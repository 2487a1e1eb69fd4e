/*
 * Counts 16-bit pixel intensities in a fixed 65536-entry array indexed by raw value, then derives
 * statistics, filtered copies and a window center and width from it. Signed values are stored
 * shifted up by 32768, and _offset (-32768 for signed, 0 otherwise) maps a bin index back to a
 * real intensity in reported results. Bins are filled through AddIntensity, AddIntensities or
 * AddHistogram before statistics are read, and each property rescans the whole array on every
 * call, so nothing is cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meltavex.Libraries.Dicom
{
    /// <summary>
    /// Faster implementation of <see cref="IHistogram"/>.
    /// </summary>
    /// <remarks>
    /// Performs histogram calculations in less time, but with more memory usage (65536 x sizeof(uint) + internal overhead).
    /// Preferred use would be to discard instances when finished with histograms to conserve memory.
    /// </remarks>
    public class FastHistogram : IHistogram
    {
        /// <summary>
        /// Added to a bin index to report a real value; for a signed histogram, bin 0 stands for
        /// -32768.
        /// </summary>
        private readonly int _offset;
        /// <summary>
        /// One counter per possible 16-bit value, so adding a sample is a single increment with no
        /// search.
        /// </summary>
        private readonly uint[] _bins = new uint[65536];

        public FastHistogram(Boolean signed = false)
        {
            _offset = signed ? Int16.MinValue : 0;
        }

        #region Add Intensity

        public void AddIntensity(UInt16 u)
        {
            _bins[u]++;
        }

        public void AddIntensity(Int16 s)
        {
            // Shifts -32768..32767 into 0..65535; for example -5 lands in bin 32763.
            _bins[s + 32768]++;
        }


        public unsafe void AddIntensities(UInt16* p, Int32 len)
        {
            // The pre-decrement runs the body exactly len times, and a len of zero or less adds
            // nothing; the caller must supply len readable values at p.
            while (--len >= 0)
            {
                _bins[*p++]++;
            }
        }

        public unsafe void AddIntensities(Int16* p, Int32 len)
        {
            while (--len >= 0)
            {
                _bins[*p++ + 32768]++;
            }
        }

        #endregion

        #region Properties
        public Int64 Count
        {
            get
            {
                // Each element is widened to long before summing, since the total over all bins
                // can exceed the range of uint.
                return _bins.Sum(i => (long)i);
            }
        }

        public Int32 MinValue
        {
            get
            {
                for (var i = 0; i < 65536; i++)
                {
                    if (_bins[i] != 0)
                        return i + _offset;
                }
                // An empty histogram reports 0.
                return 0;
            }
        }

        public Int32 MaxValue
        {
            get
            {
                for (var i = 65535; i >= 0; i--)
                {
                    if (_bins[i] != 0)
                        return i + _offset;
                }
                return 65535;
            }
        }

        public Int32 Range
        {
            get { return MaxValue - MinValue; }
        }

        public Double Mean
        {
            get
            {
                var sum = 0ul;
                var count = 0ul;
                for (var i = 0; i < 65536; i++)
                {
                    var v = _bins[i];
                    if (v != 0)
                    {
                        count += v;
                        // Weighted by bin index, with the offset applied once after dividing; bins
                        // 10 (count 2) and 20 (count 1) give sum 40, count 3 and a mean of 13.33
                        // before the offset.
                        sum += ((ulong)i * v);
                    }
                }
                return (count == 0) ? 0 : ((double)sum / count) + _offset;
            }
        }

        public Int32 Median
        {
            get
            {
                return DoMedian() + _offset;
            }
        }

        private Int32 MedianOld
        {
            get
            {
                // Half the sample count, rounded up; walking the bins upward, the first bin that
                // brings this to zero or below holds the median sample, so for 5 samples it is the
                // third.
                long count = ((Count + 1) / 2);
                if (count == 0)
                    return 0;
                for (var i = 0; i < 65536; i++)
                {
                    if (_bins[i] != 0)
                    {
                        count -= _bins[i];
                        if (count <= 0)
                            return i;
                    }
                }
                return 0;
            }
        }

        private Int32 DoMedian()
        {
            // Counts occupied bins, not samples, so the result is the middle occupied index
            // however many samples each bin holds.
            var num = _bins.Count(v => v != 0);

            // An odd number of occupied bins yields the middle key; an even number averages the
            // two middle keys and truncates, so keys 10 and 13 give 11.
            if ((num % 2) == 1)
            {
                // has a singular median value
                return GetBins().Skip(num / 2).First().Key;
            }
            // has two middle values
            return (Int32)GetBins().Skip((num / 2) - 1).Take(2).Average(x => x.Key);
        }

        public Double StdDev
        {
            get
            {
                var count = Count;
                if (count == 0)
                    return 0;

                // The mean is moved back into bin-index space so that diff compares against the
                // raw index i.
                var mean = Mean - _offset;
                double sumSqrs = 0;
                for (var i = 0; i < 65536; i++)
                {
                    var v = _bins[i];
                    if (v != 0)
                    {
                        var diff = mean - i;
                        sumSqrs += (v * diff * diff);
                    }
                }
                // Divides by the sample count rather than count minus one.
                return Math.Sqrt(sumSqrs / count);
            }
        }

        #endregion

        public void AddHistogram(IHistogram histogramToAdd)
        {
            // Same-type sources are merged bin by bin; any other source goes through its GetBins
            // keys, which must fall in 0..65535 to index the array.
            if (histogramToAdd is FastHistogram)
            {
                var fhist = histogramToAdd as FastHistogram;
                for (var i = 0; i < 65536; i++)
                {
                    var v = fhist._bins[i];
                    if (v != 0)
                        _bins[i] += v;
                }
                return;
            }
            foreach (var kvp in histogramToAdd.GetBins())
            {
                _bins[kvp.Key] += kvp.Value;
            }
        }

        public IEnumerable<KeyValuePair<Int32, UInt32>> GetBins()
        {
            for (var i = 0; i < 65536; i++)
                if (_bins[i] != 0)
                    yield return new KeyValuePair<int, uint>(i, _bins[i]);
        }

        public IHistogram FilterOutliers()
        {
            var fhist = new FastHistogram(_offset != 0);

            var index = 0;
            var bins = GetBins().Where(x => x.Value != 0).ToList();
            // The bounds are positions among occupied bins, not sample counts: 100 occupied bins
            // give 2 and 97, compared against a 1-based index.
            var lowerBound = (Int32)(bins.Count * 0.025);
            var upperBound = (Int32)(bins.Count * 0.975);
            foreach (var kvp in bins)
            {
                index++;
                if (index < lowerBound)
                    continue;
                if (index <= upperBound || bins.Count <= 20)
                    fhist._bins[kvp.Key] = kvp.Value;
            }

            return fhist;
        }


        public Int64 CountRange(Int32 min, Int32 max)
        {
            var count = 0L;
            // Converts real intensities to bin indices and clamps them to the array, so limits
            // outside the range are accepted and a min above max yields 0.
            var minIndex = Math.Max(0, min - _offset);
            var maxIndex = Math.Min(65535, max - _offset);
            for (var i = minIndex; i <= maxIndex; i++)
            {
                count += _bins[i];
            }
            return count;
        }


        public IHistogram FilterRange(Int32 min, Int32 max)
        {
            // The copy keeps the same signedness and holds only the bins inside the clamped range.
            var fhist = new FastHistogram(_offset != 0);
            var minIndex = Math.Max(0, min - _offset);
            var maxIndex = Math.Min(65535, max - _offset);
            for (var i = minIndex; i <= maxIndex; i++)
            {
                fhist._bins[i] = _bins[i];
            }
            return fhist;
        }

        public void GetWindowLevel(out Int32 windowCenter, out Int32 windowWidth)
        {
            // The center is the count-weighted median and the width is twice the standard
            // deviation, truncated, so a StdDev of 150.7 gives 301.
            windowCenter = MedianOld + _offset;
            windowWidth = (Int32)(StdDev * 2);
        }
    }
}
