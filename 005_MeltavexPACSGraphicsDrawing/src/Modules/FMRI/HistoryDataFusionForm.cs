using System.Collections.Generic;
using System.Windows.Forms;
using Meltavex.PACS.Graphics.Drawing.Controls;

namespace Meltavex.PACS.Graphics.Drawing.Modules.FMRI
{
    /// <summary>
    /// Shows two fusions side by side, each in its own fusion layout: the activation history over
    /// the template, and the current statistics over the template.
    /// </summary>
    public class HistoryDataFusionForm : Form
    {
        public HistoryDataFusionForm(SceneModel scene, IList<IImageLoader> history, IList<IImageLoader> stats)
        {
            Text = "fMRI History";
            Width = 1200;
            Height = 640;

            var split = new SplitContainer { Dock = DockStyle.Fill };
            var historyPanel = new LayoutPanelFusion(scene.GraphicsProvider) { Dock = DockStyle.Fill };
            var statsPanel = new LayoutPanelFusion(scene.GraphicsProvider) { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(historyPanel);
            split.Panel2.Controls.Add(statsPanel);
            Controls.Add(split);

            historyPanel.LoadImages(history);
            statsPanel.LoadImages(stats);
        }
    }
}
