/*
 * Modal lock window whose label tells the user which application locked the viewer. The name is
 * stored before InitializeComponent and is formatted into the label when the form's Load event
 * runs.
 */
using System;
using System.Windows.Forms;

namespace Meltavex.Applications.PacsViewer.ThirdPartyIntegration.Epic
{
    public partial class AutomationSecureDialog : Form
    {
        private string _nameOfAppWhoLocked = "";
        public AutomationSecureDialog(string nameOfAppWhoLocked)
        {
            _nameOfAppWhoLocked = nameOfAppWhoLocked;
            InitializeComponent();
        }

        private void EpicSecureDialog_Load(object sender, EventArgs e)
        {
            InitializeControls();
        }

        private void InitializeControls()
        {
            lblEpicSecureMessage.Text = string.Format(Strings.AutomationSecureDialogSecureMessage, _nameOfAppWhoLocked);
            lblEpicSecureMessage.Visible = true;
        }
    }
}
