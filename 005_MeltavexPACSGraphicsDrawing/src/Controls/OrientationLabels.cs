/*
 * Places four yellow text labels at the top, bottom, left and right edges of a drawing container's
 * viewport and fills each with the anatomical direction its screen edge faces. SetupLabels creates
 * and positions the labels once and adds the enabled ones as child controls. UpdateLabelText then
 * rebuilds the map from screen edge to camera vector. For each enabled edge, it picks whichever of
 * six fixed patient axes has the largest dot product with that vector. PanoramaMode swaps the
 * camera's up vector for its forward vector on the top and bottom edges.
 */
namespace Meltavex.PACS.Graphics.Drawing.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class OrientationLabels : IDrawable
    {
        private IGraphicsProvider _graphicsProvider;
        private IDrawingContainer _container;

        private Label2D _top;
        private Label2D _bottom;
        private Label2D _left;
        private Label2D _right;

        private Dictionary<Position, Label2D> _positionLabelMap;
        /// <summary>
        /// Per-edge switch, read through the indexer. It is checked when labels are added to the
        /// container and again on each text update.
        /// </summary>
        private Dictionary<Position, bool> _enabled;
        private Dictionary<Position, Vector3> _positionCameraMap;

        /// <summary>
        /// Indexed in the same order as the dots array in GetClosestVectorLabel: superior,
        /// inferior, left, right, anterior, posterior.
        /// </summary>
        private string[] _textLabels;

        /// <summary>
        /// Read on every SetPositionCameraMappings call, so a change takes effect at the next
        /// UpdateLabelText.
        /// </summary>
        public bool PanoramaMode = false;

        public OrientationLabels(IGraphicsProvider graphicsProvider, IDrawingContainer container)
        {
            _container = container;
            _graphicsProvider = graphicsProvider;

            _textLabels = new string[] { 
                Strings.LabelOrientSuperior, 
                Strings.LabelOrientInferior, 
                Strings.LabelOrientLeft, 
                Strings.LabelOrientRight, 
                Strings.LabelOrientAnterior, 
                Strings.LabelOrientPosterior };

            _positionLabelMap = new Dictionary<Position, Label2D>();
            _enabled = new Dictionary<Position, bool>() { 
                { Position.Top, true }, 
                { Position.Bottom, true }, 
                { Position.Left, true }, 
                { Position.Right, true }
            };
        }

        /// <summary>
        /// Setting a position that has no entry in _enabled is ignored, and getting one returns
        /// false. All four enum values get entries in the constructor, so this only matters for
        /// out-of-range casts.
        /// </summary>
        public bool this[Position align]
        {
            set
            {
                if (_enabled.ContainsKey(align))
                {
                    _enabled[align] = value;
                }
            }

            get
            {
                bool val = false;
                _enabled.TryGetValue(align, out val);
                return val;
            }
        }

        public enum Position
        {
            Top = 0,
            Bottom = 1,
            Left = 2,
            Right = 3
        }

        /// <summary>
        /// Setup the annotation labels. Call this after initializing the object and adding it to the pipeline
        /// </summary>
        public void SetupLabels()
        {
            this.SetPositionCameraMappings(_container.Camera);

            _top = this.CreateNewLabel2D(_graphicsProvider);
            _top.Anchor = System.Windows.Forms.AnchorStyles.Top;
            // Centers the label horizontally: a viewport 512 wide and a label 24 wide give x =
            // (512 - 24) / 2 = 244. The label sizes come from the placeholder text set in
            // CreateNewLabel2D, not from the final orientation text.
            _top.Location = new Point((_container.Viewport.Width - _top.Width) / 2, 0);
            _top.TextAlign = ContentAlignment.TopCenter;

            _bottom = this.CreateNewLabel2D(_graphicsProvider);
            _bottom.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            _bottom.Location = new Point((_container.Viewport.Width - _bottom.Width) / 2, _container.Viewport.Height - _bottom.Height);
            _bottom.TextAlign = ContentAlignment.BottomCenter;

            _left = this.CreateNewLabel2D(_graphicsProvider);
            _left.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _left.Location = new Point(0, (_container.Viewport.Height - _left.Height) / 2);
            _left.TextAlign = ContentAlignment.MiddleLeft;

            _right = this.CreateNewLabel2D(_graphicsProvider);
            _right.Anchor = System.Windows.Forms.AnchorStyles.Right;
            _right.Location = new Point(_container.Viewport.Width - _right.Width, (_container.Viewport.Height - _right.Height) / 2);
            _right.TextAlign = ContentAlignment.MiddleCenter;

            // Dictionary.Add throws on an existing key, so SetupLabels can run only once per
            // instance.
            _positionLabelMap.Add(Position.Top, _top);
            _positionLabelMap.Add(Position.Bottom, _bottom);
            _positionLabelMap.Add(Position.Left, _left);
            _positionLabelMap.Add(Position.Right, _right);

            // Only labels enabled at this moment become child controls. Enabling an edge later
            // updates its text but does not add it to the container.
            foreach (Position p in _positionLabelMap.Keys)
            {
                if (this[p])
                {
                    (_container as DrawingContainerBase).Controls.Add(_positionLabelMap[p]);
                }
            }

            // Replaces the ".." placeholder on the enabled labels right away.
            this.UpdateLabelText(_container.Camera);
        }

        private Label2D CreateNewLabel2D(IGraphicsProvider graphicsProvider)
        {
            Label2D _label = new Label2D(graphicsProvider);
            _label.DrawType = Meltavex.PACS.Graphics.DrawType.Tool;
            _label.ForeColor = System.Drawing.Color.Yellow;
            _label.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 12);
            // The placeholder gives the label a nonzero preferred size, so SetupLabels can compute
            // its edge position before any real text exists.
            _label.Text = "..";
            _label.Size = new Size(_label.PreferredSize.Width, _label.PreferredHeight);
            _label.Region = new System.Drawing.Region(new System.Drawing.Rectangle(0, 0, 0, 0));

            return _label;
        }

        /// <summary>
        /// Updates the camera/position mappings with the container camera
        /// </summary>
        public void UpdateLabelText()
        {
            this.UpdateLabelText(_container.Camera);
        }

        /// <summary>
        /// Updates the camera/position mappings with the input camera
        /// </summary>
        /// <param name="containerCam"></param>
        private void UpdateLabelText(ICamera containerCam)
        {
            // When the 3D container reports an artificial pixel orientation, every label shows a
            // single space and the camera mapping is left untouched.
            if (_container is DrawingContainer3D && 
                (_container as DrawingContainer3D).PixelOrientation != null && 
                (_container as DrawingContainer3D).PixelOrientation.ArtificialOrientation) 
            {
                foreach (Label2D _label in _positionLabelMap.Values)
                {
                    _label.Text = " ";
                }

                return;
            }

            // * Orientation labels are placed in the direction of the corresponding camera space.													*
            this.SetPositionCameraMappings(containerCam);

            // Disabled edges keep whatever text they had before. A zero camera vector, or an
            // InvalidOperationException raised while choosing, leaves the label as a single space,
            // which the finally block still writes.
            foreach (Position _pos in _enabled.Keys)
            {
                if (this[_pos])
                {
                    string label = " ";

                    try
                    {
                        Vector3 positionalCam = this.GetPositionCamera(_pos);
                        if (positionalCam != Vector3.Zero)
                        {
                            label = this.GetClosestVectorLabel(positionalCam);
                        }
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    finally
                    {
                        _positionLabelMap[_pos].Text = label;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a vector corresponding to the camera key
        /// </summary>
        /// <param name="pos">key</param>
        /// <returns>the camera vector representing that position</returns>
        private Vector3 GetPositionCamera(Position pos)
        {
            // Returns Vector3.Zero for a position missing from the map. The caller treats zero as
            // no direction and shows a blank label.
            Vector3 val = Vector3.Zero;
            _positionCameraMap.TryGetValue(pos, out val);

            return val;
        }

        /// <summary>
        /// Sets the position/camera mappings for the camera provided.
        /// </summary>
        /// <param name="cam"></param>
        private void SetPositionCameraMappings(ICamera cam)
        {
            // A new dictionary is built on every call, so the mapping always reflects the camera
            // passed in. Left and right follow the camera's right vector in both branches; only
            // top and bottom depend on PanoramaMode.
            if (this.PanoramaMode)
            {
                _positionCameraMap = new Dictionary<Position, Vector3>() { 
                    { Position.Top, cam.CameraForward }, 
                    { Position.Bottom, -cam.CameraForward }, 
                    { Position.Left, -cam.CameraRight }, 
                    { Position.Right, cam.CameraRight }
                };
            }
            else
            {
                _positionCameraMap = new Dictionary<Position, Vector3>() { 
                    { Position.Top, cam.CameraUp }, 
                    { Position.Bottom, -cam.CameraUp }, 
                    { Position.Left, -cam.CameraRight }, 
                    { Position.Right, cam.CameraRight }
                };
            }
        }


        /// <summary>
        /// Returns the label corresponding to the direction the camera is pointing
        /// </summary>
        /// <param name="v">vector direction pointed toward by the camera</param>
        /// <returns>text label in the direction the viewer is facing.</returns>
        private String GetClosestVectorLabel(Vector3 v)
        {
            // Each dot product measures how closely v points along one patient axis, and the
            // largest wins. Example: v = (0.2, -0.9, 0.3) gives 0.9 for Anterior (-UnitY), higher
            // than 0.3 for Superior and 0.2 for Left, so the anterior label is returned.
            float[] dots = new float[6];
            dots[0] = Vector3.Dot(this.Superior, v);
            dots[1] = Vector3.Dot(this.Inferior, v);
            dots[2] = Vector3.Dot(this.Left, v);
            dots[3] = Vector3.Dot(this.Right, v);
            dots[4] = Vector3.Dot(this.Anterior, v);
            dots[5] = Vector3.Dot(this.Posterior, v);

            string textLabel = "";
            float maxDot = float.NegativeInfinity;

            for (int i = 0; i < dots.Length; i++)
            {
                // The strict comparison means a tie keeps the axis that comes earlier in the array
                // order.
                if (dots[i] > maxDot)
                {
                    maxDot = dots[i];
                    textLabel = _textLabels[i];
                }
            }

            return textLabel;
        }

        /// <summary>
        /// Fixed patient axes, independent of the camera: +Z is superior, -Y anterior and -X right,
        /// so +X is left and +Y posterior.
        /// </summary>
        private Vector3 Superior
        {
            get { return Vector3.UnitZ; }
        }

        private Vector3 Inferior
        {
            get { return -Superior; }
        }

        private Vector3 Anterior
        {
            get { return -Vector3.UnitY; }
        }

        private Vector3 Posterior
        {
            get { return -Anterior; }
        }

        private Vector3 Right
        {
            get { return -Vector3.UnitX; }
        }

        private Vector3 Left
        {
            get { return -Right; }
        }

        #region IDrawable Members

        /// <summary>
        /// Draws nothing itself; the visible text lives in the Label2D controls added to the
        /// container.
        /// </summary>
        public void OnDraw(Meltavex.PACS.Graphics.Drawing.ImageDrawingArgs e)
        {
        }

        public Meltavex.PACS.Graphics.DrawType DrawType
        {
            get { return Meltavex.PACS.Graphics.DrawType.Tool; }
        }

        #endregion

    }
}
