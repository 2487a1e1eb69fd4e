/*
 * Dialog that searches referring physicians by first and last name through the RIS integration
 * service of the study's data source, and returns the one the user picks. Search runs the lookup
 * on a worker thread while a modal status form is given its wait handle, then fills the list with
 * full names. OK or activating a row closes the dialog with OK, and SelectedPhysician maps the
 * chosen row back to a Physician by full name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Meltavex.Integration.RIS;
using Meltavex.Instrumentation;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer
{
    public partial class PhysicianSearchForm : Form
    {
        StudyDocumentViewModel _study;
        /// <summary>
        /// Last search result; null until a search succeeds.
        /// </summary>
        List<Physician> _refPhysicians;
        public PhysicianSearchForm(StudyDocumentViewModel study)
        {
            InitializeComponent();
            _study = study;
            // Makes the single column 24 pixels narrower than the list.
            colFullName.Width = _lvPhysicians.Width - 24;
        }

        public Physician SelectedPhysician
        {
            get
            {
                // Matches by full-name text, so with duplicate names the first match is returned;
                // it reads the first selected row and so needs a selection, which the OK handlers
                // check before closing with OK.
                for (int i = 0; i < _refPhysicians.Count; i++)
                {
                    if (_refPhysicians[i].FullName == _lvPhysicians.SelectedItems[0].Text)
                    {
                        return _refPhysicians[i];
                    }
                }
                return null;
            }
        }

        private void FindPhysicians()
        {
            try
            {
                IIntegration ris = _study.Model.DocumentData.Datasource.GetMeltavexServiceInterface<IIntegration>();
                PhysicianFilter filter = new PhysicianFilter();
                filter.FirstName = tbFirstName.Text;
                filter.LastName = tbLastName.Text;
                _refPhysicians = ris.FindPhysicians(filter);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed here, so EndInvoke in the caller does not
                // rethrow them.
                Logging.Default.Error(String.Format("Unable to retrieve Physician data from {0}.", _study.Model.DocumentData.Datasource.SourceName), ex);
            }
        }

        delegate void FindPhysiciansDelegate();

        private void PopulatePhysiciansList()
        {
            _lvPhysicians.Items.Clear();

            try
            {
                FindPhysiciansDelegate fpd = new FindPhysiciansDelegate(FindPhysicians);
                // BeginInvoke runs FindPhysicians on a thread-pool thread; the status dialog gets
                // its wait handle and is shown modally, and EndInvoke then waits for the call to
                // complete.
                IAsyncResult fpdResult = fpd.BeginInvoke(null, null);

                AsyncStatusForm status = new AsyncStatusForm(this.Text, Strings.DocumentStatus_Loading, fpdResult.AsyncWaitHandle);
                status.ShowDialog();
                fpd.EndInvoke(fpdResult);

                // Still null when no search has succeeded yet.
                if (_refPhysicians != null)
                {
                    for (int i = 0; i < _refPhysicians.Count; i++)
                    {
                        _lvPhysicians.Items.Add(_refPhysicians[i].FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised in this method are reported through Notify with only the exception
                // message.
                Logging.Default.Notify(String.Format("Unable to retrieve Physician data from {0}.", _study.Model.DocumentData.Datasource.SourceName), ex.Message);
            }
        }

        private void OnSearch_Clicked(object sender, EventArgs e)
        {
            PopulatePhysiciansList();
        }

        private void OnOK_Clicked(object sender, EventArgs e)
        {
            //Make sure an item was selected
            if (_lvPhysicians.SelectedItems.Count > 0)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // None keeps the dialog open, overriding the OK result the button sets when no row
                // is selected.
                this.DialogResult = DialogResult.None;
            }
        }

        private void OnPhysicianListView_Changed(object sender, EventArgs e)
        {
            // OK becomes available once the list has any rows, not only when one is selected;
            // OnOK_Clicked checks the selection.
            this._btnOK.Enabled = (_lvPhysicians.Items.Count > 0);
        }

        private void OnPhysicians_Activate(object sender, EventArgs e)
        {
            // Activating a row, such as by double-clicking it, closes the dialog with OK.
            if (_lvPhysicians.SelectedItems.Count > 0)
            {
                //Make sure an item was selected
                if ((_lvPhysicians.SelectedItems[0] != null))
                {
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    this.DialogResult = DialogResult.None;
                }
            }
        }
    }
}
