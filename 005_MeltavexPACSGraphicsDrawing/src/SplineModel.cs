/*
 * Base model for a Catmull-Rom curve in model space, drawn as a line strip with optional
 * PointModel children acting as draggable handles for its control points. SetSplineControlPoints
 * and ShowControlPoints rebuild those handles through AddChildPoint, whose event handlers write
 * each moved handle back into the spline and fire ChangeSignal. The model also hit-tests mouse
 * rays against the curve, maps spline locations to world space, and samples the curve at fixed
 * steps in t, at screen-pixel spacing or at fixed lengths. Bookmarks, a label and a vessel
 * perimeter link ride along with the curve.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace Meltavex.PACS.Graphics.Drawing {
#region "Class"
public abstract class SplineModel : DrawingModel, ISplineModel {
    private SplineCatmullRom<Vector3> _spline = new SplineCatmullRom<Vector3>();
    /// <summary>
    /// Mirrors the spline's control points in insertion order; AddChildPoint inserts here and a
    /// handle's Removing handler deletes the same index.
    /// </summary>
    protected List<Vector3> _startPoints = new List<Vector3>();
    /// <summary>
    /// Dot size used both for new handles and for the dots drawn at them.
    /// </summary>
    protected float _pointSize = 5;
    protected string _label = "Unknown";
    protected SortableBindingList<Bookmark> _bookmarks = new SortableBindingList<Bookmark>();
    private VesselPerimeter _vesselPerimeter;

    public SplineModel()
        : base() {
        Color = PixelValue.Green;
        VisibleViews = FixedView.GroupAll;
        Id = Guid.NewGuid();
    }

    [XmlElement("Perimeter")]
    public Guid VesselPerimeterId { get; set; }

    [XmlIgnore]
    public VesselPerimeter VesselPerimeter {
        // Resolved lazily from the top model by VesselPerimeterId on first read and cached; the
        // object cast makes the null test bypass any user-defined == operator.
        get {
            if ((object)_vesselPerimeter == null) {
                _vesselPerimeter = TopModel.GetDecendantById<VesselPerimeter>(VesselPerimeterId);
            }
            return _vesselPerimeter;
        }
        set {
            _vesselPerimeter = value;
            // Keeps the serialized Id in step with the reference, Guid.Empty for null.
            VesselPerimeterId = (object)value == null ? Guid.Empty : value.Id;
        }
    }

    /// <summary>
    /// The spline in model space
    /// </summary>
    public SplineCatmullRom<Vector3> Spline {
        get { return _spline; }
        set { _spline = value; }
    }

    public SortableBindingList<Bookmark> Bookmarks {
        get { return _bookmarks; }
        set { _bookmarks = value; }
    }

    /// <summary>
    /// The name of this spline
    /// </summary>
    public string Text {
        get {
            // Null or empty label both read as an empty string.
            if (!string.IsNullOrEmpty(_label)) {
                return _label;
            } else {
                return string.Empty;
            }
        }
        set {
            // LabelChanged fires only on a real change.
            if (_label != value) {
                _label = value;
                OnLabelChanged(new EventArgs());
            }
        }
    }

    /// <summary>
    /// The cut angle in radians
    /// </summary>
    public float CutAngle { get; set; }

    #region ISplineModel Members

    public bool SplineIsValid {
        get { return _spline != null && _spline.Valid; }
    }

    public int CountControlPoints {
        get { return _startPoints.Count; }
    }

    public override bool ShouldContainerDrawChildren {
        get {
            return false;
        }
    }

    public override string ToString() {
        return Text;
    }

    #endregion ISplineModel Members

    #region IDrawingElement Members

    protected bool _readOnly;
    [XmlAttribute]
    public bool ReadOnly {
        get { return _readOnly; }
        // Each PointModel child is made immovable while read-only and movable otherwise; the flag
        // is not applied to handles added afterwards.
        set {
            _readOnly = value;
            for (int i = Children.Count - 1; i >= 0; i--) {
                if (Children[i] is PointModel) {
                    (Children[i] as PointModel).Moveable = !_readOnly;
                }
            }
        }
    }

    public override bool Moveable {
        get { return false; }
    }
    #endregion IDrawingElement Members

    #region IComparable Members

    public int CompareTo(object obj) {
        SplineModel tempSpline = obj as SplineModel;
        // Returns 0 only when Spline and Bookmarks are the same instances and Text is equal; every
        // other case, including non-SplineModel input, gives -1 or throws on the null result of
        // the as cast.
        if (Spline == tempSpline.Spline && Text == tempSpline.Text && Bookmarks == tempSpline.Bookmarks) {
            return 0;
        } else {
            return -1;
        }
    }

    #endregion IComparable Members

    #region Drawing

    public override void Draw(ImageDrawingArgs e) {
        IDrawingContainer container = e.Container;
        // Cross-curve cameras show nothing from this model or its children.
        if (container.Camera is CameraCrossCurve) {
            return;
        }

        // draw myself
        if (ModelValid && SplineIsValid) {
            DrawSpline(e);
            if (!ReadOnly) {
                // Handles are drawn only when editable and only in views outside the volume group.
                if ((container.FixedView & FixedView.GroupVolume) == 0) {
                    DrawChildPoints(e, container);
                }
            }
        }

        //draw children
        foreach (IDrawingModel child in Children) {
            // PointModel children are skipped here because DrawChildPoints already draws them as
            // one batch of dots.
            if (!(child is PointModel)) {
                if (child.IsVisibleInContainer(container)) {
                    child.Draw(e);
                }
            }
        }
    }

    protected virtual void DrawSpline(ImageDrawingArgs e) {
        DrawSpline(e, Spline, Color, ToWorldTransform);
    }

    /// <summary>
    /// Samples every segment at t steps of 0.1 and renders the result as one line strip in the
    /// given world transform.
    /// </summary>
    public static void DrawSpline(ImageDrawingArgs e, SplineCatmullRom<Vector3> spline, PixelValue color, Matrix toWorld) {
        List<Vector3> pts = GetDrawnVerticesForSpline(spline, 0.1f);
        e.Renderer.DrawSimple(DrawingType.LineStrip, pts, color, toWorld);
    }

    protected virtual void DrawChildPoints(ImageDrawingArgs e, IDrawingContainer container) {
        // draw point at control points
        List<Vector4> pts = new List<Vector4>();
        var childPoints = GetAllDecendantsOfType<PointModel>();
        foreach (PointModel point in childPoints) {
            if (point.IsVisibleInContainer(container)) {
                pts.Add(new Vector4(point.InParentPosition, _pointSize));
            }
        }

        e.Renderer.DrawDots(pts, Color, null, ToWorldTransform);
    }

    /// <summary>
    /// Returns drawing vertices for this spline using screen size in mm
    /// </summary>
    protected List<Vector3> GetDrawnVerticesForSpline(IDrawingContainer container) {
        List<Vector3> pts = new List<Vector3>();
        if (Spline.Valid) {
            // The strip opens at segment 0's C2; each segment then adds its interior samples
            // followed by its C3.
            pts.Add(Spline.GetSegment(0).C2);

            float scale = UniformScaleComponent * container.GetScreenPixelSize(WorldCenter);
            for (int i = 0; i < Spline.SegmentCount; i++) {
                double tScale = System.Math.Max(0.0001, scale / Spline.GetSegmentLength(i));

                for (double j = tScale; j < 1.0; j += tScale) {
                    pts.Add(Spline.GetSegment(i).GetPoint((float)j));
                }

                pts.Add(Spline.GetSegment(i).C3);
            }
        }

        return pts;
    }

    /// <summary>
    /// Returns drawing vertices for this spline using max segment size
    /// </summary>
    public List<Vector3> GetDrawnVerticesForSpline(float maxSegmentSize) {
        return GetDrawnVerticesForSpline(Spline, maxSegmentSize);
    }

    /// <summary>
    /// Returns drawing vertices for this spline using max segment size
    /// </summary>
    public static List<Vector3> GetDrawnVerticesForSpline(SplineCatmullRom<Vector3> spline, float maxSegmentSize) {
        List<Vector3> pts = new List<Vector3>();
        if (spline.Valid) {
            pts.Add(spline.GetSegment(0).C2);

            for (int i = 0; i < spline.SegmentCount; i++) {
                for (double j = maxSegmentSize; j < 1.0; j += maxSegmentSize) {
                    pts.Add(spline.GetSegment(i).GetPoint((float)j));
                }

                pts.Add(spline.GetSegment(i).C3);
            }
        }

        return pts;
    }

    #endregion Drawing

    #region BoundingBox & Intersect
    public override BoundingBox? WorldBoundingBox {
        get {
            if (SplineIsValid) {
                var pts = new List<Vector3>(Spline.ControlPoints.Count);
                // The first and last control points are left out of the box.
                for (int i = 1; i < Spline.ControlPoints.Count - 1; i++) {
                    pts.Add(Vector3.TransformCoordinate(Spline.ControlPoints[i], ToWorldTransform));
                }

                return BoundingBox.FromPoints(pts.ToArray());
            } else {
                return null;
            }
        }
    }

    public override bool IsVisibleInContainer(IDrawingContainer container) {
        if (container.Camera is CameraCrossCurve) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True when the ray passes within width of the curve, tested on ten straight pieces per
    /// segment.
    /// </summary>
    static bool DoesRayIntersect(SplineCatmullRom<Vector3> spline, Ray ray, float width) {
        for (int i = 0; i < spline.SegmentCount; i++) {
            var segment = spline.GetSegment(i);
            Vector3 last = segment.GetPoint(0f);
            for (int j = 1; j <= 10; j++) {
                Vector3 next = segment.GetPoint(j / 10f);
                if (Line.Distance(Line.NewSegment(last, next), ray) <= width) {
                    return true;
                }
                last = next;
            }
        }
        return false;
    }

    public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) {
        if (SplineIsValid) {
            // The ray is built in world space from the container, then moved into this model's
            // space so it can be tested against the untransformed spline.
            Ray ray = container.UnprojectRay(mousePoint.X,
                                                        mousePoint.Y);

            // translate into my coord system
            ray = Ray.TransformNormal(ray, FromWorldTransform);

            // translate pixel width to mm
            float mmWidth = (UniformScaleComponent * container.GetScreenPixelSize(WorldCenter)) * 8;

            bool result = DoesRayIntersect(_spline, ray, mmWidth);
            if (result) {
                // A hit sets the default cursor for this model.
                Cursor = DefaultCursor;
            }
            return result;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Convert mouse coordinate to world space
    /// </summary>
    public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container) {
        return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
    }
    #endregion BoundingBox & Intersect

    #region SetControlPoints

    public void SetSplineControlPoints(IEnumerable<Vector3> pts) {
        SetSplineControlPoints(pts, true);
    }

    public void SetSplineControlPoints(IEnumerable<Vector3> pts, bool addendPoints) {
        SetSplineControlPoints(pts, addendPoints, true);
    }

    public void SetSplineControlPoints(IEnumerable<Vector3> pts, bool addEndPoints, bool addPointModels) {
        // remove old control points
        using (ChangeSignal.SuspendedBlock) {
            if (addPointModels) {
                // Removing from the end keeps earlier indices valid while deleting.
                for (int i = Children.Count - 1; i >= 0; i--) {
                    if (Children[i] is PointModel) {
                        Children.RemoveAt(i);
                    }
                }
            }

            Spline.SetControlPoints(pts, addEndPoints);

            if (addPointModels) {
                // Handles are created from the spline's resulting control points, including any
                // end points the spline added, so handle i matches control point i.
                for (int i = 0; i < Spline.ControlPoints.Count; i++) {
                    AddChildPoint(i, Spline.ControlPoints[i]);
                }
            }

            ChangeSignal.Fire(null, false);
        }
    }

    public bool ShowControlPoints {
        get {
            // Control points count as shown whenever any PointModel child exists.
            return Children.Any((c) => c is PointModel);
        }
        set {
            // Rebuilds the handles only on a real change and then signals the top model, not this
            // one.
            if (ShowControlPoints != value) {
                // remove old points
                for (int i = Children.Count - 1; i >= 0; i--) {
                    if (Children[i] is PointModel) {
                        Children.RemoveAt(i);
                    }
                }

                if (value) {
                    // add points
                    for (int i = 0; i < Spline.ControlPoints.Count; i++) {
                        AddChildPoint(i, Spline.ControlPoints[i]);
                    }
                }

                TopModel.ChangeSignal.Fire(null, false);
            }
        }
    }

    /// <summary>
    /// Handle and start point are inserted at the same index as the control point; the handlers
    /// below rely on a handle's index in Children equalling its control-point index, which holds
    /// while PointModel children occupy the front of Children.
    /// </summary>
    public void AddChildPoint(int index, Vector3 pt) {
        _startPoints.Insert(index, pt);

        var point = new PointModel(_pointSize);
        // Handles are marked not to be saved; they are recreated from the spline's control points.
        point.ShouldSave = false;
        Children.Insert(index, point);
        point.Color = Color;
        point.ShowOnAllSlices = false;

        point.InParentPosition = pt;
        // When a handle moves, its control point is replaced in place, segment lengths are
        // recomputed so length-based queries stay correct, and this model's ChangeSignal fires.
        point.ChangeSignal.Fired += delegate(object sender, ChangeSignalArgs e) {
            int i = Children.IndexOf(point);
            Spline.ControlPoints.RemoveAt(i);
            Spline.ControlPoints.Insert(i, point.InParentPosition);
            Spline.ComputeSplineLengths();
            ChangeSignal.Fire(null, true);
        };
        // Removing a handle drops the matching start point and control point at the same index.
        point.Removing += delegate(object a, EventArgs b) {
            int i = Children.IndexOf(point);
            _startPoints.RemoveAt(i);
            Spline.ControlPoints.RemoveAt(i);
        };
        // A handle's context menu shows this spline's items instead of its own.
        point.MenuOpening += delegate(object sender, MenuArgs e) {
            e.ToolStripItems.Clear();
            AddToolStripItems(e.ToolStripItems, null);
        };
    }
    #endregion SetControlPoints

    #region SplineLocations

    public Vector3 GetWorldPosition(SplineLocation location) {
        Vector3 v = Spline.GetPosition(location);
        return Vector3.TransformCoordinate(v, ToWorldTransform);
    }

    public Vector3 GetWorldTangent(SplineLocation location) {
        Vector3 v = Spline.GetTangent(location);
        // Tangents are directions, so the normal transform applies rotation and scale but no
        // translation.
        return Vector3.TransformNormal(v, ToWorldTransform);
    }
    #endregion

    #region Events

    public event EventHandler LabelChanged;
    private void OnLabelChanged(EventArgs e) {
        if (LabelChanged != null) {
            LabelChanged(this, e);
        }
    }

    #endregion Events

    /// <summary>
    /// Find centerline of this model
    /// </summary>
    /// <returns></returns>
    public Line FindCenterline() {
        List<Vector3> pts = new List<Vector3>();
        for (int i = 1; i < Spline.ControlPoints.Count - 1; i++) {
            pts.Add(Vector3.TransformCoordinate(Spline.ControlPoints[i], ToWorldTransform));
        }
        int count = pts.Count / 2;

        Vector3 p1 = Vector3.Zero;
        Vector3 p2 = Vector3.Zero;
        for (int i = 0; i < count; i++) {
            p1 += pts[i];
        }
        for (int i = count; i < pts.Count; i++) {
            p2 += pts[i];
        }
        p1 = p1 / count;
        p2 = p2 / (pts.Count - count);

        return Line.NewSegment(p1, p2);
    }

    /// <summary>
    /// Compute an enumerable of SplineIndex locations that are subSegmentLengths apart
    /// </summary>
    public IEnumerable<SplineLocation> ComputeSplineSubsegmentLocations(float subSegmentLength) {
        List<SplineLocation> locations = new List<SplineLocation>();

        for (int segmentIndex = 0; segmentIndex < Spline.SegmentCount; segmentIndex++) {
            float segmentLength = (float)Spline.GetSegmentLength(segmentIndex);
            for (float len = 0; len < segmentLength; len += subSegmentLength) {
                locations.Add(new SplineLocation(segmentIndex, len / segmentLength));
            }
        }
        locations.Add(new SplineLocation(Spline.SegmentCount - 1, 1));

        return locations;
    }

    public bool HideFromCamera { get; set; }
}
#endregion Class
}
