using System;
using System.Collections.Generic;

namespace Meltavex.Libraries.Dicom
{
    public interface IHistogram
    {
        /// <summary>
        /// Signed and unsigned overloads let both pixel representations feed the same bins.
        /// </summary>
        void AddIntensity(short intensity);

        void AddIntensity(ushort intensity);

        /// <summary>
        /// p must point to at least len readable values. This must be called from an unsafe
        /// context.
        /// </summary>
        unsafe void AddIntensities(short* p, int len);

        unsafe void AddIntensities(ushort* p, int len);

        /// <summary>
        /// Count of pixels
        /// </summary>
        long Count { get; }

        /// <summary>
        /// Minimum intensity value
        /// </summary>
        int MinValue { get; }

        /// <summary>
        /// Maximum intensity value
        /// </summary>
        int MaxValue { get; }

        /// <summary>
        /// Range of intensity values (the maximum minus the minimum)
        /// </summary>
        int Range { get; }

        /// <summary>
        /// The mean intensity value
        /// </summary>
        double Mean { get; }

        /// <summary>
        /// The standard deviation of the intensity
        /// </summary>
        double StdDev { get; }

        /// <summary>
        /// The median intensity value
        /// </summary>
        int Median { get; }

        /// <summary>
        /// Each pair is an intensity and the number of pixels counted at it.
        /// </summary>
        IEnumerable<KeyValuePair<int, uint>> GetBins();

        void AddHistogram(IHistogram histogramToAdd);

        /// <summary>
        /// Returns a new histogram rather than changing this one; the same holds for FilterRange.
        /// </summary>
        IHistogram FilterOutliers();

        /// <summary>
        /// Counts pixels with intensities from min to max.
        /// </summary>
        long CountRange(int min, int max);

        IHistogram FilterRange(int min, int max);

        /// <summary>
        /// Derives a window center and width from the intensity distribution, for setting the
        /// initial display contrast.
        /// </summary>
        void GetWindowLevel(out int windowCenter, out int windowWidth);
    }
}
