/*
 * Builds a fixed dialog in code that lists the viewer's online data sources, with the first one
 * preselected. OK authenticates the chosen source if it isn't already authenticated, then ends the
 * dialog with OK on success. Cancel leaves the primary archive unchanged.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Meltavex.PACS.Data;

namespace Meltavex.Applications.PacsViewer.AppCore {
    /// <summary>
    /// Lets the user pick which of the online data sources to log in to. A source that
    /// authenticates becomes the primary archive.
    /// </summary>
    public class DataSourcesAuthenticationPicker : Form {
        private readonly ListBox _sources = new ListBox();

        public DataSourcesAuthenticationPicker() {
            var okButton = new Button();
            var cancelButton = new Button();

            this.SuspendLayout();
            this.Text = Strings.DataSourcesAuthenticationPicker0001;
            this.ClientSize = new Size(300, 220);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            _sources.SetBounds(12, 12, 276, 160);
            // DisplayMember names a property read from each item, so the list shows source names
            // rather than ToString text.
            _sources.DisplayMember = "SourceName";
            // The list is filled once, here; sources that come online later appear only in a new
            // picker.
            _sources.Items.AddRange(Pacs.PacsViewer.App.Instance.DataSources.OnlineSources.Cast<object>().ToArray());
            if (_sources.Items.Count > 0) {
                _sources.SelectedIndex = 0;
            }
            okButton.SetBounds(132, 184, 75, 24);
            okButton.Text = "OK";
            // OK has no DialogResult of its own, so clicking it or pressing Enter leaves the form
            // open unless OnOk sets one.
            okButton.Click += OnOk;
            cancelButton.SetBounds(213, 184, 75, 24);
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            this.Controls.AddRange(new Control[] { _sources, okButton, cancelButton });
            this.ResumeLayout(false);
        }

        private void OnOk(object sender, System.EventArgs e) {
            var source = _sources.SelectedItem as DataSource;
            // With an empty list nothing is selected, so OK does nothing.
            if (source == null) {
                return;
            }
            if (!source.Authenticated) {
                source.Authenticate();
            }
            // A source that did not authenticate keeps the picker open for another choice.
            if (source.Authenticated) {
                Pacs.PacsViewer.App.Instance.DataSources.PrimaryArchive = source;
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
