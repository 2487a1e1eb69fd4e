/*
 * Loads a set of images from one of four sources: enumerated paths, file names, memory streams or
 * ready-made images. It groups them into display stacks and also writes new secondary-capture
 * DICOM images from pixel data. Each constructor stores one source and calls LocalInit, which
 * wraps every source item as an IImage and loads the first one to read its presentation id.
 * BuildStacks must run before Stacks, Modality, GetValidStack or GetStackWithMostImages give
 * results. It loads all images, drops those that fail, fills in missing geometry, groups images
 * into stacks and thins the stacks when pixel memory exceeds free video memory. Flags set along
 * the way feed GetWarningLabels. CreateDicomImage copies the base DICOM file and numbers each
 * output through the nested SeriesNumbersMgr, whose counters persist across calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using System.Reflection;
using Meltavex.PACS.Graphics;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Controls;
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomImaging.Imaging;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class DicomDataImageLoader : DisposableBase, IImageLoader, IDisposable
    {
        /// <summary>
        /// Keeps two independent numbering tracks, one for ordinary captures and one for series
        /// captures. Each track has an instance counter, a series number and a series UID. Both
        /// tracks draw series numbers from one shared exclusion set, so they never hand out a
        /// number the other already took.
        /// </summary>
        private class SeriesNumbersMgr
        {
            private int imgNum = 0;
            private int imgNumInCapture = 0;
            /// <summary>
            /// Starting seeds only; GenerateNextNum moves them upward past any value already in the
            /// exclusion set.
            /// </summary>
            private int seriesNum = 301;
            private int seriesNumForSeriesCapture = 302;
            private Uid seriesUidForSeriesCapture;
            private Uid seriesUid;

            /// <summary>
            /// Holds the caller's set by reference, so every series number assigned here is also
            /// added to the set the caller passed in.
            /// </summary>
            private HashSet<int> mustExcludeNumsInRow;
            public SeriesNumbersMgr()
            {
                seriesUidForSeriesCapture = DicomData.GenerateUid();
                seriesUid = DicomData.GenerateUid();
                InitHashSet(new HashSet<int>());
            }

            /// <summary>
            /// Swaps in a new exclusion set and moves the regular series number past anything in
            /// it. For example, InitHashSet({301, 302}) moves seriesNum from 301 to 303. It also
            /// adds the current regular instance counter to the set. The capture seed is not
            /// re-advanced here; GetSeriesNumber advances it when the next new capture series
            /// starts.
            /// </summary>
            public void InitHashSet(HashSet<int> mustExcludeSeriesNum)
            {
                this.mustExcludeNumsInRow = mustExcludeSeriesNum;
                seriesNum = GenerateNextNum(seriesNum);
                mustExcludeNumsInRow.Add(imgNum);
            }

            /// <summary>
            /// A new series restarts the chosen track's counter at 1, and any other call increments
            /// it. Because the counters start at 0, a first call without a new series also returns
            /// 1. The two tracks never affect each other's counters.
            /// </summary>
            public int GetInstanceNumber(bool isSeriesCapture, bool shouldAddNewSeries)
            {
                if (isSeriesCapture)
                {
                    if (shouldAddNewSeries)
                    {
                        imgNumInCapture = 1;
                    }
                    else
                    {
                        imgNumInCapture++;
                    }
                    return imgNumInCapture;
                }
                else
                {
                    if (shouldAddNewSeries)
                    {
                        imgNum = 1;
                    }
                    else
                    {
                        imgNum++;
                    }
                    return imgNum;
                }
            }
            /// <summary>
            /// Only a new series advances the number, and GenerateNextNum returns the seed itself
            /// when the seed is free. Adding the result to the set is what makes the following new
            /// series move on. Trace with set {0}: the first regular new series gives 301 and
            /// records it. The next regular new series skips to 302. A capture new series then
            /// finds its seed 302 taken and gets 303.
            /// </summary>
            public int GetSeriesNumber(bool isSeriesCapture, bool shouldAddNewSeries)
            {
                if (isSeriesCapture)
                {
                    if (shouldAddNewSeries)
                    {
                        seriesNumForSeriesCapture = GenerateNextNum(seriesNumForSeriesCapture);
                        mustExcludeNumsInRow.Add(seriesNumForSeriesCapture);
                    }
                    return seriesNumForSeriesCapture;
                }
                else
                {
                    if (shouldAddNewSeries)
                    {
                        seriesNum = GenerateNextNum(seriesNum);
                        mustExcludeNumsInRow.Add(seriesNum);
                    }
                    return seriesNum;
                }
            }
            /// <summary>
            /// A new series gets a freshly generated UID on its track; otherwise the UID from the
            /// constructor or the last new series is reused.
            /// </summary>
            public Uid GetSeriesUID(bool isSeriesCapture, bool shouldAddNewSeries)
            {
                if (isSeriesCapture)
                {
                    if (shouldAddNewSeries)
                    {
                        seriesUidForSeriesCapture = DicomData.GenerateUid();
                    }
                    return seriesUidForSeriesCapture;
                }
                else
                {
                    if (shouldAddNewSeries)
                    {
                        seriesUid = DicomData.GenerateUid();
                    }
                    return seriesUid;
                }
            }

            /// <summary>
            /// Returns the smallest value at or above seedNum that is not in the set. With a null
            /// or empty set, the seed comes back unchanged.
            /// </summary>
            private int GenerateNextNum(int seedNum)
            {
                if (mustExcludeNumsInRow != null && mustExcludeNumsInRow.Count > 0)
                {
                    while (mustExcludeNumsInRow.Contains(seedNum))
                    {
                        seedNum++;
                    }
                }
                return seedNum;
            }
        }

        /// <summary>
        /// BuildStacks throws when fewer images than this were produced by LocalInit;
        /// ImagesCountIsOkay also compares against it.
        /// </summary>
        protected int _minNumImage = 2;

        private List<IImage> _images;
        private List<IImageStack> _stacks;
        private bool _stacksBuilt = false;
        /// <summary>
        /// seriesNum, seriesNumForSeriesCapture and seriesUid back the internal series properties
        /// through CalcNumbers. They are separate from seriesNumbersMgr, which CreateDicomImage
        /// uses.
        /// </summary>
        private int seriesNum;
        private int seriesNumForSeriesCapture;
        private bool demographicsInitialized = false;
        private Uid seriesUid;
        /// <summary>
        /// Only one of the four source fields is set per loader; LocalInit checks them in
        /// declaration order and uses the first non-null one.
        /// </summary>
        private IFileEnumerator _fileLister;
        private string[] _fileNames = null;
        private MemoryStream[] localBytes = null;
        private IImage[] localImages = null;
        /// <summary>
        /// Set by AdjustLocations to the percentage of images dropped to fit video memory; stays 0
        /// when everything fits.
        /// </summary>
        private float _percentLoss = 0;

        private SeriesNumbersMgr seriesNumbersMgr = new SeriesNumbersMgr();
        /// <summary>
        /// Copied from the first image in LocalInit and stamped onto every stack that
        /// BuildStacksInternal creates.
        /// </summary>
        private string _pid = string.Empty;
        /// <summary>
        /// Set during BuildStacksInternal and never set back to false in this class, not even by
        /// ReloadImages.
        /// </summary>
        private bool mustShowWarningLabel = false;

        /// <summary>
        /// Takes every path the enumerator yields; frames inside multi-frame files are not expanded
        /// on this route.
        /// </summary>
        public DicomDataImageLoader(IFileEnumerator fileLister)
        {
            this._fileLister = fileLister;
            this.LocalInit();
        }

        // Used to make series from the same files that are in a study.
        public DicomDataImageLoader(string[] fileNames)
        {
            this._fileNames = fileNames;
            this.LocalInit();
        }

        /// <summary>
        /// Each stream becomes one DicomFileWrapper image.
        /// </summary>
        public DicomDataImageLoader(MemoryStream[] streams)
        {
            this.localBytes = streams;
            this.LocalInit();
        }

        /// <summary>
        /// The images are used as given; GetDicomFile returns null for any that are not
        /// DicomFileWrapper, which disables the label and CreateDicomImage paths.
        /// </summary>
        public DicomDataImageLoader(IImage[] images)
        {
            this.localImages = images;
            this.LocalInit();
        }

        /// <summary>
        /// Returns 0 when the data set has no pixel data. Without a NumberOfFrames element it falls
        /// back to the pixel data element's VM; otherwise it parses the first NumberOfFrames value
        /// as an integer, and int.Parse throws if that text is not one. The lock keeps other users
        /// of the same DicomFile out while the data set is read.
        /// </summary>
        private int GetNumFrames(DicomFile file)
        {
            int numImages = 0;
            lock (file)
            {
                Element pixelDataElement = file.DataSet.Get(VrDictionary.Tags.PixelData);
                if (pixelDataElement != null)
                {
                    Element numberOfFramesElement = file.DataSet.Get(VrDictionary.Tags.NumberOfFrames);

                    if (numberOfFramesElement == null)
                    {
                        numImages = pixelDataElement.VM;
                    }
                    else
                    {
                        numImages = int.Parse(numberOfFramesElement.GetValue(0).ToString(), System.Globalization.NumberStyles.Integer);
                    }
                }
            }
            return numImages;
        }

        /// <summary>
        /// Rebuilds _images from whichever source field is set and throws when none is, for example
        /// after a null array is passed to a constructor. When the list comes out empty, it returns
        /// before touching _pid, so _pid keeps its earlier value (string.Empty on first
        /// construction).
        /// </summary>
        private void LocalInit()
        {
            if (this._fileLister != null)
            {
                this._images = new List<IImage>();

                foreach (string path in this._fileLister.GetPaths())
                {
                    this._images.Add(new DicomFileWrapper(path));
                }
            }
            else if (this._fileNames != null)
            {
                this._images = new List<IImage>(this._fileNames.Length);

                // One file name is split into one wrapper per frame, all sharing a single
                // DicomFile. A file with no pixel data yields zero frames and therefore an empty
                // list. Two or more names give one wrapper per file, with no frame expansion.
                if (this._fileNames.Length == 1)
                {
                    // Just one file, it may either contain multiple frames or just one.
                    DicomFile df = new DicomFile(this._fileNames[0]);
                    int numImages = GetNumFrames(df);
                    for (int imgNum = 0; imgNum < numImages; ++imgNum)
                    {
                        this._images.Add(new DicomFileWrapper(df, imgNum));
                    }
                }
                else
                {
                    foreach (string path in this._fileNames)
                    {
                        this._images.Add(new DicomFileWrapper(path));
                    }
                }
            }
            else if (this.localBytes != null)
            {
                this._images = new List<IImage>(this.localBytes.Length);

                foreach (MemoryStream ms in this.localBytes)
                {
                    this._images.Add(new DicomFileWrapper(ms));
                }
            }
            else if (this.localImages != null)
            {
                this._images = new List<IImage>(this.localImages.Length);
                this._images.AddRange(this.localImages);
            }
            else
            {
                throw new Exception("No way to load images.");
            }

            if (this._images == null || !this._images.Any())
            {
                return;
            }

            // Loading the first image makes its PixelInfo readable for the presentation id.
            this._images[0].Load();
			this._pid = this._images[0].PixelInfo.PresentationId;
        }


        /// <summary>
        /// Request to reload the stacks. This will just reload the files, leaving out any stack building info.
        /// </summary>
        public void ReloadImages()
        {
            // The source fields set by the constructor are kept, so LocalInit rebuilds from the
            // same files, streams or image objects. PercentLoss and the warning flag are not
            // cleared.
            this._images = null;
            this._stacks = null;
            this._stacksBuilt = false;

            this.LocalInit();
        }

        /// <summary>
        /// Stays null until BuildStacks has set the built flag.
        /// </summary>
        public IList<IImageStack> Stacks
        {
            get
            {
                if (!this._stacksBuilt)
                {
                    return null;
                }

                return this._stacks;
            }
        }

        public IList<IImage> Images
        {
            get
            {
                return this._images;
            }
        }

        /// <summary>
        /// Counts the current list, so after BuildStacks it excludes images that failed to load.
        /// </summary>
        public int TotalPixelSources
        {
            get
            {
                return Images.Count;
            }
        }

		public string PresentationId
        {
            get
            {
				return this._pid;
            }
        }

        /// <summary>
        /// Prefers the series UID of the base image; when there is no image at all, it falls back
        /// to the presentation id.
        /// </summary>
        public string SeriesUID
        {
            get
            {
                IImage image = this.GetBaseDicom();

                if (image != null)
                {
                    return image.PixelInfo.SeriesUID;
                }
                else
                {
                    return this.PresentationId.ToString();
                }
            }
        }

        public float PercentLoss
        {
            get
            {
                return _percentLoss;
            }
        }

        /// <summary>
        /// Requires BuildStacks to have run, because Stacks is null before then; an empty stack
        /// list gives an empty string.
        /// </summary>
        public string Modality
        {
            get
            {
                return this.Stacks.Count > 0 ? this.Stacks[0].PixelInfo.Modality : "";
            }
        }

        /// <summary>
        /// The manager keeps this set by reference and adds every series number it later assigns,
        /// so the caller sees those numbers in its own set.
        /// </summary>
        public void InitSeriesNumbers(HashSet<int> seriesNums)
        {
            if (seriesNumbersMgr != null)
            {
                seriesNumbersMgr.InitHashSet(seriesNums);
            }
        }

        /// <summary>
        /// Assumes every image is the size of the first. For example, 524288 × 200 images gives
        /// 104857600. The list must hold at least one image.
        /// </summary>
        public ulong EstimateMemory()
        {
            return (ulong)this._images[0].GetMemorySize() * (ulong)this._images.Count;
        }

        /// <summary>
        /// The built flag is set before the count check, so a second call returns at once even if
        /// the first threw. The order matters: images must be loaded before geometry is patched,
        /// geometry before grouping, and grouping before the memory thinning, which works on the
        /// stacks.
        /// </summary>
        public void BuildStacks(IProgressTracker loadProgress)
        {
            if (this._stacksBuilt)
            {
                return;
            }

            this._stacksBuilt = true;

            // This compares the count from LocalInit, before LoadImages removes images that fail
            // to load.
            if (this._images.Count < this._minNumImage)
            {
                throw new InvalidOperationException(string.Format("Cannot display a series with fewer than {0} images in MPR", this._minNumImage));
            }

            long totalPixelMem = 0;

            LoadImages(loadProgress, out totalPixelMem);

            EnsureImagesHaveInfo();

            this._stacks = BuildStacksInternal(this._images);
            if (this._stacks == null || this._stacks.Count == 0)
            {
                return;
            }

            // Only MR series get sequential trigger times assigned to matching stacks.
            if (this._images[0].PixelInfo.Modality.ToUpper() == "MR")
            {
                EnsureMRStacksHaveAcquisitionTimes(this._stacks);
            }
            AdjustLocations(totalPixelMem);

            // After the build, the base image is the first image of the first stack, and it is
            // asked to stay resident.
            IImage base_image = GetBaseDicom();
            if (base_image != null)
            {
                base_image.KeepInMemory();
            }
        }

        /// <summary>
        /// Loads images in parallel, through the tracker when one is given so it can report
        /// progress. The sequential pass then calls Load again only to read its success flag.
        /// Failed images are collected and removed after the loop, because a List cannot be changed
        /// while a foreach walks it.
        /// </summary>
        private void LoadImages(IProgressTracker loadProgress, out long totalPixelMem)
        {
            if (loadProgress != null)
            {
                loadProgress.ParallelForEach<IImage>(
                    this._images,
                    image => image.Load());
            }
            else
            {
                Parallel.ForEach(
                    this._images,
                    image => image.Load());
            }

            totalPixelMem = 0;

            var badImages = new List<IImage>();
            foreach (IImage img in this._images)
            {
                if (img.Load() == true)
                {
                    //Update our slightly inaccurate estimate with a (slightly) more accurate estimate
                    totalPixelMem += img.GetMemorySize();
                }
                else
                {
                    badImages.Add(img);
                }
            }
            foreach (IImage badImg in badImages)
            {
                this._images.Remove(badImg);
            }
            // Integer division turns the summed GetMemorySize values into units of 2^20, for
            // example 300000000 → 286. AdjustLocations compares the result against FreeVideoMemory
            // as megabytes.
            totalPixelMem = totalPixelMem / (1024 * 1024);
        }

        /// <summary>
        /// Fewer than two images leave nothing to infer spacing from, so no geometry is changed.
        /// </summary>
        private void EnsureImagesHaveInfo()
        {
            if (this._images.Count() < 2)
            {
                return;
            }

            //This is probably a really old NON-dicom file (BMP or Tiff) where the orientation and position wasn't set.
            //Make a best guess.
            bool orientationZero = this._images.TrueForAll(d => d.PixelOrientation.ImageOrientationX.EqualsAlmost(Vector3.Zero, 0.001f)) ||
                                   this._images.TrueForAll(d => d.PixelOrientation.ImageOrientationY.EqualsAlmost(Vector3.Zero, 0.001f));
            // Distinct uses Vector3 equality, so positions must match exactly for all images to
            // count as stacked at one point. The orientation test above allows a 0.001 tolerance,
            // and it is enough for either axis to be near zero on every image.
            bool posSame = this._images.Select(d => d.PixelOrientation.ImagePosition).Distinct().Count() == 1;

            if (posSame || orientationZero)
            {
                IImage baseImg = this._images[0];
                // Shared positions restart at the origin, and missing orientations become unit X
                // and Y. Otherwise the base image's own values are kept.
                Vector3 imgPos = posSame ? Vector3.Zero : baseImg.PixelOrientation.ImagePosition;
                Vector3 orientX = orientationZero ? Vector3.UnitX : baseImg.PixelOrientation.ImageOrientationX;
                Vector3 orientY = orientationZero ? Vector3.UnitY : baseImg.PixelOrientation.ImageOrientationY;

                //The very old dicom files had a negative SliceThickness, so let's incorporate that.
                Vector3 normal = -Vector3.Normalize(Vector3.Cross(orientX, orientY));
                // The step starts as the unit vector −(X×Y), which is (0,0,−1) for unit axes. Its
                // length comes from the distance between the first two positions if they differ,
                // else slice spacing, else slice thickness, else column spacing. If all of these
                // are zero, the step stays at length 1.
                if (!posSame)
                {
                    //We have position and left it alone.
                    normal *= (this._images[1].PixelOrientation.ImagePosition - baseImg.PixelOrientation.ImagePosition).Length;
                }
                else if (baseImg.PixelOrientation.SliceSpacing != 0f)
                {
                    normal *= baseImg.PixelOrientation.SliceSpacing;
                }
                else if (baseImg.PixelOrientation.SliceThickness != 0f)
                {
                    normal *= baseImg.PixelOrientation.SliceThickness;
                }
                else if (baseImg.PixelOrientation.ColSpacing != 0f)
                {
                    normal *= baseImg.PixelOrientation.ColSpacing;
                }

                // Every image is rewritten, including ones whose geometry was already valid. Image
                // k is placed at start + k × step; for example, with thickness 2.5 and shared
                // positions the images land at z = 0, −2.5 and −5. Both spacings are set to 1 when
                // either one is zero.
                foreach (IImage img in this._images)
                {
                    img.PixelOrientation.ArtificialOrientation = true;
                    img.PixelOrientation.ImageOrientationX = orientX;
                    img.PixelOrientation.ImageOrientationY = orientY;
                    img.PixelOrientation.ImagePosition = imgPos;
                    if (img.PixelOrientation.RowSpacing == 0 || img.PixelOrientation.ColSpacing == 0)
                    {
                        img.PixelOrientation.RowSpacing = 1f;
                        img.PixelOrientation.ColSpacing = 1f;
                    }
                    imgPos += normal; //We'll space it out based on assumptions, since we can't know otherwise.
                }
            }
        }

        /// <summary>
        /// Images are grouped by ImageStackDescriptor. Each descriptor owns a list of stacks, and
        /// an image goes into the first stack that has no equal ImageDescriptor yet. A repeat that
        /// every stack already holds opens a new stack and sets the partial-display warning.
        /// Returns null when no image loads, because then there are no keys.
        /// </summary>
        private List<IImageStack> BuildStacksInternal(List<IImage> images)
        {
            // A true result also means every image's trigger time has just been zeroed, before the
            // descriptors below are built from those images.
            if (WerePresentationIDsAllTheSame(images) == true)
            {
                mustShowWarningLabel = true;
            }

            Dictionary<ImageStackDescriptor, List<ImageStack>> stacks = new Dictionary<ImageStackDescriptor, List<ImageStack>>();

            foreach (var img in images)
            {
                if (img.Load())
                {
                    ImageStackDescriptor sd = new ImageStackDescriptor(img);
                    ImageDescriptor id = new ImageDescriptor(img);

                    if (!stacks.ContainsKey(sd))
                    {
                        ImageStack stack = new ImageStack(img);
                        stack.Images.Add(id, img);
                        stack.PixelInfo.PresentationId = this.PresentationId;
                        stacks.Add(sd, new List<ImageStack> { stack });

                        // A new descriptor sharing its trigger time with an existing key also
                        // flags the series as partially displayed.
                        if(stacks.Keys.Where(d => d.TriggerTime == sd.TriggerTime).Count() > 1)
                        {
                            this.mustShowWarningLabel = true;
                        }
                    }
                    else
                    {
                        var list = stacks[sd];
                        bool added = false;

                        foreach (ImageStack s in list)
                        {
                            //Is there another image here?
                            if (!s.Images.ContainsKey(id))
                            {
                                s.Images.Add(id, img);
                                added = true;
                                break;
                            }
                        }

                        if (!added)
                        {
                            //No more images, time to make a new stack for this slice.
                            ImageStack stack = new ImageStack(img);
                            stack.Images.Add(id, img);
                            stack.PixelInfo.PresentationId = this.PresentationId;
                            list.Add(stack);

                            this.mustShowWarningLabel = true;
                        }
                    }
                }
            }

            List<IImageStack> values = null;

            // Every stack created above gets one image when it is created, and each stack is built
            // before it is returned.
            if (stacks.Values.Count > 0)
            {
                values = new List<IImageStack>();

                foreach (var list in stacks.Values)
                {
                    foreach (var stack in list)
                    {
                        if (stack.Images.Count < 1)
                        {
                            continue;
                        }

                        stack.Build();
                        values.Add(stack);
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Despite the name, this checks acquisition-time/trigger-time pairs. It returns false at
        /// the first pair seen twice; for example, (100, 0) twice returns false and leaves trigger
        /// times alone. If all pairs are distinct, such as (100, 0), (100, 50) and (200, 0), it
        /// sets TriggerTime to 0 on every image in the list and returns true.
        /// </summary>
        private bool WerePresentationIDsAllTheSame(List<IImage> images)
        {
            var dict = new Dictionary<int, List<decimal>>();
            var temporalTime = true;

            foreach (IImage img in images)
            {
                if (img.Load())
                {
                    int timeOfAcquisition = img.PixelInfo.AcquisitionTime;
                    decimal timeOfImageInSeconds = img.PixelInfo.TriggerTime;

                    if (dict.Keys.Contains(timeOfAcquisition))
                    {
                        var listOfImageTimes = dict[timeOfAcquisition];

                        if (listOfImageTimes.Contains(timeOfImageInSeconds))
                        {
                            temporalTime = false;
                            break;
                        }
                        else
                        {
                            listOfImageTimes.Add(timeOfImageInSeconds);
                        }
                    }
                    else
                    {
                        dict.Add(timeOfAcquisition, new List<decimal> { timeOfImageInSeconds });
                    }
                }
            }

            if (temporalTime)
            {
                foreach (var img in images)
                {
                    img.PixelInfo.TriggerTime = 0;
                }
            }

            return temporalTime;
        }

        /// <summary>
        /// Needs at least two stacks. The renumbering happens only if every stack has the first
        /// stack's presentation id and trigger time, and each neighbouring pair has the same
        /// orientation and region size. Then trigger times become 0, 1, 2… in list order. A
        /// geometry mismatch only clears the flag, while an id or time mismatch also stops the
        /// loop.
        /// </summary>
        private void EnsureMRStacksHaveAcquisitionTimes(List<IImageStack> stacks)
        {
            // MR only
            if (stacks == null || stacks.Count <= 1)
            {
                return;
            }

            bool match = true;
            string lastID = stacks[0].PixelInfo.PresentationId;
            decimal lastTime = stacks[0].PixelInfo.TriggerTime;

            for (int i = 0; i < stacks.Count; ++i)
            {
                if (i > 0)
                {
                    IImageStack a = stacks[i - 1];
                    IImageStack b = stacks[i];

                    if (!a.PixelOrientation.HasSameOrientation(b.PixelOrientation) ||
                        a.PixelRegion.Size != b.PixelRegion.Size)
                    {
                        match = false;
                    }
                }

                if (lastID != stacks[i].PixelInfo.PresentationId ||
                    lastTime != stacks[i].PixelInfo.TriggerTime)
                {
                    match = false;
                    break;
                }
            }

            if (match)
            {
                int i = 0;
                foreach (IImageStack stack in stacks)
                {
                    stack.PixelInfo.TriggerTime = i++;
                }
            }
        }

        /// <summary>
        /// The 64 floor makes freeVideoMemory positive, so only the size comparison decides. If the
        /// total exceeds free memory, the ratio is above 1 and its ceiling is at least 2. For
        /// example, 300 and 128 give divisor 3, a loss of 66.67%, and each stack is told to keep
        /// one in 3 images.
        /// </summary>
        private void AdjustLocations(long totalPixelMem)
        {
            uint freeVideoMemory = FreeVideoMemory();

            freeVideoMemory = Math.Max(freeVideoMemory, 64); // It can never be less than 64MB

            // Reject each subsequent image, until they fit
            if (freeVideoMemory > 0 && (long)freeVideoMemory < totalPixelMem)
            {
                int divisor = (int)Math.Ceiling((double)totalPixelMem / freeVideoMemory);
                if (divisor > 1)
                {
                    _percentLoss = (float)(100 * (1.0 - (1.0 / divisor)));
                    Trace.WriteLine(string.Format("Memory required ({0}MB) exceeds max graphics memory ({1}MB), displaying only 1 in {2} images!", totalPixelMem, freeVideoMemory, divisor));
                    // The cast assumes every stack here is an ImageStack, which is what
                    // BuildStacksInternal creates.
                    foreach (var stack in this._stacks)
                    {
                        ((ImageStack)stack).KeepOneIn(divisor);
                    }
                }
            }
        }

        /// <summary>
        /// Read from the graphics runtime each time; AdjustLocations treats the value as megabytes.
        /// </summary>
        private uint FreeVideoMemory()
        {
            return GraphicsRuntime.FreeVideoMemory;
        }

        #region Dispose Code

        /// <summary>
        /// Stacks are dropped, and every image that implements IDisposable is disposed. The _images
        /// list itself is left in place.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this._stacks != null)
            {
                this._stacks.Clear();
                this._stacks = null;
            }

            if (this._images != null)
            {
                foreach (IImage img in this._images)
                {
                    if (img is IDisposable)
                    {
                        ((IDisposable)img).Dispose();
                    }
                }
            }

            base.DisposeManaged();
        }

        #endregion

        /// <summary>
        /// Asks each image to free its memory while keeping the list and stacks intact.
        /// </summary>
        public void ReleaseMemory()
        {
            if (this._images != null)
            {
                foreach (IImage img in this._images)
                {
                    img.ReleaseMemory();
                }
            }
        }

        /// <summary>
        /// Once stacks exist, this returns the first entry of the first stack's image collection.
        /// Before that it loads and returns the first image in the list. Returns null when neither
        /// exists.
        /// </summary>
        private IImage GetBaseDicom()
        {
            if (Stacks != null && Stacks.Count > 0)
            {
                return  ((ImageStack)this.Stacks[0]).Images.Values.ElementAt(0); 
            }
            if (this._images != null && this._images.Count > 0)
            {
                this._images[0].Load();

                return this._images[0];
            }

            return null;
        }

		/// <summary>
		/// Returns null whenever the base image is not a DicomFileWrapper, including when there are
		/// no images.
		/// </summary>
		private DicomFile GetDicomFile ()
		{
			IImage img = GetBaseDicom();
				
			if (img != null && img is DicomFileWrapper)
			{
				return (img as DicomFileWrapper).GetDicomFile();
			}
				
			return null;
		}

		/// <summary>
		/// Runs once, the first time a DICOM base file is found; with no such file, the fields stay
		/// at their defaults and every access tries again. The series number is built from text, so
		/// series number 5 becomes 305 and 12 becomes 3012. The capture counter resets to 1.
		/// </summary>
		private void CalcNumbers()
		{			
			if (!demographicsInitialized)
			{
				DicomFile baseDicom = GetDicomFile();
				if (baseDicom != null)
				{
				    GeneralSeriesModuleIOD generalSeries = new GeneralSeriesModuleIOD(baseDicom.DataSet);
					demographicsInitialized = true;

                    seriesNum = int.Parse("30" + generalSeries.SeriesNumber);
                    seriesNumForSeriesCapture = 1;
					seriesUid = DicomData.GenerateUid();
				}
			}
		}

		internal int SeriesNumber
		{
			get
			{
				CalcNumbers();				
				return seriesNum;
			}
		}

		internal Uid SeriesInstanceUID
		{
			get
			{
				CalcNumbers();				
				return seriesUid;
			}
		}

		/// <summary>
		/// Each read increments the counter first, so the reads after initialisation return 2, 3, 4
		/// and so on.
		/// </summary>
		internal int SeriesNumberToDuplicate
		{
			get
			{
				CalcNumbers();
				seriesNumForSeriesCapture++;
				return seriesNumForSeriesCapture;
			}
		}

		/// <summary>
		/// Returns null when there are no images and an empty list when the base image is not
		/// DICOM. Otherwise it returns four top-left labels: name, birth date, age and sex. The age
		/// is the current year minus the birth year, so months and days are not considered.
		/// </summary>
		public IList<LabelBase> GetDemographicsLabels()
		{
            if (this._images.Count > 0)
			{
				DicomFile baseDicom = GetDicomFile();
				if (baseDicom == null)
				{
                    return new List<LabelBase>();
				}
				PatientModuleIOD patient = new PatientModuleIOD(baseDicom.DataSet);
                List <LabelBase> labels = new List<LabelBase>();

                TextLabel label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Turquoise,
					NewLine = true,
					Text = string.Format("{0}, {1}", patient.PatientName.FamilyName, patient.PatientName.GivenName)
				};
				labels.Add(label);

				label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Turquoise,
					NewLine = true,
					Text = string.Format("DOB: {0}", patient.PatientBirthDate.ToShortDateString())
				};
				labels.Add(label);

				label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Turquoise,
					NewLine = true,
					Text = string.Format("Age: {0}", DateTime.Now.Year - patient.PatientBirthDate.Year)
				};
				labels.Add(label);

				label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Turquoise,
					NewLine = true,
					Text = string.Format("Gender: {0}", patient.PatientSex)
				};				
				labels.Add(label);

				return labels;
			}
			return null;
		}

		/// <summary>
		/// Follows the same null and empty-list rules as the demographics labels, producing two
		/// top-right labels for study date and description.
		/// </summary>
		public IList<LabelBase> GetStudyLabels()
		{
            if (this._images.Count > 0)
			{
				DicomFile baseDicom = GetDicomFile();
				if (baseDicom == null)
				{
                    return new List<LabelBase>();
				}
                List<LabelBase> labels = new List<LabelBase>();
				GeneralStudyModuleIOD study = new GeneralStudyModuleIOD(baseDicom.DataSet);

				TextLabel label = new TextLabel {
					Alignment = ContentAlignment.TopRight,
					Color = Color.DarkCyan,
					NewLine = true,
					Text = string.Format("Study Date: {0}", study.StudyDate.ToShortDateString())
				};
				labels.Add(label);

				label = new TextLabel {
					Alignment = ContentAlignment.TopRight,
					Color = Color.DarkCyan,
					NewLine = true,
					Text = string.Format("{0}", study.StudyDescription)
				};
				labels.Add(label);

				return labels;
			}
			return null;
		}

		/// <summary>
		/// Returns the first stack with strictly more than minImages documents; for example,
		/// minImages 2 needs at least 3. Returns null if none qualifies. Requires stacks to have
		/// been built.
		/// </summary>
		public IImageStack GetValidStack(int minImages)
		{
			IImageStack sto = null;

            foreach (IImageStack stack in this._stacks)
            {
                ImageStack ist = stack as ImageStack;
                if (ist != null && ist.Docs.Count > minImages)
                {
                    sto = ist;
                    return sto;
                }
            }
			return sto;
		}

		/// <summary>
		/// Always returns a list, which is empty when memory fitted and no partial-display
		/// condition was found. The "0" format rounds the loss, so 66.67 shows as 67%.
		/// </summary>
		public IList<LabelBase> GetWarningLabels()
		{
            List<LabelBase> temp = new List<LabelBase>();

			if (this.PercentLoss > 0.001)
			{
				TextLabel label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Yellow,
					NewLine = true,
					Text = string.Format("Insufficient Graphics Memory: {0:0}% Loss", this.PercentLoss)
				};
				temp.Add(label);
			}

            if (this.mustShowWarningLabel == true)
			{
				TextLabel label = new TextLabel {
					Alignment = ContentAlignment.TopLeft,
					Color = Color.Yellow,
					NewLine = true,
					Text = "Series is partially displayed"
				};

				temp.Add(label);
			}

			return temp;
		}

		/// <summary>
		/// The strict comparison keeps the earliest stack on ties and never picks a stack with zero
		/// documents, so the result is null if all stacks are empty.
		/// </summary>
		public IImageStack GetStackWithMostImages()
		{
			IImageStack sto = null;
			int num = 0;

            foreach (IImageStack stack in this._stacks)
            {
                ImageStack ist = stack as ImageStack;

                if (ist != null && num < ist.Docs.Count)
                {
                    num = ist.Docs.Count;
                    sto = ist;
                }
            }

			return sto;
		}    
    
        /// <summary>
        /// Under a beta licence one image is enough; otherwise the count must reach _minNumImage.
        /// </summary>
        private bool ImagesCountIsOkay()
        {
            //For the betas we want to see even a single image.
            if (Licensing.IsBeta == true)
            {
                return this._images.Count > 0;
            }
            else
            {
                return this._images.Count >= this._minNumImage;
            }
        }

        /// <summary>
        /// The base image must come from a DICOM file and the pixel source must be a PixelStream;
        /// either failure throws before any output is built. Pixels are copied into a new data
        /// stream, and the base file is re-read as a secondary capture into df2. The pixel, LUT,
        /// equipment, plane and series attributes are then rewritten on df2 and it is serialised to
        /// bytes. The source file is only written out with SaveAsSecondaryCapture; all edits go to
        /// df2.
        /// </summary>
        public byte[] CreateDicomImage(IPixelSource pixelSource, PixelOrientation orientation, string seriesDescription, bool isSeriesCapture, bool shouldAddNewSeries, bool appendDescription=false)
        {
            DicomFile df = GetDicomFile();
            DicomFile df2;
            if (df == null)
            {
                throw new Exception("Not a DicomFile");
            }

            uint pRows = (uint)pixelSource.PixelRegion.Height;
            uint pCols = (uint)pixelSource.PixelRegion.Width;

            PixelStream stream = pixelSource as PixelStream;
            if (stream == null)
            {
                throw new Exception("Can not create Dicom image from source type: " + pixelSource.ToString());
            }
            PixelType pType = stream.PixelRegion.PixelType;
            PixelDataStream ds;
            // Only 8-bit gray, 16-bit gray and RGB sources are supported; any other pixel type
            // throws. RGB is gathered as interleaved BGR.
            switch (pType)
            {
                case PixelType.UnsignedByte:
                    ds = new PixelDataStream(pRows, pCols, PixelDataFormat.Format8bppGrayScale);
                    break;
                case PixelType.UnsignedShort:
                    ds = new PixelDataStream(pRows, pCols, PixelDataFormat.Format16bppGrayScale);
                    break;
                case PixelType.RGB:
                    ds = new PixelDataStream(pRows, pCols, PixelDataFormat.Format24bppBgr);
                    ds.PixelDataInfo.PlanarConfigurationByPixel = true;
                    break;
                default:
                    throw new Exception("Can not create Dicom image from source type: " + pixelSource.ToString());
            }
            // Stride is the pixel size times the columns; for example, 512 columns of 16-bit
            // pixels give 1024 bytes per row. Each row is read separately, seeking to column 0 of
            // that row.
            int stride = (int)(Util.PixelSize(stream.PixelRegion.PixelType) * pCols);
            byte[] rowBytes = new byte[stride];

            // Read in the data line-by-line, because it's potentially cubisim and not a single slice.
            for (int row = 0; row < pRows; ++row)
            {
                stream.Seek(0, row);
                stream.Read(rowBytes, 0, stride);
                ds.Write(rowBytes, 0, stride);
            }

            // This is by choice. We could choose to grab all of the attributes,
            // but there are A LOT of them, and we really don't need them anyway.
            ds.PixelDataInfo.Signed = false;
            // The gathered BGR bytes are converted to RGB order before they are stored.
            if (stream.PixelRegion.PixelType == PixelType.RGB)
            {
                ds = DicomPixelDataConverter.TransformPixelStream(ds, PixelDataFormat.Format24bppRgb);
            }


            MemoryStream ms = new MemoryStream();
            df.SaveAsSecondaryCapture(ms);
            ms.Position = 0;

            df2 = DicomFile.FromStream(ms);
            // The copy is switched to explicit VR little endian before the new pixel data and
            // attributes are written.
            df2.MetaData.Tsn = WellKnownTSNs.ExplicitVrLittleEndian;
            ImagePixelModuleIOD pixel = new ImagePixelModuleIOD(df2.DataSet);
            pixel.PixelData(ds, 0);

            pixel.BitsAllocated = (int)ds.PixelDataInfo.BitsAllocated;
            pixel.BitsStored = (int)ds.PixelDataInfo.BitsStored;
            pixel.HighBit = (int)ds.PixelDataInfo.HighBit;
            pixel.PhotometricInterpretation = ds.PixelDataInfo.PhotometricInterpretation;
            pixel.SamplesPerPixel = (int)ds.PixelDataInfo.SamplesPerPixel;
            // Planar configuration 0 stores colour samples interleaved, and pixel representation 0
            // marks values as unsigned, matching Signed = false above.
            pixel.PlanarConfiguration = 0;
            pixel.PixelRepresentation = 0;
            pixel.Rows = (int)pRows;
            pixel.Columns = (int)pCols;

            // Window values from the source are cleared, because they describe the old pixels.
            // Only 8-bit output gets width 256 and centre 128, covering 0–255; other depths are
            // left without a window.
            VOILUTModuleIOD lut = new VOILUTModuleIOD(df2.DataSet);
            lut.WindowWidth.Clear();
            lut.WindowCenter.Clear();
            if (ds.PixelDataInfo.BitsAllocated == 8)
            {
                lut.WindowWidth.Add(256);
                lut.WindowCenter.Add(128);
            }
            SCEquipmentModuleIOD equip = new SCEquipmentModuleIOD(df2.DataSet);
            Assembly me = Assembly.GetExecutingAssembly();
            AssemblyName an = me.GetName();
            // Indexing [0] requires the executing assembly to carry company and product
            // attributes; the version is written with all four parts.
            equip.SecondaryCaptureDeviceManufacturer = (me.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0] as AssemblyCompanyAttribute).Company;
            equip.SecondaryCaptureDeviceManufacturerModelName = (me.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute).Product;
            equip.SecondaryCaptureDeviceSoftwareVersion.Clear();
            equip.SecondaryCaptureDeviceSoftwareVersion.Add(an.Version.ToString(4));

            // Rescale and padding values belonged to the source pixels and do not apply to the
            // written pixels, so they are removed.
            df2.DataSet.Remove(VrDictionary.Tags.RescaleIntercept);
            df2.DataSet.Remove(VrDictionary.Tags.RescaleSlope);
            df2.DataSet.Remove(VrDictionary.Tags.PixelPaddingValue);

            ImagePlaneModuleIOD plane = new ImagePlaneModuleIOD(df2.DataSet);
            // Slice thickness is copied only when the orientation's slice spacing is positive.
            // Pixel spacings are rounded to six decimals and written only when positive.
            if (orientation.SliceSpacing > 0)
            {
                plane.SliceThickness = (decimal)orientation.SliceThickness;
            }
            plane.ImagePositionPatient.X = (decimal)orientation.ImagePosition.X;
            plane.ImagePositionPatient.Y = (decimal)orientation.ImagePosition.Y;
            plane.ImagePositionPatient.Z = (decimal)orientation.ImagePosition.Z;

            if(orientation.ColSpacing > 0)
            {
                plane.PixelSpacing.ColumnSpacing = (decimal)Math.Round(orientation.ColSpacing, 6);
            }
            if (orientation.RowSpacing > 0)
            {
                plane.PixelSpacing.RowSpacing = (decimal)Math.Round(orientation.RowSpacing, 6);
            }
            
            // Row direction cosines come from ImageOrientationX and column cosines from
            // ImageOrientationY. They are written only when neither vector is zero.
            if (orientation.ImageOrientationX != Vector3.Zero && orientation.ImageOrientationY != Vector3.Zero)
            {
                plane.ImageOrientationPatient.ColumnX = (decimal)orientation.ImageOrientationY.X;
                plane.ImageOrientationPatient.ColumnY = (decimal)orientation.ImageOrientationY.Y;
                plane.ImageOrientationPatient.ColumnZ = (decimal)orientation.ImageOrientationY.Z;

                plane.ImageOrientationPatient.RowX = (decimal)orientation.ImageOrientationX.X;
                plane.ImageOrientationPatient.RowY = (decimal)orientation.ImageOrientationX.Y;
                plane.ImageOrientationPatient.RowZ = (decimal)orientation.ImageOrientationX.Z;
            }
            // Slice location is the distance from a plane through the origin, with
            // ImageOrientationZ as its normal, to the image position.
            if (orientation.ImageOrientationZ != Vector3.Zero)
            {
                Plane p = new Plane(Vector3.Zero, orientation.ImageOrientationZ);
                plane.SliceLocation = (decimal)Plane.GetDistanceToPlane(p, orientation.ImagePosition);
            }

            GeneralSeriesModuleIOD gsmIOD = new GeneralSeriesModuleIOD(df2.DataSet);

            // All three manager calls get the same flags. A new series therefore gives instance 1,
            // a new UID and the next free series number, while a continuing call gives the next
            // instance under the same UID and number. For example, with the default state, (false,
            // true) gives instance 1 and series 301, and then (false, false) gives instance 2 and
            // series 301.
            var seriesInstanceNumber = this.seriesNumbersMgr.GetInstanceNumber(isSeriesCapture, shouldAddNewSeries);
            SOPCommonModuleIOD sopc = new SOPCommonModuleIOD(df2.DataSet);
            sopc.InstanceNumber = seriesInstanceNumber;

            Uid seriesUID = this.seriesNumbersMgr.GetSeriesUID(isSeriesCapture, shouldAddNewSeries);
            gsmIOD.SeriesInstanceUID = seriesUID;

            int seriesNumber = this.seriesNumbersMgr.GetSeriesNumber(isSeriesCapture, shouldAddNewSeries);
            gsmIOD.SeriesNumber = seriesNumber;

            // Appending joins the texts with no separator and needs both to be non-blank; in every
            // other case the passed text replaces the description, even when it is blank.
            if(appendDescription && !string.IsNullOrWhiteSpace(gsmIOD.SeriesDescription) && !string.IsNullOrWhiteSpace(seriesDescription))
            {
               gsmIOD.SeriesDescription = gsmIOD.SeriesDescription + seriesDescription;
            }
            else
            {
                gsmIOD.SeriesDescription = seriesDescription;
            }

            // The file is serialised before the modules and streams are released, because the
            // bytes must be taken while df2 is still open.
            MemoryStream mss = new MemoryStream();
            df2.Save(mss);
            byte[] bytes = mss.ToArray();
            mss.Close();

            pixel.Dispose();
            lut.Dispose();
            equip.Dispose();
            plane.Dispose();
            df2.Dispose();
            ms.Close();
            ds.Close();

            return bytes;
        }

    }
}
