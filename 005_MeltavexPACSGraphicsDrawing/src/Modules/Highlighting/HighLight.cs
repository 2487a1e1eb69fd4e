/*
 * Declares two flags enums, tagging each BitStreamInput bit through AlgorithmAttribute with the
 * BitStreamAlgorithm it belongs to.
 */
using System;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
	[Flags]
	public enum BitStreamAlgorithm
	{
		None = 0,
		Spatial = 0x1,
		Erosion = 0x2,
		Intensities = 0x4,
		Branches = 0x8,
	}

	[Flags]
	public enum BitStreamInput
	{
		None = 0,
		[AlgorithmAttribute( BitStreamAlgorithm.Spatial )]
		Size = 0x0001,
		[AlgorithmAttribute( BitStreamAlgorithm.Spatial )]
		CenterOfMass = 0x0002,
		[AlgorithmAttribute( BitStreamAlgorithm.Spatial )]
		Spread = 0x0004,
		[AlgorithmAttribute( BitStreamAlgorithm.Spatial )]
		Shape = 0x0008,
		[AlgorithmAttribute( BitStreamAlgorithm.Erosion )]
		BoundrySize = 0x0010,
		[AlgorithmAttribute( BitStreamAlgorithm.Erosion )]
		DistanceHistogram = 0x0020,
		[AlgorithmAttribute( BitStreamAlgorithm.Intensities )]
		PixelIntensities = 0x040,
		/// <summary>
		/// RanOutside belongs to Spatial even though its bit 0x80 follows the Intensities input, so
		/// algorithm membership cannot be read from bit order.
		/// </summary>
		[AlgorithmAttribute( BitStreamAlgorithm.Spatial )]
		RanOutside = 0x80,
		[AlgorithmAttribute( BitStreamAlgorithm.Branches )]
		WaterFilling = 0x0100,
	}
}
