/*
 * Builds a frequency histogram of normalized pixel values, counting only the red channel of each
 * pixel, and derives summary statistics from it. Pixels arrive through the IPixelDestination
 * members (Write, SetPixelValue) or from a PixelDistributer: on PixelSourceReady the source fills
 * this histogram, and on PixelsDone both statistics sets are recomputed and Changed is raised. The
 * bin array and the sample count are the shared state. The Stats and Stats2 getters cache their
 * results and recompute when the cache is invalid or holds fewer samples than the current count.
 * Median, Skew and the pixel search helpers read the bins directly or through Stats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics
{
    public class Histogram : IPixelDestination
    {
        /// <summary>
        /// Pixel type and presentation id; the type fixes the bin count and the byte size that
        /// Write uses per pixel.
        /// </summary>
        private PixelInfo _pixelInfo;
        /// <summary>
        /// Times the statistics passes; it is started and stopped around each pass but never reset
        /// here, so OnPixelsDone reports a running total.
        /// </summary>
        private Stopwatch calcSW;

        private uint _numberOfBins;
        /// <summary>
        /// Width of one bin in normalized color, 1/_numberOfBins; with 256 bins it is 0.00390625,
        /// so bin i covers [i/256, (i+1)/256).
        /// </summary>
        private float _colorToBin;
        private uint[] _bins;

        /// <summary>
        /// Total samples added; the Stats getters compare their cached sample count against it to
        /// detect pixels added since the last calculation.
        /// </summary>
        private uint _count;
        /// <summary>
        /// Cached statistics over all samples and over the trimmed middle; a default HistogramStats
        /// reports itself invalid, which forces a recalculation.
        /// </summary>
        private HistogramStats _stats;
        private HistogramStats _stats2;
        public double AndersonDarlingResults = 0;
        public double StudentTTestResults = 0;
        public bool isLastGood = false;

        public event EventHandler Changed;

        /// <summary>
        /// Raised after OnPixelsDone has refreshed both caches.
        /// </summary>
        protected virtual void OnChanged(EventArgs e)
        {
            if (Changed != null) Changed(this, e);
        }

        /// <summary>
        /// Wraps the type and presentation id in a new PixelInfo and defers to the main
        /// constructor.
        /// </summary>
        public Histogram(PixelType pixelType, string presentationId)
            : this (new PixelInfo(pixelType){PresentationId = presentationId})
        {
        }

        public Histogram(  PixelInfo pixelInfo )
        {
            _pixelInfo = pixelInfo;
            // The bin count must be set first, because _colorToBin and _bins both derive from it.
            _numberOfBins = GetDefaultNumberOfBins();
            _colorToBin = 1.0f / _numberOfBins;
            _bins = new uint[_numberOfBins];
            calcSW = new Stopwatch();
        }

        public void Clear()
        {
            // Zeroes the counts in place and keeps the array size; the caches are discarded so the
            // next query recalculates.
            Array.Clear(_bins, 0, _bins.Length);
            _count = 0;
            InvalidateStats();
        }

        /// <summary>
        /// Copies pixel info, bin layout, count and bin contents from another histogram, reusing
        /// the existing array when the lengths match. Cached statistics are not copied; the getters
        /// recompute only when a cache is invalid or holds fewer samples than the copied count.
        /// </summary>
        public void CopyFrom( Histogram other )
        {
            _pixelInfo = other._pixelInfo;
            _numberOfBins = other._numberOfBins;
            _colorToBin = other._colorToBin;
            _count = other._count;
            if (_bins == null || _bins.Length != other._bins.Length)
                _bins = new uint[other._bins.Length];
            Array.Copy(other._bins,_bins,other._bins.Length);
        }

        /// <summary>
        /// Lazily yields each bin's center color once per sample in that bin, in ascending bin
        /// order, so the sequence is the samples sorted to bin resolution and its length equals the
        /// total count.
        /// </summary>
        public IEnumerable<float> GetSortedValues()
        {
            for( uint i=0; i<_numberOfBins; ++i )
            {
                if( _bins[i] > 0 )
                {
                    float binColor = GetBinColor(i);
                    for(uint c=_bins[i]; c>0; --c) // very inefficient for large numbers
                        yield return binColor;     // but we don't need this very often
                }
            }
        }

        /// <summary>
        /// Chooses the bin count from the pixel type: 256 for UnsignedByte and ARGB, 1024 for
        /// ABGR10 and ABGR16F, and 65536 for every other type.
        /// </summary>
        protected uint GetDefaultNumberOfBins()
        {
            switch( _pixelInfo.PixelType )
            {
                case PixelType.UnsignedByte:
                case PixelType.ARGB:
                    return 256;
                case PixelType.ABGR10:
                case PixelType.ABGR16F:
                    return 1024;
                case PixelType.UnsignedShort:
                case PixelType.ABGR16:
                    return 65536;
                case PixelType.ABGR32F:
                default:
                    return 65536;
            }
        }

        public void AddDistributer(PixelDistributer distributer) 
        {
            // PixelSourceReady makes the source fill this histogram through its IPixelDestination
            // members; PixelsDone then computes both statistics and raises Changed.
            distributer.PixelSourceReady += OnPixelSourceReady;
            distributer.PixelsDone += OnPixelsDone;
        }

        public PixelType PixelType
        {
            get { return _pixelInfo.PixelType; }
        }

        public string PresentationId
        {
            get { return _pixelInfo.PresentationId; }
        }
        
        public HistogramStats Stats
        {
            get
            {
                // Recalculates when nothing is cached or pixels were added since the cache was
                // built, which shows as the cached sample count falling below _count.
                if (!_stats.Valid || _stats.Samples<_count)
                    _stats = CalculateStats();
                return _stats;
            }
        }

        public HistogramStats Stats2
        {
            get
            {
                if (!_stats2.Valid || _stats2.Samples<_count)
                    _stats2 = CalculateStatsNoOutliers();
                return _stats2;
            }
        }

        public float GetBinColor( uint bin )
        {
            // Returns the center of the bin in normalized color: with 256 bins, bin 0 gives
            // 0.5/256 ≈ 0.00195 and bin 255 gives ≈ 0.998.
            return (bin + 0.5f) * _colorToBin;
        }

        public uint GetBinNumber( float color )
        {
            // Scales by _numberOfBins - 1 so that a color of 1.0 lands in the last bin; with 256
            // bins, 0.5 gives floor(127.5) = 127.
            return (uint)Math.Floor( color*(_numberOfBins-1) );
        }

        public uint[] Bins
        {
            // Returns the live array, not a copy; writes through it change the histogram without
            // updating _count or the caches.
            get { return _bins;  }
        }

        public void AddPixelValue( PixelValue v )
        {
            // Scales R by the bin count and truncates: with 256 bins, R = 0.5 goes to bin 128, and
            // R = 1.0 gives 256, which the next check clamps to 255.
            uint binNumber = (uint)(v.R*_numberOfBins);
            if (binNumber >= _numberOfBins)
                binNumber = _numberOfBins - 1;
            if (binNumber < 0)
                binNumber = 0;
            _bins[ binNumber ]++;
            _count++;
        }

        public void InvalidateStats()
        {
            // Default structs have zero samples and so report invalid, which makes the next Stats
            // or Stats2 access recalculate.
            _stats = new HistogramStats();
            _stats2 = new HistogramStats();
        }

        protected HistogramStats CalculateStats()
        {
            var ans = new HistogramStats();
            calcSW.Start();
            for (int i = 0; i < _numberOfBins; i++)
            {
                uint binCount = _bins[i];
                if( binCount > 0 )
                {
                    // Uses the bin's lower edge i/_numberOfBins as its value, not the center that
                    // GetBinColor returns.
                    float binColor = i*_colorToBin;
                    ans.AddBin(binColor,binCount);
                }
            }
            calcSW.Stop();
            return ans;
        }

        public double Median
        {
            get
            {
                // Rank of the median sample, counted from 1; an empty histogram returns 0.
                long median = (_count + 1)/2;
                if (median == 0)
                    return 0;
                // Subtracts bin counts until the rank is used up, then returns that bin's lower
                // edge. Example: counts 2 and 3 in bins 0 and 1 give a rank of 3; after bin 0 it
                // is 1 and after bin 1 it is -2, so the result is 1 * _colorToBin.
                for( int i=0; i< _numberOfBins; i++)
                {
                    if( _bins[i] != 0 )
                    {
                        median -= _bins[i];
                        if( median <= 0 )
                            return i * _colorToBin;
                    }
                }
                return 0;
            }
        }

        public double Skew
        {
            get
            {
                // Third standardized moment. Each bin's lower edge is centered on the mean,
                // divided by the sample deviation, cubed and weighted by its count, and the sum is
                // divided by _count. A zero deviation or an empty histogram returns 0 and so
                // avoids dividing by zero.
                double u = Stats.Average;
                double stdev = Stats.StDev;
                double sum = 0;
                if( stdev == 0 ||_count == 0 )
                    return 0;
                for (int i = 0; i < _numberOfBins; i++)
                {
                    if( _bins[i]!=0 )
                    {
                        double x = (i * _colorToBin - u) / stdev; // center and normalize
                        sum += _bins[i] * x * x * x; // cubed
                    }
                }
                return (sum / _count);
            }
        }

        protected HistogramStats CalculateBrightnessStats(float minColor, float maxColor)
        {
            // we deliberately count only unique values, since they supposedly matter
            // for DICOM brightness controls
            uint minBin = GetBinNumber(Math.Max(0, minColor));
            // Both ends are clamped to [0, 1] before mapping, so the loop stays inside the bin
            // array.
            uint maxBin = GetBinNumber(Math.Min(1, maxColor));
            var ans = new HistogramStats();
            for (uint bin = minBin; bin <= maxBin; bin++)
            {
                uint binCount = _bins[bin];
                if (binCount > 0)
                {
                    // Adds the bin's count as the value with weight 1, so the result describes the
                    // bin heights over distinct values rather than the colors themselves.
                    ans.AddBin( binCount, 1 );
                }
            }
            return ans;
        }

        protected HistogramStats CalculateStatsNoOutliers()
        {
            return CalculateStatsMiddleBins();
        }

        // First, smallest, and large individual values don't count
        protected HistogramStats CalculateStatsMiddleBins()
        {
            uint numUsed = 0;
            // first count them
            for (int i = 0; i < _numberOfBins; i++)
            {
                if (_bins[i] > 0)
                    numUsed++;
            }

            // if there are too few, this breaks down, so we'll use the 
            // all-points version
            if( numUsed < 20 )
            {
                return CalculateStatsMiddleSamples();
            }

            var ans = new HistogramStats();
            // Drops the lowest 5% of the non-empty bins and then includes numberToInclude bins, so
            // the top 5% are cut by the early break. Example: 100 used bins give 5 ignored and 90
            // included, and the last 5 non-empty bins are never read.
            uint numberToIgnore = (uint)Math.Floor(numUsed*0.05);
            uint numberToInclude = numUsed-2*numberToIgnore;
            uint includeCount = 0;
            calcSW.Start();
            for (int i = 0; i < _numberOfBins; i++)
            {
                uint binCount = _bins[i];
                // Each skipped bin counts as one, however many samples it holds.
                if( binCount > 0 && numberToIgnore > 0 )
                {
                    --numberToIgnore;
                    binCount = 0;
                }

                if( binCount > 0 )
                {
                    includeCount++;
                    float binColor = i * _colorToBin;
                    ans.AddBin(binColor, binCount);
                }

                if (includeCount >= numberToInclude)
                    break;
            }
            calcSW.Stop();
            return ans;
        }

        // First, smallest, and large individual samples don't count
        protected HistogramStats CalculateStatsMiddleSamples()
        {
            var ans = new HistogramStats();
            // Trims 5% of the samples from each end. Example: 100 samples give 5 ignored and 90
            // included; a first bin of 3 loses all 3, and a second bin of 4 loses 2 and keeps 2.
            uint numberToIgnore = (uint)Math.Floor(_count * 0.05);
            uint numberToInclude = _count - 2*numberToIgnore;
            uint includeCount = 0;
            calcSW.Start();
            for (int i = 0; i < _numberOfBins; i++)
            {
                uint binCount = _bins[i];
                if (binCount > 0 && numberToIgnore > 0)
                {
                    var b = Math.Min(binCount, numberToIgnore);
                    binCount -= b;
                    numberToIgnore -= b;
                }

                // Clips the bin at the top so that exactly numberToInclude samples are added; the
                // upper samples that remain are cut by the break below.
                if( binCount>0 && includeCount+binCount>numberToInclude )
                    binCount = (uint)(numberToInclude-includeCount);

                if (binCount > 0)
                {
                    includeCount += binCount;
                    float binColor = i * _colorToBin;
                    ans.AddBin(binColor, binCount);
                }

                if (includeCount >= numberToInclude)
                    break;
            }
            calcSW.Stop();
            return ans;
        }

        public float FractionPixelsInWindow(float min, float max)
        {
            // Sums the counts of the bins covering [min, max], clamped to [0, 1], and divides by
            // the total sample count from Stats.
            uint minBin = GetBinNumber(Math.Max(0, min));
            uint maxBin = GetBinNumber(Math.Min(1, max));
            uint count = 0;
            for (uint bin = minBin; bin <= maxBin; bin++)
                count += _bins[bin];
            return (float)count/(float)Stats.Samples;
        }

        /// <summary>
        /// Returns the center of the first non-empty bin at or above the color's bin, searching up
        /// to the bin of the largest value. A color at or beyond that bin falls back to
        /// FindSmallerPixel, and a histogram that is empty or whose values all map to one bin
        /// returns the color unchanged.
        /// </summary>
        public float FindLargerPixel( float color )
        {
            uint colorAsBin = GetBinNumber(color);
            uint minBin = GetBinNumber(Stats.Min);
            uint maxBin = GetBinNumber(Stats.Max);
            if( minBin == maxBin || Stats.Samples == 0 )
                return color;
            if( colorAsBin < maxBin )
            {
                for (uint c=colorAsBin; c<=maxBin; ++c)
                {
                    if( _bins[c] > 0 )
                        return GetBinColor(c);
                }
            }
            return FindSmallerPixel(color);
        }

        /// <summary>
        /// Mirror of FindLargerPixel: searches down to the bin of the smallest value and falls back
        /// to FindLargerPixel when the color's bin is at or below it.
        /// </summary>
        public float FindSmallerPixel( float color )
        {
            uint colorAsBin = GetBinNumber(color);
            uint minBin = GetBinNumber(Stats.Min);
            uint maxBin = GetBinNumber(Stats.Max);
            if( minBin == maxBin || Stats.Samples == 0 )
                return color;
            if( colorAsBin > minBin )
            {
                for (uint c = colorAsBin; c >= minBin; --c)
                {
                    if (_bins[c] > 0)
                        return GetBinColor(c);
                }
            }
            return FindLargerPixel(color);
        }

        // not meaningful
        public PixelRegion PixelRegion
        { 
            // Reports an Int32.MaxValue extent, because the histogram has no spatial layout.
            get { return new PixelRegion(Int32.MaxValue, Int32.MaxValue, _pixelInfo); }
        }

        /// <summary>
        /// Position is ignored; only pixel values are counted.
        /// </summary>
        public void Seek(int x, int y)
        {
        }

        public void SetPixelValue(PixelValue v, int x, int y)
        {
            AddPixelValue(v);
        }

        PixelRegion IPixelDestination.PixelRegion
        {
            // The explicit interface version uses the three-dimensional region constructor.
            get { return new PixelRegion(Int32.MaxValue, Int32.MaxValue, Int32.MaxValue, _pixelInfo); }
        }

        public void Seek(int x, int y, int z)
        {
        }

        public void SetPixelValue(PixelValue v, int x, int y, int z)
        {
            AddPixelValue(v);
        }

        /// <summary>
        /// Decodes the raw run pixel by pixel in the histogram's pixel type and counts each one.
        /// </summary>
        public void Write(byte[] buffer, int offset, int bytes)
        {
            // The pixel count follows from the byte length and the type's pixel size; a trailing
            // partial pixel is not read.
            int count = bytes / Util.PixelSize(_pixelInfo.PixelType);
            using (var s = new System.IO.MemoryStream(buffer, offset, bytes))
            {
                PixelValue pv;
                for (int i = 0; i < count; i++)
                {
                    PixelValue.FromStream(_pixelInfo.PixelType, s, out pv);
                    AddPixelValue(pv);
                }
            }
        }

        private void OnPixelsDone(object sender, EventArgs e)
        {
            // Recomputes both caches eagerly so that listeners of Changed see current statistics.
            _stats = CalculateStats();
            _stats2 = CalculateStatsNoOutliers();
            Trace.WriteLine(String.Format("Histogram time {0:0.00} s.", calcSW.ElapsedMilliseconds/1000.0));
            OnChanged(new EventArgs());
        }

        private void OnPixelSourceReady(object sender, PixelSourceArgs e)
        {
            e.PixelSource.Fill(this);
        }
    }
}
