/*
 * Opens one report window for each selected study, hosting a WPF report view inside a WinForms
 * window. The form talks to its view only through ReportViewIncomingMediator, keyed by the form's
 * hash code. The same hash code goes into ReportView.CreationContext before InitializeComponent
 * builds the view. Teaching-file studies receive static HTML from the teaching-file service, and
 * other studies pass their study model to the view. The most recently opened window is exposed as
 * CurrentInstance until it closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Meltavex.Libraries.WindowsControls;
using Meltavex.PACS.Services;
using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Report;
using Meltavex.Pacs.StudyBrowserView.Models.Studies;


namespace Meltavex.Applications.PacsViewer
{
  public class StudyReportForm : ViewerChildWindow
  {
    // The WPF host and view are held as Control/object: fields of WPF types keep the class from
    // loading where WPF is not installed (Mono), and the preferences ask "is StudyReportForm".
    private Control ReportViewHost;
    private object ReportView;

    private static StudyReportForm _currentInstance;
    public static StudyReportForm CurrentInstance
    {
      get { return _currentInstance; }
    }

    public StudyReportForm(Form parent, Meltavex.Applications.PacsViewer.AppCore.Options.IDialogPreferenceProvider prefProvider)
      : base(parent, prefProvider)
    {
      // Set before InitializeComponent creates the ReportView, so the new view gets this form's
      // hash code. The same hash code is used in every mediator message this form sends.
      Meltavex.Pacs.StudyBrowserView.Views.Reports.ReportView.CreationContext = new ReportViewCreationContext
      {
        CreationType = ReportViewCreationType.ReportDialogView,
        HashCodeContext = this.GetHashCode(),
      };

      InitializeComponent();
      this.SaveSize = true;
      this.SaveLocation = true; // they're saved independently anyway.

      if (!this.DesignMode)
      {
        // Rescales when the current scale dimensions differ in width from the base size. Example:
        // a base of 6x13 and dimensions of 8x16 scale the form by about 1.33 horizontally and 1.23
        // vertically.
        SizeF newSize = this.AutoScaleDimensions;
        if (newSize.Width != AutoScaleBaseSize.Width)
        {
          SizeF differences = new SizeF(newSize.Width / AutoScaleBaseSize.Width, newSize.Height / AutoScaleBaseSize.Height);
          this.Scale(differences);
          AutoScaleBaseSize = newSize.ToSize();
        }
      }
    }


    #region PACSViewer entry point...
    public static void OpenStudyReports(IEnumerable<BrowserStudyModel> selectedStudies)
    {
      try
      {
        // Authorisation is checked before any window is created.
        App.Instance.Authorize(NovaPacsPermission.ViewStudyReports);

        if (selectedStudies == null)
        {
          App.Instance.ShowMessage(Strings.StudyBrowserControl0006);
          return;
        }

        // Each study gets its own window. A failure for one study is reported with its patient
        // context, and the loop moves on to the next.
        foreach (var studyItem in selectedStudies)
        {
          var ds = App.Instance.DataSources.FindByName(studyItem.Datasource);
          try
          {
            var reportForm = new StudyReportForm(App.Instance.MainForm, App.Instance.Preferences.General.MainFormPreferences);
            if (studyItem.IsTeachingFile)
            {
              reportForm.Text = "Teaching File Report";
              // The form is shown first, then its content is pushed through the mediator.
              App.UIDispatch(() => reportForm.Show(App.Instance.BrowserParentWindow));
              var teachingService = ds.GetMeltavexServiceInterface<ITeachingFileMapData>();
              reportForm.RenderStaticText(teachingService.GetReportHTML(studyItem.StudyUID));
            }
            else
            {
              // The title gets a name only when both the first and last name are non-empty.
              string patientName = studyItem != null && !string.IsNullOrEmpty(studyItem.FirstName) && !string.IsNullOrEmpty(studyItem.LastName) ? studyItem.FirstName + " " + studyItem.LastName : string.Empty;
              reportForm.Text = String.Format(Strings.R_MainForm0102, patientName);
              App.UIDispatch(() => reportForm.Show(App.Instance.BrowserParentWindow));
              reportForm.StudyItem = studyItem;
            }
            // The last window opened becomes CurrentInstance, and closing that window clears it.
            _currentInstance = reportForm;
            _currentInstance.FormClosed += (a, b) => _currentInstance = null;
          }
          catch (Exception ex)
          {
            StudyContext studyContext = null;
            if (studyItem != null)
            {
              studyContext = new StudyContext()
              {
                PatientGroup = studyItem.PatientGroup,
                PatientID = studyItem.PatientId,
                Accession = studyItem.Accession == null ? "" : studyItem.Accession,
                Modality = studyItem.Modality,
              };
            }

            App.Instance.ShowError(ds, String.Format(Strings.MainForm0015, studyItem.PatientId), studyContext ?? null, ex);
          }
        }
      }
      catch (Exception ex)
      {
        ErrorBox.Show("Unable to open study reports.", ex, "Reports");
      }
    }
    #endregion

    public BrowserStudyModel StudyItem
    {
      set
      {
        // Write-only. Sends the study to the hosted view rather than storing it.
        ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.StudySelectionArrived, this.GetHashCode(), value, true);
      }
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StudyReportForm));
      this.ReportViewHost = new System.Windows.Forms.Integration.ElementHost();
      ReportView = new Meltavex.Pacs.StudyBrowserView.Views.Reports.ReportView();
      this.SuspendLayout();
      // 
      // ReportViewHost
      // 
      resources.ApplyResources(this.ReportViewHost, "ReportViewHost");
      this.ReportViewHost.Name = "ReportViewHost";
      ((System.Windows.Forms.Integration.ElementHost)this.ReportViewHost).Child = (System.Windows.UIElement)ReportView;
      // 
      // StudyReportForm
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.ReportViewHost);
      this.Name = "StudyReportForm";
      this.ResumeLayout(false);

    }

    public void RenderStaticText(string html)
    {
      ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.HTMLTextArrived, this.GetHashCode(), html, true);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);

      // Tells the view, after base closing has run, that the window keyed by this hash code has
      // closed.
      ReportViewIncomingMediator.Instance.NotifyColleagues(ReportViewIncomingMessages.ReportViewClosed, this.GetHashCode(), this.GetHashCode(), true);
    }

    protected override bool ShowWithoutActivation
    {
      // Report windows appear without taking focus from the window in use.
      get { return true; }
    }
  }
}
