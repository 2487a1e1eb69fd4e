/*
 * Displays a DotSpiral inside a 512x512 DrawingControl. A modeless settings dialog edits the
 * spiral's Settings, and each change there refreshes the control. The control's RenderScene
 * handler then redraws the spiral with the event's renderer.
 */
using Meltavex.PACS.Graphics.Drawing.Models;
using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    public partial class SpiralDialog : Form
    {
        DotSpiral _spiral;
        SettingsDialog _settingsDialog;

        public SpiralDialog(IGraphicsProvider graphics)
        {
            InitializeComponent();
            _spiral = new DotSpiral();
            _spiral.GraphicsProvider = graphics;

            var dc = new DrawingControl();
            dc.GraphicsProvider = graphics;
            dc.Size = new System.Drawing.Size(512, 512);
            flowLayoutPanel1.Controls.Add(dc);

            dc.RenderScene += (sender, e) =>
            {
                // The spiral is drawn on every render of the control, not once at construction.
                _spiral.OnDraw(new ImageDrawingArgs(e.Renderer, null));
            };

            _settingsDialog = new SettingsDialog(_spiral.Settings);
            _settingsDialog.DialogChanged += (sender, e) =>
                {
                    dc.Refresh();
                };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Show rather than ShowDialog keeps both windows usable at the same time.
            _settingsDialog.Show();
        }
    }
}
