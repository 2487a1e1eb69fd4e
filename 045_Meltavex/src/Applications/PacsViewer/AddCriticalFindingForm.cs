/*
 * Shows a small dialog where the user types a name and saves it as a new critical finding through
 * the findings service taken from the data source. Editing the text toggles the OK button, and
 * clicking OK performs the insert.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Data;
using Meltavex.PACS.Services;

namespace Meltavex.Applications.PacsViewer
{
    public class AddCriticalFindingForm : Form
    {
        private DataSource _dataSource;
        private IContainer components;
        private TextBox _tbLexiconValue;
        private Label labelValue;
        private Button _btnCancel;
        private Button _btnOk;

        public AddCriticalFindingForm(DataSource dataSource)
        {
            _dataSource = dataSource;
            InitializeComponent();
        }

        private void OnOk_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The service interface is fetched from the data source on every click, and the
                // finding's Name is the raw text, untrimmed.
                _dataSource.GetMeltavexServiceInterface<IFindingsData>().InsertCriticalFinding(new CriticalFinding()
                    {
                        Name = _tbLexiconValue.Text
                    });
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any failure, from the service lookup or the insert, goes to an error box; this
                // path leaves DialogResult unset.
                ErrorBox.Show(Strings.CriticalFindings018, ex, Strings.CriticalFindings002);
            }
        }

        private void OnText_Changed(object sender, EventArgs e)
        {
            // Whitespace-only text counts as non-empty, so it still enables OK.
            _btnOk.Enabled = !string.IsNullOrEmpty(_tbLexiconValue.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddCriticalFindingForm));
            _tbLexiconValue = new TextBox();
            labelValue = new Label();
            _btnCancel = new Button();
            _btnOk = new Button();
            SuspendLayout();
            // 
            // _tbLexiconValue
            // 
            resources.ApplyResources(_tbLexiconValue, "_tbLexiconValue");
            _tbLexiconValue.Name = "_tbLexiconValue";
            _tbLexiconValue.TextChanged += new EventHandler(OnText_Changed);
            // 
            // labelValue
            // 
            labelValue.FlatStyle = FlatStyle.System;
            resources.ApplyResources(labelValue, "labelValue");
            labelValue.Name = "labelValue";
            // 
            // _btnCancel
            // 
            resources.ApplyResources(_btnCancel, "_btnCancel");
            _btnCancel.DialogResult = DialogResult.Cancel;
            _btnCancel.Name = "_btnCancel";
            // 
            // _btnOk
            // 
            resources.ApplyResources(_btnOk, "_btnOk");
            _btnOk.DialogResult = DialogResult.OK;
            _btnOk.Name = "_btnOk";
            _btnOk.Click += new EventHandler(OnOk_Clicked);
            // 
            // AddCriticalFindingForm
            // 
            AcceptButton = _btnOk;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_tbLexiconValue);
            Controls.Add(labelValue);
            Controls.Add(_btnCancel);
            Controls.Add(_btnOk);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddCriticalFindingForm";
            SizeGripStyle = SizeGripStyle.Hide;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
