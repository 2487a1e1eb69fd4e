/*
 * Accumulates weighted running sums over histogram bins, so that count, extremes, mean, variance
 * and standard deviation come out without storing the values. Callers feed bins through AddBin. A
 * default instance has zero samples and reports itself invalid.
 */
using System;

namespace Meltavex.PACS.Graphics
{
    public struct HistogramStats
    {
        private uint _count;
        private uint _nonZeroBins;
        private float _min;
        private float _max;
        private double _sum;
        private double _sum2;
        private uint _maxHeight;

        public bool Valid { get { return _count != 0; } }

        public uint Samples // precise count of total samples (could be a hist of floats with fraction counts otherwise)
        {
            get { return _count; } 
        }

        public uint NonZeroBins
        {
            get { return _nonZeroBins; }
        }

        public float Min
        {
            get { return _min; }
        }

        public float Max
        {
            get { return _max; }
        }

        public uint MaxHeight
        {
            get { return _maxHeight; }
        }

        public float Average
        {
            get
            {
                if (_count == 0)
                    return 0;
                return (float)_sum / (float)_count;
            }
        }

        public float Variance
        {
            get
            {
                if( _count <= 1 )
                    return 0;
                // Sample variance from the running sums, (sum2 - sum²/n)/(n-1). Example: values 0
                // and 1, once each, give sum 1, sum2 1 and n 2, so (1 - 0.5)/1 = 0.5.
                return (float)((_sum2-_sum*_sum/_count)/(_count-1));
            }
        }

        public float StDev  // using n-1 to correct for bias
        {
            get
            {
                if (_count <= 1)
                    return 0;
                // Math.Abs stops rounding that pushes the difference slightly negative from giving
                // Math.Sqrt a NaN.
                return (float)Math.Sqrt( Math.Abs((_sum2-_sum*_sum/_count)/(_count-1)) );
            }
        }

        public void AddBin( float val, uint count )
        {
            // Empty bins change nothing, not even NonZeroBins.
            if (count > 0)
            {
                if( _max < val )
                    _max = val;
                // The first non-empty bin always sets the minimum, since a fresh struct's _min is
                // 0.
                if (_count == 0 || _min > val)
                    _min = val;
                // Counts calls rather than distinct values, so adding the same value twice counts
                // it twice.
                _nonZeroBins++;
                _count += count;
                _sum += count * val;
                _sum2 += count * val * val;
                if (count > _maxHeight)
                    _maxHeight = count;
            }
        }
    }
}
