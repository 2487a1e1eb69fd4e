/*
 * Shows a patient's existing diagnostic reports in a list, using the SavingContext passed to the
 * constructor. The Load event calls InitializeCustom, which sets the title to the patient name,
 * adds one row per report and then hides the ID column. Selecting a row finds its report again by
 * comparing the row's first-column text with each report ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Meltavex.Integration.RIS;

namespace Meltavex.Applications.Multimedia.DictationLauncher
{
  /// <summary>
  /// Summary description for ReportListForm.
  /// </summary>
  public class ReportListForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnClose;

    private System.Windows.Forms.ColumnHeader columnHeaderID;
    private System.Windows.Forms.ColumnHeader columnStatus;
    private System.Windows.Forms.ColumnHeader columnCreationDate;
    private System.Windows.Forms.ColumnHeader columnCreationTime;
    private System.Windows.Forms.ColumnHeader columnPhysician;
    private Meltavex.Libraries.WindowsControls.ListViewEx listViewExReports;

    public ReportListForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }
    public ReportListForm(SavingContext savingContext)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
      // The field initializer has already run, so this replaces the default empty context; the
      // parameterless constructor keeps that default.
      _savingContext = savingContext;
    }

    private void InitializeCustom()
    {
      // Any failure while filling the list appears in a message box, and rows added before the
      // failure stay in the list.
      try
      {
        string pName = _savingContext.Procedure.PatientName;
        this.Text = pName;

        foreach (DiagnosticReport dr in _savingContext.ExistingReports)
        {
          // The first column holds the report ID as text, which the selection handler uses as its
          // lookup key.
          System.Windows.Forms.ListViewItem item1 =
            new System.Windows.Forms.ListViewItem(
              dr.ReportID.ToString());
          // Sub-items follow the column order set in InitializeComponent: physician, status, date,
          // time.
          item1.SubItems.Add(
            dr.ReportingPhysicianName);
          item1.SubItems.Add(dr.Status);
          item1.SubItems.Add(
            dr.CreationDate.ToShortDateString());
          item1.SubItems.Add(
            dr.CreationDate.ToShortTimeString());
          listViewExReports.Items.Add(item1);
        }
        // The ID column is hidden only after the rows are added, so its text is still there for
        // lookups.
        listViewExReports.SetColumnVisibility(this.columnHeaderID, false, 100);
      }
      catch (Exception ex)
      {
        System.Windows.Forms.MessageBox.Show(ex.Message);
      }
    }

    private SavingContext _savingContext = new SavingContext();

    private void ReportSaveForm_Load(object sender, System.EventArgs e)
    {
      InitializeCustom();    
    }


    private void btnClose_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    private void listViewExReports_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
      // ItemSelectionChanged also fires when a row is deselected, so only selections are handled.
      if (e.IsSelected)
      {
        foreach (DiagnosticReport dr in _savingContext.ExistingReports)
        {
          if (e.Item.Text == dr.ReportID.ToString())
          {
            string reportType = dr.ReportType;
            switch (reportType)
            {
              case "TEXT":
                break;
              case "AUTOTEXT":
                break;
              case "AUDIO":
                break;
            }
          }
        }
      }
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

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportListForm));
      this.btnClose = new System.Windows.Forms.Button();
      this.listViewExReports = new Meltavex.Libraries.WindowsControls.ListViewEx();
      this.columnHeaderID = new System.Windows.Forms.ColumnHeader();
      this.columnPhysician = new System.Windows.Forms.ColumnHeader();
      this.columnStatus = new System.Windows.Forms.ColumnHeader();
      this.columnCreationDate = new System.Windows.Forms.ColumnHeader();
      this.columnCreationTime = new System.Windows.Forms.ColumnHeader();
      this.SuspendLayout();
      // 
      // btnClose
      // 
      resources.ApplyResources(this.btnClose, "btnOK");
      this.btnClose.Name = "btnOK";
      this.btnClose.UseVisualStyleBackColor = true;
      this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
      // 
      // listViewExReports
      // 
      resources.ApplyResources(this.listViewExReports, "listViewExReports");
      this.listViewExReports.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderID,
            this.columnPhysician,
            this.columnStatus,
            this.columnCreationDate,
            this.columnCreationTime});
      this.listViewExReports.FullRowSelect = true;
      this.listViewExReports.GridLines = true;
      this.listViewExReports.MultiSelect = false;
      this.listViewExReports.Name = "listViewExReports";
      this.listViewExReports.Sortable = true;
      this.listViewExReports.UseCompatibleStateImageBehavior = false;
      this.listViewExReports.View = System.Windows.Forms.View.Details;
      this.listViewExReports.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewExReports_ItemSelectionChanged);
      // 
      // columnHeaderID
      // 
      resources.ApplyResources(this.columnHeaderID, "columnHeader5");
      // 
      // columnPhysician
      // 
      resources.ApplyResources(this.columnPhysician, "columnHeader1");
      // 
      // columnStatus
      // 
      resources.ApplyResources(this.columnStatus, "columnHeader2");
      // 
      // columnCreationDate
      // 
      resources.ApplyResources(this.columnCreationDate, "columnHeader3");
      // 
      // columnCreationTime
      // 
      resources.ApplyResources(this.columnCreationTime, "columnHeader4");
      // 
      // ReportListForm
      // 
      this.AcceptButton = this.btnClose;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ControlBox = false;
      this.Controls.Add(this.listViewExReports);
      this.Controls.Add(this.btnClose);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ReportListForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.TopMost = true;
      this.Load += new System.EventHandler(this.ReportSaveForm_Load);
      this.ResumeLayout(false);

    }
  }
}
