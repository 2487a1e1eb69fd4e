/*
 * Stores one HistogramBin per integer value of an inclusive range and computes summary statistics
 * over them lazily. Each bin's CountChanged event sets a stale flag; each statistic getter
 * recomputes all statistics in one pass when that flag is set and otherwise returns cached fields.
 * Reset clears the counts with notifications suppressed and leaves zeroed statistics marked
 * current, and Dispose detaches the handlers so later count changes no longer mark the cache
 * stale.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Meltavex.Common.DicomImaging.Imaging.Analysis
{
    public class HistogramBinCollection : IEnumerable<HistogramBin>, IDisposable
    {
        /// <summary>
        /// The index of value v is v - minimum, held as _offset = -minimum; for -128..127 there are
        /// 256 bins, with value -128 at index 0 and 127 at index 255. NumericRange throws when
        /// minimum exceeds maximum.
        /// </summary>
        public HistogramBinCollection(int minimum, int maximum)
        {
            _range = new NumericRange(minimum, maximum);
            _offset = -minimum;
            long count = _range.Width;

            _bins = new HistogramBin[count];
            int value = minimum;
            for (int i = 0; i < count; i++)
            {
                _bins[i] = new HistogramBin(value++);
                _bins[i].CountChanged += HandleCountChanged;
            }
        }

        public double AverageValue
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _mean;
            }
        }

        public uint Count
        {
            get
            {
                return (uint)_bins.Length;
            }
        }

        public double Entropy
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _entropy;
            }
        }

        public HistogramBin HeaviestBin
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                // _heaviestBin stores a sample value, not an array index, so it goes through the
                // value indexer.
                return this[_heaviestBin];
            }
        }

        public int LargestStoredValue
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _storedRange.Maximum;
            }
        }

        public int MaximumBinValue
        {
            get
            {
                return _range.Maximum;
            }
        }

        public int MinimumBinValue
        {
            get
            {
                return _range.Minimum;
            }
        }

        public int OccupiedBins
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _occupiedBins;
            }
        }

        public int SmallestStoredValue
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _storedRange.Minimum;
            }
        }

        public double StandardDeviation
        {
            get
            {
                if (_statisticsReset)
                {
                    Statistics();
                }
                return _sigma;
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < _bins.Length; i++)
            {
                _bins[i].CountChanged -= HandleCountChanged;
            }

            ResetStatistics();
        }

        /// <summary>
        /// Both enumerators walk the bins in ascending value order and turn reads of Current before
        /// MoveNext or past the end into InvalidOperationException.
        /// </summary>
        public IEnumerator<HistogramBin> GetEnumerator()
        {
            return new WeakEnumerator(_bins);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new FastEnumerator(_bins);
        }

        /// <summary>
        /// While _noStatisticsReset is set, the bins' CountChanged events do not mark the cache
        /// stale; ResetStatistics then leaves zeroed statistics marked current until a bin changes
        /// again.
        /// </summary>
        public void Reset()
        {
            _noStatisticsReset = true;
            for (int i = 0; i < _bins.Length; i++)
            {
                _bins[i].Reset();
            }
            _noStatisticsReset = false;
            ResetStatistics();
        }

        /// <summary>
        /// A value outside the range gives an index outside the array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public HistogramBin this[int value]
        {
            get
            {
                return _bins[_offset + value];
            }
        }

        private void HandleCountChanged(object sender, EventArgs e)
        {
            if (!_noStatisticsReset)
            {
                _statisticsReset = true;
            }
        }

        /// <summary>
        /// ResetStatistics runs first because _occupiedBins and _entropy are accumulated and would
        /// otherwise add to old results; it also clears the stale flag.
        /// </summary>
        private void Statistics()
        {
            ResetStatistics();
            long totalCounts = 0;
            long totalValues = 0;
            double totalSquaredValues = 0.0;
            int maxValue = _range.Maximum;
            int minValue = _range.Minimum;
            int maxBin = 0;
            int maxCount = 0;

            for (int value = 0; value < _bins.Length; value++)
            {
                HistogramBin bin = _bins[value];
                // int times uint is computed as long, so large counts do not overflow the product.
                totalValues += bin.Value * bin.Count;
                totalSquaredValues += (double)bin.Value * (double)bin.Value * bin.Count;
                totalCounts += bin.Count;
                // Strictly greater keeps the lowest value among bins tied for the top count.
                if ((uint)maxCount < bin.Count)
                {
                    maxBin = bin.Value;
                    maxCount = (int)bin.Count;
                }
                if (bin.Count > 0)
                {
                    _occupiedBins++;
                    // maxValue starts at the range maximum and falls to the smallest occupied
                    // value, while minValue climbs to the largest; the stored range below is built
                    // as (smallest, largest).
                    if (bin.Value < maxValue)
                    {
                        maxValue = bin.Value;
                    }
                    if (bin.Value > minValue)
                    {
                        minValue = bin.Value;
                    }
                }
            }
            _mean = (double)totalValues / (double)totalCounts;

            // Population standard deviation as sqrt(E[x²] - mean²): for two samples of 1 and two
            // of 3, mean 2 and E[x²] 5 give sqrt(5 - 4) = 1.
            _sigma = Math.Sqrt(((double)totalSquaredValues / (double)totalCounts) - _mean * _mean);

            _heaviestBin = maxBin;

            _storedRange = new NumericRange(maxValue, minValue);

            double prob = 0;
            for (int value = 0; value < _bins.Length; value++)
            {
                HistogramBin bin = _bins[value];
                prob = ((double)bin.Count / (double)totalCounts);
                if (bin.Count > 0)
                {
                    _entropy = _entropy - (prob * Math.Log(prob));
                }
            }
            // Multiplying the natural-log sum by 1/ln 2 converts it to bits; two equally filled
            // bins give ln 2 ≈ 0.693 nats, which becomes 1 bit.
            _entropy = _entropy * 1.442695041;
        }

        /// <summary>
        /// Zeros every cached result and clears the stale flag, so the mean, deviation, entropy and
        /// occupied-bin count read after Reset or Dispose return these zeros until a bin count
        /// marks the cache stale again.
        /// </summary>
        private void ResetStatistics()
        {
            _statisticsReset = false;
            _mean = 0.0;
            _sigma = 0.0;
            _entropy = 0.0;
            _heaviestBin = 0;
            _occupiedBins = 0;
            if (_storedRange != null)
            {
                _storedRange = null;
            }
        }

        private int _offset;
        private HistogramBin[] _bins;
        private NumericRange _range;
        /// <summary>
        /// Starts true so the first statistic read computes everything.
        /// </summary>
        private bool _statisticsReset = true;
        private double _mean;
        private double _sigma;
        private double _entropy;
        private int _heaviestBin;
        private int _occupiedBins;
        private NumericRange _storedRange;
        /// <summary>
        /// Set only while Reset clears the bins, to keep HandleCountChanged from flagging the
        /// cache.
        /// </summary>
        private bool _noStatisticsReset;

        /// <summary>
        /// Backs the non-generic enumeration; both enumerators hold a reference to the collection's
        /// own bins array rather than a copy.
        /// </summary>
        private class FastEnumerator : IEnumerator
        {
            public FastEnumerator(HistogramBin[] bins)
            {
                this._bins = bins;
            }

            public bool MoveNext()
            {
                _index++;
                return _index < _bins.Length;
            }

            public void Reset()
            {
                _index = -1;
            }

            public object Current
            {
                get
                {
                    try
                    {
                        return _bins[_index];
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
            private HistogramBin[] _bins;
            private int _index = -1;
        }

        /// <summary>
        /// Backs the generic enumeration that foreach over HistogramBin uses.
        /// </summary>
        private class WeakEnumerator : IEnumerator<HistogramBin>
        {
            public WeakEnumerator(HistogramBin[] bins)
            {
                this._bins = bins;
            }

            public void Dispose()
            {
                _bins = null;
            }

            public bool MoveNext()
            {
                _index++;
                return _index < _bins.Length;
            }

            public void Reset()
            {
                _index = -1;
            }

            public HistogramBin Current
            {
                get
                {
                    try
                    {
                        return _bins[_index];
                    }
                    catch (IndexOutOfRangeException)
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            private HistogramBin[] _bins;
            private int _index = -1;
        }
    }
}
