using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls {
	/// <summary>
	/// This user control allows you to add controls to it that end up being tiled within itself. It
	/// is used to tile things like the thumbnails (such as Image Thumbnails, Movie Thumbnails, Series Thumbnails)
	/// that appear in the Studies Folder page of the Studies folder.
	/// </summary>
	public class TilingPanelControl : System.Windows.Forms.UserControl 
	{
		private System.Drawing.Size m_sizePrevious = new System.Drawing.Size();
		private bool m_bOnlyTileVisibleControls = true; // Only show controls that are Visible (Default = true)
		private System.Windows.Forms.Panel panel;
		private ArrayList m_muxControlsToTrack = new ArrayList();

		/// <summary>
		/// Default constructor
		/// </summary>
		public TilingPanelControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Adds a control to a panel and adds an event listener to keep the panel updated
		/// </summary>
		/// <param name="control">Control to add to the panel</param>
		public void AddControlToTile(Control control)
		{
			panel.Controls.Add(control);
			// The resize handler is hooked so a child that changes size re-tiles the panel;
			// RemoveControl must unhook it or the removed control keeps forcing layouts.
			control.Resize += control_Resize;
		}

		/// <summary>
		/// Removes a control from a panel and detaches the resize event listener
		/// </summary>
		/// <param name="control">Control to remove from the panel</param>
		public void RemoveControl(Control control)
		{
			panel.Controls.Remove(control);
			control.Resize -= control_Resize;
		}

		/// <summary>
		/// Returns the tiling panel within this user control
		/// </summary>
		public Panel Panel
		{
			get { return panel; }
		}

		/// <summary>
		/// Repaint the panel
		/// </summary>
		public void RedrawPanel()
		{
			// A null sender and args bypass the size-change check in panel_Layout and force a full
			// re-tile.
			panel_Layout(null, null);
		}

		/// <summary>
		/// Gets/Sets whether or not only visible controls are tiled.
		/// </summary>
		public bool OnlyTileVisibleControls
		{
			get { return m_bOnlyTileVisibleControls; }
			set { m_bOnlyTileVisibleControls = value; }
		}

		/// <summary>
		/// Default dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null; 

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TilingPanelControl));
			this.panel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// panel
			// 
			resources.ApplyResources(this.panel, "panel");
			this.panel.Name = "panel";
			this.panel.Layout += new System.Windows.Forms.LayoutEventHandler(this.panel_Layout);
			// 
			// TilingPanelControl
			// 
			this.Controls.Add(this.panel);
			this.Name = "TilingPanelControl";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Computes and gets the current height of the tiling panel
		/// </summary>
		public int BoundsHeight
		{
			get
			{
				int nHeight = 0;

				// iterate through child controls, backwards
				Control lastControl = null;
				// Only the last enabled child counts, which works because layout places children
				// in collection order, so the last one is the lowest; if none is enabled the
				// height is 0.
				for (int i = panel.Controls.Count - 1; i >= 0; i--)
				{
					if (panel.Controls[i].Enabled)
					{
						lastControl = panel.Controls[i];
						break;
					}
				}

				// if there is a last control, add the bounds of the last control
				if (lastControl != null)
				{
					// Subtracting this control's own Location.Y mixes the panel's child
					// coordinates with the parent's, so the result matches the content height only
					// when this control sits at Y 0.
					nHeight += lastControl.Location.Y + lastControl.Height - this.Location.Y;
				}

				return nHeight;
			}
		}

		/// <summary>
		/// Handles the layout event for the panel
		/// </summary>
		private void panel_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			// check to see if we layout needs to be updated
			if (sender == null || e == null || (e.AffectedControl != null && e.AffectedControl.Equals(panel) && !panel.Size.Equals(m_sizePrevious)))
			{
				// cache size
				m_sizePrevious = new Size(panel.Size.Width, panel.Size.Height);

				// iterate child controls
				int heightMax = 0;
				int xCurrent = 3;
				int yCurrent = 0;
				foreach (Control control in panel.Controls)
				{
					// When OnlyTileVisibleControls is false, hidden children still take up a slot,
					// leaving gaps where they would appear.
					if (control != null && (!m_bOnlyTileVisibleControls || control.Visible))
					{
						// add new line if needed
						if (heightMax > 0 && xCurrent + control.Width > panel.ClientSize.Width)
						{
							// Rows are spaced by the tallest child in the finished row plus 4
							// pixels; items in a row are top-aligned and spaced 4 apart
							// horizontally.
							yCurrent += heightMax + 4;
							heightMax = 0;
							xCurrent = 3;
						}

						// set location
						Point p = panel.AutoScrollPosition;
						// Each child is offset by 3 on top of xCurrent, so the first column sits 6
						// pixels in, and adding AutoScrollPosition (zero or negative) keeps
						// placement right after the panel has scrolled.
						control.SetBounds(3 + xCurrent + p.X, yCurrent + p.Y, 0, 0, System.Windows.Forms.BoundsSpecified.Location);
						xCurrent += control.Width + 4;
						if (control.Height > heightMax)
							heightMax = control.Height;
					}
				}
			}
		}

		/// <summary>
		/// Fires a panel layout event. This happens to be necessary because controls that resize do not actually
		/// trigger a layout event. Some controls trigger resize events.
		/// </summary>
		private void control_Resize(object sender, System.EventArgs e)
		{
			this.panel_Layout(null, null);
		}

		/// <summary>
		/// This event fires when the size of this control changes. We need this because since the control
		/// is resizable, we should update the layout of the panel control to reflect the new size.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			// Re-tiling runs before the base call so SizeChanged subscribers see children already
			// in their new places.
			panel_Layout(null, null);
			base.OnSizeChanged(e);
		}
	}
}
