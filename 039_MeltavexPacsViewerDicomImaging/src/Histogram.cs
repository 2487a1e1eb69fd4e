/*
 * Fixed-bin histogram over a value range. It also keeps a running count, sum and sum of squares,
 * so the mean and sample standard deviation come out without storing values. Values arrive one at
 * a time through AddPixelValue, or as ready-made bin counts through AddValue.
 */
using System;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    public class Histogram
    {
        private uint _numberBins;
        private float _binsize;
        private uint[] _bins;
        private float _rangeMin;
        private float _rangeMax;
        private uint _samples;
        private double _sum;
        private double _sumsq;

        public uint NumberBins
        {
            get { return _numberBins; }
        }

        public float RangeMin
        {
            get { return _rangeMin; }
        }

        public float RangeMax
        {
            get { return _rangeMax; }
        }

        public uint[] Bins
        {
            get { return _bins; }
        }

        public uint Samples
        {
            get { return _samples; }
        }

        float _xmin = float.MaxValue;
        float _xmax = float.MinValue;

        /// <summary>
        /// numberBins must be at least 1. With zero the bin array is empty, and the clamp in
        /// AddPixelValue wraps to an out-of-range index.
        /// </summary>
        public Histogram(uint numberBins, float min, float max)
        {
            _numberBins = numberBins;
            _binsize = 1.0f / _numberBins;
            _bins = new uint[_numberBins];
            _rangeMin = min;
            _rangeMax = max;
        }

        public float Average
        {
            get 
            {
                // 0 when Samples is 0; otherwise the sum divided by Samples.
                if (_samples == 0)
                {
                    return 0;
                }
                return (float)(_sum / _samples);
            }
        }

        public float StDev
        {
            get
            {
                if (_samples <= 1)
                {
                    return 0;

                }
                // Sample variance from the running sums with n-1 in the denominator, and small
                // negative rounding results are clamped to 0. For example, values 2, 4, 6 give (56
                // - 144/3) / 2 = 4, so StDev is 2.
                var n = (_sumsq - ((_sum * _sum) / _samples)) / (_samples - 1);
                if(n < 0)
                {
                    return 0;
                }
                return (float)Math.Sqrt(n);
            }
        }

        /// <summary>
        /// Returns the lower edge of the bin, not its midpoint. With 10 bins over 0..100, bin 3
        /// gives 30.
        /// </summary>
        public float GetBinCenter(uint bin)
        {
            return ((float)bin / (float)_numberBins) * (_rangeMax - _rangeMin) + _rangeMin;
        }

        /// <summary>
        /// Adds to the bin and Samples only; the sums behind Average and StDev are left unchanged.
        /// </summary>
        public void AddValue(uint bin, uint value)
        {
            _bins[bin] += value;
            _samples += value;
        }

        public void AddPixelValue(float val)
        {
            // Values at or below RangeMin go to bin 0, and values at or above RangeMax go to the
            // last bin. For example, with 100 bins over -2000..2000, value 0 maps to
            // (2000/4000)*100 = bin 50.
            uint bin = val <= _rangeMin ? 0 : (uint)(((val - _rangeMin) / (_rangeMax - _rangeMin)) * _numberBins);
            
            if(bin >= _numberBins)
            {
                bin = _numberBins - 1;
            }

            _bins[bin]++;
            _samples++;

            if (val > _xmax)
                _xmax = val;
            if (val < _xmin)
                _xmin = val;

            _sum += val;
            _sumsq += (double)val * val;

        }

    }
}
