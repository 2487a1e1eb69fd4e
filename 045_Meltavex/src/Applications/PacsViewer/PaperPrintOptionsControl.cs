/*
 * Options page for a paper print job. It lets the user choose the company lines, the label and
 * overlay flags, fit or fill zoom, and the image grid format, and it shows how many images and
 * pages will print. OnLoad fills the controls from the paper print settings in the app's general
 * preferences. Clicking the format panel opens a grid chooser, whose FormatChosen event resizes
 * the panel and refreshes the counts. UpdatePrintJob copies the control values onto a
 * PaperPrintJob and writes them back into those preferences.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Dicom;
using Meltavex.Pacs.PacsViewer;

namespace Meltavex.Applications.PacsViewer
{
    /// <summary>
    /// Summary description for PaperPrintOptionsControl.
    /// </summary>
    public class PaperPrintOptionsControl : PrintOptionsControl
    {
        #region Fields

        /// <summary>
        /// Grid chooser opened from the format panel. Its choice comes back through FormatChosen,
        /// not as a dialog result.
        /// </summary>
        private FormatChooserDialog formatDlg;

        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox companyWebsiteTB;
        private System.Windows.Forms.TextBox companyFaxNumberTB;
        private System.Windows.Forms.TextBox companyVoiceTB;
        private System.Windows.Forms.TextBox companyNameTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private Meltavex.Applications.PacsViewer.HPSeriesPanel formatPanel;
        private System.Windows.Forms.CheckBox printLabelsCheck;
        private System.Windows.Forms.CheckBox printOverlaysCheck;
        private System.Windows.Forms.RadioButton _fitRadio;
        private System.Windows.Forms.RadioButton _fillRadio;
        private System.Windows.Forms.Label label6;

        private System.Windows.Forms.Label _imagesToPrintLabel;
        private System.Windows.Forms.Label _pagesToPrintLabel;
        private System.Windows.Forms.Label _numImagesToPrint;
        private System.Windows.Forms.Label _numPagesToPrint;
        private System.ComponentModel.Container components = null;

        #endregion

        #region Construction

        public PaperPrintOptionsControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set the page dimensions for the first time, since it's the default
            if (this.formatPanel.HangingProtocol != null)
            {
                // Insets the hanging-protocol drawing area by 2 pixels on every side of the panel.
                this.formatPanel.HangingProtocol.Rectangle = new Rectangle(2, 2, this.formatPanel.Width - 4, this.formatPanel.Height - 4);
            }

            this.formatDlg = new FormatChooserDialog(10, 8);
            // The chooser is shown non-modally, so the new grid is applied in OnFormatChosen.
            this.formatDlg.FormatChosen += new EventHandler(OnFormatChosen);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Accepts only a PaperPrintJob and silently ignores any other job type. The grid size is
        /// taken from the format panel, and the company fields from the text boxes.
        /// </summary>
        public override void UpdatePrintJob(PrintJob pj)
        {
            PaperPrintJob paperPrintJob = pj as PaperPrintJob;
            if (paperPrintJob == null)
            {
                return;
            }

            paperPrintJob.NumColumns = (uint)this.formatPanel.HangingProtocol.Dimensions.Width;
            paperPrintJob.NumRows = (uint)this.formatPanel.HangingProtocol.Dimensions.Height;
            paperPrintJob.CompanyName = this.companyNameTB.Text;
            paperPrintJob.CompanyVoiceNumber = this.companyVoiceTB.Text;
            paperPrintJob.CompanyFaxNumber = this.companyFaxNumberTB.Text;
            paperPrintJob.CompanyWebsite = this.companyWebsiteTB.Text;
            paperPrintJob.PrintLabels = this.printLabelsCheck.Checked;
            paperPrintJob.PrintOverlays = this.printOverlaysCheck.Checked;

            // The same values are written into the shared preferences, so the next time the page
            // loads it starts from this choice.
            PaperPrintSettings paperPrintSettings = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.PaperPrintSettings;
            paperPrintSettings.CompanyName = this.companyNameTB.Text;
            paperPrintSettings.CompanyVoiceNumber = this.companyVoiceTB.Text;
            paperPrintSettings.CompanyFaxNumber = this.companyFaxNumberTB.Text;
            paperPrintSettings.CompanyWebsite = this.companyWebsiteTB.Text;
            paperPrintSettings.NumColumns = paperPrintJob.NumColumns;
            paperPrintSettings.NumRows = paperPrintJob.NumRows;
            paperPrintSettings.PrintLabels = this.printLabelsCheck.Checked;
            paperPrintSettings.PrintOverlays = this.printOverlaysCheck.Checked;
            // If neither radio is checked, the stored zoom type is left as it was.
            if (this._fillRadio.Checked)
            {
                paperPrintSettings.ZoomType = Meltavex.Dicom.ZoomType.ToFill;
            }
            else if (this._fitRadio.Checked)
            {
                paperPrintSettings.ZoomType = Meltavex.Dicom.ZoomType.ToFit;
            }

            // The job's zoom type comes from the settings, so it matches what was just saved.
            paperPrintJob.ZoomType = paperPrintSettings.ZoomType;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PaperPrintOptionsControl));
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.companyWebsiteTB = new System.Windows.Forms.TextBox();
            this.companyFaxNumberTB = new System.Windows.Forms.TextBox();
            this.companyVoiceTB = new System.Windows.Forms.TextBox();
            this.companyNameTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.formatPanel = new Meltavex.Applications.PacsViewer.HPSeriesPanel();
            this.printLabelsCheck = new System.Windows.Forms.CheckBox();
            this.printOverlaysCheck = new System.Windows.Forms.CheckBox();
            this._fitRadio = new System.Windows.Forms.RadioButton();
            this._fillRadio = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this._imagesToPrintLabel = new System.Windows.Forms.Label();
            this._pagesToPrintLabel = new System.Windows.Forms.Label();
            this._numImagesToPrint = new System.Windows.Forms.Label();
            this._numPagesToPrint = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.companyWebsiteTB);
            this.groupBox1.Controls.Add(this.companyFaxNumberTB);
            this.groupBox1.Controls.Add(this.companyVoiceTB);
            this.groupBox1.Controls.Add(this.companyNameTB);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // companyWebsiteTB
            // 
            resources.ApplyResources(this.companyWebsiteTB, "companyWebsiteTB");
            this.companyWebsiteTB.Name = "companyWebsiteTB";
            // 
            // companyFaxNumberTB
            // 
            resources.ApplyResources(this.companyFaxNumberTB, "companyFaxNumberTB");
            this.companyFaxNumberTB.Name = "companyFaxNumberTB";
            // 
            // companyVoiceTB
            // 
            resources.ApplyResources(this.companyVoiceTB, "companyVoiceTB");
            this.companyVoiceTB.Name = "companyVoiceTB";
            // 
            // companyNameTB
            // 
            resources.ApplyResources(this.companyNameTB, "companyNameTB");
            this.companyNameTB.Name = "companyNameTB";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // formatPanel
            // 
            this.formatPanel.AllowDrop = true;
            this.formatPanel.BackColor = System.Drawing.Color.Black;
            this.formatPanel.Document = null;
            this.formatPanel.ID = -1;
            resources.ApplyResources(this.formatPanel, "formatPanel");
            this.formatPanel.Name = "formatPanel";
            this.formatPanel.Click += new System.EventHandler(this.OnFormatPanelClicked);
            // 
            // printLabelsCheck
            // 
            resources.ApplyResources(this.printLabelsCheck, "printLabelsCheck");
            this.printLabelsCheck.Name = "printLabelsCheck";
            // 
            // printOverlaysCheck
            // 
            resources.ApplyResources(this.printOverlaysCheck, "printOverlaysCheck");
            this.printOverlaysCheck.Name = "printOverlaysCheck";
            // 
            // _fitRadio
            // 
            resources.ApplyResources(this._fitRadio, "_fitRadio");
            this._fitRadio.Checked = true;
            this._fitRadio.Name = "_fitRadio";
            this._fitRadio.TabStop = true;
            this._fitRadio.UseVisualStyleBackColor = true;
            // 
            // _fillRadio
            // 
            resources.ApplyResources(this._fillRadio, "_fillRadio");
            this._fillRadio.Name = "_fillRadio";
            this._fillRadio.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // _imagesToPrintLabel
            // 
            resources.ApplyResources(this._imagesToPrintLabel, "_imagesToPrint");
            this._imagesToPrintLabel.Name = "_imagesToPrint";
            // 
            // _pagesToPrintLabel
            // 
            resources.ApplyResources(this._pagesToPrintLabel, "_pagesToPrint");
            this._pagesToPrintLabel.Name = "_pagesToPrint";
            // 
            // _numImagesToPrint
            // 
            this._numImagesToPrint.Location = new System.Drawing.Point(331, 216);
            this._numImagesToPrint.AutoSize = true;
            // 
            // _numPagesToPrint
            // 
            this._numPagesToPrint.Location = new System.Drawing.Point(331, 239);
            this._numPagesToPrint.AutoSize = true;
            // 
            // PaperPrintOptionsControl
            // 
            this.Controls.Add(this.label6);
            this.Controls.Add(this._fillRadio);
            this.Controls.Add(this._fitRadio);
            this.Controls.Add(this.printOverlaysCheck);
            this.Controls.Add(this.printLabelsCheck);
            this.Controls.Add(this._imagesToPrintLabel);
            this.Controls.Add(this._pagesToPrintLabel);
            this.Controls.Add(this._numImagesToPrint);
            this.Controls.Add(this._numPagesToPrint);
            this.Controls.Add(this.formatPanel);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.groupBox1);
            this.Name = "PaperPrintOptionsControl";
            resources.ApplyResources(this, "$this");
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Skips restoring the preferences when the app has no main form. Otherwise it copies them
        /// into the controls, applies the saved grid size and refreshes both counts.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (App.Instance.MainForm == null)
                return;

            PaperPrintSettings options = Meltavex.Pacs.PacsViewer.App.Instance.Preferences.General.PaperPrintSettings;
            if (options != null)
            {
                this.companyNameTB.Text = options.CompanyName;
                this.companyVoiceTB.Text = options.CompanyVoiceNumber;
                this.companyFaxNumberTB.Text = options.CompanyFaxNumber;
                this.companyWebsiteTB.Text = options.CompanyWebsite;
                this.printLabelsCheck.Checked = options.PrintLabels;
                this.printOverlaysCheck.Checked = options.PrintOverlays;
                // Only fill and fit change the radios. Any other stored type keeps the designer
                // default, in which fit is checked.
                switch (options.ZoomType)
                {
                    case Meltavex.Dicom.ZoomType.ToFill:
                        this._fillRadio.Checked = true;
                        this._fitRadio.Checked = false;
                        break;
                    case Meltavex.Dicom.ZoomType.ToFit:
                        this._fitRadio.Checked = true;
                        this._fillRadio.Checked = false;
                        break;
                }
            }
            if (this.formatPanel.HangingProtocol != null)
            {
                this.formatPanel.HangingProtocol.Dimensions = new Size((int)options.NumColumns, (int)options.NumRows);
                this.formatPanel.HangingProtocol.UpdateControls();
            }

            this._numImagesToPrint.Text = this.NumImagesToPrint.ToString();
            this.UpdateNumPagesToPrint();

            // The page always allows moving on once it has loaded.
            EnableNextButton = true;
        }

        /// <summary>
        /// Places the chooser at the format panel's top-left corner, converted to screen
        /// coordinates.
        /// </summary>
        private void OnFormatPanelClicked(object sender, EventArgs e)
        {
            Rectangle pt = this.RectangleToScreen(new Rectangle(this.formatPanel.Location.X, this.formatPanel.Location.Y, 10, 10));
            this.formatDlg.Location = new System.Drawing.Point(pt.X, pt.Y);
            this.formatDlg.Show();
        }

        /// <summary>
        /// Applies the chosen columns and rows to the panel's hanging protocol, then redraws it and
        /// recomputes both counts.
        /// </summary>
        private void OnFormatChosen(object sender, EventArgs e)
        {
            this.formatPanel.HangingProtocol.Dimensions = new Size(this.formatDlg.NumColumns, this.formatDlg.NumRows);
            this.formatPanel.HangingProtocol.UpdateControls();
            this.formatPanel.Invalidate();

            this._numImagesToPrint.Text = this.NumImagesToPrint.ToString();
            this.UpdateNumPagesToPrint();
        }

        /// <summary>
        /// Refreshes both counts before letting the base class handle the change.
        /// </summary>
        protected override void NumImagesToPrintChanged()
        {
            this._numImagesToPrint.Text = this.NumImagesToPrint.ToString();
            this.UpdateNumPagesToPrint();

            base.NumImagesToPrintChanged();
        }

        /// <summary>
        /// Pages are the image count divided by the cells per page, rounded up. For example, 10
        /// images on a 3 x 2 grid give 10 / 6 = 1.67, which rounds up to 2 pages.
        /// </summary>
        private void UpdateNumPagesToPrint()
        {
            this._numPagesToPrint.Text = ((int)Math.Ceiling((float)this.NumImagesToPrint / (this.formatPanel.HangingProtocol.Dimensions.Width * this.formatPanel.HangingProtocol.Dimensions.Height))).ToString();
        }
        #endregion
    }
}
