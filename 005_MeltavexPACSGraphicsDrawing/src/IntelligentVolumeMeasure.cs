/*
 * Lets the user outline a structure with freehand curves drawn on parallel slices. It then
 * interpolates between neighbouring curves to show the in-between outline in MPR views, draw a 3D
 * wireframe in volume views, report a volume and build the voxel region the curves enclose. In
 * draw mode, clicks go to the current IntelligentFreehand child, and each new curve is kept in
 * _permanentCurves; the first click also fixes the orientation that decides where the measure is
 * visible. Interpolation samples each curve into 2D vertices, rotates them to a common start and
 * turns them into step vectors that an edit-distance table pairs up, so the morph at a fraction is
 * a running sum of blended steps. The menu item toggles between drawing and finished: finishing
 * makes the splines read-only, clears cached geometry and adds a volume label, and going back
 * removes the label. The morphed MPR spline is replaced whenever an MPR draw finds two curves
 * around the camera focus.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.ComponentModel.Design;
    using System.Windows;
    using System.Windows.Media.Media3D;
    using System.Windows.Forms;
    using System.Linq;
    
    
    /// <summary>
    /// Draws its own children: Draw renders the curves, the morphed slice and the label itself,
    /// which is why ShouldContainerDrawChildren returns false.
    /// </summary>
    public class IntelligentVolumeMeasure : DrawingModel {
        
        /// <summary>
        /// True while the user adds curves, false after the menu toggle finishes the measure; it
        /// gates clicks, hit tests, label drawing and whether the 3D interpolation is drawn.
        /// </summary>
        private bool _drawMode = true;
        
        /// <summary>
        /// Camera forward direction at the first left click; it stays null until then, is never
        /// reset in this class, and IsVisibleInContainer compares later views against it.
        /// </summary>
        private System.Nullable<Vector3> _orientation;
        
        /// <summary>
        /// The curve receiving clicks and mouse moves; it is let go once it reports ModelFinished.
        /// </summary>
        private IntelligentFreehand _currentModel;
        
        /// <summary>
        /// Label showing the computed volume; created by AddVolumeCalculation and removed from
        /// Children when drawing resumes.
        /// </summary>
        private LabelModel _volLabel;
        
        /// <summary>
        /// Morphed splines added to Children by AddSplineFromPoints; the list is emptied before
        /// each new one is added, so it holds at most one.
        /// </summary>
        private System.Collections.Generic.List<Spline2DModel> _intermediateCurves = new System.Collections.Generic.List<Spline2DModel>();
        
        /// <summary>
        /// Cache of 3D line-list vertices in the first curve's local frame, built lazily by
        /// Draw3DInterpolation and cleared on each finish toggle.
        /// </summary>
        private System.Collections.Generic.List<Vector3> _interpolatedVertices3D = new System.Collections.Generic.List<Vector3>();
        
        /// <summary>
        /// User-drawn curves in creation order; membership here separates real curves from morphed
        /// ones when sorting, drawing, computing volume and pruning in CheckChildren.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<IntelligentFreehand> _permanentCurves = new System.Collections.ObjectModel.ObservableCollection<IntelligentFreehand>();
        
        public IntelligentVolumeMeasure() {
            // Starts with the left-click cursor, which DoesIntersect restores whenever the measure
            // is hit.
            this.Cursor = LeftClickCursor;
        }

        public bool DrawMode {
            get {
                return this._drawMode;
            }
            set {
                // Turning draw mode off discards a curve that is still being drawn by removing it
                // from Children, while finished curves stay. Only this setter does that:
                // FinishVolumeSelection_Click writes the field directly.
                if ((this._drawMode != value)) {
                    if ((!value 
                                && ((this._currentModel != null) 
                                && (this._currentModel.ModelFinished == false)))) {
                        this.Children.Remove(this._currentModel);
                        this._currentModel = null;
                    }
                    this._drawMode = value;
                }
            }
        }
        
        public override bool ModelValid {
            get {
                // The measure counts as valid only after drawing has been finished.
                return !this._drawMode;
            }
        }
        
        public override AnnotationMouseMode MouseMode {
            get {
                // Clicks create curves until the finish toggle sets ModelFinished; after that the
                // mouse mode is drag-edit.
                if ((this.ModelFinished == false)) {
                    return AnnotationMouseMode.ClickCreate;
                }
                return AnnotationMouseMode.DragEdit;
            }
        }
        
        public override string Name {
            get {
                return Strings.ModelFreehandVolume;
            }
        }
        
        private void FreehandVolume_MenuOpening(object sender, MenuArgs e) {
            // Replaces the morphed spline's own menu with this measure's items, so right-clicking
            // the interpolated slice offers the finish toggle of the whole measure; the container
            // passed is null.
            e.ToolStripItems.Clear();
            this.AddToolStripItems(e.ToolStripItems, null);
        }
        
        public event System.EventHandler ModelCompleted;
        
        /// <summary>
        /// Raised after every click of the finish menu item, both when finishing and when returning
        /// to draw mode.
        /// </summary>
        protected virtual void OnModelCompleted() {
            if ((this.ModelCompleted != null)) {
                this.ModelCompleted(this, new System.EventArgs());
            }
        }
        
        public System.Collections.Generic.IEnumerable<Spline2DModel> Curves {
            get {
                // Yields children that are also in _permanentCurves, in Children order, so morphed
                // splines and the label are left out, and a curve removed from Children no longer
                // appears even if it is still listed in _permanentCurves.
                return System.Linq.Enumerable.Cast<Spline2DModel>(System.Linq.Enumerable.Where<IDrawingModel>(this.Children, c => System.Linq.Enumerable.Contains<IDrawingModel>(this._permanentCurves, c)));
            }
        }
        
        private void RemovePermanentSplineFromParent_Handler(object sender, System.EventArgs e) {
        }
        
        public override void OnClickCreate(MouseDrawingArgs args) {
            // Only left clicks in draw mode start or extend curves; other buttons and finished
            // measures are ignored here.
            if ((this._drawMode && (args.Button == System.Windows.Forms.MouseButtons.Left))) {
                // The first click fixes the orientation; later clicks from differently oriented
                // views still add curves, but visibility keeps using this first direction.
                if ((this._orientation == null)) {
                    this._orientation = args.DrawingContainer.Camera.CameraForward;
                }
                // A finished curve is let go, so this click begins a new curve on the current
                // slice.
                if (((this._currentModel != null) 
                            && this._currentModel.ModelFinished)) {
                    this._currentModel = null;
                }
                if ((this._currentModel == null)) {
                    // The new curve is placed in the container's planar reference frame, so its 2D
                    // points lie in the slice being viewed, and it is registered both as a child
                    // and as a permanent curve.
                    this._currentModel = new IntelligentFreehand(true);
                    this._currentModel.ToParentTransform = args.DrawingContainer.GetPlanarReferenceTransform();
                    this._currentModel.Removing += new System.EventHandler(this.RemovePermanentSplineFromParent_Handler);
                    this.Children.Add(this._currentModel);
                    this._permanentCurves.Add(this._currentModel);
                }
                // The click is forwarded in both cases, including the click that has just created
                // the curve.
                this._currentModel.OnClickCreate(args);
            }
        }
        
        public override void OnMouseMove(MouseDrawingArgs args) {
            // Mouse moves reach the current curve only while drawing is on and that curve is
            // unfinished.
            if ((this._drawMode 
                        && ((this._currentModel != null) 
                        && (this._currentModel.ModelFinished == false)))) {
                this._currentModel.OnMouseMove(args);
            }
        }
        
        public override bool IsVisibleInContainer(IDrawingContainer container) {
            // Before any click, the measure shows in every view of the GroupMprAny group, so
            // drawing can begin there.
            if ((this._orientation == null)) {
                if (((container.FixedView & FixedView.GroupMprAny) 
                            != 0)) {
                    return true;
                }
                return false;
            }
            // With Licensing.IsBeta set, volume views show it regardless of orientation.
            if ((Licensing.IsBeta 
                        && ((container.FixedView & FixedView.GroupVolume) 
                        != 0))) {
                return true;
            }
            // Otherwise the view must face the same way as at the first click. For unit vectors, a
            // dot product above 0.99 means an angle under about 8 degrees, and opposite-facing
            // views fail. In draw mode that is enough; once finished, the view's plane must also
            // lie within the stack of curves.
            return ((Vector3.Dot(container.Camera.CameraForward, this._orientation.Value) > 0.99f) 
                        && (this._drawMode || (this.IsPlaneOutside(container) == false)));
        }
        
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container) {
            // Mouse positions are placed on the container's default drawing plane, the same plane
            // IsPlaneOutside tests.
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }
        
        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) {
            // Hits are reported only while drawing, in a view where the measure is visible, and
            // never in GroupThreeD views, so a finished measure is not hit by the mouse.
            bool temp = ((this._drawMode 
                        && (this.IsVisibleInContainer(container) 
                        && ((container.FixedView 
                        & FixedView.GroupThreeD) 
                        == 0x0))));
            // A hit restores the left-click cursor if another cursor had been set.
            if ((temp && (this.Cursor != LeftClickCursor))) {
                this.Cursor = LeftClickCursor;
            }
            return temp;
        }
        
        public override void Draw(ImageDrawingArgs e) {
            // Volume views draw every permanent curve in this measure's colour and add the 3D
            // wireframe once finished; nothing else in this method runs for them.
            if (((e.Container.FixedView 
                        & FixedView.GroupVolume) 
                        != 0)) {
                foreach (IntelligentFreehand model in this._permanentCurves) {
                    model.Color = this.Color;
                    model.Draw(e);
                }
                if ((this._drawMode == false)) {
                    this.Draw3DInterpolation(e);
                }
                return;
            }
            // All other views first show the morphed or nearest slice outline.
            this.DrawInMPR(e);
            bool outside = this.IsPlaneOutside(e.Container);
            // The permanent curve nearest the camera focus anchors the label.
            Spline2DModel nearestModel = this.FindNearestModel(e.Container, true);
            // The label is shown only after finishing, when it has text and the viewed plane lies
            // inside the stack of curves.
            if (((this._drawMode == false) 
                        && ((this.Children.Count > 0) 
                        && ((this._volLabel != null) 
                        && ((string.IsNullOrEmpty(this._volLabel.Text) == false) 
                        && (outside == false)))))) {
                if ((this._volLabel.Color != this.Color)) {
                    this._volLabel.Color = this.Color;
                }
                if ((nearestModel != null)) {
                    // The bottom point is taken in the curve's 2D frame with z set to 0 and then
                    // moved to world space, so the label follows whichever curve is nearest the
                    // current slice.
                    Vector3 bottom = nearestModel.GetBottomMost();
                    Vector3 worldBottom = Vector3.TransformCoordinate(new Vector3(bottom.X, bottom.Y, 0), nearestModel.ToWorldTransform);
                    this._volLabel.ToParentTransform = Matrix.Translation(worldBottom);
                }
                this._volLabel.Draw(e);
            }
        }
        
        // 3D interpolation
        private void Draw3DInterpolation(ImageDrawingArgs e) {
            // Needs at least two finished permanent curves; with one or none there is nothing to
            // bridge.
            Spline2DModel[] freehands = this.GetSortedFreehands(true);
            if ((freehands.Length <= 1)) {
                return;
            }
            // Computed once and then reused; FinishVolumeSelection_Click empties the cache on each
            // toggle.
            if ((this._interpolatedVertices3D.Count == 0)) {
                // The step between interpolated loops is an eighth of the smallest gap between
                // neighbouring curves, but at least 2: gaps of 10 and 24 give 10 / 8 = 1.25, which
                // is raised to 2, while a smallest gap of 40 gives 5.
                double minSpacing = double.MaxValue;
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Plane p = freehands[i].WorldPlane;
                    double distance = System.Math.Abs(p.GetDistanceToPlane(freehands[(i + 1)].WorldPlane.PointClosestToOrigin));
                    if ((minSpacing > distance)) {
                        minSpacing = distance;
                    }
                }
                minSpacing = System.Math.Max((minSpacing / 8), 2);
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[(i + 1)];
                    // Each pair's loops are offset by the source curve's centre relative to the
                    // first curve's centre, because all vertices are drawn through
                    // freehands[0].ToWorldTransform below.
                    Vector3 prevOffset = (src.WorldCenter - freehands[0].WorldCenter);
                    this._interpolatedVertices3D.AddRange(this.Get3DInterpolationVertices(src, dest, prevOffset, ((float)(minSpacing))));
                }
                if ((this._interpolatedVertices3D.Count < 1)) {
                    return;
                }
            }
            // Vertices come in pairs, so LineList draws each loop as separate segments.
            e.Renderer.DrawSimple(DrawingType.LineList, this._interpolatedVertices3D, this.Color, freehands[0].ToWorldTransform);
        }
        
        // 2D interpolation
        private void DrawInMPR(ImageDrawingArgs e) {
            IDrawingContainer container = e.Container;
            // Finds the two curves around the camera focus: start is the first sorted curve whose
            // plane has the focus on its positive side, and end is the last with the focus on or
            // behind its plane. Either one is null when the focus lies beyond the stack in that
            // direction, and then no morph is added.
            Spline2DModel[] freehands = this.GetSortedFreehands(true);
            Spline2DModel start = System.Linq.Enumerable.FirstOrDefault(freehands, s => (Plane.GetDistanceToPlane(s.WorldPlane, container.Camera.CameraFocus) > 0));
            Spline2DModel end = System.Linq.Enumerable.LastOrDefault(freehands, s => (Plane.GetDistanceToPlane(s.WorldPlane, container.Camera.CameraFocus) <= 0));
            if (((start != null) 
                        && (end != null))) {
                List<Vector2> src, dst;
                // The entries are the curves' start points followed by their steps, paired by
                // FindMinPath and padded with zero vectors, so both lists have the same length.
                GetMorphOperations(start, end, out src, out dst);
                float distStart = System.Math.Abs(Plane.GetDistanceToPlane(start.WorldPlane, container.Camera.CameraFocus));
                float distEnd = System.Math.Abs(Plane.GetDistanceToPlane(end.WorldPlane, container.Camera.CameraFocus));
                // Each curve is weighted by the distance to the other one, so the nearer curve
                // dominates. Example: a focus 2 from start and 6 from end gives start a weight of
                // 0.75 and end a weight of 0.25.
                float weightEnd = distEnd / (distStart + distEnd);
                float weightStart = distStart / (distStart + distEnd);
                List<Vector2> morphedCachedPoints = new List<Vector2>();
                Vector2 prev = Vector2.Zero;
                for (int i = 0; (i < src.Count); i++)
                {
                    // The running sum of blended steps turns step vectors back into positions; the
                    // first sum is the blended start point.
                    Vector2 eachMorph = prev + weightEnd * src[i] + weightStart * dst[i];
                    morphedCachedPoints.Add(eachMorph);
                    prev = eachMorph;
                }
                // Repeats the first point to close the loop before it becomes a spline.
                morphedCachedPoints.Add(morphedCachedPoints[0]);
                AddSplineFromPoints(container, morphedCachedPoints);
            }
            // draw slice in line in ortho views near camera focus (closest to camera)
            bool isOutside = this.IsPlaneOutside(container);
            // Morphed curves are included here, so the spline just added is also a candidate.
            Spline2DModel nearestModel = this.FindNearestModel(e.Container, false);
            if ((nearestModel != null)) {
                // In draw mode the outline is yellow when the view is outside the stack or the
                // nearest curve is a morphed one; otherwise it uses the measure's colour.
                nearestModel.Color = ((this._drawMode 
                                && (isOutside 
                                || (System.Linq.Enumerable.Contains<Spline2DModel>(this._permanentCurves, nearestModel) == false))) 
                                ? PixelValue.Yellow
                                : this.Color);
                nearestModel.Draw(e);
            }
        }
        
        private System.Collections.Generic.List<Vector3> Get3DInterpolationVertices(Spline2DModel src, Spline2DModel dest, Vector3 prevOffset, float spacing) {
            System.Collections.Generic.List<Vector3> ivs = new System.Collections.Generic.List<Vector3>();
            List<Vector2> src2D, dst2D;
            GetMorphOperations(src, dest, out src2D, out dst2D);

            // Fractions step by spacing divided by the plane gap: a gap of 10 with spacing 2 gives
            // fractions near 0.2, 0.4, 0.6 and 0.8, four loops, and neither end curve is repeated.
            // When the planes coincide, the division gives infinity and no loop is produced.
            float totalDifference = System.Math.Abs(src.WorldPlane.GetDistanceToPlane(dest.WorldPlane.PointClosestToOrigin));
            float percentDifference = spacing / totalDifference;
            float accumPercentDifference = percentDifference;
            while (percentDifference < 1) {
                List<Vector2> morphedCachedPoints = new List<Vector2>();
                Vector2 prev = Vector2.Zero;
                for (int i = 0; (i < src2D.Count); i++) {
                    // Each loop is the running sum of the steps blended at this fraction, in the
                    // source curve's 2D frame.
                    Vector2 eachMorph = prev + (1 - percentDifference) * src2D[i] + percentDifference * dst2D[i];
                    morphedCachedPoints.Add(eachMorph);
                    // Each point after the first is added twice so the list forms segment pairs
                    // for DrawingType.LineList; GetEnclosedRegion also reads the list in pairs, k and
                    // k+1.
                    if (morphedCachedPoints.Count > 1)
                        morphedCachedPoints.Add(morphedCachedPoints[morphedCachedPoints.Count - 1]);
                    prev = eachMorph; 
                }
                // Appending the first point after the doubled points makes the last pair run from
                // the final point back to the start, which closes the loop.
                morphedCachedPoints.Add(morphedCachedPoints[0]);
                // The loop is shifted by the source's offset from the first curve, plus this
                // fraction of the way from the source centre to the destination centre, passed
                // through TransformNormalLengthWithInverse with the source curve's transforms.
                Matrix trans = Matrix.Translation(
                    Vector3.TransformNormalLengthWithInverse(
                        (prevOffset + (dest.WorldCenter - src.WorldCenter) * percentDifference),
                        src.FromWorldTransform,
                        src.ToWorldTransform));

                ivs.AddRange(morphedCachedPoints.ConvertAll<Vector3>(v2d => Vector3.TransformCoordinate(new Vector3(v2d.X, v2d.Y, 0), trans)));

                percentDifference += accumPercentDifference;
            }
            return ivs;
        }
        
        private Spline2DModel[] GetSortedFreehands() {
            // Takes every Spline2DModel child, permanent or morphed, and orders them by the signed
            // distance between each curve's plane and the first child's plane point nearest the
            // origin; the first child scores 0, and for parallel slices this lines the curves up
            // along the stack.
            System.Collections.Generic.IEnumerable<Spline2DModel> freehands = System.Linq.Enumerable.Cast<Spline2DModel>(System.Linq.Enumerable.Where(this.Children, model => (model is Spline2DModel)));
            // Empty input returns an empty array, so First below always has an element.
            if ((System.Linq.Enumerable.Count(freehands) < 1)) {
                return System.Linq.Enumerable.ToArray(freehands);
            }
            Plane firstWorldPlane = System.Linq.Enumerable.First(freehands).WorldPlane;
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(freehands, c => Plane.GetDistanceToPlane(c.WorldPlane, firstWorldPlane.PointClosestToOrigin)));
        }
        
        /// <summary>
        /// With the flag set, only finished permanent curves remain, still in stack order.
        /// </summary>
        private Spline2DModel[] GetSortedFreehands(bool exludeMorphedCurves) {
            Spline2DModel[] freehands = this.GetSortedFreehands();
            if (exludeMorphedCurves) {
                return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(freehands, model => ((model.ModelFinished == true) 
                                && System.Linq.Enumerable.Contains<Spline2DModel>(this._permanentCurves, model))));
            }
            return freehands;
        }
        
        /// <summary>
        /// Orders curves by absolute distance from the camera focus to each plane, so the first
        /// entry is the curve closest to the current slice on either side; the flag chooses
        /// permanent curves only or all Spline2DModel children, morphed ones included.
        /// </summary>
        private Spline2DModel[] GetSortedFreehandsAbs(IDrawingContainer container, bool exludeMorphedCurves) {
            System.Collections.Generic.IEnumerable<Spline2DModel> freehands;
            if (exludeMorphedCurves) {
                freehands = this._permanentCurves;
            }
            else {
                freehands = System.Linq.Enumerable.Cast<Spline2DModel>(System.Linq.Enumerable.Where(this.Children, spline => (spline is Spline2DModel)));
            }
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OrderBy(freehands, 
                        freehand => System.Math.Abs(Plane.GetDistanceToPlane(freehand.WorldPlane, container.Camera.CameraFocus))));
        }
        
        /// <summary>
        /// Returns null only when there are no children; otherwise it returns the closest curve
        /// from the sorted list.
        /// </summary>
        private Spline2DModel FindNearestModel(IDrawingContainer container, bool exludeMorphedCurves) {
            if (((this.Children != null) 
                        && (this.Children.Count > 0))) {
                return this.GetSortedFreehandsAbs(container, exludeMorphedCurves).First();
            }
            return null;
        }
        
        /// <summary>
        /// The view's default drawing plane is outside when its point lies on the positive side of
        /// the first sorted curve or on the negative side of the last, that is, beyond either end
        /// of the stack; morphed children take part in the sorting.
        /// </summary>
        private bool IsPlaneOutside(IDrawingContainer container) {
            if (((this.Children != null) 
                        && (this.Children.Count > 0))) {
                System.Collections.Generic.IEnumerable<Spline2DModel> freehands = this.GetSortedFreehands();
                if ((Plane.GetDistanceToPlane(System.Linq.Enumerable.First(freehands).WorldPlane, container.DefaultDrawingPlane.PointClosestToOrigin) > 0)) {
                    return true;
                }
                if ((Plane.GetDistanceToPlane(System.Linq.Enumerable.Last(freehands).WorldPlane, container.DefaultDrawingPlane.PointClosestToOrigin) < 0)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// The measure as a whole cannot be dragged.
        /// </summary>
        public override bool Moveable {
            get {
                return false;
            }
        }
        
        public override bool ShouldContainerDrawChildren {
            get {
                return false;
            }
        }
        
        /// <summary>
        /// Adds a checkable finish item that is enabled once any child exists and checked when
        /// finished. Its click toggles the state, fires ChangeSignal with this container and raises
        /// ModelCompleted, in that order.
        /// </summary>
        public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container) {
            base.AddToolStripItems(menu, container);
            ToolStripMenuItem checkItem = new ToolStripMenuItem(Strings.ModelFreehandVolumeFinished);
            checkItem.Enabled = ((this.Children != null) 
                        && (this.Children.Count > 0));
            checkItem.Checked = (this._drawMode == false);
            checkItem.Click += ((object a, System.EventArgs b) => {
                this.FinishVolumeSelection_Click();
                this.ChangeSignal.Fire(container, true);
                this.OnModelCompleted();
            });
            menu.Add(checkItem);
        }
        
        /// <summary>
        /// Each call flips both flags, so repeated clicks alternate between finishing and resuming
        /// drawing.
        /// </summary>
        private void FinishVolumeSelection_Click() {
            this._drawMode = (this._drawMode == false);
            this.ModelFinished = (this.ModelFinished == false);
            // Clearing _intermediateCurves only empties the list; the spline itself stays in
            // Children until CheckChildren or the next AddSplineFromPoints removes it.
            this._interpolatedVertices3D.Clear();
            this._intermediateCurves.Clear();
            if (this._drawMode) {
                // Back in draw mode, the label is removed from Children, but the _volLabel
                // reference is kept.
                if ((this._volLabel != null)) {
                    this.Children.Remove(this._volLabel);
                }
            }
            else {
                // Finishing computes the volume once and adds a new label.
                this.AddVolumeCalculation();
            }
            // Every SplineModel descendant, morphed ones included, is read-only when finished and
            // editable again in draw mode.
            foreach (SplineModel spline in this.GetAllDecendantsOfType<SplineModel>()) {
                spline.ReadOnly = (this._drawMode == false);
            }
        }
        
        private void AddVolumeCalculation() {
            double volume = this.CalculateVolume_Interpolation();
            this._volLabel = new LabelModel();
            // Formatted with two decimals, so 12.3456 becomes "Volume = 12.35 cc"; a new label
            // object is created on every finish.
            this._volLabel.Text = string.Format("{0} = {1} {2}", "Volume", volume.ToString("0.00"), "cc");
            // find bottom most spline and position the label ontop it.
            float minY = float.MaxValue;
            // The label goes to the lowest bottom point among the curves, placed horizontally at
            // the average of their bottom X values, in the frame of the curve that owns the lowest
            // point. Example: bottoms at (10,3), (20,1) and (30,5) give (20,1) in the second
            // curve's frame. With no curves, bottomSpline stays null and no position is set, so
            // the average is never divided by zero.
            float avgX = 0;
            Spline2DModel bottomSpline = null;
            Spline2DModel[] freehands = this.GetSortedFreehands(true);
            for (int i = 0; (i < freehands.Length); i++) {
                Vector3 bottom = freehands[i].GetBottomMost();
                if ((minY > bottom.Y)) {
                    minY = bottom.Y;
                    bottomSpline = freehands[i];
                }
                avgX += bottom.X;
            }
            if ((bottomSpline != null)) {
                this._volLabel.ToParentTransform = Matrix.Translation(Vector3.TransformCoordinate(new Vector3(avgX / freehands.Length, minY, 0), bottomSpline.ToWorldTransform));
            }
            this.Children.Add(this._volLabel);
        }
        
        // Volume calculated as the area of each curve times the distance to the next one.
        private float CalculateVolume() {
            float volume = 0;
            if (((this.Children != null) 
                        && (this.Children.Count > 1))) {
                Spline2DModel[] freehands = this.GetSortedFreehands(true);
                // Each slab uses only the source curve's area, so the last curve's area is not
                // counted. Example: areas of 100 and 200 with a gap of 5 give 500, which becomes
                // 0.5 after dividing by 1000.
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[(i + 1)];
                    float height = System.Math.Abs(Plane.GetDistanceToPlane(src.WorldPlane, dest.WorldPlane.PointClosestToOrigin));
                    volume += (src.Area * height);
                }
            }
            // Dividing by 1000 turns cubic millimetres into cubic centimetres, matching the cc in
            // the label when world lengths are millimetres.
            return (volume / 1000);
        }
        
        // Volume calculated with trapezoidal rule for each volume.
        private float CalculateVolume_Trapezoid() {
            float volume = 0;
            if (((this.Children != null) 
                        && (this.Children.Count > 1))) {
                Spline2DModel[] freehands = this.GetSortedFreehands(true);
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[(i + 1)];
                    float height = System.Math.Abs(Plane.GetDistanceToPlane(src.WorldPlane, dest.WorldPlane.PointClosestToOrigin));
                    // The mean of the two areas times the gap: areas of 100 and 200 with a gap of
                    // 5 give 750, reported as 0.75.
                    volume += (((src.Area + dest.Area) * 0.5f) * height);
                }
            }
            return (volume / 1000);
        }

        // returns the bit stream representation solid enclosed by all curves
        public BitStreamSystem GetEnclosedRegion(bool shellonly = false)
        {
            // Shell voxels are collected here in the grid's index space.
            BitStreamSystem bs = new BitStreamSystem();
            // The voxel grid is found from the top model, and every transform below maps into its
            // local frame.
            var image3dgrid = this.TopModel.GetFirstDecendantOfType<Image3DGrid>();
            
            // With fewer than two children the shell stays empty.
            if ((this.Children != null) && this.Children.Count > 1)
            {
                Spline2DModel[] freehands = this.GetSortedFreehands(true);

                // An interpolation step of 0.1 between neighbouring curves, much finer than the
                // one used for drawing: a gap of 5 gives fractions of 0.02, about 49 loops per
                // pair, so neighbouring loops lie close together.
                float lineSegmentSize = 0.1f;

                //  set the edges
                foreach (Spline2DModel curve in this.Curves)
                {
                    // Maps curve-local points into grid coordinates, shifted by half a unit on
                    // each axis before rounding to voxel indices.
                    Matrix m =  curve.ToWorldTransform *
                                image3dgrid.FromWorldTransform *
                                Matrix.Translation(-0.5f, -0.5f, -0.5f);
                    // MinValue marks that no voxel has been set yet for this curve.
                    Vector3s last = Vector3s.MinValue;
                    // Sampled at 0.05, finer than the 0.1 used for morphing.
                    foreach (Vector3 pt in curve.GetDrawnVerticesForSpline(0.05f))
                    {
                        Vector3s v = Vector3s.Round(Vector3.TransformCoordinate(pt, m));

                        // Consecutive samples in the same voxel are skipped. The first voxel, or
                        // one that is among the previous voxel's 26 neighbours, is set alone; a
                        // larger jump is bridged with MakeContinuousLine so the outline has no
                        // gaps.
                        if (v != last)
                        {
                            // fix direction - continuous line
                            if ((last == Vector3s.MinValue) || (v.IsNeighbor26(last)))
                                bs[v] = true;
                            else
                            {
                                foreach (var cv in Util.MakeContinuousLine(last, v))
                                    bs[cv] = true;
                            }
                            last = v;
                        }
                    }
                }

                // connect curves
                for (int i = 0; i < freehands.Length - 1; ++i)
                {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[i + 1];
                    // As in Draw3DInterpolation, loops are expressed relative to the first curve,
                    // which is why the transform below is built from freehands[0].
                    Vector3 prevOffset = (src.WorldCenter - freehands[0].WorldCenter);
                    List<Vector3> drawList = Get3DInterpolationVertices(src, dest, prevOffset, lineSegmentSize);

                    Matrix m =  freehands[0].ToWorldTransform * 
                                image3dgrid.FromWorldTransform * 
                                Matrix.Translation(-0.5f, -0.5f, -0.5f);
                    // Vertices come in segment pairs k and k+1, and each pair is rasterised as a
                    // continuous voxel line.
                    for (int k = 0; k < drawList.Count - 1; k += 2)
                    {
                        Vector3s start = Vector3s.Round(Vector3.TransformCoordinate(drawList[k], m));
                        Vector3s end = Vector3s.Round(Vector3.TransformCoordinate(drawList[k + 1], m));

                        foreach (Vector3s cv in Util.MakeContinuousLine(start, end))
                            bs[cv] = true;
                    }
                }

                // now fill front and back curve
                Fill2DLoop(freehands.First(), bs);
                Fill2DLoop(freehands.Last(), bs);
            }
            
            // With shellonly set, the walls and end caps are returned without any filling.
            if (shellonly) // just the outline
                return bs;
            
            // perform operations ont bit streams.
            
            // get the outer-most border
            BitStream bits = bs.ConvertToBitStream(image3dgrid.PixelRegion);
            // Taken from the shell before dilation and used below to decide which empty regions
            // count as outside.
            BitStream border = bits.GetBorder();

            // dilate the bit stream with 1 voxel (fatten lines), then invert it
            bits.Dilate(1);
            bits.InvertAll();

            // make a clean bit stream to 'grow' the inside into.
            BitStream insideBits = new BitStream(((Region3i)bits.PixelRegion).Size);

            // Splits the empty space into connected parts; a part that shares no voxel with the
            // border is treated as enclosed and kept.
            var parts = bits.Segment(new DummyProgressTracker(null));
            foreach (BitStream part in parts) {
                // parts touching the border are outside
                if (part.CountIntersection(border) == 0)
                    insideBits.OrBits(part);
            }
            
            // fatten the inside a little bit.
            insideBits.Dilate(1);

            return BitStreamSystem.ConvertFromBitStream(insideBits);
        }

        // fills the 2D loop into the result bit stream
        private void Fill2DLoop(Spline2DModel loop, BitStreamSystem result)
        {
            // Looks up the grid from the curve's own top model, as GetEnclosedRegion does.
            var image3dgrid = loop.TopModel.GetFirstDecendantOfType<Image3DGrid>();

            Region3i region = image3dgrid.PixelRegion;

            // transform the plane into the local coordinates
            Plane plane = Plane.Transform(loop.WorldPlane,
                image3dgrid.FromWorldTransform *
                Matrix.Translation(-0.5f, -0.5f, -0.5f));

            // get dot products to find the dominant coordinate - then we can iterate a 2d plane in the other two
            float lx = System.Math.Abs(Vector3.Dot(plane.Normal, Vector3.UnitX));
            float ly = System.Math.Abs(Vector3.Dot(plane.Normal, Vector3.UnitY));
            float lz = System.Math.Abs(Vector3.Dot(plane.Normal, Vector3.UnitZ));

            // The axis with the largest absolute normal component is dominant, with ties going to
            // X, then Y. Example: a normal of (0.1, 0.2, 0.97) selects Z, so the loops run over X
            // and Y.
            float l = System.Math.Max(System.Math.Max(lx, ly), lz);

            if (l == lx)
            {
                // Each point of the face where the dominant coordinate is 0 is passed through
                // Plane.ProjectVector and the rounded result is set; the curve's own points are
                // not read in this method.
                int x = 0;
                for (int y = 0; y < region.Height; ++y)
                {
                    for (int z = 0; z < region.Depth; ++z)
                    {
                        Vector3 p = Plane.ProjectVector(plane, new Vector3(x, y, z));
                        result[Vector3s.Round(p)] = true;
                    }
                }
            }
            else if (l == ly)
            {
                for (int x = 0; x < region.Width; ++x)
                {
                    int y = 0;
                    for (int z = 0; z < region.Depth; ++z)
                    {
                        Vector3 p = Plane.ProjectVector(plane, new Vector3(x, y, z));
                        result[Vector3s.Round(p)] = true;
                    }
                }
            }
            else
            {
                for (int x = 0; x < region.Width; ++x)
                {
                    for (int y = 0; y < region.Height; ++y)
                    {
                        int z = 0;
                        Vector3 p = Plane.ProjectVector(plane, new Vector3(x, y, z));
                        result[Vector3s.Round(p)] = true;
                    }
                }
            }
        }

        // Frustum volume measurement.
        private double CalculateVolume_Frustum() {
            double volume = 0.0;
            if (((this.Children != null) 
                        && (this.Children.Count > 1))) {
                Spline2DModel[] freehands = this.GetSortedFreehands(true);
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[(i + 1)];
                    float height = System.Math.Abs(Plane.GetDistanceToPlane(src.WorldPlane, dest.WorldPlane.PointClosestToOrigin));
                    // Frustum formula (A1 + A2 + sqrt(A1 * A2)) * h / 3: areas of 100 and 200 with
                    // a gap of 5 give (300 + 141.42) * 5 / 3 = 735.7, reported as 0.736.
                    volume += (((((src.Area + dest.Area)
                                    + System.Math.Sqrt((src.Area * dest.Area))) 
                                    * height) 
                                    / 3.0));
                }
            }
            return (volume / 1000);
        }
        
        // Volume measurement using interpolation.
        private double CalculateVolume_Interpolation() {
            double volume = 0.0;
            if (((this.Children != null) 
                        && (this.Children.Count > 1))) {
                Spline2DModel[] freehands = this.GetSortedFreehands(true);
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    Spline2DModel src = freehands[i];
                    Spline2DModel dest = freehands[(i + 1)];
                    List<Vector2> src2D, dst2D;
                    // The source and destination step lists are paired so that intermediate
                    // outlines can be morphed as in DrawInMPR.
                    GetMorphOperations(src, dest, out src2D, out dst2D);
                    double AminN = src.Area;
                    double A1 = 0.0;
                    float totalDifference = System.Math.Abs(Plane.GetDistanceToPlane(src.WorldPlane, dest.WorldPlane.PointClosestToOrigin));
                    // Each pair's gap is cut at fractions 0.2 apart, so each inner slab is a fifth
                    // of the gap tall.
                    float percentDifference = (float)0.2;
                    float accumPercentDifference = percentDifference;
                    float heightDifference = accumPercentDifference * System.Math.Abs(totalDifference);
                    // Each pass morphs an outline at the current fraction, measures its area with
                    // ComputeArea and adds a frustum slab from the previous area to it; the new
                    // area then becomes the lower area of the next slab.
                    while ((percentDifference < 1)) {
                        List<Vector2> morphedCachedPoints = new List<Vector2>();
                        Vector2 prev = Vector2.Zero;
                        for (int j = 0; (j < src2D.Count); j++) {
                            Vector2 eachMorph = prev + (((1 - percentDifference) * src2D[j]) + (percentDifference * dst2D[j]));
                            morphedCachedPoints.Add(eachMorph);
                            prev = eachMorph;
                        }
                        A1 = this.ComputeArea(morphedCachedPoints.ConvertAll<PointF>(v2 => new PointF(v2.X, v2.Y)));
                        volume += (((AminN + A1) + System.Math.Sqrt((AminN * A1))) * heightDifference / 3.0);
                        AminN = A1;
                        percentDifference += accumPercentDifference;
                    }
                    // The final slab runs from the last fraction reached to the destination curve
                    // and takes the rest of the gap as its height, so the slabs together span the
                    // whole gap.
                    heightDifference = (((1 - (percentDifference - accumPercentDifference)) * totalDifference));
                    volume += (((AminN + dest.Area) + System.Math.Sqrt((AminN * dest.Area))) 
                                    * heightDifference / 3.0);
                }
            }
            return (volume / 1000);
        }
        
        private double ComputeArea(System.Collections.Generic.List<System.Drawing.PointF> pts) {
            // The bounding box of the points is widened by one unit and rounded outward, so the
            // whole region lies inside the scanned grid.
            int lowX = ((int)(System.Math.Floor(((double)(System.Linq.Enumerable.Min(pts, v => v.X) - 1)))));
            int highX = ((int)(System.Math.Ceiling(((double)(System.Linq.Enumerable.Max(pts, v => v.X) + 1)))));
            int lowY = ((int)(System.Math.Floor(((double)(System.Linq.Enumerable.Min(pts, v => v.Y) - 1)))));
            int highY = ((int)(System.Math.Ceiling(((double)(System.Linq.Enumerable.Max(pts, v => v.Y) + 1)))));
            using (System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath()) {
                // A closed cardinal spline with tension 0.5 through the points; AddClosedCurve
                // closes it, so the point list needs no repeated end point.
                gp.AddClosedCurve(pts.ToArray(), ((float)(0.5)));
                using (System.Drawing.Region r = new System.Drawing.Region(gp)) {
                    int count = 0;
                    // Counts the integer grid positions inside the region. Example: 314 hits with
                    // transformed unit lengths of 0.5 and 0.5 give 314 * 0.25 = 78.5.
                    for (int y = lowY; (y <= highY); y++) {
                        for (int x = lowX; (x <= highX); x++) {
                            if (r.IsVisible(((float)(x)), ((float)(y)))) {
                                count++;
                            }
                        }
                    }
                    // The cell area is the product of this model's transformed unit X and unit Y
                    // lengths.
                    double area = (Vector3.TransformedLength(Vector3.UnitX, this.ToWorldTransform) 
                                    * Vector3.TransformedLength(Vector3.UnitY, this.ToWorldTransform));
                    return (count * area);
                }
            }
        }
        
        private void GenerateIntermediateCurves(IDrawingContainer container) {
            // Morphs every neighbouring pair in stack order, adding FreehandModel children, then
            // fires ChangeSignal once with false; with fewer than two curves nothing happens.
            Spline2DModel[] freehands = this.GetSortedFreehands();
            if ((freehands.Length > 1)) {
                for (int i = 0; (i < (freehands.Length - 1)); i++) {
                    this.Morph(container, freehands[i], freehands[(i + 1)]);
                }
                this.ChangeSignal.Fire(container, false);
            }
        }
        
        private void GetMorphOperations(Spline2DModel srcModel, Spline2DModel targetModel, out List<Vector2> srcOp, out List<Vector2> dstOp) {
            // Both outlines are sampled at 0.1 and flattened to 2D by dropping Z, each in its
            // curve's own frame.
            float fidelity = (float)0.1;
            List<Vector2> srcVertices = srcModel.GetDrawnVerticesForSpline(fidelity).ConvertAll<Vector2>(v => new Vector2(v.X, v.Y));
            List<Vector2> targetVertices = targetModel.GetDrawnVerticesForSpline(fidelity).ConvertAll<Vector2>(v => new Vector2(v.X, v.Y));
            
            // Both outlines are turned to the same winding, so their steps run the same way round.
            if (!Util.IsMostlyClockwise(srcVertices))
                srcVertices.Reverse();

            if (!Util.IsMostlyClockwise(targetVertices))
                targetVertices.Reverse();

            // Both outlines start at their lowest vertex, which gives the pair a common starting
            // place.
            List<Vector2> srcStrings = ReorderVertices(srcVertices);
            List<Vector2> targetStrings = ReorderVertices(targetVertices);
            
            // close the loop back with the starting element
            srcStrings.Add(srcStrings[0]);
            targetStrings.Add(targetStrings[0]);
            
            List<Vector2> srcItems = new List<Vector2>();
            List<Vector2> targetItems = new List<Vector2>();
            // The list begins with the absolute start point, followed by the steps between
            // consecutive vertices; DrawInMPR and the volume code rebuild points by summing them.
            srcItems.Add(srcStrings[0]);
            for (int i = 0; i < srcStrings.Count - 1; ++i)
                srcItems.Add(srcStrings[i + 1] - srcStrings[i]);
            srcItems.Add(srcStrings[0] - srcStrings[srcStrings.Count - 1]);
                
            targetItems.Add(targetStrings[0]);
            for (int i = 0; i < targetStrings.Count - 1; ++i)
                targetItems.Add(targetStrings[i + 1] - targetStrings[i]);
            targetItems.Add(targetStrings[0] - targetStrings[targetStrings.Count - 1]);
                
            // Builds the edit distance table, then the cheapest pairing with zero padding; steps
            // count as matching only when exactly equal, such as (1,0) and (1,0).
            FindMinPath(ComputeDistances(srcItems, targetItems), srcItems, targetItems, out srcOp, out dstOp);
        }
        
        private void Morph(IDrawingContainer container, Spline2DModel srcModel, Spline2DModel targetModel) {
            float fidelity = (float)0.1;
            List<Vector2> srcVertices = srcModel.GetDrawnVerticesForSpline(fidelity).ConvertAll<Vector2>(v => new Vector2(v.X, v.Y));
            List<Vector2> targetVertices = targetModel.GetDrawnVerticesForSpline(fidelity).ConvertAll<Vector2>(v => new Vector2(v.X, v.Y));
            if (!Util.IsMostlyClockwise(srcVertices))
                srcVertices.Reverse();

            if (!Util.IsMostlyClockwise(targetVertices))
                targetVertices.Reverse();
            
            List<Vector2> srcStrings = ReorderVertices(srcVertices);
            List<Vector2> targetStrings = ReorderVertices(targetVertices);
            
            // close the loop back with the starting element
            srcStrings.Add(srcStrings[0]);
            targetStrings.Add(targetStrings[0]);
            List<Vector2> srcItems = new List<Vector2>();
            List<Vector2> targetItems = new List<Vector2>();
            // Unlike in GetMorphOperations, these lists hold only the steps; the start points are
            // passed separately to ReconstructCurves.
            for (int i = 0; i < srcStrings.Count - 1; ++i)
                srcItems.Add(srcStrings[i + 1] - srcStrings[i]);
            srcItems.Add(srcStrings[0] - srcStrings[srcStrings.Count - 1]);

            for (int i = 0; i < targetStrings.Count - 1; ++i)
                targetItems.Add(targetStrings[i + 1] - targetStrings[i]);
            targetItems.Add(targetStrings[0] - targetStrings[targetStrings.Count - 1]);

            // One edit step asks FindDistance for one intermediate curve.
            int editSteps = 1;
            List<Stack<Vector2>> curveList = FindDistance(srcItems, targetItems, editSteps);
            List<List<Vector2>> curveListPoints = ReconstructCurves(curveList, srcStrings[0], targetStrings[0]);
            for (int i = 0; i < curveListPoints.Count; i++) {
                // Curve i is placed at fraction (i + 1) / (count + 1) between the two planes, so a
                // single curve lands halfway.
                this.AddWeightedSpline(srcModel, targetModel, ((float)(i + 1)) / (float)(curveListPoints.Count + 1), curveListPoints[i]);
            }
        }
        
        private static List<Vector2> ReorderVertices(List<Vector2> vertices) {
            // Rotates the list to begin at the vertex with the smallest Y, keeping the cyclic
            // order; on ties the earliest vertex wins. Example: (0,5), (1,2), (2,2), (3,4) becomes
            // (1,2), (2,2), (3,4), (0,5).
            float minY = float.MaxValue;
            int lowestIndex = 0;
            for (int i = 0; i < vertices.Count; ++i) {
                Vector2 v = vertices[i];
                if (minY > v.Y) {
                    minY = v.Y;
                    lowestIndex = i;
                }
            }
            List<Vector2> newVertices = new List<Vector2>();
            newVertices.AddRange(vertices.GetRange(lowestIndex, vertices.Count - lowestIndex));
            newVertices.AddRange(vertices.GetRange(0, lowestIndex));
            return newVertices;
        }
        
        private static List<Stack<Vector2>> FindDistance(List<Vector2> srcStrings, List<Vector2> targetStrings, int editSteps) {
            int srcLen = srcStrings.Count + 1;
            int destLen = targetStrings.Count + 1;
            int[,] mat = ComputeDistances(srcStrings, targetStrings);
            int distanceOfCurves = mat[(srcLen - 1), (destLen - 1)];
            // Snapshots are taken at evenly spaced table values: a distance of 7 with one edit
            // step gives floor(7 / 2) + 1 = 4, so a curve is captured where the walk reaches the
            // value 3.
            int eachStepIncrement = (int)(System.Math.Floor(((double)(distanceOfCurves)) / ((double)((editSteps + 1)))) + 1);
            int r = (srcLen - 1), c = (destLen - 1);
            List<Stack<Vector2>> curveList = new List<Stack<Vector2>>();

            Stack<Vector2> morphStack = new Stack<Vector2>();
            int morphedCounts = 1;      
            int tempInsidecheck = mat[r, c];
            // Walks back from the bottom-right cell one step at a time, collecting target steps in
            // morphStack.
            while (tempInsidecheck > 0) {
                int rn, cn;
                FindBackTrackMin(mat, targetStrings, r, c, morphStack, out rn, out cn);
                r = rn; c = cn;
                if (mat[r, c] == (distanceOfCurves - (morphedCounts * eachStepIncrement))) {
                    // Copies morphStack in its own order, then pushes source steps r-1 down to 0,
                    // so enumerating it yields the source prefix up to row r followed by the
                    // collected target steps: a curve that is part source and part target.
                    Stack<Vector2> morph = new Stack<Vector2>(morphStack.ToList().Reverse<Vector2>());
                    for (int i = (r - 1); (i >= 0); i--)
                        morph.Push(srcStrings[i]);
                    morphedCounts++;
                    curveList.Add(morph);
                    // The loop ends once the value at the snapshot cell is zero; reaching cell (0,
                    // 0) without a snapshot also ends it.
                    tempInsidecheck = mat[r, c];
                }
                else {
                    if ((r == 0) 
                                && (c == 0)) {
                        break;
                    }
                }
            }
            return curveList;
        }

        // edit distance table between the two direction lists
        private static int[,] ComputeDistances(List<Vector2> srcStrings, List<Vector2> targetStrings) {
            // Levenshtein table: mat[r, c] is the fewest insertions, deletions and substitutions
            // that turn the first r source steps into the first c target steps. Example: [a, b]
            // against [a, c] gives a final value of 1.
            int srcLen = srcStrings.Count + 1;
            int destLen = targetStrings.Count + 1;
            int[,] mat = new int[srcLen, destLen];
            for (int c = 0; c < destLen; c++)
                mat[0, c] = c;
            for (int r = 0; r < srcLen; r++)
                mat[r, 0] = r;
            for (int r = 1; r < srcLen; r++) {
                for (int c = 1; c < destLen; c++) {
                    int cost = (srcStrings[r - 1] == targetStrings[c - 1]) ? 0 : 1;
                    mat[r, c] = System.Math.Min(System.Math.Min(mat[r - 1, c] + 1, mat[r, c - 1] + 1), mat[r - 1, c - 1] + cost);
                }
            }
            return mat;
        }

        // walks the distance table back and pairs up the source and target items, padding with zero vectors
        private static void FindMinPath(int[,] distances, List<Vector2> source, List<Vector2> target, out List<Vector2> start, out List<Vector2> end) {
            start = new List<Vector2>();
            end = new List<Vector2>();
            int r = distances.GetLength(0) - 1;
            int c = distances.GetLength(1) - 1;
            // Walks from the last cell back to (0, 0). A matching pair is taken diagonally when
            // that costs less than an insertion or deletion from the neighbours, and a mismatched
            // pair only when the diagonal is strictly lower than both neighbours. Otherwise a
            // source step is paired with zero when up is not above left, else a target step is
            // paired with zero.
            while ((r > 0) || (c > 0)) {
                // At the table's edges the missing neighbours count as int.MaxValue, so the walk
                // can only move along the edge.
                int left = (c == 0) ? int.MaxValue : distances[r, c - 1];
                int up = (r == 0) ? int.MaxValue : distances[r - 1, c];
                int diagonal = ((r == 0) || (c == 0)) ? int.MaxValue : distances[r - 1, c - 1];
                bool match = (r > 0) && (c > 0) && (source[r - 1] == target[c - 1]);
                if ((match && (diagonal < left + 1) && (diagonal < up + 1)) 
                            || (!match && (diagonal < left) && (diagonal < up))) {
                    start.Add(source[r - 1]);
                    end.Add(target[c - 1]);
                    r--;
                    c--;
                }
                else if (up <= left) {
                    start.Add(source[r - 1]);
                    end.Add(Vector2.Zero);
                    r--;
                }
                else {
                    start.Add(Vector2.Zero);
                    end.Add(target[c - 1]);
                    c--;
                }
            }
            // Reversed so that both lists run from start to end; each step adds one entry to each
            // list, so they always have equal length.
            start.Reverse();
            end.Reverse();
        }

        private static void FindMinPath<T>(int[,] distances, List<T> source, List<T> target, out List<T> start, out List<T> end) where T : System.IEquatable<T>, new() {
            start = new List<T>();
            end = new List<T>();
            int r = distances.GetLength(0) - 1;
            int c = distances.GetLength(1) - 1;
            // The same pairing for any equatable type, padded with new T(), but the loop ends as
            // soon as either index reaches 0, so leftover leading items on the other side are not
            // emitted.
            while ((r > 0) && (c > 0)) {
                int left = distances[r, c - 1];
                int up = distances[r - 1, c];
                int diagonal = distances[r - 1, c - 1];
                bool match = source[r - 1].Equals(target[c - 1]);
                if ((match && (diagonal < left + 1) && (diagonal < up + 1)) 
                            || (!match && (diagonal < left) && (diagonal < up))) {
                    start.Add(source[r - 1]);
                    end.Add(target[c - 1]);
                    r--;
                    c--;
                }
                else if (up <= left) {
                    start.Add(source[r - 1]);
                    end.Add(new T());
                    r--;
                }
                else {
                    start.Add(new T());
                    end.Add(target[c - 1]);
                    c--;
                }
            }
            start.Reverse();
            end.Reverse();
        }

        // one step back through the distance table, collecting the target items taken
        private static void FindBackTrackMin(int[,] distances, List<Vector2> target, int r, int c, Stack<Vector2> morph, out int rnew, out int cnew) {
            rnew = r;
            cnew = c;
            // Prefers moving up, which drops a source step and records nothing; then left, which
            // records target[c - 1]; otherwise diagonal, which also records target[c - 1]. At row
            // 0 or column 0, r and c stay unchanged.
            if ((r > 0) && (c > 0)) {
                int left = distances[r, c - 1];
                int up = distances[r - 1, c];
                int diagonal = distances[r - 1, c - 1];
                if ((up <= diagonal) && (up <= left)) {
                    rnew = r - 1;
                    return;
                }
                if ((left <= diagonal) && (left <= up)) {
                    cnew = c - 1;
                    morph.Push(target[c - 1]);
                    return;
                }
                rnew = r - 1;
                cnew = c - 1;
                morph.Push(target[c - 1]);
            }
        }

        private List<List<Vector2>> ReconstructCurves(List<Stack<Vector2>> curveList, Vector2 srcStart, Vector2 targetStart) {
            List<List<Vector2>> recomputedStacks = new List<List<Vector2>>();
            List<List<Vector2>> directionVectors = new List<List<Vector2>>();
            curveList.ForEach(stack => directionVectors.Add(stack.ToList()));
            int increment = directionVectors.Count + 1;
            for (int i = 0; i < directionVectors.Count; i++) {
                // The start point for curve i is (srcStart + targetStart) scaled by (i + 1) /
                // (count + 1), so with one curve it is the midpoint of the two start points; each
                // following point adds the next step.
                Vector2 addInitialPoint = (srcStart + targetStart) * (i + 1) / (float)increment;
                List<Vector2> individualStack = new List<Vector2>();
                individualStack.Add(addInitialPoint);
                for (int j = 0; j < directionVectors[i].Count; j++) {
                    individualStack.Add(individualStack[j] + directionVectors[i][j]);
                }
                recomputedStacks.Add(individualStack);
            }
            return recomputedStacks;
        }
        
        private void AddWeightedSpline(Spline2DModel first, Spline2DModel second, float wFactor, List<Vector2> pts) {
            FreehandModel intermediate = new FreehandModel();
            // The offset is wFactor times the vector between the two planes' points nearest the
            // origin, passed through the first curve's transforms and applied after the first
            // curve's parent transform.
            Matrix trans = Matrix.Translation(Vector3.TransformNormalLengthWithInverse((second.WorldPlane.PointClosestToOrigin - first.WorldPlane.PointClosestToOrigin) * wFactor, first.FromWorldTransform, first.ToWorldTransform));
            
            Matrix intermediateMatrix = first.ToParentTransform;
            intermediateMatrix *= trans;
            
            intermediate.ToParentTransform = intermediateMatrix;
            intermediate.Points = pts;
            intermediate.ModelFinished = true;
            this.Children.Add(intermediate);
        }

        private void AddSplineFromPoints(IDrawingContainer container, List<Vector2> pts) {
            // Only orthogonal MPR views get the morphed spline; other views add nothing.
            if ((container.FixedView & FixedView.GroupMprOrtho) == 0)
                return;
            // The previous morphed spline is unhooked from the menu handler and detached, and
            // CheckChildren then removes any other Spline2DModel descendant that is not a
            // permanent curve, so after this call one morphed spline remains.
            this._intermediateCurves.ForEach(curve =>
            {
                curve.MenuOpening -= this.FreehandVolume_MenuOpening;
                curve.RemoveFromParent();
            });
            this._intermediateCurves.Clear();
            this.CheckChildren();
            Spline2DModel spline = new Spline2DModel();
            // Built in the viewing container's planar frame so the morphed 2D points land on the
            // current slice. It is read-only once drawing is finished, and its menu is replaced by
            // the measure's.
            spline.ToParentTransform = container.GetPlanarReferenceTransform();
            spline.DrawnPoints = pts.ConvertAll<Vector3>(pt => new Vector3(pt.X, pt.Y, 0));
            spline.ModelFinished = true;
            spline.ReadOnly = (_drawMode == false);
            spline.ClickCreate += new System.EventHandler<MouseDrawingArgs>(this.spline_DrawingClick);
            spline.MenuOpening += new System.EventHandler<MenuArgs>(this.FreehandVolume_MenuOpening);
            this.Children.Add(spline);
            this._intermediateCurves.Add(spline);
        }
        
        private void spline_DrawingClick(object sender, MouseDrawingArgs e) {
        }
        
        private void CheckChildren() {
            // Removes every Spline2DModel descendant that is not listed in _permanentCurves.
            this
                .GetAllDecendantsOfType<Spline2DModel>().ForEach(spline => {
                    if ((System.Linq.Enumerable.Contains<Spline2DModel>(this._permanentCurves, spline) == false)) {
                        spline.RemoveFromParent();
                    }
                });
        }
    }
}
