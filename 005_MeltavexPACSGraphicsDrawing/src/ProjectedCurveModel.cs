/*
 * Lets the user mark voxels of a 3D image by drawing in a 2D view. The 2D shape is swept through
 * the volume along the viewing direction, and the resulting voxels are written into a
 * BitStreamSystem shared by every instance. In curve mode the model adds itself to the scene,
 * collects drag points and, on drag end, projects the open line through every slice. In loop mode
 * it adds a CurveClippingLoop child whose closed spline is filled, swept as a prism and written
 * into the results. Both paths choose the volume axis closest to the projection direction, rotate
 * it to Z, work layer by layer, then transpose back.
 */
using Meltavex.PACS.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class ProjectedCurveModel : DrawingModel
    {
        protected SceneModel _scene;
        /// <summary>
        /// Static, so every instance writes into the same target, and each constructor call
        /// replaces it.
        /// </summary>
        protected static BitStreamSystem _results;
        private ProjectedCurveModel.Settings _settings;
        /// <summary>
        /// Built lazily by ResetSampler from the image models of the current series. _region is
        /// copied from it at the same time.
        /// </summary>
        private ImageSampler _sampler;
        private PixelRegion _region;
        private bool _loop;
        private bool _curve;
        /// <summary>
        /// Drag points in this model's own space. The list is non-null only while a drag is in
        /// progress.
        /// </summary>
        private List<Vector3> _drawing;
        /// <summary>
        /// Union of every curve projection made by this instance.
        /// </summary>
        private BitStreamSystem _excludedBits;
        private ProjectedCurveModel.CurveClippingLoop _clipper;
        private const bool debug = false;
        public event EventHandler CurveCompleted;

        public bool Curve
        {
            get => this._curve;
            set
            {
                if (this._curve == value)
                    return;
                this._curve = value;
            }
        }

        protected void OnCurveCompleted()
        {
            if (CurveCompleted == null)
                return;
            this.CurveCompleted((object)this, new EventArgs());
        }

        /// <summary>
        /// closeDrag picks loop mode, which delegates to a clipping-loop child. Otherwise curve
        /// mode puts this model in the scene with the Draw tool active.
        /// </summary>
        public ProjectedCurveModel(SceneModel scene, bool closeDrag, BitStreamSystem results)
        {
            ProjectedCurveModel._results = results;
            this._scene = scene;
            this._settings = new ProjectedCurveModel.Settings();
            if (closeDrag)
            {
                this._loop = true;
                this._curve = false;
                this.CreateClipper();
            }
            else
            {
                this._loop = false;
                this._curve = true;
                this._scene.Children.Add((IDrawingModel)this);
                this._settings.MouseTool = ProjectedCurveModel.Mode.Draw;
            }
        }

        public ProjectedCurveModel.Settings Setting => this._settings;

        /// <summary>
        /// Sweeps a path through every slice along pathNormal and returns the marked voxels in the
        /// input's axes. bounds gives the slice count along the chosen axis.
        /// </summary>
        public static BitStreamSystem ComputePathProjection(
          IEnumerable<Vector3> gridPath,
          Vector3 pathNormal,
          Region3i bounds)
        {
            // Picks the axis most parallel to the normal; strict comparisons make ties go to Z,
            // then X. Example: normal (0.2, 0.9, 0.3) gives |Z| 0.3, |X| 0.2 (not larger) and |Y|
            // 0.9, so Y wins, SwapYZ is used and depth is bounds.Height.
            float bestDot = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitZ));
            Vector3 axis = Vector3.UnitZ;
            Matrix toAxisTransform = Matrix.Identity;
            int depth = bounds.Depth;

            float dot = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitX));
            if (dot > bestDot)
            {
                bestDot = dot;
                axis = Vector3.UnitX;
                toAxisTransform = Matrix.SwapXZ;
                depth = bounds.Width;
            }
            dot = Math.Abs(Vector3.Dot(pathNormal, Vector3.UnitY));
            if (dot > bestDot)
            {
                bestDot = dot;
                axis = Vector3.UnitY;
                toAxisTransform = Matrix.SwapYZ;
                depth = bounds.Height;
            }

            Matrix.Invert(toAxisTransform);
            // The projection direction expressed in the swapped frame, where the chosen axis is Z.
            Vector3 pathProjection = Vector3.TransformNormalOrtho(pathNormal, toAxisTransform);
            BitStreamSystem bitStreamSystem = new BitStreamSystem();
            for (int index = 0; index < depth; ++index)
            {
                // Slice plane for this layer, perpendicular to Z in the swapped frame.
                Plane p = new Plane(Vector3.UnitZ, (float)(-index));

                foreach (Vector3s continuousPath in Vector3s.MakeContinuousPath(gridPath.Select(gp =>
                {
                    Vector3 point;
                    // Each path point travels along the projection direction to the slice plane,
                    // and the hit is rounded to a voxel. The rounded points go through
                    // MakeContinuousPath, and every returned voxel is set.
                    Line.Intersects(Line.NewLine(Vector3.TransformCoordinate(gp, toAxisTransform), pathProjection), p, out point);
                    return Vector3s.Round(point);
                })))
                    bitStreamSystem[(Vector3s)continuousPath] = true;
            }
            // Undoes the axis swap so the bits line up with the original volume axes.
            if (axis == Vector3.UnitX)
                bitStreamSystem.TransposeXZ();
            else if (axis == Vector3.UnitY)
                bitStreamSystem.TransposeYZ();
            return bitStreamSystem;
        }
        public override void AddToolStripItems(
          ToolStripItemCollection menu,
          IDrawingContainer container)
        {
            // The menu is only offered once the model is attached to a parent.
            if (Parent == null)
                return;
            ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Strings.MenuItemRemove + " " + Name);
            // Detaches and redraws first, then disposes, and only then tells listeners the curve
            // is finished.
            toolStripMenuItem.Click += (EventHandler)((a, b) =>
            {
                RemoveFromParent();
                ChangeSignal.Fire((IDrawingContainer)container, false);
                Dispose();
                OnCurveCompleted();
            });
            menu.Add((ToolStripItem)toolStripMenuItem);
            toolStripMenuItem = new ToolStripMenuItem(Strings.MenuItemChangeColor);
            toolStripMenuItem.Click += (EventHandler)((a, b) =>
            {
                ColorDialog colorDialog = new ColorDialog();
                colorDialog.AllowFullOpen = false;
                colorDialog.Color = System.Drawing.Color.FromArgb(this.Color.ToArgb());
                if (colorDialog.ShowDialog() == DialogResult.OK)
                    Color = PixelValue.FromByte(colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B, colorDialog.Color.A);
                // Redraws whether the dialog was accepted or cancelled.
                ChangeSignal.Fire((IDrawingContainer)container, false);
            });
            menu.Add((ToolStripItem)toolStripMenuItem);
        }
        public override AnnotationMouseMode MouseMode
        {
            // Getting this value also switches the cursor when the Draw tool is active.
            get
            {
                if (this._settings.MouseTool == ProjectedCurveModel.Mode.Draw)
                {
                    this.Cursor = RightDragCursor;
                    return AnnotationMouseMode.DragCreate;
                }
                return AnnotationMouseMode.None;
            }
        }
        /// <summary>
        /// Does nothing once a sampler exists, or when no Image3DModel matches the scene's current
        /// series, which leaves _sampler null.
        /// </summary>
        private void ResetSampler()
        {
            if (this._sampler != null)
                return;
            List<Image3DModel> list = TopModel.GetAllDecendantsOfType<Image3DModel>().Where(image3d => image3d != null && image3d.PresentationId == this._scene.CurrentSeriesID).ToList();
            if (list.Count == 0)
                return;
            this._sampler = new ImageSampler(list);
            this._region = this._sampler.PixelRegion;
        }
        /// <summary>
        /// Projects the current _drawing points through the volume along curveNormal, stores them
        /// in the shared results and the local exclusion set, then ends the tool.
        /// </summary>
        private void AddExclusionCurve(List<Vector3> curve, Vector3 curveNormal)
        {
            if (this._sampler == null)
                this.ResetSampler();
            int curveNumber = 1;
            for (int index = 0; index < this._scene.Highlights.Count; ++index)
            {
                for (int i = 0; i < this._scene.Highlights.Count; ++i)
                {
                    if (this._scene.Highlights.ElementAt<RegionHighlighting>(i).Name.Contains("Curve " + curveNumber))
                    {
                        ++curveNumber;
                        break;
                    }
                }
            }
            // Takes drawing points from this model's space through world space into the sampler's
            // pixel grid. The normal is mapped with the same transform.
            Matrix transform = this.ToWorldTransform * this._sampler.FromWorldTransform;
            BitStreamSystem newBits = ProjectedCurveModel.ComputePathProjection(_drawing.Select<Vector3, Vector3>(d => Vector3.TransformCoordinate(d, transform)), Vector3.TransformNormalOrtho(curveNormal, transform), this._sampler.PixelRegion.Bounds);
            // The region is sized Max+1 per axis so the largest set index fits. For example, Max.X
            // 99 gives a width of 100.
            ProjectedCurveModel._results.SetBits(newBits.ConvertToBitStream(new Region3i(newBits.Max.X + 1, newBits.Max.Y + 1, newBits.Max.Z + 1)));
            this._sampler.FinishHighlight();
            if (this._excludedBits == null)
                this._excludedBits = new BitStreamSystem();
            this._excludedBits.OrBits(newBits);
            // Turning the tool off and clearing Curve stops DoesIntersect from claiming further
            // mouse input.
            this._settings.MouseTool = ProjectedCurveModel.Mode.None;
            this._curve = false;
            this.OnCurveCompleted();
            // Handlers are dropped after the call, so each subscriber is notified only once.
            this.CurveCompleted = (EventHandler)null;
        }

        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (this._sampler == null)
                this.ResetSampler();
            // The list is seeded with WorldLast at drag start so the first segment is kept. Every
            // call then appends WorldCurrent.
            if (args.DragOp == DragOp.Start || this._drawing == null)
            {
                this._drawing = new List<Vector3>();
                this._drawing.Add(Vector3.TransformCoordinate(args.WorldLast, this.FromWorldTransform));
            }
            this._drawing.Add(Vector3.TransformCoordinate(args.WorldCurrent, this.FromWorldTransform));

            if (args.DragOp == DragOp.End)
            {
                // The camera's forward direction, in model space, is the projection direction, so
                // the curve is swept straight into the view.
                this.AddExclusionCurve(this._drawing, Vector3.TransformNormalOrtho(args.DrawingContainer.Camera.CameraForward, this.FromWorldTransform));
                this._drawing = (List<Vector3>)null;
            }
            // Marked rapid, so ChangeSignal later sends an idle, non-rapid redraw after the drag
            // settles.
            ChangeSignal.Fire((IDrawingContainer)args.DrawingContainer, true, DrawStage.Stage3_PostImage, DrawType.Tool, null);
        }
        /// <summary>
        /// VisibleViews acts as a bit mask against the container's fixed view.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container) => (container.FixedView & this.VisibleViews) != 0;
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container) => container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        public override bool ModelValid => true;
        public override string Name => "Projected Curve Model";
        public override void Draw(ImageDrawingArgs e)
        {
            // Only the in-progress stroke is drawn. After drag end the list is null and nothing is
            // rendered.
            if (this._drawing == null)
                return;
            e.Renderer.DrawSimple(DrawingType.LineStrip, (IEnumerable<Vector3>)this._drawing, PixelValue.Red, new Matrix?(this.ToWorldTransform));
        }
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            // While a tool is active the model reports a hit everywhere, so it receives all mouse
            // input.
            if (this._settings.MouseTool != ProjectedCurveModel.Mode.None)
            {
                if (this._settings.MouseTool == ProjectedCurveModel.Mode.Draw)
                    this.Cursor = RightDragCursor;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Any earlier loop is removed first. A loop is only created in loop mode.
        /// </summary>
        private void CreateClipper()
        {
            this.DeleteClipper();
            if (!this._loop)
                return;
            this._clipper = new ProjectedCurveModel.CurveClippingLoop();
            this._scene.Children.Add((IDrawingModel)this._clipper);
            // Inside mode makes the loop clip as soon as its drag ends, with no menu.
            this._clipper.Mode = ProjectedCurveModel.CurveClippingLoop.ClippingMode.Inside;
            // When clipping finishes, loop mode ends, completion is announced, and the clipper
            // reference is dropped because DoClip disposes the loop.
            this._clipper.ClippingDone += (EventHandler)((s, e) =>
            {
                this._loop = false;
                this.OnCurveCompleted();
                this._clipper = (ProjectedCurveModel.CurveClippingLoop)null;
            });
            // Removing the loop also removes this model from its parent.
            this._clipper.Removing += (EventHandler)((s, e) => this.RemoveFromParent());
        }

        public void DeleteClipper()
        {
            if (this._clipper == null)
                return;
            this._clipper.RemoveFromParent();
            this._clipper.Dispose();
            this._clipper = (ProjectedCurveModel.CurveClippingLoop)null;
        }



        public class Settings : SettingsBase
        {
            public bool UseDiscovery;
            public bool SculptIn3D;
            public float MinHounsfield = -850f;
            public float MaxHounsfield = -350f;
            public int MaxPixels = 1000000;
            [Visibility(false)]
            public float AndersonDarlingThreshold = 5f;
            [Visibility(false)]
            public float StudentsThreshold = 5f;
            public HighlightColor HighlightColor = HighlightColor.Cyan;
            /// <summary>
            /// Draw makes MouseMode report DragCreate and DoesIntersect claim the mouse.
            /// </summary>
            public ProjectedCurveModel.Mode MouseTool = ProjectedCurveModel.Mode.Draw;
        }
        public enum Mode
        {
            None,
            Draw,
        }
        /// <summary>
        /// A closed spline drawn on the view plane whose interior, swept through the volume,
        /// becomes a mask. It reports itself visible and hit everywhere and has no bounding box.
        /// </summary>
        public class CurveClippingLoop : Spline2DModel
        {
            public CurveClippingLoop.ClippingMode Mode { get; set; }
            public event EventHandler ClippingDone;

            public CurveClippingLoop()
            {
                this.Spline.Closed = true;
                this.Cursor = RightDragCursor;
            }

            public override string Name => Strings.ModelSplineClippingLoop;
            public override bool IsVisibleInContainer(IDrawingContainer container) => true;
            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) => true;
            public override BoundingBox? WorldBoundingBox => new BoundingBox?();

            public override void OnDragCreate(MouseDrawingArgs e)
            {
                // At drag start, the loop is placed on the container's planar reference plane, and
                // the screen points are re-projected with this model's own MouseToWorld so the
                // first points lie on that plane.
                if (e.DragOp == DragOp.Start)
                {
                    this.ToParentTransform = e.DrawingContainer.GetPlanarReferenceTransform();
                    MouseDrawingArgs mouseArgs = new MouseDrawingArgs(this.MouseToWorld(new Vector2(e.ScreenLast.X, (float)e.ScreenLast.Y), e.DrawingContainer), this.MouseToWorld(new Vector2(e.ScreenCurrent.X, (float)e.ScreenCurrent.Y), e.DrawingContainer), e.ScreenLast, e.ScreenCurrent, e.Button, e.DrawingContainer);
                    base.OnDragCreate(mouseArgs);
                }
                else
                    base.OnDragCreate(e);
                if (e.DragOp != DragOp.End)
                    return;
                // With no mode set, the user picks the action from the click menu (HasClickMenu is
                // true only then). Otherwise Outside clips outside and Inside clips inside.
                if (this.Mode == CurveClippingLoop.ClippingMode.None)
                    this.Cursor = RightClickCursor;
                else
                    this.DoClip(this.Mode == CurveClippingLoop.ClippingMode.Outside);
            }

            private MouseDrawingArgs ConvertArgs(MouseDrawingArgs args) => new MouseDrawingArgs(args.WorldLast, args.WorldCurrent, args.ScreenLast, args.ScreenCurrent, MouseButtons.Left, args.DrawingContainer);

            public override bool HasClickMenu => this.Mode == CurveClippingLoop.ClippingMode.None;

            public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Strings.MenuItemSculptingRemoveOutside);
                // "Remove outside" passes true, so ComputeClosedVolume inverts the prism within
                // the grid bounds.
                toolStripMenuItem.Click += (EventHandler)((a, b) => this.DoClip(true));
                menu.Add((ToolStripItem)toolStripMenuItem);
                toolStripMenuItem = new ToolStripMenuItem(Strings.MenuItemSculptingRemoveInside);
                toolStripMenuItem.Click += (EventHandler)((a, b) => this.DoClip(false));
                menu.Add((ToolStripItem)toolStripMenuItem);
                menu.Add((ToolStripItem)new ToolStripSeparator());
                toolStripMenuItem = new ToolStripMenuItem(Strings.MenuItemSculptingCancel);
                toolStripMenuItem.Click += (EventHandler)((a, b) =>
                {
                    this.RemoveFromParent();
                    // Cancel always removes the loop but only redraws when a container is known.
                    if (container == null)
                        return;
                    container.Scene.ChangeSignal.Fire(container, false);
                });
                menu.Add((ToolStripItem)toolStripMenuItem);
            }

            /// <summary>
            /// Writes the computed volume into the shared results, removes the loop, raises
            /// ClippingDone, redraws at the image stage, then disposes the loop.
            /// </summary>
            private void DoClip(bool clipOutside)
            {
                SceneModel topModel = this.TopModel as SceneModel;
                BitStreamSystem results = topModel.GetHighlight("3D Sculpting");
                // Works on a copy of the existing highlight so the scene's own bit set is not
                // modified.
                results = results != null ? results.Copy() : new BitStreamSystem();
                BitStreamSystem closedVolume = this.ComputeClosedVolume(clipOutside);
                if (closedVolume != null)
                {
                    results.OrBits(closedVolume);
                    ProjectedCurveModel._results.SetBits(closedVolume.ConvertToBitStream(new Region3i(closedVolume.Max.X + 1, closedVolume.Max.Y + 1, closedVolume.Max.Z + 1)));
                }
                this.RemoveFromParent();
                if (this.ClippingDone != null)
                    this.ClippingDone((object)this, new EventArgs());
                topModel.ChangeSignal.Fire((IDrawingContainer)null, false, DrawStage.Stage2_Image, DrawType.Image, (PixelInfo)null);
                this.Dispose();
            }

            /// <summary>
            /// Fills the closed spline on its own plane, then stacks that mask through every layer
            /// along the spline plane's normal, shifted per layer. It returns null with a message
            /// when the spline is invalid. LINQ First throws when no Image3DGrid matches the
            /// current series.
            /// </summary>
            public BitStreamSystem ComputeClosedVolume(bool clipOutside)
            {

                Image3DGrid image3DGrid;
                if (!this.SplineIsValid)
                {
                    MessageBox.Show("The specified selection is invalid. Please select again.", "Loop", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return (BitStreamSystem)null;
                }
                SceneModel scene = this.TopModel as SceneModel;
                image3DGrid = scene.GetAllDecendantsOfType<Image3DGrid>().Where(g => g.PixelRegion.PresentationID == scene.CurrentSeriesID).First<Image3DGrid>();

                using (GraphicsPath path = new GraphicsPath())
                {
                    // The control points' X and Y in the spline's plane form a closed cardinal
                    // curve with tension 0.5. The GDI region built from it answers the inside
                    // tests.
                    List<PointF> list = this.Spline.ControlPoints.ConvertAll<PointF>((Converter<Vector3, PointF>)(v => new PointF(v.X, v.Y)));
                    path.AddClosedCurve(list.ToArray(), 0.5f);
                    using (System.Drawing.Region region = new System.Drawing.Region(path))
                    {
                        // Same axis choice as ComputePathProjection, using the loop plane's normal
                        // in grid space; ties favour Z, then X.
                        Vector3 normal = Vector3.TransformNormal(this.WorldPlane.Normal, image3DGrid.FromWorldTransform);
                        float bestDot = Math.Abs(Vector3.Dot(normal, Vector3.UnitZ));
                        Vector3 axis = Vector3.UnitZ;
                        Matrix toAxis = Matrix.Identity;
                        int depth = ((Region3i)image3DGrid.PixelRegion).Depth;
                        float dot = Math.Abs(Vector3.Dot(normal, Vector3.UnitX));
                        if (dot > bestDot)
                        {
                            bestDot = dot;
                            axis = Vector3.UnitX;
                            toAxis = Matrix.SwapXZ;
                            depth = ((Region3i)image3DGrid.PixelRegion).Width;
                        }
                        dot = Math.Abs(Vector3.Dot(normal, Vector3.UnitY));
                        if (dot > bestDot)
                        {
                            bestDot = dot;
                            axis = Vector3.UnitY;
                            toAxis = Matrix.SwapYZ;
                            depth = ((Region3i)image3DGrid.PixelRegion).Height;
                        }
                        // Maps spline space through world and grid space into the swapped frame.
                        // The inverse brings sample points back onto the spline plane.
                        Matrix spline2axis = this.ToWorldTransform * image3DGrid.FromWorldTransform * toAxis;
                        Matrix axis2spline = Matrix.Invert(spline2axis);
                        Matrix.Invert(image3DGrid.FromWorldTransform * toAxis);
                        Vector3 splineprojection = Vector3.TransformNormalOrtho(this.Plane.Normal, spline2axis);
                        Vector3.TransformNormal(this.Plane.Normal, spline2axis);
                        // The control points are projected along the normal onto layer z = 0, and
                        // their bounds limit the 2D mask.
                        BoundingBox box = BoundingBox.FromPoints(this.Spline.ControlPoints.Select<Vector3, Vector3>((Func<Vector3, Vector3>)(v =>
                        {
                            Vector3 point;
                            Line.Intersects(Line.NewLine(Vector3.TransformCoordinate(v, spline2axis), splineprojection), new Plane(Vector3.UnitZ, 0f), out point);
                            return point;
                        })).ToArray<Vector3>());
                        // Grows the box by 5% about its centre because a closed cardinal curve can
                        // bulge past its control points.
                        BoundingBox scaled = BoundingBox.ScaleFromCenter(box, 1.05f);
                        // Floor on the minimum and ceiling on the size cover partial cells. For
                        // example, a minimum X of 10.3 gives 10, and a size of 20.2 gives 21
                        // columns.
                        int minX = (int)Math.Floor((double)scaled.Minimum.X);
                        int minY = (int)Math.Floor((double)scaled.Minimum.Y);
                        int width = (int)Math.Ceiling((double)scaled.Size.X);
                        int height = (int)Math.Ceiling((double)scaled.Size.Y);
                        BitStream bitStream = new BitStream(width, height, 1);
                        for (int index1 = 0; index1 < height; ++index1)
                        {
                            for (int index2 = 0; index2 < width; ++index2)
                            {
                                // Each cell is tested at its centre (hence the 0.5 offsets) after
                                // being mapped back to the spline plane.
                                Vector3 vector3 = Vector3.TransformCoordinate(new Vector3(0.5f + minX + index2, 0.5f + minY + index1, 0f), axis2spline);
                                if (region.IsVisible(vector3.X, vector3.Y))
                                    bitStream[(short)index2, (short)index1, (short)0] = true;
                            }
                        }
                        BitStreamSystem bitStreamSystem = new BitStreamSystem();
                        // One mask is reused for every layer, moved by OverridePosition and ORed
                        // in. The shift follows the oblique projection. For example, with
                        // projection (0.2, 0, 1) and minX 10, layer 5 gets offsetX Round(10 + 1.0)
                        // = 11.
                        for (int index = 0; index < depth; ++index)
                        {
                            int offsetX = (int)Math.Round((double)(minX + index * splineprojection.X / splineprojection.Z));
                            int offsetY = (int)Math.Round((double)(minY + index * splineprojection.Y / splineprojection.Z));
                            bitStream.OverridePosition(offsetX, offsetY, index);
                            bitStreamSystem.OrBits(bitStream);
                        }
                        if (axis == Vector3.UnitX)
                            bitStreamSystem.TransposeXZ();
                        else if (axis == Vector3.UnitY)
                            bitStreamSystem.TransposeYZ();
                        // For outside clipping the prism is inverted within the grid bounds, so
                        // the result is everything except the prism.
                        if (clipOutside)
                            bitStreamSystem.InvertBits(image3DGrid.PixelRegion.Bounds);
                        return bitStreamSystem;
                    }
                }
            }



            public enum ClippingMode
            {
                /// <summary>
                /// None waits for a menu choice, Inside marks the prism, and Outside marks the rest
                /// of the grid.
                /// </summary>
                None,
                Inside,
                Outside,
            }
        }
    }
}
