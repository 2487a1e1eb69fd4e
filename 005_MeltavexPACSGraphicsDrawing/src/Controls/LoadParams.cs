/*
 * Plain holder grouping image loaders, layout panels and a stopwatch as public fields.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
	internal class LoadParams
	{
		public IEnumerable<IImageLoader> Loaders;
		public IEnumerable<LayoutPanel> Panels;
		public Stopwatch Timer;
	}
}
