using System.Drawing;
using System.Windows.Forms;

namespace DicomEditor
{
    /// <summary>
    /// Floating window shown while anonymizing is on: it tells the user to drag a rectangle over
    /// the image to black it out. Closing it turns anonymizing off.
    /// </summary>
    internal class AnonymizingForm : Form
    {
        public AnonymizingForm()
        {
            Text = "Anonymize";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            ClientSize = new Size(260, 60);
            Controls.Add(new Label {
                Text = "Drag a rectangle over the image to black it out. Close this window to stop.",
                Dock = DockStyle.Fill
            });
        }
    }
}
