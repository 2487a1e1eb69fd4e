/*
 * Wraps a text box beside the inherited draggable label. It raises ValueChangedEvent on every text
 * change and selects the whole text when the box is entered, so typing replaces the old value.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;

#endregion

namespace Meltavex.Applications.PacsViewer
{
	/// <summary>
	/// A resizable textbox wrapper
	/// </summary>
	public class ResizableLabeledTextBox : ResizableLabeledControl
	{
        private System.Windows.Forms.TextBox m_textBox;
        private System.ComponentModel.IContainer components;
		
		#region Public Methods
			
		public ResizableLabeledTextBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResizableLabeledTextBox));
            this.m_textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_textBox
            //             
            resources.ApplyResources(this.m_textBox, "m_textBox");
            this.m_textBox.Name = "m_textBox";
            this.m_textBox.Enter += new System.EventHandler(this.OnTextboxEnter);
            this.m_textBox.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // ResizableLabeledTextBox
            // 
            this.Controls.Add(this.m_textBox);
            this.Name = "ResizableLabeledTextBox";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.m_textBox, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Runs for every change to Text, whether typed or set in code, not only when editing ends.
        /// </summary>
        protected virtual void OnTextChanged(object sender, EventArgs e)
        {
            OnValueChanged(e);
        }

        private void OnTextboxEnter(object sender, EventArgs e)
        {
            // Selecting all on entry means the first keystroke overwrites the previous entry.
            this.m_textBox.Focus();
            this.m_textBox.SelectAll();
        }

		#region Properties

        public TextBox TextBox
		{
            get { return m_textBox; }
		}

		#endregion
			
		#endregion
	}
}
