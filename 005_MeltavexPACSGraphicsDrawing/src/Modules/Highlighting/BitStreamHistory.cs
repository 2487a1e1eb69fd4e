/*
 * Keeps a serialized set of selected algorithm flags next to a history of batches whose items
 * carry a boolean Output, and counts true and false outputs across all batches. Each enumeration
 * of AlgorithmItems builds new check boxes that write their checked state back into Algorithms.
 * The selection reports read-only once any batch exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Windows;
using System.Collections;
using System.Windows.Media;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting
{
	[Serializable]
	public class BitStreamHistory : NHistory<BitStreamStats>
	{
		[XmlAttribute]
		public BitStreamAlgorithm Algorithms { get; set; }

		public int TrueCount
		{
			get {
                   if (this.Batches != null)
                   {
                   // Sums per batch, so batches with 3 true plus 1 false and with 2 true give 5; a
                   // null Batches gives 0.
                   return this.Batches.Sum(b => b.Items.Count(i => i.Output));
                   }
                
				return 0;
			}
		}

		public int FalseCount
		{
			get {
                if (this.Batches != null)
                {
                    return this.Batches.Sum(b => b.Items.Count(i => !i.Output));
                }
				return 0;
			}
		}

        public IEnumerable<CheckBoxItem<BitStreamAlgorithm>> AlgorithmItems
		{
			get 
			{
				yield return CreateCheckBoxItem(BitStreamAlgorithm.Spatial, "Spatial");
				
				yield return CreateCheckBoxItem(BitStreamAlgorithm.Erosion, "Erosion");

				yield return CreateCheckBoxItem(BitStreamAlgorithm.Intensities, "Intensities");

				yield return CreateCheckBoxItem(BitStreamAlgorithm.Branches, "Branches");
			}
		}

		public bool AlgorithmsReadOnly
		{
			get { return Batches != null && Batches.Count > 0; }
		}

		private CheckBoxItem<BitStreamAlgorithm> CreateCheckBoxItem(BitStreamAlgorithm algorithm, string name)
		{
			bool check = (Algorithms & algorithm) != 0;

			var item = new CheckBoxItem<BitStreamAlgorithm>(algorithm, name, check);

			// Any property change on the item sets or clears only its own bit, leaving the other
			// selected flags as they are.
			item.PropertyChanged += (s, e) => 
			{
				var algorith = item.Value;

				if (item.IsChecked)
					Algorithms = Algorithms | algorith;
				else
                    Algorithms = Algorithms & ~ algorith;
			};

			return item;
		}
        
    }
}
