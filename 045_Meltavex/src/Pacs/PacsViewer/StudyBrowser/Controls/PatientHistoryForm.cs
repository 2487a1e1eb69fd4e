/*
 * Defines the patient history child window, which hands its parent form and dialog preference
 * provider to ViewerChildWindow and otherwise only sets its form Name.
 */
using System.Windows.Forms;
using Meltavex.Libraries.Viewer.Extensions;
using Meltavex.Applications.PacsViewer;
using Meltavex.Applications.PacsViewer.AppCore;
using Meltavex.Applications.PacsViewer.AppCore.Options;
using Meltavex.Libraries.WindowsControls;
using Meltavex.Pacs.ViewerStatistics;

namespace Meltavex.Pacs.PacsViewer.StudyBrowser.Controls
{
    class PatientHistoryForm : ViewerChildWindow
    {

        public PatientHistoryForm(Form parent, IDialogPreferenceProvider prefProvider)
            : base(parent, prefProvider)
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Name = "PatientHistoryForm";
        }
    }
}
