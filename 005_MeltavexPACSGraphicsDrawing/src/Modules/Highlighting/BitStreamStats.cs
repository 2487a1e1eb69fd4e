/*
 * Computes measurements of voxel regions and turns them into numeric feature vectors.
 * CalculateStats runs only the algorithm groups whose flags are set. Each group after Spatial
 * first reloads the region into a shared scratch BitStream, so no group sees another group's
 * edits. CalculateBatch reuses one scratch stream and one image-border mask for all regions, and
 * wraps the results with the sampler's bounds, pixel info and orientation. CalculateInput picks
 * fields from a stats object in a fixed order that depends on the requested inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
	[Serializable]
	public class BitStreamStats : SerializingBase
	{
		[XmlAttribute] public bool Output;
		public long Count;
		public long Outside;
		public Vector3 Average;
		public double[] Inertia;
		public long Boundry;
		public DistributionStats Distance;
		public Vector3s Furthest;
		public DistributionStats Intensities;
		public int TotalWater;
		public int FillingTime;
		public int BranchCount;
		public double LongestPath;
		public DistributionStats EdgeLengths;

		public static NBatch<BitStreamStats> CalculateBatch(BitStreamAlgorithm algorithms, IEnumerable<BitStreamSystem> regions, ImageSampler sampler)
		{
			// Orientation comes from the first stack of the first image loader whose presentation
			// id matches the sampled pixel region.
			var orientation = sampler.Scene.ImageLoaders.First(l => l.PresentationId == sampler.PixelRegion.PresentationID).Stacks[0].PixelOrientation;
			var batch = new NBatch<BitStreamStats>
			{
				Bounds = sampler.PixelRegion.Bounds,
				PixelInfo = sampler.PixelRegion.PixelInfo,
				PixelOrientation = orientation,
				Items = new List<BitStreamStats>()
			};
			var oe = BitStreamSystem.ConvertFromBitStream(BitStream.FromBorder(sampler.PixelRegion.Size));
			var temp = new BitStream(sampler.PixelRegion);
			foreach(var region in regions)
			{
				var stats = CalculateStats(algorithms, region, sampler, temp, oe);
				batch.Items.Add(stats);
			}
			return batch;
		}

		public static BitStreamStats CalculateStats(BitStreamAlgorithm algorithms, BitStreamSystem bits, ImageSampler sampler, BitStream temp = null, BitStreamSystem outsideEdge = null)
		{
			var bsstats = new BitStreamStats();
			if(outsideEdge == null)
				outsideEdge = BitStreamSystem.ConvertFromBitStream(BitStream.FromBorder(sampler.PixelRegion.Size));
			if(temp == null)
				temp = new BitStream(sampler.PixelRegion);
			if(algorithms.HasFlag(BitStreamAlgorithm.Spatial))
			{
				bsstats.Count = bits.Count();
				bsstats.Average = bits.Avg();
				bsstats.Inertia = bits.InertiaTensor();
				// Counts the region voxels that also lie in the mask built from the pixel region's
				// border, which is how much of the region touches the volume edge.
				bsstats.Outside = bits.CountIntersection(outsideEdge);
			}
			if(algorithms.HasFlag(BitStreamAlgorithm.Erosion))
			{
				bits.SetToBitStream(temp);
				var boundrys = new List<double>();
				var c = 0;
				var fb = new Vector3s();
				// Each pass peels one layer, because inverting, dilating once and inverting back
				// erodes the mask by one step. The loop records the count before each peel and
				// keeps the first remaining voxel, so Furthest ends as a voxel of the innermost
				// layer.
				while((c = temp.Count()) > 0)
				{
					boundrys.Add(c);
					fb = temp.GetBits().FirstOrDefault();
					temp.InvertAll();
					temp.DilateOnce();
					temp.InvertAll();
				}
				// Turns the cumulative counts into layer sizes. For example, counts 100, 60 and 20
				// become 40, 40 and 20, and the outer layer's 40 becomes Boundry.
				for(var i = 1; i < boundrys.Count; i++)
				{
					boundrys[i - 1] -= boundrys[i];
				}
				bsstats.Boundry = (long)boundrys[0];
				bsstats.Furthest = fb;
				bsstats.Distance = DistributionStats.FromList(boundrys);
			}
			if(algorithms.HasFlag(BitStreamAlgorithm.Intensities))
			{
				bits.SetToBitStream(temp);
				var histogram = new Histogram(sampler.PixelRegion.PixelInfo);
				sampler.FillHistogram(histogram, temp);
				bsstats.Intensities = DistributionStats.FromHistogram(histogram);
			}
			if(algorithms.HasFlag(BitStreamAlgorithm.Branches))
			{
				bits.SetToBitStream(temp);
				temp.CurveThin(500);
				var trees = temp.BuildTrees();
				bsstats.TotalWater = trees.Sum(t => t.Count());
				bsstats.BranchCount = trees.Sum(t => t.FindAllLeaves().Count() - 2);
				double r;
				bsstats.LongestPath = trees.Max(t =>
				{
					// LongestPath is the largest TreeMaxDoublePath result over all trees. Each
					// node is weighted by the Euclidean distance to its parent, and the root is
					// weighted 0.
					t.TreeMaxDoublePath(out r, n => n.HasParent ? Vector3.Distance(n.Data, n.Parent.Data) : 0f);
					return r;
				});
				bsstats.FillingTime = trees.Sum(t => t.Height());
				var lengths = new List<double>();
				trees.ForEach(t => lengths.AddRange(t.FindAllLeaves().Select(leaf => (double)leaf.GetAllAncestors().Count())));
				bsstats.EdgeLengths = DistributionStats.FromList(lengths);
			}
			return bsstats;
		}

		public static double[] CalculateInput(BitStreamSystem bits, ImageSampler sampler, BitStreamInput inputs)
		{
			return CalculateInput(CalculateStats(inputs.GetRequiredAlgorithms(), bits, sampler), inputs);
		}

		public static double[] CalculateInput(BitStreamStats stats, BitStreamInput inputs)
		{
			var list = new List<double>();
			if(inputs.HasFlag(BitStreamInput.Size))
			{
				list.Add(stats.Count);
			}
			if(inputs.HasFlag(BitStreamInput.CenterOfMass))
			{
				list.Add(stats.Average.X);
				list.Add(stats.Average.Y);
				list.Add(stats.Average.Z);
			}
			if(inputs.HasFlag(BitStreamInput.Spread))
			{
				// Spread divides all six tensor entries by the largest of the first three, which
				// are the diagonal, then appends entries 1 to 5. For example, a diagonal of 4, 2
				// and 1 yields 0.5, 0.25 and the three scaled off-diagonal terms.
				var ten = stats.Inertia.ToArray();
				var m = ten.Take(3).Max();
				for(var i = 0; i < ten.Length; i++)
				{
					ten[i] /= m;
				}
				list.AddRange(ten.Skip(1));
			}
			if(inputs.HasFlag(BitStreamInput.Shape))
			{
				double[] e;
				alglib.complex[,] cmplx;
				var ten = stats.Inertia.ToArray();
				var m = new alglib.complex[,]
				{
					{ new alglib.complex(ten[0]), new alglib.complex(-ten[3]), new alglib.complex(-ten[4]) },
					{ new alglib.complex(-ten[3]), new alglib.complex(ten[1]), new alglib.complex(-ten[5]) },
					{ new alglib.complex(-ten[4]), new alglib.complex(-ten[5]), new alglib.complex(ten[2]) }
				};
				// ALGLIB returns the eigenvalues in ascending order. The two values added are
				// therefore the middle and the smallest eigenvalue, each divided by the largest.
				alglib.hmatrixevd(m, 3, 1, true, out e, out cmplx);
				var v = e[2];
				list.Add(e[1]/v);
				list.Add(e[0]/v);
			}
			return list.ToArray();
		}
	}
}
