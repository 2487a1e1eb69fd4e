/*
 * Collects the slices of one series in a SortedList keyed by ImageDescriptor. Build turns them
 * into an evenly spaced array in which null slots stand for missing slices, and it must run before
 * Depth, KeepOneIn or DistributePixels read that array. DistributePixels feeds one PixelStream per
 * slot, tagged with the slot index, to a lazily created PixelDistributer that shares this stack's
 * cloned region and orientation.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class ImageStack: IImageStack
    {
        #region member variables
        /// <summary>
        /// Location in space for each image. Sorted in increasing order.
        /// </summary>
        private IImage[] _imArray;
        private PixelDistributer _pixelDistributer;

        protected PixelInfo _pixelInfo;
        protected PixelRegion _pixelRegion;
        protected PixelOrientation _pixelOrientation;

        protected int _minNumImage = 2;
        #endregion

        #region construction
        public ImageStack(IImage sampleImage)
        {
            Images = new SortedList<ImageDescriptor, IImage>();

            // Cloning keeps later changes made by Build and KeepOneIn off the sample image; the
            // PixelInfo field is the cloned region's own object.
            _pixelOrientation = sampleImage.PixelOrientation.Clone();
            _pixelRegion = sampleImage.PixelRegion.Clone();
            _pixelInfo = _pixelRegion.PixelInfo;
        }

        #endregion

        #region properties
        public SortedList<ImageDescriptor, IImage> Images { get; private set; }
        public PixelDistributer PixelDistributer
        {
            get
            {
                if (_pixelDistributer == null)
                {
                    _pixelDistributer = new PixelDistributer();
                    _pixelDistributer.PixelRegion = _pixelRegion;
                    _pixelDistributer.PixelOrientation = _pixelOrientation;
                }
                return _pixelDistributer;
            }
        }
		public PixelInfo PixelInfo { get { return _pixelInfo; } }
        public PixelRegion PixelRegion { get { return _pixelRegion; } }
		public PixelOrientation PixelOrientation { get { return _pixelOrientation; } }
        public IList<IImage> Docs { get { return Images.Values; } }
        public int Depth { get { return _imArray.Length; } }
		public bool IsValid 
		{ 
			get 
			{
                // Beta licences accept a single image; otherwise at least _minNumImage (2) images
                // are needed.
                if (Licensing.IsBeta)
                {
			    	return (Images.Count > 0);
			    }
                return (Images.Count >= _minNumImage);
            }
        }
        #endregion

        #region public methods
        /// <summary>
		/// Organize images in sorted order and potentially reduce resolution to uniform slice space.
        /// </summary>
        public void Build()
        {
           
            // evaluate min slice space
            IList<ImageDescriptor> ids = Images.Keys;
            Vector3 minSliceVec;
            // With one image, the step falls back to slice thickness along the normal. Build reads
            // Values[0] and ids[0], so it needs at least one image.
            if (ids.Count < 2)
            {
                minSliceVec = Images.Values[0].PixelOrientation.SliceThickness * Images.Values[0].PixelOrientation.ImageNormal;
            }
            else
            {
                minSliceVec = ids[1].ImagePosition - ids[0].ImagePosition;
            }
            for (int i = 1; i < ids.Count;i++ )
            {
                Vector3 vec = ids[i].ImagePosition - ids[i-1].ImagePosition;
                if (vec.Length < minSliceVec.Length)
                    minSliceVec = vec;
            }
            float minSlice = Math.Max(minSliceVec.Length, .01f);
            // construct image stack
            List<IImage> imList = new List<IImage>();
            ImageDescriptor lastId = ids[0];
            imList.Add(Images[lastId]);
            for (int i = 1; i < ids.Count; i++)
            {
                ImageDescriptor id = ids[i];
                Vector3 vec = id.ImagePosition - lastId.ImagePosition;
                // Gaps become null slots. Positions 0, 2 and 6 along the normal give minSlice 2.
                // The step from 0 to 2 adds round(1)-1 = 0 blanks, and the step from 2 to 6 adds
                // round(2)-1 = 1, so the array is [A, B, null, C] with depth 4.
                int nBlanks = (int)Math.Round(vec.Length / minSlice) - 1;
                for (int j = 0; j < nBlanks; j++)
                {
                    imList.Add(null);
                }
                imList.Add(Images[id]);
                lastId = id;
            }
            _imArray = imList.ToArray();

			// determine max & min scale factors
			float maxScale = float.MinValue;
			float minScale = float.MaxValue;
			// Takes the largest slope and the smallest intercept; every image gets both through
			// AdjustSlopeIntercept, and then the stack adopts them.
			foreach (IImage image in Images.Values)
			{
				maxScale = Math.Max(maxScale, image.PixelInfo.RescaleSlope);
				minScale = Math.Min(minScale, image.PixelInfo.RescaleIntercept);
			}
			foreach (IImage image in Images.Values)
			{
				image.AdjustSlopeIntercept(maxScale, minScale);
			}
			PixelInfo.RescaleSlope = maxScale;
			PixelInfo.RescaleIntercept = minScale;
            // distribute pixels from each image
            PixelOrientation.ImageOrientationZ = Vector3.Normalize(minSliceVec);
            PixelOrientation.SliceSpacing = minSliceVec.Length;
            PixelOrientation.ImagePosition = Images.Values[0].PixelOrientation.ImagePosition;
            PixelRegion.Z2 = Depth;
        }

        public void KeepOneIn(int multiple)
        {
            // Integer division drops leftover slots: 10 slots with multiple 3 keep slots 0, 3 and
            // 6, and the spacing triples.
            int nImages = _imArray.Length / multiple;
            IImage[] images = new IImage[nImages];
            for (int i = 0; i < nImages; i++)
                images[i] = _imArray[i * multiple];
            _imArray = images;
            PixelOrientation.SliceSpacing *= multiple;
            PixelRegion.Z2 = Depth;
        }

        public void DistributePixels(IProgressTracker progressTracker)
        {
            progressTracker.AddWork(_imArray.Length);
            PixelStream origStream = null;
            for (int i = 0; i < _imArray.Length; i++)
            {
                PixelStream pixelStream;
                // A null slot reuses the last stream sent, so a gap repeats the slice before it.
                // When GetPixelStream returns null, nothing is sent for that slot, yet progress
                // still counts it.
                if (_imArray[i] == null)
                    pixelStream = origStream;
                else
                    pixelStream = _imArray[i].GetPixelStream();
                if (pixelStream != null)
                {
                    origStream = pixelStream;
                    var tmpStream = new PixelStream(pixelStream, i);
                    PixelDistributer.SendPixelSourceReady(tmpStream);
                }
                progressTracker.AddDone(1); //this is updated below the progress tracker, just for number of slices complete
            }
            PixelDistributer.SendPixelsDone();
        }
        public void ReleaseDistributer()
        {
            _pixelDistributer = null;
        }
        #endregion
    }
}
