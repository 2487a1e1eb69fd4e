/*
 * Builds a print preview window around a PrintDocument. The preview fills the form, and a strip
 * along the top holds the two form choices and a Print button. Choosing the other form changes
 * nothing in the document or the preview; it only raises PrintTypeChanged for the caller to act
 * on. Print opens the system print dialog on the document the preview currently holds.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls.ECGViewer
{
    /// <summary>
    /// Print preview of an ECG with the choice between the plain print form and the report form.
    /// A change of choice raises PrintTypeChanged with the sender a boxed bool: true for the print
    /// form, false for the report.
    /// </summary>
    public class ECGPrintDialog : Form
    {
        private readonly PrintPreviewControl _preview;
        private readonly RadioButton _printRadio;
        private readonly RadioButton _reportRadio;

        public event EventHandler PrintTypeChanged;

        public ECGPrintDialog(PrintDocument document, bool isPrintForm)
        {
            Text = Strings.PrintPreviewAndPrintOptions;
            Width = 800;
            Height = 700;
            StartPosition = FormStartPosition.CenterParent;

            _preview = new PrintPreviewControl { Dock = DockStyle.Fill, Document = document };

            var options = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            _printRadio = new RadioButton { Text = ECGPrintState.Print.ToString(), Checked = isPrintForm, AutoSize = true };
            _reportRadio = new RadioButton { Text = ECGPrintState.Report.ToString(), Checked = !isPrintForm, AutoSize = true };
            // Only the button that becomes checked reports the change.
            _printRadio.CheckedChanged += (s, e) => { if (_printRadio.Checked) OnPrintTypeChanged(true); };
            _reportRadio.CheckedChanged += (s, e) => { if (_reportRadio.Checked) OnPrintTypeChanged(false); };
            var printButton = new Button { Text = Strings.MenuItemPrint, AutoSize = true };
            printButton.Click += (s, e) =>
            {
                // This reads the Document property, so it prints whatever document the preview
                // shows now, including one swapped in through the setter after construction.
                using (var dialog = new PrintDialog { Document = Document, UseEXDialog = true })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        Document.Print();
                        // The form closes with OK only after printing. If the print dialog is
                        // cancelled, the preview stays open.
                        DialogResult = DialogResult.OK;
                    }
                }
            };
            options.Controls.Add(_printRadio);
            options.Controls.Add(_reportRadio);
            options.Controls.Add(printButton);

            Controls.Add(_preview);
            // The Fill preview is added before the Top strip. This lets the strip take its edge
            // first, and the preview fills only the area left over.
            Controls.Add(options);
        }

        public PrintDocument Document
        {
            get { return _preview.Document; }
            set { _preview.Document = value; }
        }

        public PrintPreviewControl PrintPreviewControl
        {
            get { return _preview; }
        }

        private void OnPrintTypeChanged(bool isPrintForm)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler handler = PrintTypeChanged;
            if (handler != null)
            {
                handler(isPrintForm, EventArgs.Empty);
            }
        }
    }
}
