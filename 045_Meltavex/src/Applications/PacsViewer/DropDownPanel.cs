using System;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// A panel with a header bar; clicking the header collapses the panel to the header or
	/// expands it to its full height.
	/// </summary>
	public class DropDownPanel : Panel
	{
		public const int HeaderHeight = 17;

		private readonly Label _header = new Label();
		private bool _expanded = true;
		private int _expandedHeight;

		public event EventHandler ExpandedChanged;

		public DropDownPanel()
		{
			_header.Dock = DockStyle.Top;
			_header.Height = HeaderHeight;
			_header.BackColor = SystemColors.ActiveCaption;
			_header.ForeColor = SystemColors.ActiveCaptionText;
			_header.Click += (s, e) => Expanded = !Expanded;
			Controls.Add(_header);
		}

		public string HeaderText
		{
			get { return _header.Text; }
			set { _header.Text = value; }
		}

		public bool RoundedCorners { get; set; }

		public bool Expanded
		{
			get { return _expanded; }
			set
			{
				if (_expanded == value)
					return;
				if (!value)
					_expandedHeight = Height;
				_expanded = value;
				Height = value ? _expandedHeight : HeaderHeight;
				ExpandedChanged?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
