/*
 * Builds a map of each interior voxel's distance to the region edge and derives radius statistics
 * from it. Run hands the interior's outside edges and included bits to the stepped distance
 * calculation, which collects local maxima and counts processed pixels through callbacks. It then
 * picks a set of non-overlapping maxima ("bulges"), largest first, and takes the maximum, average
 * and spread of their radii from the chosen set.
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
	public class RegionDistance : RegionGrowingBase
	{
		private String DebuggerDisplay {
			get { return String.Format("Distance max: {0} memory: {1}", RadiusMax, Util.FormatMemory(MemoryUsage)); }
		}
		[XmlAttribute]
		public Single RadiusMax;
		[XmlElement]
		public Vector3s FurthestFromBoundry;
		[XmlIgnore]
		public SparceArray<DistanceInfo> DistMap;
		[XmlIgnore]
		public List<Vector3s> LocalMaxima;
		[XmlIgnore]
		public Int64 MemoryUsage { get { return (DistMap == null ? 0 : DistMap.MemoryUsage) + (LocalMaxima == null ? 0 : LocalMaxima.Count * 6); } }
		[XmlAttribute]
		public UInt32 Bulges { get; set; }
		[XmlAttribute]
		public Single RadiusAvg { get; set; }
		[XmlAttribute]
		public Single RadiusStdev { get; set; }
		[XmlAttribute]
		public Single LengthOfBulges { get; set; }
		public static RegionDistance Run(
			RegionInterior interior,
			Int16 step,
			Single zlen,
			ImageSampler sampler,
			IProgressTracker progressTracker)
		{
			// A null interior yields null before any timing starts.
			if (interior == null) 
				return null;
			var distance = new RegionDistance();
			distance._processedSeconds.Start();
			var localmaxima = new List<Vector3s>();
			// The squared Z length weights only the Z term of the distances below, which lets
			// slices that are spaced differently from in-plane pixels be compared.
			var zsq = zlen * zlen;
			var distmap = Grow.CalculateDistanceFromEdgeStepped(
				zLen: zlen,
				step: step,
				edges: interior.OutsideEdges, 
				inside: interior.Included,
				progressTracker: progressTracker,
				foundLocalMaxima: v => localmaxima.Add(v),
				processedPixel: v => { distance.ProcessedPixels++;  progressTracker.AddDone(1); }
				);

			var maxlist = new List<Vector3s>();
			// Greedy pick: maxima are visited by falling DistanceSq, and each is kept only if it
			// lies at least one radius away from every maximum already kept. For a kept maximum
			// with DistanceSq 25 (radius 5), a candidate 3 pixels away is rejected and one 6
			// pixels away is kept.
			foreach (var lm in localmaxima.OrderByDescending(m => distmap[m].DistanceSq))
			{
				if (maxlist.All(b =>
				{
					var diff = lm - b;
					var dsq = Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y + diff.Z * diff.Z * zsq);
					var bd = Math.Sqrt(distmap[b].DistanceSq);
					return dsq >= bd;
				}))
				{
					maxlist.Add(lm);
				}
			}

			// If no local maxima were reported, the global maximum of the map is used, so the list
			// has at least one entry for First and GetMaxRadius.
			if (maxlist.Count == 0)
			{
				maxlist.Add(distmap.MaxElement(d=>(d.Value.DistanceSq)).Key);
			}
			
			distance.DistMap = distmap;
			distance.FurthestFromBoundry = maxlist.First();
			distance.LocalMaxima = localmaxima;
			distance.RadiusMax = (Single)distance.GetMaxRadius();
			distance.Bulges = (UInt32)maxlist.Count();
			if (distance.Bulges > 0)
			{
				// Population statistics over the kept bulges. LengthOfBulges adds radius times √2
				// per bulge, for example about 7.07 for radius 5.
				distance.RadiusAvg = (Single)maxlist.Average(v => Math.Sqrt(distmap[v].DistanceSq));
				distance.RadiusStdev = (Single)Math.Sqrt(maxlist.Average(v => Math.Pow(distance.RadiusAvg - Math.Sqrt(distmap[v].DistanceSq), 2)));
				distance.LengthOfBulges = (Single)maxlist.Sum(b => Math.Sqrt(2 * distmap[b].DistanceSq));
			}
			distance._processedSeconds.Stop();
			return distance;
		}

		/// <summary>
		/// Needs DistMap and FurthestFromBoundry to be set, which Run does before calling this.
		/// </summary>
		public double GetMaxRadius()
		{
			return Math.Sqrt(DistMap[FurthestFromBoundry].DistanceSq);
		}

		/// <summary>
		/// Scans the whole map rather than the kept bulges.
		/// </summary>
		public Vector3s GetFurthestFromEdge()
		{
			return DistMap.MaxVector(c => c.DistanceSq);
		}
	}
}
