/*
 * Fills the inside of a grown surface into a bit volume of included voxels and records its size,
 * average position and outside edge voxels.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace Meltavex.PACS.Graphics.Drawing
{
	[Serializable]
	[DebuggerDisplay("{DebuggerDisplay,nq}")]
	public class RegionInterior : RegionGrowingBase
	{
		private String DebuggerDisplay {
			get { return String.Format("Interior size: {0} memory: {1}", Size, Util.FormatMemory(MemoryUsage)); }
		}

		[XmlAttribute]
		public UInt32 Size;
		[XmlAttribute]
		public UInt32 OutsideEdgeSize;
		[XmlElement]
		public Vector3 Center;
		[XmlElement]
		public Vector3 CenterOfMass;
		[XmlElement]
		public Vector3 StdDeviation;

		[XmlIgnore]
		public BitStreamSystem Included;
		[XmlIgnore]
		public List<Vector3s> OutsideEdges;
		[XmlIgnore]
		public Int64 MemoryUsage { get { return (Included == null ? 0 : Included.MemoryUsage) + (OutsideEdges == null ? 0 : OutsideEdges.Count * 6); } }
		public static RegionInterior Run(RegionSurface surface, ImageSampler sampler, Region3i bounds, IProgressTracker progressTracker)
		{
			// Needs the surface's Sampled and Inside bit sets; these are gone after
			// RegionSurface.ClearInternalMemory, and null is returned then.
			if (surface == null || surface.Sampled == null || surface.Inside == null)
				return null;
			var interiors = new RegionInterior();
			interiors._processedSeconds.Start();
			interiors.Included = Grow.FillSparceRegion(surface.Sampled, surface.Inside, bounds, progressTracker);
			// Outside edges are sampled voxels whose Inside bit is false.
			interiors.OutsideEdges = (
				from v in surface.Sampled.GetBits()
				where surface.Inside[v] == false
				select v).ToList();

			interiors.Size = (UInt32)interiors.Included.Count();
			interiors.OutsideEdgeSize = (UInt32)interiors.OutsideEdges.Count();
			// CenterOfMass and StdDeviation are not assigned here and keep their defaults.
			interiors.Center = interiors.Included.Avg();
			// Every included voxel counts as processed.
			interiors._processedPixels = (UInt64)interiors.Included.Count();
			interiors._processedSeconds.Stop();
			return interiors;
		}
	}
}
