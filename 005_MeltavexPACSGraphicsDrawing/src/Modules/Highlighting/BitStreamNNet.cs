/*
 * Holds a network's selected input flags, starting with Size alone, and exposes them as check box
 * items whose changes set or clear the matching bit in Inputs.
 */
using System.Collections.Generic;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
	public class BitStreamNNet : AlgNetwork
	{
		public BitStreamInput Inputs { get; set; }

		public BitStreamNNet()
		{
			Inputs = BitStreamInput.Size;
		}

		public IEnumerable<CheckBoxItem<BitStreamInput>> InputItems
		{
			get
			{
				yield return CreateCheckBoxItem(BitStreamInput.Size, "Size");

				yield return CreateCheckBoxItem(BitStreamInput.BoundrySize, "Boundry Size");
				
				yield return CreateCheckBoxItem(BitStreamInput.CenterOfMass, "Center of Mass");

				yield return CreateCheckBoxItem(BitStreamInput.DistanceHistogram, "Distances");
				
				yield return CreateCheckBoxItem(BitStreamInput.PixelIntensities, "Pixel Intensities");

				yield return CreateCheckBoxItem(BitStreamInput.RanOutside, "Runs Outside");

				yield return CreateCheckBoxItem(BitStreamInput.Shape, "Shape");

				yield return CreateCheckBoxItem(BitStreamInput.Spread, "Spread");

				yield return CreateCheckBoxItem(BitStreamInput.WaterFilling, "Branches");
			}
		}

		private CheckBoxItem<BitStreamInput> CreateCheckBoxItem(BitStreamInput option, string name)
		{
			bool check = (Inputs & option) != 0;

			var item = new CheckBoxItem<BitStreamInput>(option, name, check);

			// Each toggle works from the current Inputs, so with Size|Shape, unchecking Shape
			// leaves Size; every enumeration of InputItems builds new items, so older lists keep
			// their own handlers.
			item.PropertyChanged += (s, e) =>
			{
				var algorithm = item.Value;

				if (item.IsChecked)
					Inputs = Inputs | algorithm;
				else
					Inputs = Inputs & ~algorithm;
			};

			return item;
		}

	}
}
