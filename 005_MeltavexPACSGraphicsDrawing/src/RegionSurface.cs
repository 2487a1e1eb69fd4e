/*
 * Grows a region's surface from a seed voxel within an intensity range and bounds, using callbacks
 * to collect the results. Each processed voxel is checked against allinterior and sampled onto a
 * coarse grid every step voxels. Inside edges are grouped by the key the grower reports, escapes
 * from bounds are counted within the Z range, and tag borders are gathered into bit sets. The
 * Sampled and Inside sets are kept for RegionInterior.Run until ClearInternalMemory drops them.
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
	public class RegionSurface : RegionGrowingBase
	{
		/// <summary>
		/// Counts 6 bytes for each list entry or key, on top of the bit sets' own usage.
		/// </summary>
		[XmlIgnore]
		public Int64 MemoryUsage { get { return (GridPoints == null ? 0 : GridPoints.MemoryUsage) + (Edges == null ? 0 : Edges.Count * 6) + (Normals == null ? 0 : Normals.Count * 6) + (Sampled == null ? 0 : Sampled.MemoryUsage) + (Inside == null ? 0 : Inside.MemoryUsage); } }
		private String DebuggerDisplay {
			get { return String.Format("Surface edges: {0} memory: {1}", EdgeSize, Util.FormatMemory(MemoryUsage)); }
		}

		[XmlAttribute]
		public UInt32 RunsOutside;
		[XmlAttribute]
		public UInt32 GridSize;
		[XmlAttribute]
		public UInt32 EdgeSize;
		[XmlElement]
		public Vector3 GridCenter;
		[XmlIgnore]
		public BitStreamSystem GridPoints;
		[XmlIgnore]
		public List<Vector3s> Edges;
		[XmlIgnore]
		public Dictionary<UInt32, List<Vector3s>> Normals;
		[XmlIgnore]
		public BitStreamSystem Sampled;
		[XmlIgnore]
		public BitStreamSystem Inside;
		public static RegionSurface Run(
			Vector3s start,
			ImageSampler sampler,
			Single imin,
			Single imax,
			Int16 step,
			Vector3s modelGravity,
			Region3i bounds,
			Boolean traverseTagging,
			Boolean clipTagging,
			IBitStream allinterior,
			IProgressTracker progressTracker)
		{
			var reg = new RegionSurface();
			reg._processedSeconds.Start();
			var normals = new Dictionary<UInt32, List<Vector3s>>();
			var edges = new List<Vector3s>();
			var gridpoints = new BitStreamSystem();
			UInt32 runsoutside = 0;
			var sampled = new BitStreamSystem();
			var inside = new BitStreamSystem();
			var tagbits = new BitStreamSystem();
			Grow.GrowSparceHugSurfaceColon(
				sampler: sampler,
				start: start,
				imin: imin,
				imax: imax,
				step: step,
				traverseTagging: traverseTagging,
				stoolgap: 5,
				stoolminsize: 100,
				modelGravity: modelGravity,
				bounds: bounds,
				sampled: sampled,
				inside: inside,
				progressTracker: progressTracker,
				processPixel: v =>
				{
					// A voxel already in allinterior is cleared from inside and rejected.
					// Otherwise, voxels on the step grid are stored at v/step in gridpoints, and
					// only those advance progress.
					reg._processedPixels++;
					if (allinterior[v])
					{
						inside[v] = false;
						return false;
					}
					if (v.IsEvenMultiple(step))
					{
						gridpoints[v / step] = true;
						progressTracker.AddDone(1);
					}
					return true;
				},
				foundInterior: (v, i) => { },
				foundExterior: null,
				foundInsideEdge: (v, m) =>
				{
					// Every inside edge goes into edges and also into the normals list for key m,
					// which is created the first time that key appears.
					edges.Add(v);
					List<Vector3s> vn;
					if (!normals.TryGetValue(m, out vn))
					{
						vn = new List<Vector3s>();
						normals.Add(m, vn);
					}
					vn.Add(v);
				},
				ranOutOfBounds: v =>
				{
					// Escapes are counted and reported as true only when Z lies within [Z1, Z2).
					if (v.Z >= bounds.Z1 && v.Z < bounds.Z2)
					{
						runsoutside++;
						return true;
					}
					return false;
				},
				foundTagBorder: v => { if (clipTagging) tagbits[v] = true; }
				);
			// Adds the collected tag bits to the sampler's scene as a white "Tag" highlight.
			sampler.Scene.AddHighlight(sampler.PixelRegion.PresentationID, tagbits, HighlightColor.White, "Tag");
			var count = gridpoints.Count();
			reg.RunsOutside = runsoutside;
			reg.GridPoints = gridpoints;
			// Each grid point stands for a step³ block, for example 50 points at step 2 give 400.
			reg.GridSize = (UInt32)(count * step * step * step);
			reg.Edges = edges;
			reg.Normals = normals;
			reg.Sampled = sampled;
			reg.Inside = inside;
			reg.EdgeSize = (UInt32)edges.Count();

			// Scales the average grid coordinate back to voxels, for example (10,10,5) at step 2
			// becomes (20,20,10).
			reg.GridCenter = step * gridpoints.Avg();
			reg._processedSeconds.Stop();
			return reg;
		}

		public void ClearInternalMemory()
		{
			Sampled = null;
			Inside = null;
		}
	}
}
