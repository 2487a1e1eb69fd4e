/*
 * Code-behind for the network running view. It builds its XAML and gives the HighlightColor values
 * to bindings both as plain names and as value–name pairs, the same way HighlightManagement does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.Highlighting.Views
{
	public partial class NNRunningView : UserControl
	{
        public NNRunningView()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// A new list is built on each read, so callers never share one instance.
        /// </summary>
        public List<string> ColorStrings
        {
            get
            {
                var values = new List<string>();
                foreach (var color in Enum.GetNames(typeof(HighlightColor)))
                {
                    values.Add(color);
                }
                return values;
            }
        }

        /// <summary>
        /// Each color value is yielded with its name, so a selector can show the text and bind the
        /// enum value.
        /// </summary>
        public IEnumerable<Tuple<HighlightColor, string>> ColorEnums
        {
            get
            {
                foreach (HighlightColor color in Enum.GetValues(typeof(HighlightColor)))
                {
                    yield return Tuple.Create(color, color.ToString());
                }
            }
        }
	}
}
