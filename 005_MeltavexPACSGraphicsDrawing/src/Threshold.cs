/*
 * Lets the user pick an intensity range by dragging, and shows it through a scene-wide
 * IntensitySelection kept in the scene's named resources. The first drag seeds the range centre
 * from the image intensity under the pointer. Later mouse movement shifts the centre and, in
 * window mode, the width; every change reselects the range, reloads the selection texture and
 * fires a redraw. The context menu switches between above, below and window modes, and Finish or
 * Cancel clears the selection, raises the matching event, and removes and disposes the tool.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class Threshold : DrawingModel
    {
        public enum Mode
        {
            Above,
            Below,
            Window
        }

        /// <summary>
        /// Intensity change per pixel of mouse movement: horizontal movement sets the window width,
        /// vertical movement the centre.
        /// </summary>
        const float WindowStep = 0.000075f;
        const float LevelStep = 0.0001f;

        /// <summary>
        /// Set after the first drag start, so only the first drag of this tool samples a new
        /// centre.
        /// </summary>
        bool _started;

        public float Center { get; set; }
        public float Width { get; set; }

        Mode _mode = Mode.Window;
        public Mode ThresholdMode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public string PresentationId { get; set; }

        /// <summary>
        /// Notifies when the user finishes the threshold selection
        /// </summary>
        public event EventHandler Finished;

        /// <summary>
        /// Notifies when the user cancels threshold selection
        /// </summary>
        public event EventHandler Cancelled;

        protected void OnFinished()
        {
            if (Finished != null)
            {
                Finished(this, new EventArgs());
            }
        }

        protected void OnCancelled()
        {
            if (Cancelled != null)
            {
                Cancelled(this, new EventArgs());
            }
        }

        public Threshold()
            :
            base()
        {
            VisibleViews = FixedView.GroupAll;
            DrawStage = DrawStage.Stage2_Image;
            DrawType = DrawType.Tool;
            Cursor = RightDragCursor;
        }

        /// <summary>
        /// Looks up the shared selection under the key IntensitySelection, and creates it from the
        /// pixel info of the first Image3DGrid when it is absent or null, so everything using that
        /// scene shares one instance. First throws when the scene holds no Image3DGrid, even if the
        /// selection already exists.
        /// </summary>
        public IntensitySelection FindOrCreateIntensitySelection()
        {
            object tmp;
            var s = TopModel as SceneModel;
            var d = TopModel.GetAllDecendantsOfType<Image3DGrid>().First();
            var pixelInfo = d.PixelRegion.PixelInfo;

            if (!s.NamedResources.TryGetValue("IntensitySelection", out tmp) || tmp == null)
            {
                tmp = new IntensitySelection(GraphicsProvider, pixelInfo);
                s.NamedResources["IntensitySelection"] = tmp;
            }

            return tmp as IntensitySelection;
        }

        public override AnnotationMouseMode MouseMode
        {
            get
            {
                return AnnotationMouseMode.DragCreate;
            }
        }

        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
        {
            var item = new ToolStripMenuItem(Strings.Finish);
            // Finish and Cancel differ only in the event they raise. Both clear the selection,
            // reload its texture, fire a non-rapid pre-image redraw, then detach and dispose this
            // tool.
            item.Click += (s, e) =>
            {
                OnFinished();
                var se = FindOrCreateIntensitySelection();
                se.DeselectAll();
                se.LoadTexture();
                TopModel.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image);
                RemoveFromParent();
                Dispose();
            };
            menu.Add(item);
            item = new ToolStripMenuItem(Strings.Cancel);
            item.Click += (s, e) =>
            {
                OnCancelled();
                var se = FindOrCreateIntensitySelection();
                se.DeselectAll();
                se.LoadTexture();
                TopModel.ChangeSignal.Fire(null, false, DrawStage.Stage1_PreImage, DrawType.Image);
                RemoveFromParent();
                Dispose();
            };
            menu.Add(item);

            menu.Add(new ToolStripSeparator());

            // Each mode item is checked to match the current mode. Choosing one reapplies the
            // range at once with a non-rapid update and no container.
            item = new ToolStripMenuItem(Strings.Above);
            item.Checked = _mode == Mode.Above;
            item.Click += (s, e) =>
                {
                    _mode = Mode.Above;
                    UpdateIntensitySelection(null, false);
                };
            menu.Add(item);

            item = new ToolStripMenuItem(Strings.Below);
            item.Checked = _mode == Mode.Below;
            item.Click += (s, e) =>
            {
                _mode = Mode.Below;
                UpdateIntensitySelection(null, false);
            };
            menu.Add(item);
            item = new ToolStripMenuItem(Strings.Window);
            item.Checked = _mode == Mode.Window;
            item.Click += (s, e) =>
            {
                _mode = Mode.Window;
                UpdateIntensitySelection(null, false);
            };
            menu.Add(item);
        }

        protected void Start(MouseDrawingArgs args)
        {
            var container = args.DrawingContainer;
            var lastLocation = args.ScreenLast;
            var world = container.TransformContainerToWorld(lastLocation.X, lastLocation.Y, container.DefaultDrawingPlane);

            if (BoundingBox.Contains(container.Scene.WorldBoundingBox.Value, world) != ContainmentType.Disjoint)
            {
                return;
            }

            // Averages the red channel of the tricubic-sampled intensity over every Image3DModel
            // that contains the point, after converting the point into each model's own
            // coordinates. If no model contains it, Center and Width stay as they were and nothing
            // is updated.
            int num = 0;
            float f = 0;
            PixelValue color;
            var models = container.Scene.GetAllDecendantsOfType<Image3DModel>();

            foreach (var m in models)
            {
                if (m.Contains(world))
                {
                    m.LockForReading();
                    m.GetPixelIntensityTriCubic(Vector3.TransformCoordinate(world, m.FromWorldTransform), out color);
                    var pixelInfo = m.PixelRegion.PixelInfo;
                    f = f + color.R;
                    num++;
                    m.UnlockForReading();
                }
            }

            if (num > 0)
            {
                Center = f / (float)num;
                Width = 0.001f;
                UpdateIntensitySelection(container);
            }
        }

        /// <summary>
        /// Clears, then reselects one range: Above takes Center to 1, Below takes 0 to Center, and
        /// Window takes Center ± Width/2, so Center 0.4 with Width 0.1 selects 0.35 to 0.45. Drags
        /// pass rapid = true; the menu passes false.
        /// </summary>
        private void UpdateIntensitySelection(IDrawingContainer container, bool rapid = true)
        {
            var selection = FindOrCreateIntensitySelection();
            selection.DeselectAll();
            switch (_mode)
            {
                case Mode.Above:
                    selection.SelectRange(Center, 1);
                    break;
                case Mode.Below:
                    selection.SelectRange(0, Center);
                    break;
                case Mode.Window:
                    selection.SelectRange(Center - Width / 2, Center + Width / 2);
                    break;
                default:
                    break;
            }
            selection.LoadTexture();
            TopModel.ChangeSignal.Fire(container, rapid, DrawStage.Stage2_Image, DrawType.Image);
        }

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (!_started && args.DragOp == DragOp.Start)
            {
                Start(args);
                _started = true;
            }
            // Moving right widens the window in window mode, and moving up (negative dy) raises
            // the centre. For example, 100 px right and 50 px up add 0.0075 to Width and 0.005 to
            // Center.
            var dx = args.ScreenCurrent.X - args.ScreenLast.X;
            var dy = args.ScreenCurrent.Y - args.ScreenLast.Y;
            if (_mode == Mode.Window && dx != 0)
            {
                Width += dx * WindowStep;
            }

            if (dy != 0)
            {
                Center -= dy * LevelStep;
            }

            // Only Width is clamped, at zero; Center has no bound here.
            if (Width < 0)
            {
                Width = 0;
            }

            UpdateIntensitySelection(args.DrawingContainer);
        }

        public override bool ModelValid
        {
            get
            {
                return true;
            }
        }

        public override string Name
        {
            get
            {
                return "Threshold Tool";
            }
        }

        /// <summary>
        /// The tool is shown in and hit by every container but draws nothing itself; what the user
        /// sees comes from the selection texture.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            return true;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return Vector3.Zero;
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            return true;
        }

        public override void Draw(ImageDrawingArgs e)
        {
        }
    }
}
