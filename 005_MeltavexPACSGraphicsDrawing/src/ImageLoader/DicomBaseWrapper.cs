/*
 * Abstract base for image sources that keep pixel metadata, a pixel region and an orientation,
 * while subclasses supply loading, memory handling and the pixel stream. DistributePixels asks the
 * subclass for its stream and pushes it through a lazily created distributer that is handed the
 * region object. AdjustSlopeIntercept replaces the rescale pair in PixelInfo and records factors
 * that turn a value stored under the old pair into one that gives the same real value under the
 * new pair.
 */
using Meltavex.PACS.Graphics.Drawing.Properties;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public abstract class DicomBaseWrapper : DisposableBase, IImage
    {
        protected PixelDistributer _pixelDistributer;
        protected PixelInfo _pixelInfo;
        protected PixelRegion _pixelRegion;
        protected PixelOrientation _pixelOrientation;
        /// <summary>
        /// Identity defaults (slope 1, intercept 0), so stored values need no conversion until
        /// AdjustSlopeIntercept records a change.
        /// </summary>
        protected float _adjustmentSlope = 1.0f;
        protected float _adjustmentIntercept = 0.0f;

        public abstract long GetMemorySize();
        public abstract bool Load();
        public abstract PixelStream GetPixelStream();
        public abstract void KeepInMemory();
        public abstract void ReleaseMemory();

        public PixelRegion PixelRegion
        {
            get { return _pixelRegion; }
        }

        public PixelInfo PixelInfo
        {
            get { return _pixelInfo; }
        }

        public PixelOrientation PixelOrientation
        {
            get { return _pixelOrientation; }
        }

        public PixelDistributer PixelDistributer
        {
            get
            {
                // Created on first access, taking whatever region object _pixelRegion holds at
                // that moment.
                if (_pixelDistributer == null)
                {
                    _pixelDistributer = new PixelDistributer();
                    _pixelDistributer.PixelRegion = _pixelRegion;
                }
                return _pixelDistributer;
            }
        }

        public DicomBaseWrapper()
        {
            _pixelInfo = new PixelInfo();
            _pixelOrientation = new PixelOrientation();
            // The region starts with zero extents and refers to the same PixelInfo instance this
            // wrapper exposes.
            _pixelRegion = new PixelRegion(0, 0, _pixelInfo);
        }

        public void DistributePixels()
        {
            PixelStream pixelStream = GetPixelStream();
            // A null stream sends nothing, not even the done signal.
            if (pixelStream != null)
            {
                this.PixelDistributer.SendPixelSourceReady(pixelStream);
                this.PixelDistributer.SendPixelsDone();
            }
        }

        public void AdjustSlopeIntercept(float newSlope, float newIntercept)
        {
            if (newSlope == _pixelInfo.RescaleSlope && newIntercept == _pixelInfo.RescaleIntercept)
            {
                return;
            }

            // Example: old pair (1, -1024), new pair (2, 0) gives slope 0.5 and intercept -512, so
            // stored 2048 (real 1024) becomes 512, and 2 × 512 + 0 = 1024.
            _adjustmentSlope = _pixelInfo.RescaleSlope / newSlope;
            _adjustmentIntercept = (_pixelInfo.RescaleIntercept - newIntercept) / newSlope;

            _pixelInfo.RescaleSlope = newSlope;
            _pixelInfo.RescaleIntercept = newIntercept;
        }

    }
}
