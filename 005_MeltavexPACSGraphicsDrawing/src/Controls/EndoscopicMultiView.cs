using System;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Panorama of an endoscopic scene: six endoscopic views of the scene, one per viewing
    /// direction (forward, backward, left, right, up, down), in a 3 x 2 grid.
    /// </summary>
    public class EndoscopicMultiView : Form
    {
        private readonly TableLayoutPanel _table;
        private SceneModel _scene;

        public EndoscopicMultiView()
        {
            Text = Strings.EndoscopicPanorama;
            Width = 900;
            Height = 600;
            _table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2 };
            for (int i = 0; i < 3; i++)
                _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 3));
            for (int i = 0; i < 2; i++)
                _table.RowStyles.Add(new RowStyle(SizeType.Percent, 50f));
            Controls.Add(_table);
        }

        /// <summary>
        /// Setting the scene builds the six views on it.
        /// </summary>
        public SceneModel Scene
        {
            get { return _scene; }
            set
            {
                _scene = value;
                _table.Controls.Clear();
                if (_scene == null)
                    return;
                foreach (EndoscopicDirection direction in Enum.GetValues(typeof(EndoscopicDirection)))
                {
                    var container = new DrawingContainer3D(_scene, CameraModel.CreateCamera(FixedView.Endoscopic));
                    container.ActiveLayer = _scene.CurrentSeriesID;
                    container.ViewSettings.EndoscopicDirection = direction;
                    container.Dock = DockStyle.Fill;
                    _table.Controls.Add(container);
                }
            }
        }
    }
}
