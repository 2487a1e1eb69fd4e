/*
 * A dialog for manual fusion alignment. The constructor records the current ToParentTransform of
 * every sub-series and frame-of-reference model in the scene. It then lays out three alignment
 * views side by side and a bottom strip with one radio button per AlignmentMode, plus OK and
 * Cancel. The radio buttons write the chosen mode straight into the scene, where the views read
 * it. On close, any result other than OK writes the recorded transforms back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    /// <summary>
    /// Fusion alignment: axial, coronal and sagittal alignment views of the scene and a choice of
    /// what a drag does (translate, rotate, scale). OK keeps the alignment; Cancel puts every
    /// series and frame of reference back where it was when the dialog opened.
    /// </summary>
    public class FusionDialog : Form
    {
        private readonly SceneModel _scene;
        private readonly Dictionary<IDrawingModel, Matrix> _original = new Dictionary<IDrawingModel, Matrix>();

        public FusionDialog(SceneModel scene)
        {
            _scene = scene;
            Text = Strings.MenuItemFusionAlignment;
            Width = 1000;
            Height = 420;
            StartPosition = FormStartPosition.CenterParent;

            // The snapshot is taken in the constructor, before any view exists that could move a
            // model. So it holds the placement as it was when the dialog opened.
            foreach (IDrawingModel model in scene.GetAllDecendantsOfType<SubSeriesModel>().Cast<IDrawingModel>()
                .Concat(scene.GetAllDecendantsOfType<FrameOfReferenceModel>()))
            {
                _original[model] = model.ToParentTransform;
            }

            var views = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            foreach (FixedView view in new[] { FixedView.Axial, FixedView.Coronal, FixedView.Sagittal })
            {
                views.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / 3));
                var container = new FusionAlignmentContainer(scene, CameraModel.CreateCamera(view)) { Dock = DockStyle.Fill };
                views.Controls.Add(container);
            }

            var modes = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34 };
            foreach (AlignmentMode mode in Enum.GetValues(typeof(AlignmentMode)))
            {
                // The loop covers every AlignmentMode value, None included, so None gets a button
                // too. The button that starts checked is the one matching the scene's current
                // mode.
                var radio = new RadioButton { Text = mode.ToString(), Checked = scene.AlignMode == mode, AutoSize = true };
                AlignmentMode chosen = mode;
                // Unchecking the previous button also raises CheckedChanged. The guard lets only
                // the newly checked button set the mode.
                radio.CheckedChanged += (s, e) => { if (radio.Checked) _scene.AlignMode = chosen; };
                modes.Controls.Add(radio);
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = Strings.Cancel, DialogResult = DialogResult.Cancel };
            modes.Controls.Add(ok);
            modes.Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(views);
            Controls.Add(modes);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Anything but OK restores the snapshot, including closing through the window's close
            // box.
            if (DialogResult != DialogResult.OK)
            {
                foreach (var entry in _original)
                {
                    entry.Key.ToParentTransform = entry.Value;
                }
            }
            // The scene is left with AlignMode None whichever way the dialog closed, even after
            // OK.
            _scene.AlignMode = AlignmentMode.None;
            base.OnFormClosed(e);
        }
    }
}
