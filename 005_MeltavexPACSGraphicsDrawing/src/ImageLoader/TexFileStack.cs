/*
 * Image stack over a single PixelStream, created by TexFile4D per time point or built from a file
 * path or an in-memory buffer. DistributePixels hands that stream to its PixelDistributer and then
 * signals completion. Static Write helpers store one time point in the TexFile4D format.
 */
using System;
using System.Linq;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    class TexFileStack : IImageStack
    {
        PixelDistributer _pixelDistributer;
        PixelOrientation _pixelOrientation;

        PixelStream _pixelStream;


        public TexFileStack(PixelOrientation orientation, PixelStream stream)
        {
            _pixelDistributer = new PixelDistributer();
            _pixelDistributer.PixelRegion = stream.PixelRegion;
            _pixelDistributer.PixelOrientation = orientation;

            _pixelOrientation = orientation;
            _pixelStream = stream;
        }

        public TexFileStack(string path)
        {
            // Only the first time point is kept; taking the first item ends the lazy read, which
            // closes the file. The cast holds because Read yields only TexFileStack.
            var stack = (TexFileStack)ImageLoader.TexFile4D.Read(path).First();

            _pixelDistributer = stack._pixelDistributer;
            _pixelOrientation = stack._pixelOrientation;
            _pixelStream = stack._pixelStream;
        }

        public PixelDistributer PixelDistributer { get { return _pixelDistributer; } }

        public void DistributePixels(IProgressTracker progressTracker)
        {
            if (_pixelStream != null)
            {
                _pixelDistributer.SendPixelSourceReady(_pixelStream);
            }

            // Completion is sent even when there is no stream, so listeners still get it.
            _pixelDistributer.SendPixelsDone();
        }

        /// <summary>
        /// Keeps the distributer, so PixelDistributer stays usable after release.
        /// </summary>
        public void ReleaseDistributer()
        {
        }

        public PixelInfo PixelInfo { get { return _pixelDistributer.PixelRegion.PixelInfo; } }
        public PixelOrientation PixelOrientation { get { return _pixelOrientation; } }
        public PixelRegion PixelRegion { get { return _pixelDistributer.PixelRegion; } }
        public bool IsValid { get { return true; } }

        /// <summary>
        /// The time count is fixed at 1, so data must hold exactly one volume of floats in bytes.
        /// </summary>
        public static void Write(string path, int xdim, int ydim, int zdim, Matrix transform, byte[] data)
        {
            TexFile4D.Write(path, xdim, ydim, zdim, 1, transform, data, PixelType.Float);
        }

        public static void Write(string path, int xdim, int ydim, int zdim, Matrix transform, ushort[] data)
        {
            TexFile4D.Write(path, xdim, ydim, zdim, 1, transform, data);
        }

        /// <summary>
        /// The buffer must hold width*height*depth pixels packed row by row and slice by slice from
        /// offset 0; the GUID string becomes the series UID and the trigger time is 0.
        /// </summary>
        public static TexFileStack CreateFromData(byte[] buffer, int width, int height, int depth, PixelType pixType, Matrix tx, Guid guid)
        {
            int pixSize = Util.PixelSize(pixType);

            PixelOrientation orientation = Meltavex.PACS.Graphics.PixelOrientation.FromTransform(tx);

            PixelRegion region = new PixelRegion(width, height, depth, pixType);
            region.PixelInfo.TriggerTime = 0;
            region.PixelInfo.SeriesUID = guid.ToString();
            PixelStream pixelStream = new PixelStream(new System.IO.MemoryStream(buffer), region, 0,
                width * pixSize,
                width * height * pixSize);

            return new TexFileStack(orientation, pixelStream);
        }
    }
}
