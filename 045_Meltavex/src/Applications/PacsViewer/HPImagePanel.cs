/*
 * A leaf panel in the hanging-protocol control tree. It reports no children, is always visible and
 * holds no document. It paints only a one-pixel white border around its black client area, which
 * is redrawn whenever its size changes.
 */
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Pacs.Documents;

namespace Meltavex.Applications.PacsViewer
{
	public class HPImagePanel : Panel, IHangingProtocolControl
	{
		/// <summary>
		/// Shared by every instance and created once in the static constructor.
		/// </summary>
		static Pen borderPen;

		private int id = -1;

		public event DocumentChangedHandler DocumentChanged;

		static HPImagePanel()
		{
			borderPen = new Pen(new SolidBrush(Color.White), 1F);
		}

		public HPImagePanel()
		{
			BackColor = Color.Black;
			AllowDrop = true;
		}

		#region IHangingProtocolControl

		// a leaf
		public bool HPHasChildren
		{
			get { return false; }
		}

		// always visible
		public bool HPVisible
		{
			get { return true; }
		}

		public Control Control
		{
			get { return this; }
		}

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		// doesn't currently support any document...
		public DicomDocument Document
		{ 
			get { return null; }
			// The assigned value is discarded; the setter only raises DocumentChanged with null
			// event args.
			set 
			{
				if (DocumentChanged != null)
                    DocumentChanged(this, null);
			}
		}

		public void HPActivated(IHangingProtocolControl lastActiveControl)
		{
		}

		public void HPDeactivated(IHangingProtocolControl newActiveControl)
		{
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			HPSeriesPanel panel = (HPSeriesPanel)Parent;

            int vBorderItems = 1;
            int hBorderItems = 1;

			// Width and height are reduced by one because DrawRectangle with a one-pixel pen
			// covers width+1 pixels, so the right and bottom edges would otherwise fall outside
			// the client area.
			e.Graphics.DrawRectangle(borderPen, 
				new Rectangle(0, 0,
					ClientRectangle.Width-hBorderItems, ClientRectangle.Height-vBorderItems));
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			// A full repaint keeps the border on the new edges.
			Invalidate();
		}

	}
}
