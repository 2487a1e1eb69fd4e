/*
 * Asks for a compression ratio. The OK and Cancel buttons close the dialog with their
 * DialogResult, and the caller reads Ratio afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DicomEditor
{
    /// <summary>
    /// Dialog that asks for the compression ratio applied to the pixel data of the open files.
    /// </summary>
    internal class CompressionForm : Form
    {
        private NumericUpDown _ratio = new NumericUpDown();

        public CompressionForm()
        {
            Text = "Compress";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 80);

            // The ratio is limited to between 1:1 and 100:1 and starts at 10:1.
            _ratio.Minimum = 1;
            _ratio.Maximum = 100;
            _ratio.Value = 10;
            _ratio.Location = new Point(120, 10);
            _ratio.Size = new Size(130, 20);

            Button ok = new Button { Text = "OK", Location = new Point(90, 45), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Location = new Point(175, 45), DialogResult = DialogResult.Cancel };
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(new Label { Text = "Ratio (n:1)", Location = new Point(10, 13), Size = new Size(105, 20) });
            Controls.Add(_ratio);
            Controls.Add(ok);
            Controls.Add(cancel);
        }

        /// <summary>
        /// The compression ratio chosen (n for n:1).
        /// </summary>
        public int Ratio
        {
            // Value is a decimal kept within Minimum and Maximum, and the cast drops any fraction,
            // so the result is always 1 to 100.
            get { return (int)_ratio.Value; }
        }
    }
}
