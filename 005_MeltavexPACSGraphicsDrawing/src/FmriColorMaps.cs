/*
 * Groups three ColorMap fields for a BOLD series and the two fusion layers, all left null by the
 * constructor.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Meltavex.PACS.Graphics.Drawing
{
	class FmriColorMaps
	{
		public ColorMap BOLDSeriesColorMap;
		public ColorMap FusionBOLDColorMap;
		public ColorMap FusionAnatomicColorMap;

		public FmriColorMaps()
		{
		}
	}
}
