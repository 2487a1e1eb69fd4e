/*
 * Image stack that feeds a fixed set of pixel sources to a PixelDistributer: DistributePixels
 * announces each source in order and then signals that all pixels are done. The region and
 * orientation given at construction are kept here and also handed to the distributer.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class PatternStack : IImageStack
    {
        PixelDistributer _pixelDistributer;
        PixelOrientation _pixelOrientation;
        PixelRegion _pixelRegion;

        IEnumerable<IPixelSource> _sources;

        /// <summary>
        /// Shared setup for the public constructors, which differ only in how the sources are
        /// supplied and whether a default orientation is used.
        /// </summary>
        protected PatternStack(PixelRegion pixelRegion, PixelOrientation orientation)
        {
            _pixelDistributer = new PixelDistributer();
            _pixelDistributer.PixelRegion = pixelRegion;

            _pixelRegion = pixelRegion;
            _pixelOrientation = orientation;

            _pixelDistributer.PixelOrientation = orientation;

        }

        /// <summary>
        /// The sequence is stored as given, not copied, and is enumerated again on every
        /// DistributePixels call.
        /// </summary>
        public PatternStack(PixelRegion pixelRegion, IEnumerable<IPixelSource> sources)
            : this(pixelRegion, new PixelOrientation())
        {
            _sources = sources;
        }

        public PatternStack(PixelRegion pixelRegion, IPixelSource source)
            : this(pixelRegion, new PixelOrientation())
        {
            var list = new List<IPixelSource>(1);
            list.Add(source);
            _sources = list;
        }

        public PatternStack(PixelRegion pixelRegion, PixelOrientation orientation, IPixelSource source)
            : this(pixelRegion, orientation)
        {
            var list = new List<IPixelSource>(1);
            list.Add(source);
            _sources = list;
        }



        public PixelDistributer PixelDistributer { get { return _pixelDistributer; } }

        public void DistributePixels(IProgressTracker progressTracker)
        {
            foreach (var source in _sources)
            {
                _pixelDistributer.SendPixelSourceReady(source);
            }

            _pixelDistributer.SendPixelsDone();
            
        }

        public void ReleaseDistributer()
        {
            // After this, PixelDistributer returns null and DistributePixels cannot run, so
            // distribution must come first.
            _pixelDistributer = null;
        }

        public PixelInfo PixelInfo { get { return _pixelRegion.PixelInfo; } }
        public PixelOrientation PixelOrientation  { get { return _pixelOrientation; } }
        public PixelRegion PixelRegion { get { return _pixelRegion; } }
        public bool IsValid { get { return true; } }

    }
}
