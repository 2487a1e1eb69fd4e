/*
 * Draws a marker for the cross-curve camera's position on a curved MPR view, and shows it only in
 * containers whose curve camera uses the same spline. UpdateIndicator places the marker, either by
 * a translation or by a transform into curved MPR space, and writes a distance label in
 * millimetres. Draw colours the child label by compare mode and loads the eye texture on its first
 * call. It then draws either the vessel perimeter cross-section at the chosen spline location or a
 * textured dot. The context menu offers a lock toggle in compare mode and a swap action that swaps
 * the cross-curve camera and signals the parent to redraw.
 */
using System;
using System.Drawing;
using Meltavex.PACS.Graphics;
using WFMouseButtons = System.Windows.Forms.MouseButtons;
using WFCursors = System.Windows.Forms.Cursors;
using WFCursor = System.Windows.Forms.Cursor;
using WFMouseEventArgs = System.Windows.Forms.MouseEventArgs;
using WFKeyEventArgs = System.Windows.Forms.KeyEventArgs;
using WFToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using WFToolStripItem = System.Windows.Forms.ToolStripItem;
using WFToolStripSeparator = System.Windows.Forms.ToolStripSeparator;
using WFToolStripItemCollection = System.Windows.Forms.ToolStripItemCollection;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Draws an indicator representing the position in the CameraCurveMPR2D 
    /// </summary>
    public class CrossCurveIndicator : DrawingModel
    {
        #region Members
        LabelModel _label;
        ICameraCurve _curvedCam;
        ITexture2D _positionImage;
        bool _fixed;
        bool _compare;
        bool _stenosis;
        /// <summary>
        /// Draw dereferences this without a null check, so CrossCurveCamera must be set before the
        /// first draw.
        /// </summary>
        CameraCrossCurve _xcam;

        /// <summary>
        /// Set only by the matrix overload of UpdateIndicator; Draw's perimeter branch uses it to
        /// map the cross-section into the curved MPR view.
        /// </summary>
        Matrix ToCurvedMPRTransform;

        #endregion

        #region Initialization
        public CrossCurveIndicator(ICameraCurve curvedCam)
        {
            _curvedCam = curvedCam;
            // IsVisibleInContainer narrows this further to containers on the same spline.
            VisibleViews = FixedView.CurvedMPR;
            InitIndicator();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Read through the curve camera on every access, so replacing CurvedCamera changes which
        /// containers show the indicator.
        /// </summary>
        ISplineModel SplineMod { get { return _curvedCam.SplineCurve; } }

        public override bool ModelValid
        {
            get { return true;}
        }
        public override string Name
        {
            get { return "Cross-curve Camera's Indicator"; }
        }

        public override bool ShouldContainerDrawChildren { get { return false; } }

        public bool Fixed
        { 
            get { return _fixed; }
            set{_fixed = value;}
        }

        public bool Compare
        {
            get { return _compare; }
            set { _compare = value; }
        }

        public bool StenosisIndicator
        {
            get { return _stenosis; }
            set { _stenosis = value; }
        }

        public CameraCrossCurve CrossCurveCamera
        {
            get { return _xcam; }
            set { _xcam = value; }
        }

        public CameraCurveMPR2D CurvedCamera
        {
            // Yields null when the stored camera is an ICameraCurve that is not a
            // CameraCurveMPR2D.
            get { return _curvedCam as CameraCurveMPR2D; }
            set { _curvedCam = value; }
        }

        #endregion


        #region Protected/Private Methods
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            var cam = (container.Camera as ICameraCurve);
            // The container's camera must be a curve camera whose spline model equals this one by
            // ==; a null spline on either side hides the indicator.
            return SplineMod != null && cam != null && SplineMod == cam.SplineCurve;
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            Ray mouseWorldRay = container.UnprojectRay(mousePoint.X, mousePoint.Y);
            // Moving the mouse ray into object space lets the hit sphere sit at the origin.
            Ray mouseObjectRay = Ray.TransformNormal(mouseWorldRay, FromWorldTransform);
            
            float pixelslop = 8;
            // The hit radius is 16 screen pixels (8 × 2) turned into object units: a pixel size of
            // 0.5 at uniform scale 1 gives a radius of 8.
            float radius = UniformScaleComponent * container.GetScreenPixelSize(WorldCenter) * pixelslop * 2;

            BoundingSphere boundingSphere = new BoundingSphere(Vector3.Zero, radius);

            float hitDistance;
            if (Ray.Intersects(mouseObjectRay, boundingSphere, out hitDistance))
            {
                Cursor = DefaultCursor;
                return true;
            }
            return false;
        }

        public override void AddToolStripItems(WFToolStripItemCollection menu, IDrawingContainer container)
        {
            // These left-button args sit at the origin and are built once per menu; the lock
            // handler captures them for DoMove.
            MouseDrawingArgs mouse = new MouseDrawingArgs(Vector3.Zero, Vector3.Zero, Point.Empty, Point.Empty, WFMouseButtons.Left, container);
            if (_compare)
            {
                var lockToolStripItem = new WFToolStripMenuItem(Strings.LockLocation);
                lockToolStripItem.Checked = Fixed;
                lockToolStripItem.Click += delegate(object sender, EventArgs e)
                {
                    // Locking calls DoMove with the captured args and shows the drag cursor;
                    // unlocking restores the default cursor.
                    Fixed = !Fixed;
                    if (Fixed)
                    {
                        DoMove(mouse);
                        Cursor = LeftDragCursor;
                    }
                    else
                    {
                        Cursor = DefaultCursor;
                    }
                };
                menu.Add(lockToolStripItem);
            }
            var swapToolStripItem = new WFToolStripMenuItem(Strings.Swap);
            swapToolStripItem.Click += delegate(object sender, EventArgs e)
            {
                if (_xcam != null)
                {
                    _xcam.Swap();
                    // Firing the parent's change signal makes views redraw with the swapped
                    // camera.
                    this.Parent.ChangeSignal.Fire();
                }
            };
            menu.Add(swapToolStripItem);
        }
        #endregion

        #region implements
        public override void Draw(ImageDrawingArgs e)
        {
            // In compare mode the text "Reference" replaces the distance set by UpdateIndicator;
            // otherwise that distance text is kept.
            if (_compare)
            {
                _label.Color = PixelValue.Red;
                _label.Text = "Reference";
            }
            else
            {
                _label.Color = PixelValue.Blue;
            }
            _label.Draw(e);
            // The texture is created once, on the first draw, and reused afterwards.
            if (_positionImage == null)
            {
                LoadTextures(e);
            }
            VesselMetric metric = new VesselMetric();
            // The perimeter is drawn only when the spline has vessel perimeter data and stenosis
            // mode is off; otherwise a dot is drawn.
            if (_xcam.SplineCurve.VesselPerimeter != null && !StenosisIndicator)
            {
                // Compare mode XOR the perimeter's swapped flag picks the location: compare with
                // no swap, or swap without compare, uses CompareLocation, and the other two cases
                // use SplineLocation.
                SplineLocation loc = ((_compare != _xcam.SplineCurve.VesselPerimeter.Swapped) ? _xcam.CompareLocation : _xcam.SplineLocation);
                metric = _xcam.SplineCurve.VesselPerimeter.FindMetricAtLocation(loc);

                // The scale shrinks the curve to a total length of 1.75, e.g. 1.75 / 350 = 0.005.
                // The transform inverts the spline frame at the location to bring the perimeter
                // into local space, scales it, maps it through the curved MPR transform and
                // flattens z.
                float newScale = 1.75f / (float)SplineMod.Spline.TotalLength;

                // set up transform
                Matrix transform =
                          Matrix.Invert(Matrix.FromPositionTangentUp(SplineMod.Spline.GetPosition(loc),
                                                               SplineMod.Spline.GetTangent(loc),
                                                               new Vector3(0, -1, 0)))
                        * Matrix.Scaling(newScale, newScale, newScale)        // set the new scale of the curved line
                        * ToCurvedMPRTransform        // mpr transform
                        * Matrix.Scaling(1, 1, 0);
                PixelValue color = _compare ? PixelValue.Red : PixelValue.Blue;
                
                e.Renderer.DrawSimple(DrawingType.LineStrip, metric.Perimeter, color, transform);
            }
            else
            {
                PixelValue color = _compare ? PixelValue.Red : PixelValue.Blue;
                // The dot is 1.5 times the texture width and sits at the object origin under
                // ToWorldTransform.
                e.Renderer.DrawDot(Vector3.Zero, _positionImage.PixelRegion.Width * 1.5f, color, _positionImage, ToWorldTransform);
            }
        }
        #endregion

        #region Private Methods

        private void LoadTextures(ImageDrawingArgs e)
        {
            PixelStream posImagePS = PixelStream.FromBitmap(Resources.Bitmaps.GetBitmap("eye1616.png"));
            // The bitmap is copied into an ARGB texture of the same size; TrackDisposable ties the
            // texture's lifetime to this model.
            var targetRegion = new PixelRegion(posImagePS.PixelRegion.Width, posImagePS.PixelRegion.Height, PixelType.ARGB);

            _positionImage = GraphicsProvider.CreateSingleTexture2D(targetRegion, 1);
            posImagePS.Fill(_positionImage.LockForWriting());
            _positionImage.UnlockAll();
            TrackDisposable(_positionImage);

        }

        private void InitIndicator()
        {
            _label = new LabelModel();
            _label.Color = PixelValue.Blue;
            _label.Pad = 32;
            _label.Font.Size = 12;
            // ShouldContainerDrawChildren is false, so the container skips this child and Draw
            // renders the label itself.
            Children.Add(_label);
            TrackDisposable(_label);

        }

        internal void UpdateIndicator(float x, float y, float dist)
        {

            // Moves the whole indicator within its parent; the distance has one decimal, e.g.
            // 12.345 becomes "12.3 mm".
            ToParentTransform = Matrix.Translation(x, y, 0);
            _label.Text = String.Format("{0:0.0} mm", dist);
        }
        #endregion

        internal void UpdateIndicator(Matrix toCurvedMPRTransform, float dist)
        {
            // This overload leaves ToParentTransform as it was.
            ToCurvedMPRTransform = toCurvedMPRTransform;
            _label.Text = String.Format("{0:0.0} mm", dist);
        }


        private void UpdateLabel(float hor, float vert, string text)
        {
            _label.Text = text;
            // Moves only the label relative to the indicator, leaving the indicator's own
            // placement alone.
            _label.ToParentTransform = Matrix.Translation(hor, vert, 0);
        }
    }
}
