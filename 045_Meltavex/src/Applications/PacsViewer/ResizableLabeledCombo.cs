/*
 * Wraps a ComboBox in the labeled, resizable base control and exposes it through the ComboBox
 * property, so callers fill and read it directly. The combo is a drop-down list whose layout and
 * text come from designer resources, and each committed selection is routed to OnValueChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
	public class ResizableLabeledCombo : ResizableLabeledControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox _combo;

		public ResizableLabeledCombo()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public ComboBox ComboBox
		{
			get { return _combo; }
		}


		/// <summary>
		/// SelectionChangeCommitted fires for selections the user commits, not for SelectedIndex
		/// changes made in code, so only user picks reach OnValueChanged.
		/// </summary>
		protected virtual void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
            OnValueChanged(e);
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledCombo));
            this._combo = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // _combo
            // 
            this._combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._combo.FormattingEnabled = true;
            resources.ApplyResources(this._combo, "_combo");
            this._combo.Name = "_combo";
            this._combo.SelectionChangeCommitted += new System.EventHandler(this.OnSelectionChangeCommitted);
            // 
            // ResizableLabeledCombo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._combo);
            this.Name = "ResizableLabeledCombo";
            this.Controls.SetChildIndex(this._combo, 0);
            this.ResumeLayout(false);

		}
        #endregion
	}
}
