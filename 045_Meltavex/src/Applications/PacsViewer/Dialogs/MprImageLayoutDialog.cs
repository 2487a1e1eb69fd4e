/*
 * Lets the user pick one of two image layouts and maps the combo box index to and from
 * AdvancedImageLayout. InitializeComponent loads both item strings from resources, so their order
 * there decides which text stands for which layout. OK and Cancel act as the accept and cancel
 * buttons and set DialogResult.
 */
namespace Meltavex.Applications.PacsViewer.Dialogs
{
    using Meltavex.Libraries.Viewer.Extensions;
    using Meltavex.Libraries.Viewer.Extensions.AdvancedImaging;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class MprImageLayoutDialog : Form
    {
        private Button _btnCancel;
        private Button _btnOk;
        private ComboBox _cboLayout;
        private IContainer components;
        private Label label1;

        public MprImageLayoutDialog()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(MprImageLayoutDialog));
            this.label1 = new System.Windows.Forms.Label();
            this._cboLayout = new System.Windows.Forms.ComboBox();
            this._btnOk = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            base.SuspendLayout();
            manager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this._cboLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cboLayout.FormattingEnabled = true;
            this._cboLayout.Items.AddRange(new object[] { manager.GetString("_cboLayout.Items"), manager.GetString("_cboLayout.Items1") });
            manager.ApplyResources(this._cboLayout, "_cboLayout");
            this._cboLayout.Name = "_cboLayout";
            this._btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            manager.ApplyResources(this._btnOk, "_btnOk");
            this._btnOk.Name = "_btnOk";
            this._btnOk.UseVisualStyleBackColor = true;
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            manager.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            base.AcceptButton = this._btnOk;
            manager.ApplyResources(this, "$this");
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.CancelButton = this._btnCancel;
            base.Controls.Add(this._btnCancel);
            base.Controls.Add(this._btnOk);
            base.Controls.Add(this._cboLayout);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            base.Name = "VoxarImageLayoutDialog";
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public AdvancedImageLayout ImageLayout
        {
            get
            {
                AdvancedImageLayout layout = default(AdvancedImageLayout);
                // Index 0 gives SagittalCoronal and 1 gives CoronalSagittal; with no selection
                // (index -1) the enum's default value is returned.
                switch (this._cboLayout.SelectedIndex)
                {
                    case 0:
                        layout = AdvancedImageLayout.SagittalCoronal;
                        break;

                    case 1:
                        layout = AdvancedImageLayout.CoronalSagittal;
                        break;
                }
                return layout;
            }
            set
            {
                // Any other layout value leaves the current selection unchanged.
                switch (value)
                {
                    case AdvancedImageLayout.SagittalCoronal:
                        this._cboLayout.SelectedIndex = 0;
                        return;

                    case AdvancedImageLayout.CoronalSagittal:
                        this._cboLayout.SelectedIndex = 1;
                        return;
                }
            }
        }
    }
}
