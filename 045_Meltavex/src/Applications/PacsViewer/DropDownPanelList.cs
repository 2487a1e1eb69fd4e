using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// A scrolling column of drop-down panels, stacked top to bottom in the order added.
	/// </summary>
	public class DropDownPanelList : Panel
	{
		private readonly List<DropDownPanel> _panels = new List<DropDownPanel>();

		/// <summary>
		/// Raised when a panel is expanded or collapsed.
		/// </summary>
		public event EventHandler _dropPanelStatusChanged;

		public DropDownPanelList()
		{
			AutoScroll = true;
		}

		public IEnumerable<DropDownPanel> Panels
		{
			get { return _panels; }
		}

		public void AddPanel(DropDownPanel panel)
		{
			_panels.Add(panel);
			panel.ExpandedChanged += OnPanelExpandedChanged;
			Controls.Add(panel);
			ManagePanelSpace();
		}

		public void Clear()
		{
			foreach (DropDownPanel panel in _panels)
			{
				panel.ExpandedChanged -= OnPanelExpandedChanged;
				Controls.Remove(panel);
				panel.Dispose();
			}
			_panels.Clear();
		}

		/// <summary>
		/// Stacks the panels one under the other at the list's width.
		/// </summary>
		public void ManagePanelSpace()
		{
			int y = AutoScrollPosition.Y;
			foreach (DropDownPanel panel in _panels)
			{
				panel.Location = new Point(0, y);
				panel.Width = ClientSize.Width;
				y += panel.Height;
			}
		}

		public List<int> GetExpandedPanelIndices()
		{
			List<int> indices = new List<int>();
			for (int i = 0; i < _panels.Count; i++)
			{
				if (_panels[i].Expanded)
					indices.Add(i);
			}
			return indices;
		}

		private void OnPanelExpandedChanged(object sender, EventArgs e)
		{
			ManagePanelSpace();
			_dropPanelStatusChanged?.Invoke(sender, e);
		}
	}
}
