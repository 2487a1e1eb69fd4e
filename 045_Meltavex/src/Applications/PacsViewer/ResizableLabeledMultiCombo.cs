/*
 * Base for the labeled combo wrappers: it adds a multi-select drop-down beside the inherited
 * draggable label, loads the drop-down's layout from a fixed resource name, and turns committed
 * selection changes into ValueChangedEvent. Derived classes run their own InitializeComponent
 * after this constructor, so their resource settings and Sorted value override the ones set here.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer
{
    public class ResizableLabeledMultiCombo<T>: ResizableLabeledControl
    {
        /// <summary>
        /// Protected so subclass designer code can apply its own resources and settings to the same
        /// combo.
        /// </summary>
        protected MultiSelectCombo<T> m_combo;
        private System.ComponentModel.IContainer components;

        #region Public Methods

        public ResizableLabeledMultiCombo()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Apply resources
            ApplyResources();

            m_combo.MaxDropDownItems = 30;

            // Don't want to cut off items, so calculate the height of the dropdown to be the string height
            SizeF size = m_combo.CreateGraphics().MeasureString(Strings.R_ResizableLabeledCombo0001, m_combo.Font);
            // Set after ApplyResources, so the measured height replaces the resource ItemHeight.
            // It is the rounded-up height of a sample string in the combo's font; for example, a
            // measured 13.2 becomes 14.
            m_combo.ItemHeight = (int)Math.Ceiling(size.Height);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_combo = new Meltavex.Libraries.WindowsControls.MultiSelectCombo<T>( true );
            this.SuspendLayout();
            // 
            // m_combo
            // 
            this.m_combo.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_combo.Name = "m_combo";
            this.m_combo.Sorted = true;
            this.m_combo.SelectionChangeCommitted += new System.EventHandler(this.OnSelectionChangeCommitted);
			this.m_combo.DropDownClosed += new System.EventHandler(this.OnSelectionChangeCommitted);

            // 
            // ResizableLabeledCombo
            // 
            this.Controls.Add( this.m_combo );
            this.Name = "ResizableLabeledCombo";
            this.Controls.SetChildIndex(this.m_combo, 1);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Both SelectionChangeCommitted and DropDownClosed are wired here, so the SelectedChanged
        /// check is what keeps a close with no change from raising ValueChangedEvent. ChangeHandled
        /// is called before the event is raised.
        /// </summary>
        protected virtual void OnSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (m_combo.SelectedChanged)
            {
                this.m_combo.ChangeHandled();
                OnValueChanged(e);
            }
        }

        #region Properties

        public MultiSelectCombo<T> ComboBox
        {
            get { return m_combo; }
        }

        #endregion

        #endregion

        #region Private Methods

        private void ApplyResources()
        {
            // The resource name is fixed to this class while the assembly comes from the runtime
            // type, so every subclass reads these same layout keys from its own assembly.
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager("Meltavex.Applications.PacsViewer.ResizableLabeledMultiCombo", this.GetType().Assembly);
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.m_combo.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_combo.Dock")));
            this.m_combo.ItemHeight = ((int)(resources.GetObject("m_combo.ItemHeight")));
            this.m_combo.Location = ((System.Drawing.Point)(resources.GetObject("m_combo.Location")));
            this.m_combo.Size = ((System.Drawing.Size)(resources.GetObject("m_combo.Size")));
            this.m_combo.TabIndex = ((int)(resources.GetObject("m_combo.TabIndex")));
        }

        #endregion
    }
}
