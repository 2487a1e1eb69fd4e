/*
 * Holds graphics size limits and format flags, serialized as XML attributes, combines two sets
 * into one that satisfies both, and clamps requested dimensions to the limits, passing them
 * through Util.NextPower2 when Pow2 is set.
 */
using System.Xml.Serialization;
using System;

namespace Meltavex.PACS.Graphics
{
	[Serializable()]
	public class GraphicsCaps
	{
		[XmlAttribute]
		public int MaxHeight { get; set; }

		[XmlAttribute]
		public int MaxWidth { get; set; }


		[XmlAttribute]
		public int MaxVolume { get; set; }


		[XmlAttribute]
		public bool Pow2 { get; set; }


		[XmlAttribute]
		public bool L16 { get; set; }






		/// <summary>
		/// Each maximum takes the smaller value; Pow2 is set if either side requires it, and L16
		/// only if both allow it.
		/// </summary>
		public static GraphicsCaps Intersect(GraphicsCaps a, GraphicsCaps b)
		{
			return new GraphicsCaps
			{
				MaxVolume = Math.Min(a.MaxVolume, b.MaxVolume),
				MaxHeight = Math.Min(a.MaxHeight, b.MaxHeight),
				MaxWidth = Math.Min(a.MaxWidth, b.MaxWidth),
				Pow2 = a.Pow2 || b.Pow2,
				L16 = a.L16 && b.L16
			};
		}


		/// <summary>
		/// Clamps to MaxHeight before the power-of-two step, so rounding sees the clamped value;
		/// width and volume extent follow the same order.
		/// </summary>
		public int AdjustHeight(int height)
		{
			if (height > MaxHeight)
			{
				height = MaxHeight;
			}

			if (!Pow2)
			{
				return height;
			}


			return Util.NextPower2(height);
		}

		public int AdjustWidth(int width)
		{
			if (width > MaxWidth)
			{
				width = MaxWidth;
			}


			if (!Pow2)
			{
				return width;
			}


			return Util.NextPower2(width);
		}

		public int AdjustVolumeExtent(int dim)
		{

			if (dim > MaxVolume)
			{
				dim = MaxVolume;
			}

			if (!Pow2)
			{
				return dim;
			}


			return Util.NextPower2(dim);
		}

	}
}
