/*
 * Stores one serializable batch of grown regions for a series: who ran it and when, growth
 * parameters, the volume Bounds, an Orientation matrix and one GrownRegion per region. GrownRegion
 * holds up to five optional stage results (Surface, Interior, Distance, Centerline, Branches) and
 * works out its summary values from whichever stages are present. Those summaries have empty
 * setters, so XmlSerializer writes them out, and any value read back is dropped in favour of the
 * recomputed one. The batch turns voxel counts, lengths and positions into uniform units by
 * measuring the axes of Orientation and placing an origin at the lowest corners of Bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Diagnostics;
using Meltavex.Dicom;


namespace Meltavex.PACS.Graphics.Drawing
{
	[Serializable]
	public class RegionBatch
	{
		[XmlAttribute("Series")]
		public string SeriesUID { get; set; }
		[XmlAttribute]
		public string User { get; set; }
		[XmlAttribute]
		public DateTime Time { get; set; }
		[XmlAttribute]
		public Double Seconds 
		{
			// With a null Regions list the total is 0; otherwise it is the sum of each region's
			// Seconds, which in turn adds up that region's stage timings.
			get { return Regions == null ? 0 : Regions.Sum(r => r.Seconds); }
			set { }
		}
		[XmlAttribute]
		public Int32 SeedStep { get; set; }
		[XmlAttribute]
		public Int32 Seeds { get; set; }
		[XmlAttribute]
		public PatientPosition Position { get; set; }
		[XmlElement]
		public Region3i Bounds { get; set; }
		[XmlElement]
		public Matrix Orientation { get; set; }
		[XmlIgnore]
		public SettingsBase Settings { get; set; }
		[XmlElement("Region")]
		public List<GrownRegion> Regions { get; set; }

		/// <summary>
		/// Each component is the transformed length of the matching unit axis under Orientation, so
		/// it gives the size of one voxel step along that axis.
		/// </summary>
		protected Vector3 UniformPixelSize => new Vector3(
				Vector3.TransformedLength(Vector3.UnitX, Orientation),
				Vector3.TransformedLength(Vector3.UnitY, Orientation),
				Vector3.TransformedLength(Vector3.UnitZ, Orientation));

        /// <summary>
        /// Transforms the eight corners of Bounds, sorts them by transformed Z and averages the
        /// four lowest. For an identity Orientation and Bounds of 0..10, 0..20, 0..5, the four Z=0
        /// corners average to (5, 10, 0).
        /// </summary>
        protected Vector3 UniformOrigin =>
                        (from c in new[]
                         {
                            new Vector3(Bounds.X1, Bounds.Y1, Bounds.Z1),
                            new Vector3(Bounds.X1, Bounds.Y1, Bounds.Z2),
                            new Vector3(Bounds.X1, Bounds.Y2, Bounds.Z1),
                            new Vector3(Bounds.X1, Bounds.Y2, Bounds.Z2),
                            new Vector3(Bounds.X2, Bounds.Y1, Bounds.Z1),
                            new Vector3(Bounds.X2, Bounds.Y1, Bounds.Z2),
                            new Vector3(Bounds.X2, Bounds.Y2, Bounds.Z1),
                            new Vector3(Bounds.X2, Bounds.Y2, Bounds.Z2)
                         }
                         select Vector3.TransformCoordinate(c, Orientation)).OrderBy(c => c.Z).Take(4).Aggregate(Vector3.Zero, (c, sum) => c + sum) / 4.0F;

        /// <summary>
        /// Multiplies the count by all three axis scales, for example 1000 pixels at scales 0.5,
        /// 0.5 and 2 give 500.
        /// </summary>
        public Double UniformPixelVolume(UInt32 pixels)
		{
			var x  = UniformPixelSize;
			return pixels * x.X * x.Y * x.Z;
		}

		/// <summary>
		/// Uses only the X axis scale, for example a length of 10 at X scale 0.5 gives 5.
		/// </summary>
		public Double UniformPixelLength(float xlength)
		{
			return xlength * UniformPixelSize.X;
		}

		CachedComputation<Matrix> _uniformTransform;
		/// <summary>
		/// Combines Orientation with a translation by minus UniformOrigin, and that origin is
		/// itself measured in oriented coordinates.
		/// </summary>
		protected Matrix UniformTransform 
                        => _uniformTransform.Cache(() => Orientation * Matrix.Translation(-UniformOrigin));

		public Vector3 UniformPixelPosition(Vector3 pos) => Vector3.TransformCoordinate(pos, UniformTransform);
	}

	/// <summary>
	/// One region's stage outputs plus read-only summaries drawn from them; every stage may be null
	/// and each summary falls back to 0 or Vector3.Zero.
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class GrownRegion
	{
		private String DebuggerDisplay {
			get { return String.Format("Region good: {0} memory: {1}", Good, Util.FormatMemory(MemoryUsage)); }
		}
		/// <summary>
		/// Excluded from XML, unlike Good.
		/// </summary>
		[XmlIgnore]
		public Boolean ForceGood;
		[XmlAttribute]
		public Boolean Good { get; set; }
		[XmlAttribute]
		public UInt32 Size
		{
			// Interior's voxel count comes first. Without it, Surface's GridSize is used when it
			// is nonzero, and its EdgeSize otherwise.
			get
			{
				if (Interior != null)
				{
					return Interior.Size;
				}
				if (Surface != null)
				{
					return Surface.GridSize > 0 ? Surface.GridSize : Surface.EdgeSize;
				}
				return 0;
			}
			set { }
		}
		[XmlAttribute]
		public Double Seconds
		{
			get { return (Surface == null ? 0 : Surface.ProcessedSeconds) + (Interior == null ? 0 : Interior.ProcessedSeconds) + (Distance == null ? 0 : Distance.ProcessedSeconds) + (Centerline == null ? 0 : Centerline.ProcessedSeconds) + (Branches == null ? 0 : Branches.ProcessedSeconds); }
			set { }
		}
		[XmlAttribute]
		public UInt32 Edges
		{
			// Surface's EdgeSize wins whenever a Surface exists, even if Interior is also set.
			get { return Surface == null ? (Interior == null ? 0 : Interior.OutsideEdgeSize) : Surface.EdgeSize; }
			set { }
		}
		[XmlElement]
		public Vector3 CenterOfMass
		{
			get { return Interior == null ? Vector3.Zero : Interior.CenterOfMass; }
			set { }
		}
		[XmlElement]
		public Vector3 RegionStdDev
		{
			get { return Interior == null ? Vector3.Zero : Interior.StdDeviation; }
			set { }
		}
		[XmlAttribute]
		public Single RadiusAvg
		{
			// Centerline radii take priority over Distance radii, and the same order holds for
			// RadiusStdev.
			get { return Centerline != null ? Centerline.RadiusAvg : Distance == null ? 0 : Distance.RadiusAvg; }
			set { }
		}
		[XmlAttribute]
		public Single RadiusStdev
		{
			get { return Centerline != null ? Centerline.RadiusStDev : Distance == null ? 0 : Distance.RadiusStdev; }
			set { }
		}
		[XmlAttribute]
		public Single RadiusMax
		{
			// Only the distance map supplies a maximum radius.
			get { return Distance == null ? 0 : Distance.RadiusMax; }
			set { }
		}
		[XmlAttribute]
		public Single Length
		{
			get
			{
				// Priority is Branches total length, then Centerline length, then Distance's
				// summed bulge lengths.
				if (Branches != null)
				{
					return Branches.TotalLength;
				}
				if (Centerline != null)
				{
					return Centerline.Length;
				}
				if (Distance != null)
				{
					return Distance.LengthOfBulges;
				}
				return 0;
			}
			set { }
		}
		[XmlElement]
		public Vector3 Center
		{
			// Interior's average voxel position comes first, then the surface grid center.
			get { return Interior != null ? Interior.Center : Surface != null ? Surface.GridCenter : Vector3.Zero; }
			set { }
		}

		/// <summary>
		/// Serialized as a list whose items are named Output.
		/// </summary>
		[XmlArrayItem("Output")]
		public List<Double> Evaluations { get; set; }
		/// <summary>
		/// Adds each present stage's estimate; it is not serialized.
		/// </summary>
		[XmlIgnore]
		public Int64 MemoryUsage { get { return (Surface == null ? 0 : Surface.MemoryUsage) + (Interior == null ? 0 : Interior.MemoryUsage) + (Distance == null ? 0 : Distance.MemoryUsage) + (Centerline == null ? 0 : Centerline.MemoryUsage) + (Branches == null ? 0 : Branches.MemoryUsage); } }
		[XmlElement]
		public RegionSurface Surface { get; set; }
		[XmlElement]
		public RegionInterior Interior { get; set; }
		[XmlElement]
		public RegionDistance Distance { get; set; }
		[XmlElement]
		public RegionCenterline Centerline { get; set; }
		[XmlElement]
		public RegionBranches Branches { get; set; }
	}
}
