using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace Meltavex.Libraries.WindowsControls {
	/// <summary>
	/// This is a UserControl designed for only one purpose, to show a pie chart indicating how
	/// much free space is left inside a hard drive. 
	/// </summary>
	public class VolumeAllocationChart : System.Windows.Forms.UserControl
	{
		// Instance variables
		private ulong m_nVolumeSize;
		private ulong m_nVolumeFreeSpace;
		private System.Drawing.Color m_colorUsed = System.Drawing.Color.Blue;
		private System.Drawing.Color m_colorFree = System.Drawing.Color.Fuchsia;
		private System.Drawing.Color m_colorUsedShadow = System.Drawing.Color.DarkBlue;
		private System.Drawing.Color m_colorFreeShadow = System.Drawing.Color.Purple;
		private System.Windows.Forms.Panel m_panelPie;
		private System.Windows.Forms.Label m_labelBarBottom;
		private System.Windows.Forms.Label m_labelBarTop;
		private System.Windows.Forms.Label m_labelCapacity;
		private System.Windows.Forms.Label m_labelUsed;
		private System.Windows.Forms.Label m_labelFree;
		private System.Windows.Forms.Label m_labelFreeShort;
		private System.Windows.Forms.Label m_labelUsedShort;
		private System.Windows.Forms.Label m_labelCapacityShort;
		private System.Windows.Forms.Panel m_panelLegendUsed;
		private System.Windows.Forms.Panel m_panelLegendFree;
		private AutoFitLabel m_labelUsedLong;
		private AutoFitLabel m_labelFreeLong;
		private AutoFitLabel m_labelCapacityLong;
		private AutoFitLabel m_labelMountPoint;

		/// <summary>
		/// Constructor
		/// </summary>
		public VolumeAllocationChart()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Release the memory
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VolumeAllocationChart));
			this.m_panelPie = new System.Windows.Forms.Panel();
			this.m_labelBarBottom = new System.Windows.Forms.Label();
			this.m_labelBarTop = new System.Windows.Forms.Label();
			this.m_labelCapacity = new System.Windows.Forms.Label();
			this.m_labelUsed = new System.Windows.Forms.Label();
			this.m_labelFree = new System.Windows.Forms.Label();
			this.m_labelFreeShort = new System.Windows.Forms.Label();
			this.m_labelUsedShort = new System.Windows.Forms.Label();
			this.m_labelCapacityShort = new System.Windows.Forms.Label();
			this.m_panelLegendUsed = new System.Windows.Forms.Panel();
			this.m_panelLegendFree = new System.Windows.Forms.Panel();
			this.m_labelUsedLong = new Meltavex.Libraries.WindowsControls.AutoFitLabel();
			this.m_labelFreeLong = new Meltavex.Libraries.WindowsControls.AutoFitLabel();
			this.m_labelCapacityLong = new Meltavex.Libraries.WindowsControls.AutoFitLabel();
			this.m_labelMountPoint = new Meltavex.Libraries.WindowsControls.AutoFitLabel();
			this.SuspendLayout();
			// 
			// m_panelPie
			// 
			resources.ApplyResources(this.m_panelPie, "m_panelPie");
			this.m_panelPie.Name = "m_panelPie";
			this.m_panelPie.Paint += new System.Windows.Forms.PaintEventHandler(this.DrawPie);
			// 
			// m_labelBarBottom
			// 
			resources.ApplyResources(this.m_labelBarBottom, "m_labelBarBottom");
			this.m_labelBarBottom.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_labelBarBottom.Name = "m_labelBarBottom";
			// 
			// m_labelBarTop
			// 
			resources.ApplyResources(this.m_labelBarTop, "m_labelBarTop");
			this.m_labelBarTop.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_labelBarTop.Name = "m_labelBarTop";
			// 
			// m_labelCapacity
			// 
			resources.ApplyResources(this.m_labelCapacity, "m_labelCapacity");
			this.m_labelCapacity.Name = "m_labelCapacity";
			// 
			// m_labelUsed
			// 
			resources.ApplyResources(this.m_labelUsed, "m_labelUsed");
			this.m_labelUsed.Name = "m_labelUsed";
			// 
			// m_labelFree
			// 
			resources.ApplyResources(this.m_labelFree, "m_labelFree");
			this.m_labelFree.Name = "m_labelFree";
			// 
			// m_labelFreeShort
			// 
			resources.ApplyResources(this.m_labelFreeShort, "m_labelFreeShort");
			this.m_labelFreeShort.Name = "m_labelFreeShort";
			// 
			// m_labelUsedShort
			// 
			resources.ApplyResources(this.m_labelUsedShort, "m_labelUsedShort");
			this.m_labelUsedShort.Name = "m_labelUsedShort";
			// 
			// m_labelCapacityShort
			// 
			resources.ApplyResources(this.m_labelCapacityShort, "m_labelCapacityShort");
			this.m_labelCapacityShort.Name = "m_labelCapacityShort";
			// 
			// m_panelLegendUsed
			// 
			this.m_panelLegendUsed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.m_panelLegendUsed, "m_panelLegendUsed");
			this.m_panelLegendUsed.Name = "m_panelLegendUsed";
			// 
			// m_panelLegendFree
			// 
			this.m_panelLegendFree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			resources.ApplyResources(this.m_panelLegendFree, "m_panelLegendFree");
			this.m_panelLegendFree.Name = "m_panelLegendFree";
			// 
			// m_labelUsedLong
			// 
			this.m_labelUsedLong.AlignStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.AlignStyles.Right;
			resources.ApplyResources(this.m_labelUsedLong, "m_labelUsedLong");
			this.m_labelUsedLong.EllipisStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.EllipisStyles.End;
			this.m_labelUsedLong.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelUsedLong.Name = "m_labelUsedLong";
			// 
			// m_labelFreeLong
			// 
			this.m_labelFreeLong.AlignStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.AlignStyles.Right;
			resources.ApplyResources(this.m_labelFreeLong, "m_labelFreeLong");
			this.m_labelFreeLong.EllipisStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.EllipisStyles.End;
			this.m_labelFreeLong.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelFreeLong.Name = "m_labelFreeLong";
			// 
			// m_labelCapacityLong
			// 
			this.m_labelCapacityLong.AlignStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.AlignStyles.Right;
			resources.ApplyResources(this.m_labelCapacityLong, "m_labelCapacityLong");
			this.m_labelCapacityLong.EllipisStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.EllipisStyles.End;
			this.m_labelCapacityLong.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelCapacityLong.Name = "m_labelCapacityLong";
			// 
			// m_labelMountPoint
			// 
			this.m_labelMountPoint.AlignStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.AlignStyles.Center;
			resources.ApplyResources(this.m_labelMountPoint, "m_labelMountPoint");
			this.m_labelMountPoint.EllipisStyle = Meltavex.Libraries.WindowsControls.AutoFitLabel.EllipisStyles.End;
			this.m_labelMountPoint.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelMountPoint.Name = "m_labelMountPoint";
			// 
			// VolumeAllocationChart
			// 
			this.Controls.Add(this.m_labelMountPoint);
			this.Controls.Add(this.m_labelCapacityLong);
			this.Controls.Add(this.m_labelFreeLong);
			this.Controls.Add(this.m_labelUsedLong);
			this.Controls.Add(this.m_panelLegendFree);
			this.Controls.Add(this.m_panelLegendUsed);
			this.Controls.Add(this.m_labelFreeShort);
			this.Controls.Add(this.m_labelUsedShort);
			this.Controls.Add(this.m_labelCapacityShort);
			this.Controls.Add(this.m_labelFree);
			this.Controls.Add(this.m_labelUsed);
			this.Controls.Add(this.m_labelCapacity);
			this.Controls.Add(this.m_labelBarTop);
			this.Controls.Add(this.m_labelBarBottom);
			this.Controls.Add(this.m_panelPie);
			this.Name = "VolumeAllocationChart";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		
		/// <summary>
		/// Handles drawing of the 3D pie.
		/// </summary>
		private void DrawPie(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// compute bounds
			Rectangle rect = new Rectangle(0, 0, m_panelPie.Bounds.Width, m_panelPie.Bounds.Height - 10);

			// draw red pie segment section
			SolidBrush brushFrontBlue = new SolidBrush(m_colorFree);
			// The brushes are created on every paint and never disposed, so each repaint leaves
			// GDI handles to the finalizer.
			SolidBrush brushFrontRed = new SolidBrush(m_colorUsed);
			SolidBrush brushBackBlue = new SolidBrush(m_colorFreeShadow);
			SolidBrush brushBackRed = new SolidBrush(m_colorUsedShadow);
			// A zero volume size gives 0 free, so the pie is drawn all used instead of dividing by
			// zero; free space above the size makes the used share negative.
			float nFreePercent = (m_nVolumeSize == 0) ? 0 : (float) m_nVolumeFreeSpace / (float) m_nVolumeSize;
			float nUsedPercent = 1 - nFreePercent;
			// Both slices start at 180 degrees; used sweeps clockwise and free sweeps
			// counterclockwise by a negative angle, so together they close the circle. Example:
			// 25% free gives used +270 and free -90.
			float nUsedStart = 180;
			float nUsedSweep = nUsedPercent * 360;
			float nFreeStart = 180;
			float nFreeSweep = (0 - nFreePercent) * 360;
			// The shadow ellipses are stacked from offset 10 down to 1, and the face is drawn last
			// at offset 0 over them, giving a 10-pixel rim; the rectangle is 10 shorter so the rim
			// fits in the panel.
			for (int i = 10; i > 0; i--)
			{
				// first, draw back colors
				e.Graphics.FillPie(brushBackRed, 0, i, m_panelPie.Bounds.Width, m_panelPie.Bounds.Height - 10, nUsedStart, nUsedSweep);
				e.Graphics.FillPie(brushBackBlue, 0, i, m_panelPie.Bounds.Width, m_panelPie.Bounds.Height - 10, nFreeStart, nFreeSweep);
			}
			
			// second, draw front colors
			e.Graphics.FillPie(brushFrontRed, rect, nUsedStart, nUsedSweep);
			e.Graphics.FillPie(brushFrontBlue, rect, nFreeStart, nFreeSweep);
		}



		#region Public Properties

		/// <summary>
		/// Sets the disk total volume size in bytes
		/// </summary>
		public ulong VolumeSize
		{
			get { return m_nVolumeSize; }
			set
			{
				m_nVolumeSize = value;
				
				// this is the number that appears down below next to the capacity
				NumberFormatInfo nfi = new NumberFormatInfo();
				// Zero decimal digits with the "n" format gives the full byte count with group
				// separators. Example: 1234567 becomes "1,234,567".
				nfi.NumberDecimalDigits = 0;
				m_labelCapacityLong.Text = string.Format(Strings.R_VolumeAllocationChart0001, m_nVolumeSize.ToString("n", nfi));

				// this is the shortened version that shows up top in the sentence: "5.67 GB capacity."
				m_labelCapacityShort.Text = FormatByteData(m_nVolumeSize);

				// redraw pie
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Sets the volume free space in bytes
		/// </summary>
		public ulong VolumeFreeSpace
		{
			get { return m_nVolumeFreeSpace; }
			set
			{
				m_nVolumeFreeSpace = value;

				// this is the number that appears down below next to the free space, in the "GB
				// Available" text display at the bottom left of the parent control.
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalDigits = 0;
				m_labelFreeLong.Text = string.Format(Strings.R_VolumeAllocationChart0001, m_nVolumeFreeSpace.ToString("n", nfi));
				// Used space is size minus free in unsigned math, so set VolumeSize first; free
				// greater than size wraps to a huge number.
				m_labelUsedLong.Text = string.Format(Strings.R_VolumeAllocationChart0001, (m_nVolumeSize - m_nVolumeFreeSpace).ToString("n", nfi));

				// this is the shortened version that shows up top in the sentence: "5.67 GB available."
				m_labelFreeShort.Text = FormatByteData(m_nVolumeFreeSpace);
				m_labelUsedShort.Text = FormatByteData(m_nVolumeSize - m_nVolumeFreeSpace);

				// redraw pie
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Gets/Sets the shown used quantity of space
		/// </summary>
		public System.Drawing.Color UsedSpaceColor
		{
			get { return m_colorUsed; }
			set
			{
				m_colorUsed = value;
				m_panelLegendUsed.BackColor = m_colorUsed;
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Gets/Sets the shown used quantity of space
		/// </summary>
		public System.Drawing.Color FreeSpaceColor
		{
			get { return m_colorFree; }
			set
			{
				m_colorFree = value;
				m_panelLegendFree.BackColor = m_colorFree;
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Gets/Sets the shown used quantity of space
		/// </summary>
		public System.Drawing.Color UsedSpaceShadowColor
		{
			get { return m_colorUsedShadow; }
			set { m_colorUsedShadow = value;
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Gets/Sets the shown used quantity of space
		/// </summary>
		public System.Drawing.Color FreeSpaceShadowColor
		{
			get { return m_colorFreeShadow; }
			set { m_colorFreeShadow = value;
				m_panelPie.Invalidate();
			}
		}

		/// <summary>
		/// Sets the mount point section
		/// </summary>
		public string MountPoint
		{
			get { return m_labelMountPoint.Text; }
			set { m_labelMountPoint.Text = value; }
		}

		#endregion 


		/// <summary>
		/// Given a number in bytes, it will show you GB, MB, KB, and B values. This number never exceeds 3 digits
		/// </summary>
		/// <param name="nBytes">Number in bytes</param>
		/// <returns>Returns the easily readable string of the number of bytes</returns>
		private string FormatByteData(ulong nBytes)
		{
			if (nBytes >= 1073741824) {
				// Adding 0.005 GB before the float division rounds to the nearest hundredth
				// instead of truncating. Example: 1.996 GB becomes 2.001, shown with one decimal.
				nBytes += 5368709;
				
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalDigits = 1;
				return string.Format(Strings.R_VolumeAllocationChart0002, (((float) nBytes) / 1024 / 1024 / 1024).ToString("n", nfi));
			}
			else if (nBytes >= 1048576 && nBytes < 1073741824) {
				// The MB and KB branches use integer division, so this small bias barely affects
				// the truncated result; 1048575 bytes still shows as 1023 KB.
				nBytes += 5242;
				return string.Format(Strings.R_VolumeAllocationChart0003, (nBytes / 1024 / 1024));
			}
			else if (nBytes > 1024 && nBytes < 1048576) {
				nBytes += 5;
				return string.Format(Strings.R_VolumeAllocationChart0004, (nBytes / 1024));
			}
			else {
				return string.Format(Strings.R_VolumeAllocationChart0001, nBytes);	
			}
		}
	}
}
