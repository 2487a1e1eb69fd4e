namespace Meltavex.PACS.Graphics.Drawing.Modules.Colorize
{
    using System.Windows.Forms;

    /// <summary>
    /// Dialog around a TissueColorControl for a tissue color map, closed with OK or Cancel.
    /// </summary>
    public class TissueColorDialog : Form
    {
        private readonly TissueColorControl _control;

        public TissueColorDialog(ColorMap colorMap)
        {
            Text = colorMap != null ? colorMap.Name : string.Empty;
            Width = 520;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;

            _control = new TissueColorControl(colorMap as ColorMapTissues) { Dock = DockStyle.Fill };

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(_control);
            Controls.Add(buttons);
        }

        public TissueColorControl GetTissueColorControl()
        {
            return _control;
        }
    }
}
