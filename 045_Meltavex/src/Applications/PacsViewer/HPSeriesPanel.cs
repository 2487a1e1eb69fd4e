/*
 * A parent panel in the hanging-protocol tree that hands the layout of its child image panels to a
 * LegacyHangingProtocol built around an ImageSlotManager. CreateChildControl adds new HPImagePanel
 * children and RemoveChildControl removes and disposes them. Each child's mouse, click and drag
 * events are re-raised as this panel's own events, so handlers attached to the series panel also
 * see activity over its children. On resize, the protocol's rectangle is set one pixel inside the
 * client area and its controls are laid out again, leaving room for the border drawn in OnPaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Meltavex.Libraries.Dicom;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Pacs.HangingProtocolStudyPresenter.Obsolete;
using Meltavex.Pacs.Documents;

namespace Meltavex.Applications.PacsViewer
{
	public class HPSeriesPanel : Panel, IHangingProtocolParentControl, IHangingProtocolControl
	{
		static Pen borderPen;

        private LegacyHangingProtocol hp;
		private int id = -1;

		public event ActiveChildChangedHandler ActiveChildChanged;

        public HPSeriesPanel()
		{
            // The slot manager and the protocol both receive this panel as their host.
            ImageSlotManager ism = new ImageSlotManager(this);
            ism.ImageSize = new Size( 512, 512 );
            hp = new LegacyHangingProtocol( this, ism );
			BackColor = Color.Black;
			AllowDrop = true;

            if ( ActiveChildChanged != null )
                ActiveChildChanged( null, null );
            if ( ActiveDocumentChanged != null )
                ActiveDocumentChanged( null, null );
		}

		static HPSeriesPanel()
		{
			// The border colour is chosen once, when the type is first used: grey when
			// DicomImageView reports an 8-bit display, orange otherwise.
			borderPen = new Pen(new SolidBrush(DicomImageView.Using8BitDisplay ? Color.FromArgb(128, 128, 128) : Color.Orange), 1F);
		}

		#region IHangingProtocolParentControl

        public LegacyHangingProtocol HangingProtocol
		{
            get { return hp; }
            set { }
		}

		public IHangingProtocolControl ActiveChild
		{
            // Always reports the protocol's first control, cast to IHangingProtocolControl; the
            // setter ignores its value.
            get { return (IHangingProtocolControl)hp.Controls[0].Control; }
            set { }
		}

        public event ActiveDocumentChangedHandler ActiveDocumentChanged;

		/// <summary>
		/// Each new panel has its input and drag events forwarded to this panel's handlers and is
		/// added to Controls, so it is positioned inside this panel.
		/// </summary>
		public IHangingProtocolControl CreateChildControl(int index)
		{
			HPImagePanel panel = new HPImagePanel();

			panel.MouseDown += new MouseEventHandler(OnImagePanelMouseDown);
			panel.MouseMove += new MouseEventHandler(OnImagePanelMouseMove);
			panel.MouseUp += new MouseEventHandler(OnImagePanelMouseUp);
			panel.Click += new EventHandler(OnImagePanelClicked);
			panel.QueryContinueDrag += new QueryContinueDragEventHandler(OnImagePanelQueryContinueDrag);
			panel.DragOver += new DragEventHandler(OnImagePanelDragOver);
			panel.DragDrop += new DragEventHandler(OnImagePanelDragDrop);

			Controls.Add(panel);

			return panel;
		}

		public void RemoveChildControl(IHangingProtocolControl control)
		{
			Controls.Remove(control.Control);
			// The child is disposed as well as removed, so it cannot be shown again afterwards.
			control.Control.Dispose();
		}

		public void UpdateControls()
		{
		}

		#endregion

		#region IHangingProtocolControl

		public event DocumentChangedHandler DocumentChanged;

		// have children
		public bool HPHasChildren
		{
			get { return true; }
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

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);
			// The one-pixel inset on every side keeps children off the border: a 200x100 client
			// area gives the rectangle (1,1,198,98).
			hp.Rectangle = new Rectangle(1, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2);
            hp.UpdateControls();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, ClientRectangle.Width-1, ClientRectangle.Height-1));
		}

		#region HPImagePanel events

		private void OnImagePanelMouseDown(object sender, MouseEventArgs e)
		{
			// The child's event args are passed on unchanged, so the coordinates stay relative to
			// the child panel, not to this one.
			base.OnMouseDown(e);
		}

		private void OnImagePanelMouseMove(object sender, MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		private void OnImagePanelMouseUp(object sender, MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}

		private void OnImagePanelClicked(object sender, EventArgs e)
		{
			base.OnClick(e);
		}

		private void OnImagePanelQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			base.OnQueryContinueDrag(e);
		}

		private void OnImagePanelDragOver(object sender, DragEventArgs e)
		{
			base.OnDragOver( e );
		}

		private void OnImagePanelDragDrop(object sender, DragEventArgs e)
		{
			base.OnDragDrop( e );
		}
		#endregion
	}
}
