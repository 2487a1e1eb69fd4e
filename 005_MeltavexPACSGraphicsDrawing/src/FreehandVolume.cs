/*
 * Builds a volume measurement from closed freehand curves that the user draws on parallel slices
 * of an image, keeping one permanent curve per plane as a child. In MPR views, the two permanent
 * curves on either side of the camera focus are morphed into a temporary curve, and a click can
 * turn that curve into a permanent one. The morph aligns the step vectors of two contours with an
 * edit-distance table and blends the aligned pairs. The same blending drives the 3D preview, the
 * voxel region and the volume. Toggling finished through the context menu locks or unlocks the
 * curves, clears cached geometry and adds or removes the volume label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Xml.Serialization;
using Region = System.Drawing.Region;

namespace Meltavex.PACS.Graphics.Drawing
{
    /// <summary>
    /// Children hold the drawn curves, temporary morphed curves, the volume label and any weighted
    /// FreehandModel curves added by Morph.
    /// </summary>
    public class FreehandVolume : DrawingModel
    {
        /// <summary>
        /// Ids of the child curves that count as drawn slices. Curves, the excluding sorts and
        /// every volume method filter by this list, so a child missing from it is treated as
        /// temporary.
        /// </summary>
        private List<Guid> _permanentCurves = new List<Guid>();
        /// <summary>
        /// Temporary morphed curves added by AddSplineFromPoints. Each is removed before the next
        /// is added, and a curve leaves this list when a click makes it permanent.
        /// </summary>
        private readonly List<Spline2DModel> _intermediateCurves = new List<Spline2DModel>();
        /// <summary>
        /// Viewing direction taken from the camera on the first drag. It stays null until then,
        /// which limits visibility to MPR views.
        /// </summary>
        private Vector3? _orientation;
        /// <summary>
        /// Curve receiving the current drag. It is set on drag start and cleared on drag end, or
        /// when the model is finished mid-drag.
        /// </summary>
        private Spline2DModel _currentModel;
        /// <summary>
        /// Volume label child, created by AddVolumeCalculation once the model is finished with at
        /// least two curves.
        /// </summary>
        private LabelModel _volLabel;
        /// <summary>
        /// Cached segment vertices for the 3D preview, in the first sorted curve's local frame. It
        /// is emptied whenever the finished state toggles, so it is rebuilt.
        /// </summary>
        private readonly List<Vector3> _interpolatedVertices3D = new List<Vector3>();

        public List<Guid> PermanentCurves 
        {
            get { return _permanentCurves; }
            set { _permanentCurves = value; }
        }

        public Vector3 Orientation
        {
            // Returns the zero vector until a drag has set the orientation.
            get { return _orientation.HasValue ? _orientation.Value : new Vector3(); }
            set { _orientation = value; }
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
            get { return Strings.ModelFreehandVolume; }
        }
        
        public IEnumerable<Spline2DModel> Curves
        {
            // Children are matched by Id against the permanent list and then cast, so every
            // permanent Id must belong to a Spline2DModel child.
            get { return Children.Where(c => _permanentCurves.Contains(c.Id)).Cast<Spline2DModel>(); }
        }

        public event EventHandler ModelCompleted;

        protected virtual void OnModelCompleted()
        {
            if (ModelCompleted != null)
            {
                ModelCompleted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Starts unfinished so that drags create curves.
        /// </summary>
        public FreehandVolume()
        {
            ModelFinished = false;
        }

        /// <summary>
        /// Copies the args with the button forced to left, keeping the positions and the container.
        /// </summary>
        private MouseDrawingArgs ConvertArgs(MouseDrawingArgs args)
        {
            return new MouseDrawingArgs(args.WorldLast, args.WorldCurrent, args.ScreenLast, args.ScreenCurrent, System.Windows.Forms.MouseButtons.Left, args.DrawingContainer);
        }

        /// <summary>
        /// Routes a drag to the curve being drawn and does nothing once finished. A start creates a
        /// new closed curve on the container's current plane. A move or an end forwards the args to
        /// that curve, and the end releases it so the next drag starts a fresh curve.
        /// </summary>
        public override void OnDragCreate(MouseDrawingArgs args)
        {
            if (!ModelFinished)
            {
                if (args.DragOp == DragOp.Start)
                {
                    if (_currentModel != null)
                    {
                        _currentModel = null;
                    }

                    // The first stroke fixes the orientation. Later, the model is shown only in
                    // views looking roughly the same way (see IsVisibleInContainer).
                    if (!_orientation.HasValue)
                    {
                        _orientation = args.DrawingContainer.Camera.CameraForward;
                    }

                    if (_currentModel == null)
                    {
                        _currentModel = new Spline2DModel();
                        _currentModel.Spline.Closed = true;
						_currentModel.ToParentTransform = args.DrawingContainer.GetPlanarReferenceTransform();

						// The child's context menu is replaced by this volume's menu, and removing
						// the child drops its Id from the permanent list.
						_currentModel.MenuOpening += FreehandVolume_MenuOpening;
                        _currentModel.Removing += RemovePermanentSplineFromParent_Handler;

                        // Only one curve per plane is kept. Permanent curves on the same world
                        // plane as the new one are dropped from the list, removed from their
                        // parent and disposed before the new curve is added.
                        var existingSplines = Curves.Where(c => c.WorldPlane == _currentModel.WorldPlane).ToArray();
                        foreach (var spline in existingSplines) // get rid of existing curves on this plane in preparation for new one
                        {
                            _permanentCurves.Remove(spline.Id);
							spline.RemoveFromParent();
                            spline.Dispose();
                        }
                        Children.Add(_currentModel);
                        _permanentCurves.Add(_currentModel.Id);
                    }
                    _currentModel.OnDragCreate(args);
                }
                else if (args.DragOp == DragOp.None)
                {
                    _currentModel.OnDragCreate(args);
                }
                else if (args.DragOp == DragOp.End)
                {
                    _currentModel.OnDragCreate(args);
                    _currentModel = null;
                }
            }
        }

        /// <summary>
        /// Clears the child's own menu items and fills in this volume's items instead. The
        /// container passed on to AddToolStripItems is null.
        /// </summary>
        void FreehandVolume_MenuOpening(object sender, MenuArgs e)
        {
            e.ToolStripItems.Clear();
            AddToolStripItems(e.ToolStripItems, null);
        }

        /// <summary>
        /// Keeps the permanent list in step when a curve removes itself. Senders that are not
        /// Spline2DModel are ignored.
        /// </summary>
        void RemovePermanentSplineFromParent_Handler(object sender, EventArgs e)
        {
            var freehand = sender as Spline2DModel;
            if (freehand != null)
            {
                _permanentCurves.Remove(freehand.Id);
            }
        }

        /// <summary>
        /// Selectable only while unfinished, visible in this container and not in a 3D group view.
        /// The right-drag cursor is assigned only when it differs.
        /// </summary>
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
        {
            bool shouldSelect = !ModelFinished && IsVisibleInContainer(container) && (container.FixedView & FixedView.GroupThreeD) == 0;
            if (shouldSelect && Cursor != RightDragCursor)
            {
                Cursor = RightDragCursor;
            }
            return shouldSelect;
        }

        /// <summary>
        /// Before any drag, the model shows only in MPR views. After that, beta licences also show
        /// it in volume views. Otherwise the camera must face within about 8 degrees of the stored
        /// orientation (dot above 0.99 for unit vectors). Once finished, the drawing plane must
        /// also lie between the end curves.
        /// </summary>
        public override bool IsVisibleInContainer(IDrawingContainer container)
        {
            if (!_orientation.HasValue)
            {
                if ((container.FixedView & FixedView.GroupMprAny) != 0)
                {
                    return true;
                }
                return false;
            }
            if (Licensing.IsBeta && ((container.FixedView & FixedView.GroupVolume) != 0))
            {
                return true;
            }
            return Vector3.Dot(container.Camera.CameraForward, _orientation.Value) > 0.99f && (!ModelFinished || !IsPlaneOutside(container));
        }

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            // Maps a container point onto the container's default drawing plane, whatever plane
            // the curves lie on.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        /// <summary>
        /// Volume views draw the permanent curves in the model colour, add the interpolated surface
        /// once finished, and place the label at the first curve. Other views draw the morphed
        /// slice, and they show the label beside the nearest permanent curve only when the plane
        /// lies inside the stack.
        /// </summary>
        public override void Draw(ImageDrawingArgs e)
        {
            if ((e.Container.FixedView & FixedView.GroupVolume) != 0)
            {
                foreach (var curve in Curves)
                {
                    curve.Color = Color;
                    curve.Draw(e);
                }
                if (ModelFinished)
                {
                    Draw3DInterpolation(e);
                }
                DrawLabel(e, Curves.First());
            }
            else
            {
                DrawInMPR(e);
                var outsidePlane = IsPlaneOutside(e.Container);
                var nearestModel = FindNearestModel(e.Container, true);
                if (!outsidePlane)
                {
                    DrawLabel(e, nearestModel);
                }
            }
        }

        /// <summary>
        /// Draws the label only when finished with at least two curves, creating it if needed. Each
        /// draw moves it to the bottom-most vertex of the given curve, mapped to world space. An
        /// empty label text skips drawing.
        /// </summary>
        private void DrawLabel(ImageDrawingArgs e, Spline2DModel nearestModel)
        {
            if (ModelFinished && Curves.Count() > 1)
            {
                if (_volLabel == null)
                {
                    AddVolumeCalculation();
                }
                if (_volLabel != null && !string.IsNullOrEmpty(_volLabel.Text))
                {
                    if (_volLabel.Color != Color)
                    {
                        _volLabel.Color = Color;
                    }
                    if (nearestModel != null)
                    {
                        var bottomVert = nearestModel.GetBottomMost();
                        var newTransform = Vector3.TransformCoordinate(new Vector3(bottomVert.X, bottomVert.Y, 0f),
                                                                       nearestModel.ToWorldTransform);
                        _volLabel.ToParentTransform = Matrix.Translation(newTransform);
                    }
                    _volLabel.Draw(e);
                }
            }
        }
        
        /// <summary>
        /// Builds the segment vertices once and reuses them until FinishVolumeSelection_Click
        /// clears the cache. The vertices are relative to the first sorted curve, so that curve's
        /// ToWorldTransform places them.
        /// </summary>
        private void Draw3DInterpolation(ImageDrawingArgs e)
        {
            var sortedFreehands = GetSortedFreehands(true);
            if (sortedFreehands.Length <= 1)
            {   return; // can't interpolate with fewer than two curves
            }
            if (_interpolatedVertices3D.Count == 0)
            {
                // Contour spacing is an eighth of the smallest gap between neighbouring curves,
                // but at least 2. Gaps of 10 and 24 give 10 / 8 = 1.25, which is raised to 2; a
                // single gap of 40 gives 5.
                float minDist = float.MaxValue;
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var spline = sortedFreehands[i];
                    var dist = Math.Abs(spline.WorldPlane.GetDistanceToPlane(sortedFreehands[i+1].WorldPlane.PointClosestToOrigin));
                    if (minDist > dist)
                    {
                        minDist = dist;
                    }
                }
                minDist = Math.Max(minDist / 8.0f, 2);
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var src = sortedFreehands[i];
                    var dest = sortedFreehands[i + 1];
                    // Offset of each pair's source curve from the first curve, so the contours of
                    // every pair share the first curve's frame.
                    var offset = src.WorldCenter - sortedFreehands[0].WorldCenter;
                    _interpolatedVertices3D.AddRange(Get3DInterpolationVertices(src, dest, offset, minDist));
                }

                if (_interpolatedVertices3D.Count < 1) 
                {
                    return;
                }
            }
            e.Renderer.DrawSimple(DrawingType.TriangleList, _interpolatedVertices3D, Color, sortedFreehands[0].ToWorldTransform);
        }

        /// <summary>
        /// Finds the nearest permanent curve on each side of the camera focus and blends them into
        /// a slice at the focus. It then colours and draws the nearest curve among all spline
        /// children, temporary ones included.
        /// </summary>
        private void DrawInMPR(ImageDrawingArgs e)
        {
            var container = e.Container;
            var sortedFreehands = GetSortedFreehands(true);
            // plane1 is the first sorted curve at a positive signed distance from the focus, and
            // plane2 is the last at zero or below. With no curve on one side, nothing is morphed.
            var plane1 = sortedFreehands.FirstOrDefault(s => Plane.GetDistanceToPlane(s.WorldPlane, container.Camera.CameraFocus) > 0);
            var plane2 = sortedFreehands.LastOrDefault(s => Plane.GetDistanceToPlane(s.WorldPlane, container.Camera.CameraFocus) <= 0);
            if (plane1 != null && plane2 != null)
            {
                List<Vector2> src, dst;
                GetMorphOperations(plane1, plane2, out src, out dst);

                // Each side is weighted by the opposite distance, so the nearer curve dominates. A
                // focus 1 away from plane1 and 3 away from plane2 gives f1 = 3/4 = 0.75 and f2 =
                // 1/4 = 0.25.
                var dist1 = Math.Abs(Plane.GetDistanceToPlane(plane1.WorldPlane, container.Camera.CameraFocus));
                var dist2 = Math.Abs(Plane.GetDistanceToPlane(plane2.WorldPlane, container.Camera.CameraFocus));
                var f1 = dist2/(dist1 + dist2);
                var f2 = dist1/(dist1 + dist2);
                var morph = new List<Vector2>();
                var prev = Vector2.Zero;
                // The aligned operations are steps, so a running sum turns the blended steps into
                // positions. Because f1 + f2 = 1, a pair of equal steps passes through unchanged.
                // The first point is then appended again to close the loop.
                for (int i = 0; i < src.Count; ++i)
                {
                    var tween = prev + f1*src[i] + f2*dst[i];
                    morph.Add(tween);
                    prev = tween;
                }
                morph.Add(morph[0]);
                AddSplineFromPoints(container, morph);
            }

            bool outsidePlane = IsPlaneOutside(container);
            var nearestModel = FindNearestModel(container, false);
            if (nearestModel != null)
            {
                // The nearest curve is yellow while the volume is unfinished and either the plane
                // lies outside the stack or the curve is temporary. Otherwise it takes the model
                // colour.
                nearestModel.Color = ((!ModelFinished && (outsidePlane || !_permanentCurves.Contains(nearestModel.Id)) ? PixelValue.Yellow : Color));
                nearestModel.Draw(e);
            }
        }

        /// <summary>
        /// Produces closed contours between two curves at multiples of spacing/dist below 1,
        /// measured across the gap between their planes. Spacing 2 over a gap of 10 gives fractions
        /// of about 0.2, 0.4, 0.6 and 0.8. A spacing at or beyond the gap yields no vertices.
        /// </summary>
        private List<Vector3> Get3DInterpolationVertices(Spline2DModel src, Spline2DModel dest, Vector3 prevOffset, float spacing)
        {
            var vertices = new List<Vector3>();
            
            List<Vector2> srcMorphVect, dstMorphVect;
            GetMorphOperations(src, dest, out srcMorphVect, out dstMorphVect);
            var dist = Math.Abs(src.WorldPlane.GetDistanceToPlane(dest.WorldPlane.PointClosestToOrigin));
            var spacingFactor = spacing/dist;
            var currFactor = spacingFactor;
            while (spacingFactor < 1.0f)
            {
                var unitFactors = new List<Vector2>();
                var curr = Vector2.Zero;
                for (int i = 0; i < srcMorphVect.Count; ++i)
                {
                    // Each vertex is the running sum of the blended steps. Every vertex after the
                    // first is added twice, so the list reads as segment pairs (c0,c1), (c1,c2),
                    // and so on, and the final copy of c0 closes the last pair.
                    var newCurr = curr + (1 - spacingFactor)*srcMorphVect[i] + spacingFactor*dstMorphVect[i];
                    unitFactors.Add(newCurr);
                    if (unitFactors.Count > 1)
                    {
                        unitFactors.Add(unitFactors[unitFactors.Count - 1]);
                    }
                    curr = newCurr;
                }
                unitFactors.Add(unitFactors[0]);

                // Shifts the contour by the offset passed in plus the current fraction of the
                // source-to-destination centre displacement. The offset goes through
                // TransformNormalLengthWithInverse with the source curve's transforms.
                var trans = Matrix.Translation(
                    Vector3.TransformNormalLengthWithInverse(
                    prevOffset + (dest.WorldCenter - src.WorldCenter)*spacingFactor, src.FromWorldTransform, src.ToWorldTransform));

                vertices.AddRange(unitFactors.ConvertAll(v2d => Vector3.TransformCoordinate(new Vector3(v2d.X, v2d.Y, 0), trans)));

                spacingFactor += currFactor;
            }

            return vertices;
        }

        /// <summary>
        /// Returns all spline children, temporary ones included, ordered by the signed distance
        /// from each child's plane to the first child's plane point closest to origin. For parallel
        /// planes this lines the curves up along their normal. With no spline children the array is
        /// empty.
        /// </summary>
        private Spline2DModel[] GetSortedFreehands()
        {
            var freehands = Children.Where(model => model is Spline2DModel).Cast<Spline2DModel>();
            if (freehands.Count() < 1)
            {
                return freehands.ToArray();
            }
            var firstWorldPlane = freehands.First().WorldPlane;
            return freehands.OrderBy(freehand => Plane.GetDistanceToPlane(freehand.WorldPlane, firstWorldPlane.PointClosestToOrigin)).ToArray();
        }

        /// <summary>
        /// When excluding, keeps only finished curves whose Id is in the permanent list, in the
        /// same order.
        /// </summary>
        private Spline2DModel[] GetSortedFreehands(bool exludeMorphedCurves)
        {
            var freehands = GetSortedFreehands();
            if (exludeMorphedCurves)
            {
                return freehands.Where(model => model.ModelFinished && _permanentCurves.Contains(model.Id)).ToArray();
            }
            return freehands;
        }

        /// <summary>
        /// Orders curves by absolute distance from each curve's plane to the camera focus, nearest
        /// first. Excluding uses Curves; otherwise every spline child is included.
        /// </summary>
        private Spline2DModel[] GetSortedFreehandsAbs(IDrawingContainer container, bool exludeMorphedCurves)
        {
            var freehands = exludeMorphedCurves ? Curves : Children.Where(spline => spline is Spline2DModel).Cast<Spline2DModel>();
            return freehands.OrderBy(freehand => Math.Abs(Plane.GetDistanceToPlane(freehand.WorldPlane, container.Camera.CameraFocus))).ToArray();
        }

        /// <summary>
        /// Returns the curve nearest the camera focus, or null when there are no children.
        /// </summary>
        private Spline2DModel FindNearestModel(IDrawingContainer container, bool exludeMorphedCurves)
        {
            if (Children != null && Children.Count > 0)
            {
                var freehands = GetSortedFreehandsAbs(container, exludeMorphedCurves);
                return freehands.First();
            }
            return null;
        }

        /// <summary>
        /// True when the drawing plane lies before the first or beyond the last sorted curve,
        /// judged by signed distance from each end curve's plane. False when there are no children.
        /// </summary>
        private bool IsPlaneOutside(IDrawingContainer container)
        {
            if (Children != null && Children.Count > 0)
            {
                var freehands = GetSortedFreehands();
                if (Plane.GetDistanceToPlane(freehands.First().WorldPlane, container.DefaultDrawingPlane.PointClosestToOrigin) > 0)
                {
                    return true;
                }
                if (Plane.GetDistanceToPlane(freehands.Last().WorldPlane, container.DefaultDrawingPlane.PointClosestToOrigin) < 0)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool Moveable { get { return false; } }

        /// <summary>
        /// Draw renders the curves and the label itself, so the container does not draw the
        /// children.
        /// </summary>
        public override bool ShouldContainerDrawChildren
        {
            get { return false; }
        }
        /// <summary>
        /// Adds a checkable toggle for the finished state, enabled only when there are children.
        /// Its click toggles the state, fires the change signal with the menu's container and then
        /// raises ModelCompleted.
        /// </summary>
        public override void AddToolStripItems(System.Windows.Forms.ToolStripItemCollection menu, IDrawingContainer container)
        {
            base.AddToolStripItems(menu, container);
            var toggleFinished = new System.Windows.Forms.ToolStripMenuItem(Strings.ModelFreehandVolumeFinished)
            {
                Enabled = Children != null && Children.Count > 0,
                Checked = ModelFinished
            };
            toggleFinished.Click += (a, b) =>
            {
                FinishVolumeSelection_Click();
                ChangeSignal.Fire(container, true);
                OnModelCompleted();
            };
            menu.Add(toggleFinished);
        }

        /// <summary>
        /// Toggling either way clears the cached 3D vertices and the temporary-curve list, so both
        /// are rebuilt for the new state. Unfinishing removes the label child, and finishing
        /// computes and adds a new label. Every spline descendant is read-only while finished.
        /// </summary>
        private void FinishVolumeSelection_Click()
        {
            ModelFinished = !ModelFinished;            
            _interpolatedVertices3D.Clear();
            _intermediateCurves.Clear();
            if (!ModelFinished)
            {
                if (_volLabel != null)
                {
                    Children.Remove(_volLabel);
                }
            }
            else
            {
                AddVolumeCalculation();
            }

            foreach (var spline in GetAllDecendantsOfType<SplineModel>())
            {
                spline.ReadOnly = ModelFinished;
            }
        }

        [XmlAttribute("Finished")]
        public override bool ModelFinished
        {
            get { return base.ModelFinished; }
            // Finishing while a curve is still being drawn removes that unfinished curve from the
            // children.
            set
            {
                base.ModelFinished = value;
                if (value && _currentModel != null && !_currentModel.ModelFinished)
                {
                    Children.Remove(_currentModel);
                    _currentModel = null;
                }
            }
        }

        /// <summary>
        /// Computes the volume by interpolation and adds an unsaved label with two decimals in cc.
        /// The label sits below the curves: at the smallest bottom-vertex Y among the permanent
        /// curves, at the mean of their bottom-vertex X values. That point is mapped to world
        /// through the curve that owns the lowest vertex.
        /// </summary>
        private void AddVolumeCalculation()
        {
            var volume = CalculateVolume_Interpolation();
            _volLabel = new LabelModel();
            _volLabel.Text = String.Format("{0} = {1} {2}", "Volume", volume.ToString("0.00"), "cc");
            _volLabel.ShouldSave = false;

            var minY = float.MaxValue;
            var avgX = 0f;
            Spline2DModel nearestModel = null;
            var sortedCurves = GetSortedFreehands(true);
            for (int i = 0; i < sortedCurves.Length; ++i)
            {
                var bottomVert = sortedCurves[i].GetBottomMost();
                if (minY > bottomVert.Y)
                {
                    minY = bottomVert.Y;
                    nearestModel = sortedCurves[i];
                }
                avgX += bottomVert.X;
            }

            if (nearestModel != null)
            {
                var newTransform = Vector3.TransformCoordinate(new Vector3(avgX / sortedCurves.Length, minY, 0f), nearestModel.ToWorldTransform);
                _volLabel.ToParentTransform = Matrix.Translation(newTransform);
            }

            Children.Add(_volLabel);
        }

        /// <summary>
        /// Slab sum of each curve's area times the gap to the next curve in sorted order. Areas 100
        /// and 400 with a gap of 10 give 100 * 10 = 1000, and 1000 / 1000 = 1.
        /// </summary>
        private float CalculateVolume()
        {
            var volume = 0f;
            if (Children != null && Children.Count > 1)
            {
                var sortedFreehands = GetSortedFreehands(true);
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var first = sortedFreehands[i];
                    var second = sortedFreehands[i + 1];
                    var thickness = Math.Abs(Plane.GetDistanceToPlane(first.WorldPlane, second.WorldPlane.PointClosestToOrigin));
                    volume += (first.Area * thickness);
                }
            }
            // Division by 1000 turns cubic millimetres into cc, matching the label's unit, when
            // world units are millimetres.
            return volume / 1000.0f;
        }

        /// <summary>
        /// Trapezoid rule: each slab is the mean of its two areas times the gap. Areas 100 and 400
        /// with a gap of 10 give 2500, or 2.5 after division by 1000.
        /// </summary>
        private float CalculateVolume_Trapezoid()
        {
            var volume = 0f;
            if (Children != null && Children.Count > 1)
            {
                var sortedFreehands = GetSortedFreehands(true);
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var first = sortedFreehands[i];
                    var second = sortedFreehands[i + 1];
                    var thickness = Math.Abs(Plane.GetDistanceToPlane(first.WorldPlane, second.WorldPlane.PointClosestToOrigin));
                    volume += (first.Area + second.Area)*0.5f * thickness;
                }
            }
            return volume / 1000.0f;
        }

        /// <summary>
        /// Frustum rule per slab, (A1 + A2 + sqrt(A1*A2)) * h / 3. Areas 100 and 400 with a gap of
        /// 10 give (100 + 400 + 200) * 10 / 3 ≈ 2333, or about 2.33 after division by 1000.
        /// </summary>
        private double CalculateVolume_Frustum()
        {
            double volume = 0f;
            if (Children != null && Children.Count > 1)
            {
                var sortedFreehands = GetSortedFreehands(true);
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var first = sortedFreehands[i];
                    var second = sortedFreehands[i + 1];
                    var thickness = Math.Abs(Plane.GetDistanceToPlane(first.WorldPlane, second.WorldPlane.PointClosestToOrigin));
                    volume += ((first.Area + second.Area + Math.Sqrt(first.Area * second.Area)) * thickness) / 3;
                }
            }
            return volume / 1000.0f;
        }

        /// <summary>
        /// Voxelises the volume in the grid of the first Image3DGrid under the top model. It marks
        /// a shell from the permanent curves and the interpolated contours, plus the planes of the
        /// two end curves; with shellonly it returns that shell. Otherwise it fills the inside as
        /// described below. With fewer than two children, nothing is marked.
        /// </summary>
        public BitStreamSystem GetEnclosedRegion(bool shellonly=false)
        {
            var region = new BitStreamSystem();
            var firstImg = TopModel.GetFirstDecendantOfType<Image3DGrid>();
            if (Children != null && Children.Count > 1)
            {
                var sortedFreehands = GetSortedFreehands(true);
                var spacingFactor = 0.1f;

                // Save current curves intersecting each cross section
                foreach (var splineModel in Curves)
                {
                    // Maps curve-local points to world and then into the image's voxel frame,
                    // shifting by half a voxel before rounding.
                    var xf = splineModel.ToWorldTransform*firstImg.FromWorldTransform*Matrix.Translation(-0.5f, -0.5f, -0.5f);

                    var curveVertices = splineModel.GetDrawnVerticesForSpline(0.05f);

                    // Consecutive samples that round to the same voxel are skipped. A jump to a
                    // voxel outside the 26 neighbours is bridged with a continuous line so the
                    // marked curve stays connected. MinValue means no voxel has been seen yet.
                    Vector3s curr = Vector3s.MinValue;
                    foreach (var vert in curveVertices)
                    {
                        var ipoint = Vector3s.Round(Vector3.TransformCoordinate(vert, xf));

                        if (ipoint != curr)
                        {
                            if (curr == Vector3s.MinValue || ipoint.IsNeighbor26(curr))
                            {
                                region[ipoint] = true;
                            }
                            else
                            {
                                var line = Util.MakeContinuousLine(curr, ipoint);
                                foreach (var p in line) region[p] = true;
                            }
                            curr = ipoint;
                        }
                    }
                }
				


                for (int q = 0; q < sortedFreehands.Length - 1; ++q)
                {
                    var src = sortedFreehands[q];
                    var dest = sortedFreehands[q + 1];
                    var offset = src.WorldCenter - sortedFreehands[0].WorldCenter;

                    // The 0.1 spacing is in world units, so contours lie 0.1 apart along each gap.
                    // ips holds segment pairs, and each pair is marked as a voxel line.
                    var ips = Get3DInterpolationVertices(src, dest, offset, spacingFactor);

                    // All contours are relative to the first sorted curve, so that curve's
                    // transform is used for every pair.
                    var xform = sortedFreehands[0].ToWorldTransform*firstImg.FromWorldTransform*Matrix.Translation(-0.5f, -0.5f, -0.5f);
                    for (int i = 0; i < ips.Count - 1; i += 2)
                    {
                        var p1 = Vector3s.Round(Vector3.TransformCoordinate(ips[i], xform));
                        var p2 = Vector3s.Round(Vector3.TransformCoordinate(ips[i + 1], xform));
                        var line = Util.MakeContinuousLine(p1, p2);
                        foreach (var p in line) region[p] = true;
                    }
                }

                // The planes of the two end curves are marked as well, closing the shell at both
                // ends.
                Fill2DLoop(sortedFreehands.First(), region);
                Fill2DLoop(sortedFreehands.Last(), region);
            }

            if (shellonly)
            {
                return region;
            }

            var bs = region.ConvertToBitStream(firstImg.PixelRegion);
            var outline = bs.GetBorder();
            // The shell is grown by a voxel before inverting, and the inverted image is split into
            // connected segments. Only segments sharing no voxel with the outline are kept, and
            // they are grown back by one voxel.
            bs.Dilate(1);
            bs.InvertAll();
            var neg = new BitStream(bs.PixelRegion.Size);
            foreach (var segment in bs.Segment(new DummyProgressTracker(null)))
            {
                if (segment.CountIntersection(outline) == 0)
                {
                    neg.OrBits(segment);
                }
            }
            neg.Dilate(1);
            return BitStreamSystem.ConvertFromBitStream(neg);
        }

        /// <summary>
        /// Marks a curve's plane across the image grid. It picks the grid axis most aligned with
        /// the plane normal, walks every voxel of the grid face where that coordinate is 0,
        /// projects each onto the plane and marks the rounded result. A normal along Z walks x and
        /// y at z = 0, giving one voxel per column.
        /// </summary>
        private void Fill2DLoop(Spline2DModel loop, BitStreamSystem result)
        {
            var img = loop.TopModel.GetFirstDecendantOfType<Image3DGrid>();
            var r = img.PixelRegion;
            var pl = Plane.Transform(loop.WorldPlane, img.FromWorldTransform * Matrix.Translation(-0.5f, -0.5f, -0.5f));

            var x = System.Math.Abs(Vector3.Dot(pl.Normal, Vector3.UnitX));
            var y = System.Math.Abs(Vector3.Dot(pl.Normal, Vector3.UnitY));
            var z = System.Math.Abs(Vector3.Dot(pl.Normal, Vector3.UnitZ));
            var maxdim = System.Math.Max(System.Math.Max(x, y), z);
            if (maxdim == x)
            {
                const int ix = 0;
                for (int iy = 0; iy < r.Height; ++iy)
                {
                    for (int iz = 0; iz < r.Depth; ++iz)
                    {
                        var proj = Plane.ProjectVector(pl, new Vector3(ix, iy, iz));
                        result[Vector3s.Round(proj)] = true;
                    }
                }
            }
            else if (maxdim == y)
            {
                for (int ix = 0; ix < r.Width; ++ix)
                {
                    const int iy = 0;
                    for (int iz = 0; iz < r.Depth; ++iz)
                    {
                        var proj = Plane.ProjectVector(pl, new Vector3(ix, iy, iz));
                        result[Vector3s.Round(proj)] = true;
                    }
                }
            }
            else // maxdim == z
            {
                for (int ix = 0; ix < r.Width; ++ix)
                {
                    for (int iy = 0; iy < r.Height; ++iy)
                    {
                        const int iz = 0;
                        var proj = Plane.ProjectVector(pl, new Vector3(ix, iy, iz));
                        result[Vector3s.Round(proj)] = true;
                    }
                }
            }
        }

        /// <summary>
        /// For each neighbouring pair of permanent curves, contours are blended at fractions 0.2,
        /// 0.4 and so on below 1. Each slab between successive contours uses the frustum formula,
        /// with a fifth of the gap as its height. The part left before the second curve forms the
        /// last slab, so a gap of 10 gives slabs of height 2.
        /// </summary>
        private double CalculateVolume_Interpolation()
        {
            double volume = 0f;
            if (Children != null && Children.Count > 1)
            {
                var sortedFreehands = GetSortedFreehands(true);
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    var first = sortedFreehands[i];
                    var second = sortedFreehands[i + 1];

                    List<Vector2> srcMorphVect, dstMorphVect;
                    GetMorphOperations(first, second, out srcMorphVect, out dstMorphVect);
                    double curr = first.Area;
                    var prev = 0.0;
                    var thickness = Math.Abs(Plane.GetDistanceToPlane(first.WorldPlane, second.WorldPlane.PointClosestToOrigin));
                    var spacingFactor = 0.2f;
                    var currFactor = spacingFactor;
                    var spacedThickness = currFactor*Math.Abs(thickness);
                    while (spacingFactor < 1.0f)
                    {
                        var newContours = new List<Vector2>();
                        var prevVert = Vector2.Zero;
                        for (int j = 0; j < srcMorphVect.Count; ++j)
                        {
                            var newPos = prevVert + (1 - spacingFactor)*srcMorphVect[j] + spacingFactor*dstMorphVect[j];
                            newContours.Add(newPos);
                            prevVert = newPos;
                        }
                        // Each contour's area becomes the first area of the next slab.
                        prev = ComputeArea(newContours.ConvertAll(v2 => new System.Drawing.PointF(v2.X, v2.Y)));
                        volume += ((curr + prev + Math.Sqrt(curr * prev)) * spacedThickness) / 3;
                        curr = prev;
                        spacingFactor += currFactor;
                    }

                    spacedThickness = (1-(spacingFactor-currFactor))*thickness;
                    volume += ((curr + second.Area + Math.Sqrt(curr * second.Area)) * spacedThickness) / 3;
                }
            }
            return volume / 1000.0f;
        }

        /// <summary>
        /// Approximates the area inside a closed curve drawn through the points with tension 0.5.
        /// It counts the integer lattice points inside the curve over its bounding box widened by
        /// one on each side. The count is then scaled by the world area of one unit square under
        /// this model's ToWorldTransform.
        /// </summary>
        private double ComputeArea(List<System.Drawing.PointF> pts)
        {
            var minWidth = (int)Math.Floor(pts.Min(v => v.X)) - 1;
            var maxWidth = (int)Math.Ceiling(pts.Max(v => v.X)) + 1;
            var minHeight = (int)Math.Floor(pts.Min(v => v.Y)) - 1;
            var maxHeight = (int)Math.Ceiling(pts.Max(v => v.Y)) + 1;

            using (var contour = new GraphicsPath())
            {
                contour.AddClosedCurve(pts.ToArray(), 0.5f);
                using (var conRgn = new Region(contour))
                {
                    int sum = 0;
                    for (int j = minHeight; j <= maxHeight; ++j)
                    {
                        for (int i = minWidth; i <= maxWidth; ++i)
                        {
                            if(conRgn.IsVisible(i, j)) sum += 1;
                        }
                    }
                    var sumarea = (Vector3.TransformedLength(Vector3.UnitX, ToWorldTransform) * 
                        Vector3.TransformedLength(Vector3.UnitY, ToWorldTransform));
                    return sum * sumarea;
                }
            }
        }

        /// <summary>
        /// Adds one weighted intermediate curve between each neighbouring pair of all spline
        /// children, then fires the change signal.
        /// </summary>
        private void GenerateIntermediateCurves(IDrawingContainer container)
        {
            var sortedFreehands = GetSortedFreehands();
            if (sortedFreehands.Length > 1) 
            {
                for (int i = 0; i < sortedFreehands.Length - 1; ++i)
                {
                    Morph(container, sortedFreehands[i], sortedFreehands[i + 1]);
                }
                ChangeSignal.Fire(container, false);
            }
        }

        /// <summary>
        /// Produces two equal-length aligned step lists that blend into intermediate contours. Both
        /// contours are sampled at 0.1, made clockwise, rotated to start at their lowest-Y vertex
        /// and closed by repeating the first vertex. Each list holds that start point followed by
        /// the differences between successive vertices. The alignment pads an unmatched step with
        /// zero on the other side.
        /// </summary>
        private void GetMorphOperations(Spline2DModel srcModel, Spline2DModel targetModel, out List<Vector2> srcOp, out List<Vector2> dstOp)
        {
            float spacingFactor = 0.1f;
            var source = srcModel.GetDrawnVerticesForSpline(spacingFactor).ConvertAll(v => new Vector2(v.X, v.Y));
            var target = targetModel.GetDrawnVerticesForSpline(spacingFactor).ConvertAll(v => new Vector2(v.X, v.Y));
            // Giving both contours the same winding and a comparable starting vertex keeps the
            // aligned steps walking around both shapes in the same direction.
            if (!Util.IsMostlyClockwise(source)) source.Reverse();
            if (!Util.IsMostlyClockwise(target)) target.Reverse();
            var newSrc = ReorderVertices(source);
            var newTgt = ReorderVertices(target);
            newSrc.Add(newSrc[0]);
            newTgt.Add(newTgt[0]);
            var srcStrings = new List<Vector2>();
            var targetStrings = new List<Vector2>();
            
            srcStrings.Add(newSrc[0]);
            for (int i = 0; i < newSrc.Count - 1; ++i)
            {
                srcStrings.Add(newSrc[i + 1] - newSrc[i]);
            }
            srcStrings.Add(newSrc[0] - newSrc[newSrc.Count - 1]);

            targetStrings.Add(newTgt[0]);
            for (int i = 0; i < newTgt.Count - 1; ++i)
            {
                targetStrings.Add(newTgt[i + 1] - newTgt[i]);
            }
            targetStrings.Add(newTgt[0] - newTgt[newTgt.Count - 1]);

            // Get min path by diff of displacements
            var mtx = ComputeDistances(srcStrings, targetStrings);
            FindMinPath(mtx, srcStrings, targetStrings, out srcOp, out dstOp);
        }

        /// <summary>
        /// Builds intermediate curves from the edit path between the step lists of two curves,
        /// without a leading start point. Each curve is added as a FreehandModel, spaced evenly
        /// between the two planes. With one edit step, FindDistance gives at most one snapshot,
        /// which is placed at weight 1/2.
        /// </summary>
        private void Morph(IDrawingContainer container, Spline2DModel srcModel, Spline2DModel targetModel)
        {
            float spacingFactor = 0.1f;
            var source = srcModel.GetDrawnVerticesForSpline(spacingFactor).ConvertAll(v => new Vector2(v.X, v.Y));
            var target = targetModel.GetDrawnVerticesForSpline(spacingFactor).ConvertAll(v => new Vector2(v.X, v.Y));
            if (!Util.IsMostlyClockwise(source)) source.Reverse();
            if (!Util.IsMostlyClockwise(target)) target.Reverse();
            var newSrc = ReorderVertices(source);
            var newTgt = ReorderVertices(target);
            newSrc.Add(newSrc[0]);
            newTgt.Add(newTgt[0]);
            var srcStrings = new List<Vector2>();
            var targetStrings = new List<Vector2>();

            for (int i = 0; i < newSrc.Count - 1; ++i)
            {
                srcStrings.Add(newSrc[i + 1] - newSrc[i]);
            }
            srcStrings.Add(newSrc[0] - newSrc[newSrc.Count - 1]);

            for (int i = 0; i < newTgt.Count - 1; ++i)
            {
                targetStrings.Add(newTgt[i + 1] - newTgt[i]);
            }
            targetStrings.Add(newTgt[0] - newTgt[newTgt.Count - 1]);


            int intermIterations = 1;
            var distDirections = FindDistance(srcStrings, targetStrings, intermIterations);
            var curveList = ReconstructCurves(distDirections, newSrc[0], newTgt[0]);
            for (int i = 0; i < curveList.Count; ++i)
            {
                AddWeightedSpline(srcModel, targetModel, ((float)(i+1)/(curveList.Count + 1)), curveList[i]);
            }
        }

        /// <summary>
        /// Rotates the list to start at the vertex with the smallest Y, taking the earliest on ties
        /// and keeping the order. Y values 5, 2, 7 become 2, 7, 5.
        /// </summary>
        private static List<Vector2> ReorderVertices(List<Vector2> vertices)
        {
            var min = float.MaxValue;
            var index = 0;
            for (int i = 0; i < vertices.Count; ++i)
            {
                var currMax = vertices[i];
                if (min > currMax.Y)
                {
                    min = currMax.Y;
                    index = i;
                }
            }
            var newVertices = new List<Vector2>();
            newVertices.AddRange(vertices.GetRange(index, vertices.Count - index));
            newVertices.AddRange(vertices.GetRange(0, index));
            return newVertices;
        }

        /// <summary>
        /// Walks back from the bottom-right cell of the edit table, collecting the target steps
        /// taken by insert and substitute moves. The step size is floor(final / (editSteps + 1) +
        /// 1). A final distance of 10 with one edit step gives floor(6) = 6, so a snapshot is taken
        /// on reaching a cell of value 4. A snapshot lists source steps 0 to r-1 followed by the
        /// target steps collected so far, giving a curve that is part source and part target.
        /// </summary>
        private static List<Stack<Vector2>> FindDistance(List<Vector2> srcStrings, List<Vector2> targetStrings, int editSteps)
        {
            int numRows = srcStrings.Count + 1;
            int numCols = targetStrings.Count + 1;
            int[,] distMatrix = ComputeDistances(srcStrings, targetStrings);
            var finalDist = distMatrix[numRows - 1, numCols - 1];
            var step = (int)Math.Floor((finalDist / 1.0) / (editSteps + 1) + 1);
            int r = numRows - 1;
            int c = numCols - 1;
            var curveList = new List<Stack<Vector2>>();
            var morphList = new Stack<Vector2>();
            var currentNum = 1;
            var distToEnd = distMatrix[r, c];
            while (distToEnd > 0)
            {
                int rnew, cnew;
                FindBackTrackMin(distMatrix, targetStrings, r, c, morphList, out rnew, out cnew);
                r = rnew;
                c = cnew;

                if (distMatrix[r, c] == finalDist - currentNum * step)
                {
                    var newMorphList = new Stack<Vector2>(morphList.ToList().Reverse<Vector2>());
                    for (int i = r - 1; i >= 0; --i)
                    {
                        newMorphList.Push(srcStrings[i]);
                    }
                    currentNum++;
                    curveList.Add(newMorphList);
                    distToEnd = distMatrix[r, c];
                }
                else if (r == 0 && c == 0)
                {
                    break;
                }
            }
            return curveList;
        }

        /// <summary>
        /// Levenshtein table over step vectors compared for exact equality. Cell [r, c] is the
        /// fewest inserts, deletes and substitutions that turn the first r source steps into the
        /// first c target steps. Row 0 and column 0 hold 0, 1, 2 and so on. Source [a, b] against
        /// target [a, c] ends at 1.
        /// </summary>
        private static int[,] ComputeDistances(List<Vector2> srcStrings, List<Vector2> targetStrings)
        {
            int numRows = srcStrings.Count + 1;
            int numCols = targetStrings.Count + 1;
            var distMatrix = new int[numRows, numCols];

            for (int c = 0; c < numCols; ++c)
                distMatrix[0, c] = c;

            for (int r = 0; r < numRows; ++r)
                distMatrix[r, 0] = r;

            for (int row = 1; row < numRows; ++row)
            {
                for (int col = 1; col < numCols; ++col)
                {
                    int substitution;
                    if (srcStrings[row - 1] == targetStrings[col - 1])
                        substitution = 0;
                    else
                        substitution = 1;

                    distMatrix[row, col] = 
                        Math.Min(Math.Min(distMatrix[row - 1, col] + 1, //insert
                        distMatrix[row, col - 1] + 1), // delete
                        distMatrix[row - 1, col - 1] + substitution);
                }
            }
            return distMatrix;
        }

        /// <summary>
        /// Traces an optimal path back from the bottom-right cell and returns the two sides
        /// aligned, padding the side that skips a step with Vector2.Zero. A matching diagonal wins
        /// ties, a mismatching diagonal must be strictly cheaper, and between the other two moves
        /// the one consuming a source step wins ties. For [a, b] against [a, c] it yields [a, b]
        /// and [a, c].
        /// </summary>
        private static void FindMinPath(int[,] distances, List<Vector2> source, List<Vector2> target, out List<Vector2> start, out List<Vector2> end)
        {
            start = new List<Vector2>();
            end = new List<Vector2>();

            var numRows = distances.GetLength(0) - 1;
            var numCols = distances.GetLength(1) - 1;
            while (numRows > 0 || numCols > 0)
            {
                const int inf = int.MaxValue;
                var insert = numCols == 0 ? inf : distances[numRows, numCols - 1];
                var delete = numRows == 0 ? inf : distances[numRows - 1, numCols];
                var subst = (numRows == 0 || numCols == 0) ? inf : distances[numRows - 1, numCols - 1];
                var match = numRows > 0 && numCols > 0 && source[numRows - 1] == target[numCols - 1];
                if (match && subst < insert + 1 && subst < delete + 1)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(target[numCols - 1]);
                    --numRows;
                    --numCols;
                }
                else if (!match && subst < insert && subst < delete)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(target[numCols - 1]);
                    --numRows;
                    --numCols;
                }
                else if (delete <= insert)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(Vector2.Zero);
                    --numRows;
                }
                else
                {
                    start.Add(Vector2.Zero);
                    end.Add(target[numCols - 1]);
                    --numCols;
                }
            }
            // The trace runs from the end, so both lists are reversed into forward order.
            start.Reverse();
            end.Reverse();
        }

        /// <summary>
        /// Generic form of the same trace, padding with new T() and comparing with Equals. It stops
        /// as soon as either index reaches zero, so it emits no pairs for leading elements left on
        /// the other side.
        /// </summary>
        private static void FindMinPath<T>(int[,] distances, List<T> source, List<T> target, out List<T> start, out List<T> end)
            where T : IEquatable<T>, new()
        {
            start = new List<T>();
            end = new List<T>();

            var numRows = distances.GetLength(0) - 1;
            var numCols = distances.GetLength(1) - 1;
            while (numRows > 0 && numCols > 0)
            {
                var insert = distances[numRows, numCols - 1];
                var delete = distances[numRows - 1, numCols];
                var subst = distances[numRows - 1, numCols - 1];
                var match = source[numRows - 1].Equals(target[numCols - 1]);
                if (match && subst < insert + 1 && subst < delete + 1)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(target[numCols - 1]);
                    --numRows;
                    --numCols;
                }
                else if (!match && subst < insert && subst < delete)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(target[numCols - 1]);
                    --numRows;
                    --numCols;
                }
                else if (delete <= insert)
                {
                    start.Add(source[numRows - 1]);
                    end.Add(new T());
                    --numRows;
                }
                else
                {
                    start.Add(new T());
                    end.Add(target[numCols - 1]);
                    --numCols;
                }
            }
            start.Reverse();
            end.Reverse();
        }

        /// <summary>
        /// One backtrack step, which moves only while both indices are positive. Moving up wins
        /// ties and records nothing. Otherwise a left move, then a diagonal move, each pushes the
        /// target step at column c-1 onto the stack.
        /// </summary>
        private static void FindBackTrackMin(int[,] distances, List<Vector2> target, int r, int c, 
            Stack<Vector2> morph, out int rnew, out int cnew)
        {
            rnew = r;
            cnew = c;
            if (r > 0 && c > 0)
            {
                var insert = distances[r, c - 1];
                var del = distances[r - 1, c];
                var subst = distances[r - 1, c - 1];
                if (del <= subst && del <= insert)
                {
                    rnew = r - 1;
                    cnew = c;
                }
                else
                {
                    if (insert <= subst && insert <= del)
                    {
                        rnew = r;
                        cnew = c - 1;
                        morph.Push(target[c - 1]);
                    }
                    else
                    {
                        rnew = r - 1;
                        cnew = c - 1;
                        morph.Push(target[c - 1]);
                    }
                }
            }
        }

        /// <summary>
        /// Turns each step stack into a point list by running sums from a start point. Curve i
        /// starts at (srcStart + targetStart) * (i + 1) / (count + 1), which for a single curve is
        /// the midpoint of the two start points.
        /// </summary>
        private List<List<Vector2>> ReconstructCurves(List<Stack<Vector2>> curveList, Vector2 srcStart, Vector2 targetStart)
        {
            // reconstruct curves and set starting vertex
            var morphList = new List<List<Vector2>>();
            var directionVectors = new List<List<Vector2>>();
            // Enumerating each stack gives its top first, which is the step order FindDistance
            // arranged.
            curveList.ForEach(stack => directionVectors.Add(stack.ToList()));

            int numCurves = directionVectors.Count + 1;

            for (int i = 0; i < directionVectors.Count; ++i)
            {
                Vector2 curr = (srcStart + targetStart) * (i + 1) / (float)numCurves;
                var morph = new List<Vector2>();
                morph.Add(curr);
                for (int j = 0; j < directionVectors[i].Count; ++j)
                {
                    morph.Add(morph[j] + directionVectors[i][j]);
                }
                morphList.Add(morph);
            }
            return morphList;
        }

        /// <summary>
        /// Adds a finished, unsaved FreehandModel in the first curve's parent frame. It is shifted
        /// by wFactor of the offset between the two planes' points closest to origin, so wFactor
        /// 0.5 places it halfway.
        /// </summary>
        private void AddWeightedSpline(Spline2DModel first, Spline2DModel second, float wFactor, List<Vector2> pts)
        {
            var curve = new FreehandModel();
            var trans = Matrix.Translation(
                Vector3.TransformNormalLengthWithInverse((second.WorldPlane.PointClosestToOrigin - first.WorldPlane.PointClosestToOrigin)*wFactor, first.FromWorldTransform, first.ToWorldTransform));
            var xform = first.ToParentTransform;
            xform *= trans;
            curve.ToParentTransform = xform;
            curve.Points = pts;
            curve.ModelFinished = true;
            curve.ShouldSave = false;
            Children.Add(curve);
        }

        /// <summary>
        /// Replaces the temporary morph curve, and works only in orthogonal MPR views. It removes
        /// earlier temporary curves and any spline descendant not in the permanent list, then adds
        /// a finished, unsaved spline through the points on the container's plane. The new curve is
        /// read-only while the volume is finished, and a click can make it permanent.
        /// </summary>
        private void AddSplineFromPoints(IDrawingContainer container, List<Vector2> pts)
        {
            if ((container.FixedView & FixedView.GroupMprOrtho) == 0)
            {   return;
            }

            _intermediateCurves.ForEach(curve =>
                    {
                        // The menu handler is unhooked before removal, so the dropped curve no
                        // longer routes its menu here.
                        curve.MenuOpening -= FreehandVolume_MenuOpening;
						curve.RemoveFromParent();
                    });
            _intermediateCurves.Clear();
            CheckChildren();

            var spline = new Spline2DModel();
            spline.ToParentTransform = container.GetPlanarReferenceTransform();
            spline.DrawnPoints = pts.ConvertAll(pt => new Vector3(pt.X, pt.Y, 0));
            spline.ModelFinished = true;
            spline.ReadOnly = ModelFinished;
            spline.ShouldSave = false;
            spline.ClickCreate += spline_DrawingClick;
            spline.MenuOpening += FreehandVolume_MenuOpening;
            Children.Add(spline);
            _intermediateCurves.Add(spline);
        }

        /// <summary>
        /// Makes a clicked temporary curve permanent, unless the view is a volume view or the curve
        /// is read-only. The last drawn point is dropped and the curve is closed and refitted. It
        /// is then moved from the temporary list to the permanent one and hooked for removal.
        /// </summary>
        void spline_DrawingClick(object sender, MouseDrawingArgs e)
        {
            if ((e.DrawingContainer.FixedView & FixedView.GroupVolume) != 0)
            {
                // don't allow any operations here
                return;
            }
            var model = sender as Spline2DModel;
            if (model != null && !model.ReadOnly)
            {
                model.DrawnPoints.RemoveAt(model.DrawnPoints.Count - 1);
                model.Spline.Closed = true;
                model.ApproximateDrawnPointWithSpline(e.DrawingContainer);
                if (_intermediateCurves.Contains(model))
                {
                    // Once out of _intermediateCurves, the curve is left in place by the next
                    // AddSplineFromPoints.
                    _intermediateCurves.Remove(model);
                }
                _permanentCurves.Add(model.Id);
                if (!Children.Contains(model))
                {
                    Children.Add(model);
                }
                model.Removing += RemovePermanentSplineFromParent_Handler;
                ChangeSignal.Fire(e.DrawingContainer, false);
            }
        }

        /// <summary>
        /// Removes every spline descendant whose Id is not permanent, clearing leftover temporary
        /// curves.
        /// </summary>
        private void CheckChildren()
        {
            GetAllDecendantsOfType<Spline2DModel>().ForEach(spline =>
            {
                if (!_permanentCurves.Contains(spline.Id))
                {
                    spline.RemoveFromParent();
                }
            });
        }
    }
}
