/*
 * Supplies synthetic volumes in place of loaded images. Each static factory builds a PixelRegion
 * and an IPixelSource and wraps them in one PatternStack, or reads stacks from files. The
 * constructor is protected, so instances come only from these factories. As an IImageLoader it
 * holds no images, has no build step and reports zero memory. The series and presentation ids come
 * from the first stack, and the DICOM and label members return null or empty lists.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.PACS.Graphics.TestPatterns;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.ImageLoader
{
    public class PatternLoader: DisposableBase, IImageLoader
    {
        #region member variables
        private List<IImage> _images = new List<IImage>();
        private List<IImageStack> _stacks = new List<IImageStack>();
        #endregion

        #region construction/destruction
        protected PatternLoader()
        {
        }
		#endregion

		#region IImageLoader Members

		public IList<IImage> Images { get { return _images; } }
		public IList<IImageStack> Stacks { get { return _stacks; } }
		/// <summary>
		/// Equals the stack count, while Images stays empty.
		/// </summary>
		public int TotalPixelSources { get { return _stacks.Count; } }
		/// <summary>
		/// The stacks are complete when a factory returns, so BuildStacks, EstimateMemory and
		/// ReleaseMemory have nothing to do.
		/// </summary>
		public void BuildStacks(IProgressTracker loadProgress) { }
		public ulong EstimateMemory() { return 0; }
		public void ReleaseMemory() { }
		#endregion
        #region Pattern Construction
        /// <summary>
        /// A volume containing successive lod reductions on a canvas
        /// </summary>
        /// <param name="levels"></param>
        /// <returns></returns>
        public static PatternLoader LOD3D(int levels)
        {
            // A cube with side 2^levels: levels 6 gives 64 on each axis. Only the first source the
            // factory yields is used.
            int size = 1 << levels;
            PixelRegion region = new PixelRegion(size, size, size, PixelType.UnsignedShort);
            IPixelSource ps = TestPatternFactory.GetLodTest3DSources(levels).First();
            PatternLoader pat = new PatternLoader();
            pat._stacks.Add(new PatternStack(region, ps));
            return pat;
        }

        public static PatternLoader Gradient(int offset, int size)
        {
            var lowVal = (ushort)offset;
            // The gradient runs from offset at the origin corner to offset + 3*size at the far
            // corner: offset 100 and size 64 give values from 100 to 292.
            var highVal = (ushort)(offset + 3 * size);
            // Create drawing region
            PixelRegion region = new PixelRegion(size, size, size, PixelType.UnsignedShort);
            IPixelSource ps = new GradientPattern3D(region, Vector3.Zero, PixelValue.FromUShort(lowVal),
                new Vector3(size, size, size), PixelValue.FromUShort(highVal));

            var patLoader = new PatternLoader();
            patLoader._stacks.Add(new PatternStack(region, ps));
            return patLoader;
        }

        public static PatternLoader LopSidedGradient(int offset, int sizex, int sizey, int sizez)
        {
            var lowVal = (ushort)offset;
            // Create drawing region
            PixelRegion region = new PixelRegion(sizex, sizey, sizez, PixelType.UnsignedShort);
            // The top value is the diagonal length cut to an integer: sizes 3, 4 and 12 give 13,
            // so the gradient spans offset to offset+13.
            ushort val = (ushort)(new Vector3(sizex, sizey, sizez).Length);
            IPixelSource ps = new GradientPattern3D(region, Vector3.Zero, PixelValue.FromUShort(lowVal), 
                new Vector3(sizex, sizey, sizez), PixelValue.FromUShort((ushort)(lowVal + val)));

            var patLoader = new PatternLoader();
            patLoader._stacks.Add(new PatternStack(region, ps));
            return patLoader;
        }

        public static PatternLoader CubicFilterTest(int offset, int size)
        {
            var lowVal = (ushort)offset;
            var highVal = (ushort)(offset + 3 * size);
            // Create drawing region
            PixelRegion region = new PixelRegion(size, size, size/3, PixelType.UnsignedShort);
			// The region has a third as many slices, each 3 apart, so its depth matches the
			// gradient's size: size 96 gives 32 slices spanning 96.
			PixelOrientation orientation = new PixelOrientation();
			orientation.SliceSpacing = 3;
			IPixelSource ps = new GradientPattern3D(region, Vector3.Zero, PixelValue.FromUShort(lowVal),
                new Vector3(size, size, size), PixelValue.FromUShort(highVal));

            var patLoader = new PatternLoader();
            patLoader._stacks.Add(new PatternStack(region, orientation, ps));
            return patLoader;
        }
        /// <summary>
        /// A volume showing a uniform value
        /// </summary>
        /// <param name="color">value of every pixel</param>
        /// <param name="size">size in each dimension</param>
        /// <returns></returns>
        public static PatternLoader Uniform(PixelValue color, int size)
        {
            // Create drawing region
            PixelRegion region = new PixelRegion(size, size, size, PixelType.UnsignedShort);
            IPixelSource ps = new UniformPattern(region, color);

            var patLoader = new PatternLoader();
            var vec = new Vector3(size, size, size);
            var val = (ushort)(vec.Length);
            patLoader._stacks.Add(new PatternStack(region, ps));
            return patLoader;
        }
        /// <summary>
        /// make a 3D sphere
        /// </summary>
        /// <param name="diameter">diameter of sphere</param>
        /// <param name="power">intensity of sphere</param>
        /// <returns></returns>
        public static PatternLoader Sphere(int diameter, float power)
        {
            // Create drawing region
            PixelRegion region = new PixelRegion(diameter, diameter, diameter, PixelType.UnsignedShort);
            // The sphere fits in a cube whose side equals the diameter.
            IPixelSource ps = new SpherePattern3D(region, power);

            var patLoader = new PatternLoader();
            patLoader._stacks.Add(new PatternStack(region, ps));
            return patLoader;
        }
        #endregion

        public static PatternLoader TexFile(string path)
        {
            var pl = new PatternLoader();
            // One file can yield several stacks, and all of them are appended; the array overload
            // appends each file's stacks in array order.
            pl._stacks.AddRange(TexFile4D.Read(path));
            return pl;
        }

        public static PatternLoader TexFile(string[] paths)
        {
            var pl = new PatternLoader();
            foreach (var path in paths)
            {
                pl._stacks.AddRange(TexFile4D.Read(path));
            }
            return pl;
        }

        public string PresentationId
        {
            get
            {
                // Taken from the first stack; with no stacks, indexing the empty list throws.
                return _stacks[0].PixelInfo.PresentationId;
            }
        }

        public string SeriesUID
        {
            get
            {
                return _stacks[0].PixelInfo.SeriesUID;
            }
        }


        public string Modality
        {
            get
            {
                // The same fixed modality for every pattern loader.
                return "Test";
            }
        }

        /// <summary>
        /// A test pattern has no DICOM header to build an image from, so nothing is captured.
        /// </summary>
        public byte[] CreateDicomImage(IPixelSource pixelSource, PixelOrientation orientation, string seriesDescription, bool isSingleImageCapture, bool shouldCreateNewSeries, bool appendDescription = false)
        {
            return null;
        }

        public IList<LabelBase> GetWarningLabels()
        {
            // Each label method returns a new empty list on every call, so callers can add to it
            // without affecting later calls.
            return new List<LabelBase>();
        }

        public IList<LabelBase> GetStudyLabels()
        {
            return new List<LabelBase>();
        }

        public IList<LabelBase> GetDemographicsLabels()
        {
            return new List<LabelBase>();
        }
    }
}
