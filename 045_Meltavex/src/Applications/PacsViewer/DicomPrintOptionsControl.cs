/*
 * Lets the user pick a DICOM printer and its film options inside a print wizard, then copies those
 * choices into a DcmPrintJob. On load it fetches printers from the study's data source, or from
 * the primary archive if that source lacks printer support, and preselects the printer saved in
 * preferences. Choosing a printer hands it to the embedded DicomPrinterOptionsControl, enables the
 * option panels and recomputes the page count. The page count is also refreshed when the image
 * count or the image format changes. UpdatePrintJob writes the settings into the job and saves the
 * printer and the two checkboxes back to preferences for the next load.
 */
using System.Windows.Forms;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Dicom;
using Meltavex.PACS.Services;
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer
{
    public class DicomPrintOptionsControl : PrintOptionsControl
    {
        #region [ Member Variables ]

        /// <summary>
        /// Child control hosted in panelOptions that supplies the selected printer and every film
        /// setting read in UpdatePrintJob; its ImageFormatChanged event drives the page count.
        /// </summary>
        private DicomPrinterOptionsControl printerOptionsControl;

        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.CheckBox printOverlaysCheck;
        private System.Windows.Forms.CheckBox printLabelsCheck;
        private System.Windows.Forms.ComboBox printerCombo;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panelOptions;
        private Label _imagesToPrintLabel;
        private Label _numPagesToPrintLabel;
        private Label _numPagesToPrint;
        private Label _numImagesToPrint;
        private System.ComponentModel.Container components;
        #endregion

        public DicomPrintOptionsControl()
        {
            InitializeComponent();

            // The items are PrinterInfo objects, so the list shows their Name property.
            this.printerCombo.DisplayMember = "Name";

            printerOptionsControl = new DicomPrinterOptionsControl();
            printerOptionsControl.Dock = DockStyle.Fill;
            printerOptionsControl.ImageFormatChanged += OnImageFormatChanged;
            this.panelOptions.Controls.Add(printerOptionsControl);
        }

        public override void UpdatePrintJob(PrintJob pj)
        {
            DcmPrintJob dcmJob = pj as DcmPrintJob;

            // A job of any other type is left untouched, and no preferences are saved.
            if(dcmJob == null)
                return;
            
            // Called before any value is read from the options control below.
            printerOptionsControl.SaveSelections();

            dcmJob.PrinterName = printerOptionsControl.Printer.Name;
            dcmJob.PrinterAETitle = printerOptionsControl.Printer.AETitle;
            dcmJob.PrinterIP = printerOptionsControl.Printer.IPAddress;
            dcmJob.PrinterPort = printerOptionsControl.Printer.Port;
            dcmJob.PrintLabels = printLabelsCheck.Checked;
            dcmJob.PrintOverlays = printOverlaysCheck.Checked;

            dcmJob.FilmOrientation = printerOptionsControl.FilmOrientation;
            dcmJob.Priority = printerOptionsControl.Priority;
            dcmJob.BorderDensity = printerOptionsControl.BorderDensity;
            dcmJob.SmoothingType = printerOptionsControl.SmoothingType;
            dcmJob.MagType = printerOptionsControl.MagnificationType;
            dcmJob.MediumType = printerOptionsControl.MediumType;
            dcmJob.FilmSize = printerOptionsControl.FilmSize;
            dcmJob.NumRows = printerOptionsControl.NumRows;
            dcmJob.NumColumns = printerOptionsControl.NumColumns;
            dcmJob.Print8Bit = printerOptionsControl.Print8Bit;
            dcmJob.ZoomType = printerOptionsControl.ZoomType;

            dcmJob.FilmDestination = printerOptionsControl.FilmDestination;

            // Border widths are copied only for these two zoom types, and 72 is used for any
            // border the printer leaves unset; for other zoom types the job keeps whatever border
            // widths it already had.
            if (dcmJob.ZoomType == ZoomType.ToFit ||
                dcmJob.ZoomType == ZoomType.NoZoom)
            {
                dcmJob.TopBorderWidth = printerOptionsControl.Printer.TopBorderWidth ?? 72;
                dcmJob.BottomBorderWidth = printerOptionsControl.Printer.BottomBorderWidth ?? 72;
                dcmJob.LeftBorderWidth = printerOptionsControl.Printer.LeftBorderWidth ?? 72;
                dcmJob.RightBorderWidth = printerOptionsControl.Printer.RightBorderWidth ?? 72;
            }

            // store the printing option for future reference
            DcmPrintSettings printSettings = App.Instance.Preferences.General.DcmPrintSettings;
            // OnLoad compares this ID against each printer to preselect it the next time the
            // control opens.
            printSettings.SelectedPrinterID = printerOptionsControl.Printer.ID;
            printSettings.PrintLabels = printLabelsCheck.Checked;
            printSettings.PrintOverlays = printOverlaysCheck.Checked;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region [ Component Designer generated code ]
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DicomPrintOptionsControl));
            this.topPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.printerCombo = new System.Windows.Forms.ComboBox();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this._numPagesToPrint = new System.Windows.Forms.Label();
            this._numImagesToPrint = new System.Windows.Forms.Label();
            this._numPagesToPrintLabel = new System.Windows.Forms.Label();
            this._imagesToPrintLabel = new System.Windows.Forms.Label();
            this.printOverlaysCheck = new System.Windows.Forms.CheckBox();
            this.printLabelsCheck = new System.Windows.Forms.CheckBox();
            this.panelOptions = new System.Windows.Forms.Panel();
            this.topPanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.label2);
            this.topPanel.Controls.Add(this.printerCombo);
            resources.ApplyResources(this.topPanel, "topPanel");
            this.topPanel.Name = "topPanel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // printerCombo
            // 
            this.printerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.printerCombo, "printerCombo");
            this.printerCombo.Name = "printerCombo";
            this.printerCombo.SelectedIndexChanged += OnPrinterSelectionChanged;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this._numPagesToPrint);
            this.bottomPanel.Controls.Add(this._numImagesToPrint);
            this.bottomPanel.Controls.Add(this._numPagesToPrintLabel);
            this.bottomPanel.Controls.Add(this._imagesToPrintLabel);
            this.bottomPanel.Controls.Add(this.printOverlaysCheck);
            this.bottomPanel.Controls.Add(this.printLabelsCheck);
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";
            // 
            // _numPagesToPrint
            // 
            resources.ApplyResources(this._numPagesToPrint, "_numPagesToPrint");
            this._numPagesToPrint.Name = "_numPagesToPrint";
            // 
            // _numImagesToPrint
            // 
            resources.ApplyResources(this._numImagesToPrint, "_numImagesToPrint");
            this._numImagesToPrint.Name = "_numImagesToPrint";
            // 
            // _numPagesToPrintLabel
            // 
            resources.ApplyResources(this._numPagesToPrintLabel, "_numPagesToPrintLabel");
            this._numPagesToPrintLabel.Name = "_numPagesToPrintLabel";
            // 
            // _imagesToPrintLabel
            // 
            resources.ApplyResources(this._imagesToPrintLabel, "_imagesToPrintLabel");
            this._imagesToPrintLabel.Name = "_imagesToPrintLabel";
            // 
            // printOverlaysCheck
            // 
            resources.ApplyResources(this.printOverlaysCheck, "printOverlaysCheck");
            this.printOverlaysCheck.Checked = true;
            this.printOverlaysCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.printOverlaysCheck.Name = "printOverlaysCheck";
            // 
            // printLabelsCheck
            // 
            resources.ApplyResources(this.printLabelsCheck, "printLabelsCheck");
            this.printLabelsCheck.Checked = true;
            this.printLabelsCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.printLabelsCheck.Name = "printLabelsCheck";
            // 
            // panelOptions
            // 
            resources.ApplyResources(this.panelOptions, "panelOptions");
            this.panelOptions.Name = "panelOptions";
            // 
            // DicomPrintOptionsControl
            // 
            this.Controls.Add(this.panelOptions);
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.topPanel);
            this.Name = "DicomPrintOptionsControl";
            resources.ApplyResources(this, "$this");
            this.topPanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            try
            {
                // Both panels stay disabled until OnPrinterSelectionChanged runs, so no options
                // can be edited before a printer is chosen.
                panelOptions.Enabled = bottomPanel.Enabled = false;

                IPrinterData printerData = null;

                try
                {
                    // Assumes the control sits exactly three levels below a PrintWizard; any other
                    // parent chain makes the cast throw, and the outer catch reports it.
                    printerData = ((PrintWizard)Parent.Parent.Parent).PrintJob.ImagePrintQueue.DataSource.GetMeltavexServiceInterface<IPrinterData>();
                }
                catch(NotSupportedException)
                {
                    //
                    // Can't get the IPrinterData interface from the source
                    // of the study... if we own it, get it fromn that library...
                    // Otherwise, we're sunk.
                    //
                    if(App.Instance.DataSources.IsPrimaryArchiveAvailable)
                    {
                        printerData = App.Instance.DataSources.PrimaryArchive.GetMeltavexServiceInterface<IPrinterData>();
                    }
                    else
                    {
                        // Without a primary archive there is no printer source, so loading stops
                        // here and the message is shown through the outer catch.
                        throw new Exception(Strings.R_DicomPrintOptionsControl0003);
                    }
                }

                System.Collections.Generic.List<PrinterInfo> printers = printerData.ReadPrinters();

                // An empty printer list is treated as an error, which leaves the panels disabled.
                if (printers.Count == 0)
                    throw new ApplicationException(Strings.DicomPrintOptionsControl0001);

                foreach (PrinterInfo p in printers)
                {
                    printerCombo.Items.Add(p);

                    if (p.ID == App.Instance.Preferences.General.DcmPrintSettings.SelectedPrinterID)
                    {
                        // Setting the index fires SelectedIndexChanged, so
                        // OnPrinterSelectionChanged runs at once; if several printers share the
                        // saved ID the last one ends up selected, and if none match nothing is
                        // selected and the panels stay disabled.
                        printerCombo.SelectedIndex = printerCombo.Items.Count - 1;
                    }
                }

                _numImagesToPrint.Text = this.NumImagesToPrint.ToString();
            }
            catch (Exception ex)
            {
                // Every failure above, including the cast and the archive fallback, ends here, and
                // the control stays on screen with its panels disabled.
                ErrorBox.Show(FindForm(), Strings.DicomPrintOptionsControl0002, ex, FindForm().Text);
            }
        }

        private void OnPrinterSelectionChanged(object sender, EventArgs e)
        {
            // The options control receives the new printer before the page count is recomputed,
            // because the count reads its rows and columns.
            this.printerOptionsControl.Printer = (PrinterInfo)this.printerCombo.SelectedItem;
            this.panelOptions.Enabled = bottomPanel.Enabled = true;
            UpdatedNumPagesToPrint();
            EnableNextButton = printerCombo.SelectedItem != null;
        }

        /// <summary>
        /// Runs when the number of images changes; the label and the page count are refreshed
        /// before the base handling runs.
        /// </summary>
        protected override void NumImagesToPrintChanged()
        {
            _numImagesToPrint.Text = NumImagesToPrint.ToString();
            UpdatedNumPagesToPrint();
            base.NumImagesToPrintChanged();
        }

        private void OnImageFormatChanged(object sender, EventArgs e)
        {
            UpdatedNumPagesToPrint();
        }

        private void UpdatedNumPagesToPrint()
        {
            // Pages are the image count divided by the film's cells, rounded up: 10 images on a 2
            // by 2 layout gives ceil(10 / 4) = 3 pages.
            _numPagesToPrint.Text = ((int)Math.Ceiling((float)NumImagesToPrint / (printerOptionsControl.NumColumns * printerOptionsControl.NumRows))).ToString();
        }
    }
}
