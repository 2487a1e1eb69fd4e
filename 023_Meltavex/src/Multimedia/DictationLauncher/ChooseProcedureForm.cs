/*
 * Shows the procedures that the caller puts in ResultsList and hands back the chosen one's ID in
 * ProcedureID. On Load it fills listResults from ResultsList once, then shows the create panel if
 * the list is empty or the choose panel otherwise, so ResultsList must be filled before the form
 * is shown. Selecting a row stores its ID and enables Continue. Continue and both create buttons
 * all close with DialogResult.OK, so callers tell them apart by whether ProcedureID is null.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.Integration.RIS;
using System.Diagnostics;
namespace Meltavex.Multimedia.DictationLauncher
{
    public partial class ChooseProcedureForm : Form
    {
        #region Properties
        public List<Procedure> ResultsList { get; set; }
        public long? ProcedureID { get; set; }
        #endregion
        #region Constructor
        public ChooseProcedureForm()
        {
            //Important: This area is a required region by the designer
            //Must be followed by statement InitializeComponent() 
            #region Designer Initialization Method
            InitializeComponent();
            #endregion
            //End Designer Initialization Region
            //Insert Forms Code below this point
            ResultsList = new List<Procedure>();
            ProcedureID = null;



        }
        #endregion
        #region Methods
        //Puts the Procedures from ResultsList to the listview
        void ChooseProcedureFormLoad(object sender, EventArgs e)
        {
            //Format Results
            foreach (Procedure p in ResultsList)
            {
                ListViewItem lvi = new ListViewItem(p.PatientGroup);
                lvi.SubItems.Add(p.PatientName);
                lvi.SubItems.Add(p.Description);
                // A null start date shows as an empty cell rather than text.
                lvi.SubItems.Add((p.StartDate == null) ? string.Empty : p.StartDate.ToString());
                lvi.SubItems.Add(p.Accession);
                lvi.SubItems.Add(p.Status);
                lvi.SubItems.Add(p.ProcedureID.ToString());
                // Tag keeps the ID so the selection handler can read it back without parsing the
                // ID column's text.
                lvi.Tag = p.ProcedureID;
                listResults.Items.Add(lvi);
            }

            //Check for empty results and show proper form
            if (listResults.Items.Count == 0)
            {
                _createPanel.Visible = _createPanel.Enabled = true;
                _choosePanel.Visible = _choosePanel.Enabled = false;
            }
            else
            {
                _createPanel.Visible = _createPanel.Enabled = false;
                _choosePanel.Visible = _choosePanel.Enabled = true;
            }
        }
        void ButtonCreateProcedureClick(object sender, EventArgs e)
        {
            // Null marks a request to create a procedure, replacing any ID left over from an
            // earlier row selection.
            ProcedureID = null;
            DialogResult = DialogResult.OK;
            Close();
        }
        void btnContinue1_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
        void listResults_ItemSelectionChanged(Object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                if (e.IsSelected)
                {
                    ProcedureID = (long)listResults.SelectedItems[0].Tag;
                    btnContinue.Enabled = true;
                }
                else
                {
                    // Deselecting only disables Continue and leaves ProcedureID at the last
                    // selected value.
                    btnContinue.Enabled = false;
                }
            }
            catch (Exception exc)
            {
                // Any exception is written to the trace output and otherwise ignored.
                Trace.WriteLine(exc.Message);
            }
        }
        #endregion
    }
}
