/*
 * Lets a user find vessel-like regions in a 3D image series and turn paths through their
 * centerline trees into labeled splines. RegionPathFinder keeps three undoable values: the
 * regions, a freehand drawing in progress, and the spline list. All three are children of one
 * UndoRedoManager, so a transaction can group changes to them into a single undo step. Setting
 * FinderMode swaps in one nested Sub_* model that handles the mouse for that tool: seeding a
 * search, drawing, joining, erasing, picking endpoints or editing centerlines. Long work runs
 * through the sampler's background process. Results are written back through the undo values,
 * whose change events redraw the view, refresh bindings and call the active sub-model's
 * StateChange.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Meltavex.PACS.Graphics.Drawing;
using Meltavex.PACS.Graphics.Drawing.Settings;
using Meltavex.PACS.Graphics.Drawing.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace Meltavex.PACS.Graphics.Drawing {
    /// <summary>
    /// Base for finders whose subclasses supply the actual search, region growth and centerline
    /// computation through the three abstract methods further down.
    /// </summary>
    public abstract class RegionPathFinder : DrawingModel, INotifyPropertyChanged {
        /// <summary>
        /// Display options read through the static _settings instance, so every finder in the
        /// process shares the same values.
        /// </summary>
        public class Settings : SettingsBase {
			const bool debug = false;

			public bool HighlightInside = false;
			[Visibility(false)]
            public bool HighlightDiscovery = false;
			[Visibility(false)]
			public bool HighlightEdges = false;
			[Visibility(false)]
			public bool HighlightGrowPts = false;
			[Visibility(false)]
			public bool HighlightDeadEnds = false;

			[Visibility(false)]
			public bool CreateRegionDots = false;
			[Visibility(false)]
            public bool CreateCenterline = true;

            /// <summary>
            /// Colour for the path drawn between two picked endpoints in Endpoints mode.
            /// </summary>
            public PixelValue SelectedColor = PixelValue.White;

            /// <summary>
            /// Colour for spline point strips drawn by Draw, used for splines whose SplineId is
            /// Guid.Empty.
            /// </summary>
            public PixelValue LabeledColor = PixelValue.FromByte(0, 200, 0, 255);

            /// <summary>
            /// Colour for the centerline trees drawn by Draw, where voxels that belong to a spline
            /// are skipped.
            /// </summary>
            public PixelValue UnlabeledColor = PixelValue.FromByte(255, 128, 64, 255);

            public bool SculptVessel = true;
        }

        /// <summary>
        /// Voxel sets and centerline of one found region, in the sampler's image coordinates;
        /// RunFinder, AddNewRegion and the sub-models replace regions wholesale instead of editing
        /// them in place.
        /// </summary>
        public class Region: ICloneable<Region>
        {
            /// <summary>
            /// For the regions built by drawing or joining, Sampled holds the 26-neighbourhood of
            /// every Inside voxel; AddNewRegion ORs it in from each region it absorbs.
            /// </summary>
            public BitStreamSystem Sampled { get; set; }
            public BitStreamSystem Inside { get; set; }
            public float Min { get; set; }
            public float Max { get; set; }
            public float MinRadius { get; set; }
            /// <summary>
            /// Seed points of the region; a drawn or joined region starts with its two ends, and
            /// merging appends the clicks of every region absorbed.
            /// </summary>
            public List<Vector3s> Clicks { get; set; }
            /// <summary>
            /// Graph of voxel positions whose root-to-leaf chains give paths; spline points are
            /// taken from it by CreateSplinePointsFromTree, and hover picking searches its nodes.
            /// </summary>
            public TreeNode<Vector3s> CenterlineTree { get; set; }
            
            /// <summary>
            /// Working maps excluded from XML, so a region loaded from XML has these null until
            /// something fills them again.
            /// </summary>
            [XmlIgnore]
            public SparceArray<DistanceInfo> DistMap { get; set; }
            [XmlIgnore]
            public SparceArray<PathInfo> PathMap { get; set; }
            

            public Region Clone(bool deep)
            {
                // MemberwiseClone gives a shallow copy that shares every reference-typed property
                // with this region.
                var clone = (Region) MemberwiseClone();
                if (deep) {
                    if (Sampled != null) {
                        Sampled = Sampled.Copy();
                    }
                    if (Inside != null) {
                        Inside = Inside.Copy();
                    }
                    if (Clicks != null) {
                        Clicks = new List<Vector3s>(Clicks);
                    }
                    if (CenterlineTree != null) {
                        CenterlineTree = CenterlineTree.Copy();
                    }
                    if (DistMap != null) {
                        DistMap = DistMap.Copy();
                    }
                    if (PathMap != null) {
                        PathMap = PathMap.Copy();
                    }
                }
                return clone;
            }
        }
        /// <summary>
        /// Freehand path being drawn in DrawToExtend mode, in the coordinates that
        /// Sub_DrawToExtend.FromWorldTransform maps world points into.
        /// </summary>
        protected class DrawnVessel: ICloneable<DrawnVessel>
        {
            public List<Vector3> Path { get; set; }
            public DrawnVessel Clone(bool deep)
            {
                var clone = (DrawnVessel) MemberwiseClone();
                if (deep) {
                    Path = new List<Vector3>(Path);
                }
                return clone;
            }
        }

        /// <summary>
        /// A named path of voxel positions taken from a centerline tree, optionally tied to a
        /// SplineModel that displays it.
        /// </summary>
        public class SplineData : ICloneable<SplineData>
        {
            private Guid _id;
            public List<Vector3s> Points { get; set; }
            [XmlAttribute("Name")]
            public string Label { get; set; }
            [XmlIgnore]
            public SplineModel SplineModel { get; set; }

            /// <summary>
            /// Serialized as the Id attribute; it reports the attached SplineModel's Id when one is
            /// set and the stored value otherwise, so a write only shows through while SplineModel
            /// is null.
            /// </summary>
            [XmlAttribute("Id")]
            public Guid SplineId
            {
                get => this.SplineModel != null ? this.SplineModel.Id : _id;
                set => _id = value;
            }
			

            public SplineData Clone(bool deep)
            {
                var clone = (SplineData) MemberwiseClone();
                if (deep) {
                    Points = new List<Vector3s>(Points);
                }
                return clone;
            }
        }


  		/// <summary>
  		/// Parent of the three undo values below; BeginTransaction and CommitTransaction on it
  		/// group their changes into one undo step.
  		/// </summary>
  		protected readonly UndoRedoManager _undoRedo = new UndoRedoManager();
        /// <summary>
        /// Each of these values is replaced with a new list or object on every edit, never changed
        /// in place, so the previous value stays available for undo.
        /// </summary>
        protected readonly UndoRedoValue<List<Region>> _regions = new UndoRedoValue<List<Region>>();
        protected readonly UndoRedoValue<DrawnVessel> _drawing = new UndoRedoValue<DrawnVessel>();
        protected readonly UndoRedoValue<List<SplineData>> _splines = new UndoRedoValue<List<SplineData>>();
        protected string _seriesGuid;
        /// <summary>
        /// Lazily built by the Sampler property and cached from then on.
        /// </summary>
        protected ImageSampler _sampler;
        /// <summary>
        /// Raw spline selection; read it through SafeSplineIndex, because the list can shrink under
        /// it.
        /// </summary>
        private int _currentSpline;
        private bool _isBackgroundRunning;
        /// <summary>
        /// Counter appended to Name when Endpoints mode labels a new spline, for example "Artery
        /// 3"; it only ever goes up.
        /// </summary>
        protected int _nextNumber = 1;

        /// <summary>
        /// The field is set directly instead of through FinderMode, so a new finder starts with no
        /// sub-model attached and no notifications fired.
        /// </summary>
        public RegionPathFinder() {
            _finderMode = FinderMode.None;
            _regions.UndoRedoStateChanged += (s,e) => OnRegionStateChanged();
            _drawing.UndoRedoStateChanged += (s,e) => OnDrawingStateChanged();
            _splines.UndoRedoStateChanged += (s,e) => OnSplineStateChanged();
            // Registering the values as children lets one UndoRedo object undo and redo regions,
            // drawing and splines together.
            _undoRedo.AddChild(_regions);
            _undoRedo.AddChild(_drawing);
            _undoRedo.AddChild(_splines);
            ModelFinished = true;
            this.Cursor = LeftClickCursor;
            this.Moveable = false;
            this.DrawStage = DrawStage.Stage3_PostImage;
            this.DrawType = DrawType.Tool;
            this.VisibleViews = FixedView.GroupMprAny;
            this.Color = PixelValue.Green;
            WireupPropertyChanges();
        }

        /// <summary>
        /// Matched against Image3DModel.PresentationId when the sampler is first built; once the
        /// sampler exists, changing this value does not rebuild it.
        /// </summary>
        public string SeriesGuid {
            get { return _seriesGuid; }
            set {
                if (_seriesGuid != value){
                    _seriesGuid = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName) {
            var handlers = PropertyChanged;
            if (handlers != null) {
                handlers(this,new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// A second listener on spline changes, separate from OnSplineStateChanged, so bindings to
        /// the current spline refresh after undo, redo or any list replacement.
        /// </summary>
        void WireupPropertyChanges() {
            _splines.UndoRedoStateChanged += (s, e) => {
                OnPropertyChanged("CurrentSplineIndex");
                OnPropertyChanged("CurrentSplineData");
            };
        }
        [XmlIgnore]
        public bool IsBackgroundRunning {
            get { return _isBackgroundRunning; }
            set
            {
                if (_isBackgroundRunning != value)
                {
                    _isBackgroundRunning = value;
                    OnPropertyChanged("IsBackgroundRunning");
                }
            }
        }

        public IUndoRedo UndoRedo { 
            get
            {
                return _undoRedo;
            }
        }

        public UndoRedoValue<List<Region>> UndoRedoRegions
        {
            get
            {
                return _regions;
            }
        }

        /// <summary>
        /// Reading this when no list exists stores a new empty list through the undo value, so even
        /// a read can change _regions.Value.
        /// </summary>
        public List<Region> Regions {
            get {
                if (_regions.Value == null) {
                    _regions.Value = new List<Region>();
                }
                return _regions.Value;
            }
            set {
                if (_regions.Value != value) {
                    _regions.Value = value;
                }
            }
        }

        /// <summary>
        /// These counts read the raw value, so they do not create the list the way the Regions
        /// getter does.
        /// </summary>
        public bool RegionsMoreThan0 {
            get {
                return _regions.Value != null && _regions.Value.Count > 0;
            }
        }
        public bool RegionsMoreThan1 {
            get {
                return _regions.Value != null && _regions.Value.Count > 1;
            }
        }
        public bool SplinesMoreThan0 {
            get {
                return _splines.Value != null && _splines.Value.Count > 0;
            }
        }

        public UndoRedoValue<List<SplineData>> UndoRedoSplines
        {
            get
            {
                return _splines;
            }
        }

        public List<SplineData> Splines {
            get {
                if (_splines.Value == null) {
                    _splines.Value = new List<SplineData>();
                }
                return _splines.Value;
            }
            set {
                if (_splines.Value != value) {
                    _splines.Value = value;
                }
            }
        }

        /// <summary>
        /// Clamps an index into the spline list, or returns -1 when there are no splines; with 3
        /// splines, 5 gives 2 and -1 gives 0.
        /// </summary>
        private int SafeSplineIndex(int i) {
            if (_splines.Value == null || _splines.Value.Count == 0) {
                return -1;
            }
            return Math.Max(Math.Min(i, _splines.Value.Count - 1), 0);
        }

        /// <summary>
        /// The setter clamps first, then redraws the tool stage and raises both notifications only
        /// when the clamped index differs from the stored one.
        /// </summary>
        public int CurrentSplineIndex {
            get
            {
                return SafeSplineIndex(_currentSpline);
            }
            set
            {
                var i = SafeSplineIndex(value);
                if (_currentSpline != i) {
                    _currentSpline = i;
                    ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool);
                    OnPropertyChanged("CurrentSplineIndex");
                    OnPropertyChanged("CurrentSplineData");
                }
            }
        }
        [XmlIgnore]
        public SplineData CurrentSplineData {
            get {
                var i = SafeSplineIndex(_currentSpline);
                if (i >= 0) {
                    return _splines.Value[i];
                }
                return null;
            }
            set {
                if (_splines.Value != null) {
                    var i = _splines.Value.IndexOf(value);
                    if (i >= 0) {
                        CurrentSplineIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// One help line per mode, with the model's Name filled in; None and any other mode give an
        /// empty string.
        /// </summary>
        public string FinderHelpText
        {
            get
            {
                switch (FinderMode) {
                    case FinderMode.Centerline:
                        return "Drag control-points on the curve to change the path.";
                    case FinderMode.ClickToFind:
                        return String.Format("Click inside an unfound region of {0}.", Name);
					case FinderMode.DrawToExtend:
						return String.Format("Click at a starting point, then draw allong the {0}. Use the 4th mouse button to rotate obliquely.", Name);
					case FinderMode.Endpoints:
                        return "Drag existing endpoints of a path, or click the start and end to create a new path.";
                    case FinderMode.Erase:
                        return "Click on a path to remove it, or click on a unused branch to remove it.";
                    case FinderMode.Join:
                        return "Click on the endpoint of two different regions to join them with a straight line.";
                    case FinderMode.None:
                    default:
                        return "";
                }
            }
        }

		/// <summary>
		/// The constructor overwrites this initial value with FinderMode.None.
		/// </summary>
		FinderMode _finderMode = FinderMode.ClickToFind;

        [XmlIgnore]
        public FinderMode FinderMode {
            get
            {
                return _finderMode;
            }
            set
            {
                if (_finderMode != value) {
                    // Change signals are held back while models are removed and added, which
                    // avoids redrawing halfway through the switch.
                    using (ChangeSignal.SuspendedBlock)
                    {
                        // FinishWork runs before disposal so that a mode with pending work, such
                        // as a drawn path, can commit it first.
                        if (_subModel != null) {
                            _subModel.FinishWork();
                            _subModel.RemoveFromParent();
                            _subModel.Dispose();
                            _subModel = null;
                        }
                        _finderMode = value;
                        // FinderMode.None matches no case, so it leaves _subModel null and no tool
                        // is active.
                        switch (_finderMode) {
                            case FinderMode.Centerline:
                                _subModel = new Sub_Centerline(this);
                                break;
                            case FinderMode.ClickToFind:
                                _subModel = new Sub_ClickToFind(this);
                                break;
                            case FinderMode.DrawToExtend:
                                _subModel = new Sub_DrawToExtend(this);
                                break;
                            case FinderMode.Endpoints:
                                _subModel = new Sub_Endpoints(this);
                                break;
                            case FinderMode.Erase:
                                _subModel = new Sub_Erase(this);
                                break;
                            case FinderMode.Join:
                                _subModel = new Sub_Join(this);
                                break;
                        }
                        // The sub-model is added as a child of this model so that it receives
                        // drawing and mouse calls.
                        if (_subModel != null) {
                            Children.Add(_subModel);
                        }
						OnPropertyChanged("FinderMode");
                        OnPropertyChanged("FinderHelpText");
						// The top model is signalled after the new child is in place, so the
						// redraw already includes it.
						if (TopModel != null) {
                            TopModel.ChangeSignal.Fire();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Common state for the tool sub-models: the owning finder and up to two picked centerline
        /// nodes. _endPoint1Set records that the first pick has been committed by a click, and not
        /// just hovered.
        /// </summary>
        protected abstract class Sub_Base : CopyParentModel {
            protected RegionPathFinder _finder;
            protected bool _endPoint1Set;
            /// <summary>
            /// These hold nodes of the live centerline trees; StateChange in Join clears them when
            /// the data changes.
            /// </summary>
            protected TreeNode<Vector3s> _endPoint1;
            protected TreeNode<Vector3s> _endPoint2;
            public Sub_Base(RegionPathFinder finder) {
                _finder = finder;
            }
            /// <summary>
            /// Tests whether a node lies within 50 screen pixels of the mouse ray. It divides the
            /// world-space distance by the world size of one screen pixel at the node, for example
            /// 4.0 world units at 0.1 units per pixel gives 40 pixels, which passes.
            /// </summary>
            protected bool CloseEnough(IDrawingContainer container, Ray worldRay, TreeNode<Vector3s> node, bool snapCamera)
            {
                if (node == null) {
                    return false;
                }
                var worldClosest = Vector3.TransformCoordinate(node.Data, _finder.Sampler.ToWorldTransform);
                var screenPixel = container.GetScreenPixelSize(worldClosest);
                // A null node, such as when there is nothing to pick, returns false before any
                // transform is tried.
                if (Ray.Distance(worldRay, worldClosest) / screenPixel < 50f)
                {
                    // Moves the camera along its forward axis until its centre lies in the plane
                    // through the node, so the current slice passes through the picked point.
                    if (snapCamera) {
                        var camera = container.Camera;
                        var nearestOnForward = Plane.ProjectVector(new Plane(worldClosest, camera.CameraForward), camera.WorldCenter);
                        camera.ToParentTransform = camera.ToParentTransform * Matrix.Translation(nearestOnForward - camera.WorldCenter);
                        camera.ChangeSignal.Fire(container, true);
                    }
                    return true;
                }
                return false;
            }
            

            /// <summary>
            /// Every tool except Centerline asks for click-create handling with the left-click
            /// cursor.
            /// </summary>
            public override AnnotationMouseMode MouseMode {
                get {
                    Cursor = LeftClickCursor;
                    return AnnotationMouseMode.ClickCreate;
                }
            }

            /// <summary>
            /// Hooks called by the finder whenever the regions, drawing or splines change, and just
            /// before the sub-model is torn down.
            /// </summary>
            public virtual void StateChange() {
            }
            public virtual void FinishWork() {
            }
        }

        [XmlAttribute]
        public bool RanOnce { get; set; }


        /// <summary>
        /// Starts a search at the clicked point; all of the work happens in the finder's RunFinder.
        /// </summary>
        protected class Sub_ClickToFind : Sub_Base
        {
            public Sub_ClickToFind(RegionPathFinder finder) : base(finder) {}
            /// <summary>
            /// The tools respond in every view except 3D.
            /// </summary>
            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                Cursor = LeftClickCursor;
                return container.FixedView != FixedView.ThreeD;
            }
            public override void OnClickCreate(MouseDrawingArgs args)
            {
                // WorldCurrent is passed as the seed, so this call is never skipped by RanOnce.
                _finder.RunFinderAsync(args.DrawingContainer, worldSeed: args.WorldCurrent);
            }
            /// <summary>
            /// Sub-models report invalid, so they are never treated as a finished annotation on
            /// their own.
            /// </summary>
            public override bool ModelValid
            {
                get { return false; }
            }
            public override void Draw(ImageDrawingArgs e)
            {
            }
        }

        /// <summary>
        /// Lets the user draw a path by dragging from a start point. When the path ends near an
        /// existing centerline, or the mode is left, the path is turned into a thin region and
        /// merged through AddNewRegion.
        /// </summary>
        protected class Sub_DrawToExtend: Sub_Base
        {
            DraggingPoint _dragger;
            ITexture2D _dragTexture;
            public Sub_DrawToExtend(RegionPathFinder finder)
                : base(finder)
            {
                UpdateDragger();
            }
            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                Cursor = LeftClickCursor;
                return container.FixedView != FixedView.ThreeD;
            }
            /// <summary>
            /// While nothing is being drawn, keeps _endPoint1 on the centerline node under the
            /// cursor and moves the slice to it.
            /// </summary>
            public override void OnMouseMove(MouseDrawingArgs args)
            {
                base.OnMouseMove(args);
                if (_finder._regions.Value != null && _dragger == null)
                {
                    var wRay = args.DrawingContainer.UnprojectRay(args.ScreenCurrent.X, args.ScreenCurrent.Y);
                    var pRay = Ray.TransformDirected(wRay, _finder.Sampler.FromWorldTransform);
                    var closest = GetClosestNode(pRay, _finder.UndoRedoRegions.Value);
                    if (!CloseEnough(args.DrawingContainer, wRay, closest, true))
                    {
                        closest = null;
                    }
                    _endPoint1 = closest;
                }
            }


            /// <summary>
            /// Converts the click into this sub-model's local coordinates, where the DraggingPoint
            /// path also lives, and starts a new one-point drawing.
            /// </summary>
            public override void OnClickCreate(MouseDrawingArgs args)
            {
                // A new DrawnVessel replaces any drawing already in progress.
                var start = Vector3.TransformCoordinate(args.WorldCurrent, FromWorldTransform);
                _finder._drawing.Value = new DrawnVessel
                                           {
                                               Path = new List<Vector3>{
                                                   start
                                               }
                                           };
                UpdateDragger(); 
            }

            

            public override bool ModelValid
            {
                get { return false; }
            }
            public override void Draw(ImageDrawingArgs e)
            {
            }

            public override void StateChange()
            {
                UpdateDragger();
            }

            /// <summary>
            /// Runs both when the mode changes and when a drag ends snapped to a centerline; it
            /// first resets every MPR camera.
            /// </summary>
            public override void FinishWork()
            {
                base.FinishWork();
                foreach (var camera in TopModel.GetAllDecendantsOfType<CameraModel>()) {
                    if (FixedView.GroupMprAny.HasFlag(camera.FixedView)) {
                        camera.Reset(null);
                    }
                }

                // Nothing is committed unless both a drawing and its dragger exist.
                if (_finder._drawing.Value != null && _dragger != null)
                {
                    // The transaction stays open until the background completion handler commits
                    // it, so clearing the drawing and adding the region undo as one step.
                    _finder._undoRedo.BeginTransaction();
                    // Maps dragger-local points to world and then to image voxels; MakeContinuous
                    // fills gaps so neighbouring voxels touch.
                    var tx = _dragger.ToWorldTransform * _finder.Sampler.FromWorldTransform;
                    var path = _finder.MakeContinuous(_finder._drawing.Value.Path
                                       .Select(v => (Vector3s)Vector3.TransformCoordinate(v, tx)));
                    var Inside = new BitStreamSystem();
                    var Sampled = new BitStreamSystem();
                    // Path voxels become the region's Inside, and each one's 26-neighbourhood at
                    // distance 1 is marked as Sampled.
                    foreach (var node in path) {
                        Inside[node] = true;
                        foreach (var n in node.GetNeighbors26(1)) {
                            Sampled[n] = true;
                        }
                    }
                    // The path's first and last voxels become the seed clicks, and MinRadius 1
                    // marks the region as one voxel thick.
                    var newreg = new Region
                                     {
                                         Clicks = new List<Vector3s>(new[] { path.First(), path.Last() }),
                                         Inside = Inside,
                                         Sampled = Sampled,
                                         MinRadius = 1,
                                     };
                    _finder._drawing.Value = null;
                    // The worker reads the intensity at the first path voxel for Min and Max, then
                    // merges the region; the completion handler commits and redraws.
                    _finder.RunImageProcessAsync("Linking", (_s, _e) =>
                    {
                        ChangeSignal.SuspendEvents();
                        PixelValue pixel;
                        if (_finder.Sampler.GetPixelIntensity(path.First(), out pixel)) {
                            newreg.Min = pixel.R;
                            newreg.Max = pixel.R;
                        }
                        _finder.AddNewRegion(newreg, new ProgressTracker("Linking",(BackgroundWorker)_s));
                    }, (_s, _e) =>
                            {
                                // Commits the transaction opened above, then fires the change and
                                // resumes the events suspended in the worker.
                                _finder._undoRedo.CommitTransaction();
                                ChangeSignal.Fire();
                                ChangeSignal.ResumeEvents();
                            }, null, null);
                }
            }

            /// <summary>
            /// Rebuilds the drag handle from scratch whenever the drawing changes; with no drawing,
            /// it only triggers an image-stage redraw of the scene.
            /// </summary>
            void UpdateDragger()
            {
                if (_dragger != null)
                {
                    _dragger.RemoveFromParent();
                    _dragger.Dispose();
                    _dragger = null;
                }
                if (_finder._drawing.Value == null)
                {
                    _finder.Sampler.Scene.ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image);
                    return;
                }
                // The DraggingPoint is given the drawing's own Path list and an identity
                // transform, so it works in this sub-model's coordinates.
                Children.Add(_dragger = new DraggingPoint(_finder._drawing.Value.Path));
                TrackDisposable(_dragger);
                _dragger.ToParentTransform = Matrix.Identity;
                _dragger.Color = PixelValue.Magenta;
                // The handle texture is loaded once per sub-model and disposed along with it
                // through TrackDisposable.
                if (_dragTexture == null) {
                    using (var bmp = Resources.Bitmaps.GetBitmap("circle-2424.png")) {
                        _dragTexture = GraphicsProvider.CreateTextureWithBitmap(bmp, 1);
                        TrackDisposable(_dragTexture);
                    }
                }
                _dragger.Texture = _dragTexture;
                _dragger.Size = _dragTexture.PixelRegion.Width;
                // While dragging, if the last point is within 5 voxels of any centerline node,
                // SnapTo is set to that node's world position; otherwise it is cleared.
                _dragger.DragContinue += (sender, args) =>
                {
                    if (_dragger == null || _finder == null) {
                        return;
                    }
                    var worldPt = Vector3.TransformCoordinate(_dragger.Path.Last(), this.ToWorldTransform * _finder.Sampler.FromWorldTransform);
                    var closest = _finder.GetClosestNode(worldPt);
                    if (closest != null) {
                        var components = (worldPt - closest.Data).Length;
                        if (components < 5)
                        {
                            _dragger.SnapTo = Vector3.TransformCoordinate(closest.Data, _finder.Sampler.ToWorldTransform);
                            return;
                        }
                    }
                    _dragger.SnapTo = null;
                };
                // On release the dragged path is stored as a new drawing, which makes it undoable;
                // a snapped end finishes the work at once.
                _dragger.DragEnd += (sender, args) =>
                {
                    if (_dragger == null || _finder == null)
                    {
                        return;
                    }
                    _finder._drawing.Value = new DrawnVessel{Path = _dragger.Path};
                    if (_dragger.SnapTo != null) {
                        FinishWork();
                    }
                };
                _dragger.ChangeSignal.Fire();
            }
        }

        /// <summary>
        /// Joins two different regions with a straight voxel line. The first click commits the
        /// hovered endpoint, hover then picks an endpoint on another tree, and the second click
        /// builds and merges the line.
        /// </summary>
        protected class Sub_Join : Sub_Base
        {
            public Sub_Join(RegionPathFinder finder) : base(finder) {}

            /// <summary>
            /// Draws the pending segment and the second endpoint only after the first has been
            /// committed, and a dot for the first endpoint whenever one is hovered or set.
            /// </summary>
            public override void Draw(ImageDrawingArgs e) {
                if (_endPoint1Set && _endPoint1 != null && _endPoint2 != null)
                {
                    _finder.DrawLineStrip(new[] {_endPoint1.Data, _endPoint2.Data}, e, PixelValue.White);
                    _finder.DrawDot(_endPoint2.Data, e, 10, PixelValue.White);
                }
                if (_endPoint1 != null)
                {
                    _finder.DrawDot(_endPoint1.Data, e, 10, PixelValue.White);
                }
            }


            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                Cursor = LeftClickCursor;
                return container.FixedView != FixedView.ThreeD;
            }
            /// <summary>
            /// Hover updates the uncommitted endpoint: _endPoint1 before the first click, and
            /// _endPoint2 afterwards.
            /// </summary>
            public override void OnMouseMove(MouseDrawingArgs args)
            {
                base.OnMouseMove(args);
                if (_finder._regions.Value != null)
                {
                    var wRay = args.DrawingContainer.UnprojectRay(args.ScreenCurrent.X, args.ScreenCurrent.Y);
                    var pRay = Ray.TransformDirected(wRay, _finder.Sampler.FromWorldTransform);
                    TreeNode<Vector3s> closest;
                    // After the first click, the tree that owns _endPoint1 is left out of the
                    // search so the second point lands on a different region; with only one
                    // region, this filter is not applied.
                    if (_endPoint1Set && _endPoint1 != null && _finder._regions.Value.Count > 1) {
                        var excludedRoot = _endPoint1.GetHighestRoot();
                        closest = GetClosestNode(pRay, _finder._regions.Value.Where(r => r.CenterlineTree != excludedRoot));
                    } else {
                        closest = GetClosestNode(pRay, _finder.UndoRedoRegions.Value);
                    }
                    if (!CloseEnough(args.DrawingContainer, wRay, closest, true))
                    {
                        closest = null;
                    }
                    if (_endPoint1Set)
                    {
                        _endPoint2 = closest;
                    } else
                    {
                        _endPoint1 = closest;
                    }
                }
            }


            /// <summary>
            /// A click with no committed first point commits the hovered one; a later click does
            /// nothing unless a second point is hovered.
            /// </summary>
            public override void OnClickCreate(MouseDrawingArgs args)
            {
                if (!_endPoint1Set || _endPoint1 == null)
                {
                    _endPoint1Set = true;
                } else if (_endPoint2 != null)
                {
                    // Rasterizes the straight line between the two endpoints, marking each voxel
                    // Inside and its 26-neighbours as Sampled, just as drawn paths are handled.
                    var Inside = new BitStreamSystem();
                    var Sampled = new BitStreamSystem();
                    foreach (var node in _finder.MakeContinuousLine(_endPoint1.Data, _endPoint2.Data))
                    {
                        Inside[node] = true;
                        foreach (var n in node.GetNeighbors26(1)) {
                            Sampled[n] = true;
                        }
                    }
                    var newreg = new Region
                                     {
                                         Clicks = new List<Vector3s>(new[] { _endPoint1.Data, _endPoint2.Data }),
                                         Inside = Inside,
                                         Sampled = Sampled,
                                         MinRadius = 1,
                                     };
                    
                    // AddNewRegion merges the line with every existing region whose Inside it
                    // overlaps; the completion handler resets the pick state and redraws.
                    _finder.RunImageProcessAsync("Linking", (s, e) =>
                    {
                        ChangeSignal.SuspendEvents();
                        PixelValue pixel;
                        if (_finder.Sampler.GetPixelIntensity(_endPoint1.Data, out pixel)) {
                            newreg.Min = pixel.R;
                            newreg.Max = pixel.R;
                        }
                        _finder.AddNewRegion(newreg, new ProgressTracker("Linking", (BackgroundWorker) s));
                    }, (s, e) =>
                          {
                              _endPoint1Set = false;
                              _endPoint1 = null;
                              ChangeSignal.Fire();
                              ChangeSignal.ResumeEvents();
                          }, null, args.DrawingContainer);
                }
            }

            /// <summary>
            /// Any data change drops both picks, because they point into trees that may have been
            /// replaced.
            /// </summary>
            public override void StateChange()
            {
                _endPoint1 = _endPoint2 = null;
                _endPoint1Set = false;
            }
            public override bool ModelValid
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Nearest node to a ray among a tree's descendants, measured as perpendicular distance
        /// from the ray.
        /// </summary>
        private static TreeNode<Vector3s> GetClosestNode(Ray ray, TreeNode<Vector3s> root) {
            return root.GetAllDescendants().MinElement(n => Ray.Distance(ray, n.Data));
        }

        /// <summary>
        /// Takes the best node of each region's centerline tree, then the best among those.
        /// </summary>
        private static TreeNode<Vector3s> GetClosestNode(Ray ray, IEnumerable<Region> regions)
        {
            return regions.Select(r => GetClosestNode(ray, r.CenterlineTree)).
                MinElement(n => Ray.Distance(ray, n.Data));
        }

        /// <summary>
        /// Returns the voxel path from start to end through their shared tree. It works on a copy,
        /// so the live tree is not re-rooted.
        /// </summary>
        private static List<Vector3s> CreateSplinePointsFromTree(TreeNode<Vector3s> start, TreeNode<Vector3s> end)
        {
            // The nodes are found again by position in the copy, so start and end must both lie in
            // that tree.
            var tree = start.GetHighestRoot().Copy();
            start = tree.FindNode(start.Data);
            end = tree.FindNode(end.Data);
            // After re-rooting at start, the ancestor chain of end leads back to start; reversing
            // that chain gives the points in order from start to end.
            start.MakeNewRoot();
            return end.GetSelfAndAllAncestors().Reverse().Select(n => n.Data).ToList();
        }

        /// <summary>
        /// Removes either the spline under the cursor or the unlabeled branch of a centerline tree
        /// under it.
        /// </summary>
        protected class Sub_Erase : Sub_Base
        {
            public Sub_Erase(RegionPathFinder finder) : base(finder) {}
            /// <summary>
            /// Matches the spline whose point list contains the given voxel; when several do, the
            /// first in list order wins.
            /// </summary>
            SplineData FindSpline(Vector3s pt)
            {
                if (_finder._splines.Value != null)
                {
                    return _finder._splines.Value.FirstOrDefault(s => s.Points.Contains(pt));
                }
                return null;
            }


            /// <summary>
            /// Highlights in yellow whatever a click would delete.
            /// </summary>
            public override void Draw(ImageDrawingArgs e) {
                if (_endPoint1 != null)
                {
                    var spline = FindSpline(_endPoint1.Data);
                    if (spline != null)
                    {
                        _finder.DrawLineStrip(spline.Points, e, PixelValue.Yellow);
                    }
                    else { 
                        // Walks up from the hovered node while nodes are not spline points, and
                        // draws the subtree from the highest of them; a node marked in
                        // _splinePoints is in some spline's Points, so FindSpline has already
                        // matched it.
                        var tree = _endPoint1.GetSelfAndAllAncestors().TakeWhile(n => !_finder._splinePoints[n.Data])
                            .Last();
                        _finder.DrawTree(tree, e, PixelValue.Yellow, _finder._splinePoints);
                    }
                }
            }


            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                Cursor = LeftClickCursor;
                return container.FixedView != FixedView.ThreeD;
            }
            public override void OnMouseMove(MouseDrawingArgs args) {
                base.OnMouseMove(args);
                if (_finder._regions.Value != null) {
                    var wRay = args.DrawingContainer.UnprojectRay(args.ScreenCurrent.X, args.ScreenCurrent.Y);
                    var pRay = Ray.TransformDirected(wRay, _finder.Sampler.FromWorldTransform);
                    var closest = GetClosestNode(pRay, _finder.UndoRedoRegions.Value);
                    if (!CloseEnough(args.DrawingContainer, wRay, closest, true))
                    {
                        closest = null;
                    }
                    _endPoint1 = closest;
                }
            }


            /// <summary>
            /// Builds a new list without the spline, so the deletion is a single undoable
            /// replacement.
            /// </summary>
            void DeleteSpline(SplineData spline) {
                var splines = new List<SplineData>(_finder._splines.Value);
                splines.Remove(spline);
                _finder._splines.Value = splines;
            }

            /// <summary>
            /// Removes a branch by copying the owning region's tree and detaching the node there;
            /// if the node is a root, the whole region is dropped.
            /// </summary>
            void DeleteTree(TreeNode<Vector3s> root) {
                var reg = _finder.UndoRedoRegions.Value.FirstOrDefault(r => r.CenterlineTree.Contains(root));
                if (reg != null) {
                    // All regions are shallow-cloned into a new list, so the previous list held by
                    // the undo value keeps its original objects.
                    var newregion = reg.Clone(false);
                    var all = _finder._regions.Value.Select(r => r != reg ? r.Clone(false) : newregion).ToList();
                    newregion.CenterlineTree = reg.CenterlineTree.Copy();
                    var node = newregion.CenterlineTree.FindNode(root.Data);
                    // If the node is not found in the copy, nothing is assigned and the regions
                    // stay as they were.
                    if (node != null) {
                        if (node.Parent == null) {
                            all.Remove(newregion);
                        } else {
                            node.Parent.Children.Remove(node);
                        }
                        _finder._regions.Value = all;
                    }
                }
            }
            /// <summary>
            /// Clicks act only on a node that was hovered within range; afterwards a redraw is
            /// fired.
            /// </summary>
            public override void OnClickCreate(MouseDrawingArgs args)
            {
                if (_endPoint1 != null)
                {
                    var spline = FindSpline(_endPoint1.Data);
                    if (spline != null)
                    {
                        DeleteSpline(spline);
                    }else
                    {
                        var tree = _endPoint1.GetSelfAndAllAncestors().TakeWhile(n => !_finder._splinePoints[n.Data])
                            .Last();
                        DeleteTree(tree);
                    }
                    ChangeSignal.Fire();
                }
            }
            public override bool ModelValid
            {
                get { return false; }
            }
        }
        /// <summary>
        /// Creates splines from two clicked centerline nodes, and shows draggable start and end
        /// handles on every spline so its ends can be moved along the centerline.
        /// </summary>
        protected class Sub_Endpoints : Sub_Base
        {
            /// <summary>
            /// Container, in image coordinates, for the start and end PointModels of the spline
            /// handles.
            /// </summary>
            EmptyModel _endpointHolder;
            public Sub_Endpoints(RegionPathFinder finder) : base(finder) {
                StateChange();
            }
            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                Cursor = LeftClickCursor;
                return container.FixedView != FixedView.ThreeD;
            }
            /// <summary>
            /// Green dot for the first endpoint; once it is committed, a path in SelectedColor and
            /// a red dot for the hovered second endpoint.
            /// </summary>
            public override void Draw(ImageDrawingArgs e)
            {
                if (_endPoint1 != null)
                {
                    _finder.DrawDot(_endPoint1.Data, e, 10, PixelValue.Green);
                }
                if (_endPoint1Set && _endPoint2 != null)
                {
                    // FindPath between the nodes may return null, in which case only the dot is
                    // drawn.
                    var path = _endPoint1.FindPath(_endPoint2);
                    if (path != null) {
                        _finder.DrawLineStrip(path.Select(n=>n.Data), e, RegionPathFinder._settings.SelectedColor);
                    }
                    _finder.DrawDot(_endPoint2.Data, e, 10, PixelValue.Red);
                }
            }


            public override void OnMouseMove(MouseDrawingArgs args)
            {
                base.OnMouseMove(args);
                if (_finder._regions.Value != null)
                {
                    var wRay = args.DrawingContainer.UnprojectRay(args.ScreenCurrent.X, args.ScreenCurrent.Y);
                    var pRay = Ray.TransformDirected(wRay, _finder.Sampler.FromWorldTransform);
                    TreeNode<Vector3s> closest;
                    // After the first click, hover is limited to the tree that holds the first
                    // endpoint, since a spline can only follow one tree.
                    if (_endPoint1Set && _endPoint1 != null && _finder._regions.Value.Count > 1)
                    {
                        closest = GetClosestNode(pRay, _endPoint1.GetHighestRoot());
                    }
                    else
                    {
                        closest = GetClosestNode(pRay, _finder.UndoRedoRegions.Value);
                    }
                    if (!CloseEnough(args.DrawingContainer, wRay, closest, true))
                    {
                        closest = null;
                    }
                    if (_endPoint1Set)
                    {
                        _endPoint2 = closest;
                    }
                    else
                    {
                        _endPoint1 = closest;
                    }
                }
            }


            /// <summary>
            /// Picks by nearest node to the clicked point in image space, not by ray distance as
            /// hover does.
            /// </summary>
            public override void OnClickCreate(MouseDrawingArgs args)
            {
                // A click far from every centerline still picks that centerline's nearest node.
                var closest = _finder.GetClosestNode(Vector3.TransformCoordinate(args.WorldCurrent, _finder.Sampler.FromWorldTransform));
                if (closest != null) {
                    if (!_endPoint1Set || _endPoint1 == null)
                    {
                        _endPoint1 = closest;
                        _endPoint1Set = true;
                    }
                    else if (_endPoint1Set)
                    {
                        _endPoint1Set = false;
                        // The second node is looked up by position in the first node's tree; when
                        // it is not there, the picks are reset and no spline is made.
                        var node2 = _endPoint1.GetHighestRoot().FindNode(n=>n.Data == closest.Data);
                        if (node2 != null) {
                            var node1 = _endPoint1;
                            _endPoint1 = null;
                            // The spline is labelled with the model's Name and the next counter
                            // value, and its points follow the tree path.
                            var spline = new SplineData
                                             {
                                                 Label = String.Format("{0} {1}", Name, _finder._nextNumber++),
                                                 Points = CreateSplinePointsFromTree(node1, node2)
                                             };
                            var newspline = new List<SplineData>();
                            if (_finder._splines.Value != null)
                            {
                                newspline.AddRange(_finder._splines.Value);
                            }
                            newspline.Add(spline);
                            _finder._splines.Value = newspline;
                            // Selects the new spline by writing the field directly, without the
                            // change notification that the CurrentSplineIndex setter would raise.
                            _finder._currentSpline = newspline.Count - 1;
                        }
                    }
                }
            }

            /// <summary>
            /// Every data change rebuilds all handles, so they follow undo, redo and rerouting.
            /// </summary>
            public override void StateChange()
            {
                base.StateChange();
                AddEndpointsForAllSplines();
            }

            /// <summary>
            /// Disposes the handle container, then adds handles again for the splines whose
            /// SplineId is not Guid.Empty.
            /// </summary>
            public override void FinishWork()
            {
                base.FinishWork();
                if (_endpointHolder != null)
                {
                    _endpointHolder.RemoveFromParent();
                    _endpointHolder.Dispose();
                    _endpointHolder = null;
                }
                if (_finder._splines.Value != null)
                {
                    foreach (var spline in _finder._splines.Value)
                    {
                        if (spline.SplineId != Guid.Empty)
                        {
                            AddEndpointsForSpline(spline);
                        }
                    }
                }
            }

            /// <summary>
            /// Disposes the old handles before creating new ones, so handles are never doubled.
            /// </summary>
            void AddEndpointsForAllSplines()
            {
                if (_endpointHolder != null)
                {
                    _endpointHolder.RemoveFromParent();
                    _endpointHolder.Dispose();
                    _endpointHolder = null;
                }
                if (_finder._splines.Value != null)
                {
                    foreach (var spline in _finder._splines.Value)
                    {
                        AddEndpointsForSpline(spline);
                    }
                }
            }

            /// <summary>
            /// Splines with fewer than two points get no handles.
            /// </summary>
            void AddEndpointsForSpline(SplineData spline) {
                if (spline.Points == null || spline.Points.Count < 2) {
                    return;
                }
                if (_endpointHolder == null) {
                    _endpointHolder = new EmptyModel();
                    // With the sampler's ToWorldTransform as its parent transform, child positions
                    // can be set straight in voxel coordinates.
                    _endpointHolder.ToParentTransform = _finder.Sampler.ToWorldTransform;
                    Children.Add(_endpointHolder);
                }
                // The owning region is the first one whose Inside contains the spline's first
                // point.
                var region = _finder.GetRegionForSplineData(spline);
                var start = new PointModel();
                var end = new PointModel();
                _endpointHolder.Children.Add(start);
                _endpointHolder.Children.Add(end);

                start.InParentPosition = spline.Points.First();
                start.Color = PixelValue.Green;
                start.Size = 10;
                start.ShowOnAllSlices = true;
                // Dragging snaps the handle to the nearest node of the region's tree; on release
                // the spline is rerouted, and the closure's spline variable is updated so the next
                // drag replaces the new instance.
                start.DragEdit += (s, e) =>
                                      {
                                          var pRay = Ray.TransformDirected(
                                              e.DrawingContainer.UnprojectRay(
                                              e.ScreenCurrent.X, e.ScreenCurrent.Y),
                                              _endpointHolder.FromWorldTransform);
                                          // The ray is brought into the holder's space, which is
                                          // image coordinates, before it is compared with node
                                          // positions.
                                          var closest = GetClosestNode(pRay, region.CenterlineTree);
                                          start.InParentPosition = closest.Data;
                                          if (e.DragOp == DragOp.End) {
                                              spline = _finder.RerouteSpline(Vector3s.Round(start.InParentPosition), Vector3s.Round(end.InParentPosition), spline, region);
                                          }
                                      };
                end.InParentPosition = spline.Points.Last();
                end.Color = PixelValue.Red;
                end.Size = 10;
                end.ShowOnAllSlices = true;
                end.DragEdit += (s, e) =>
                                    {
                                        var pRay = Ray.TransformDirected(
                                            e.DrawingContainer.UnprojectRay(e.ScreenCurrent.X,
                                                                            e.ScreenCurrent.Y),
                                            _endpointHolder.FromWorldTransform);
                                        var closest = GetClosestNode(pRay, region.CenterlineTree);
                                        end.InParentPosition = closest.Data;
                                        if (e.DragOp == DragOp.End) {
                                            spline = _finder.RerouteSpline(Vector3s.Round(start.InParentPosition), Vector3s.Round(end.InParentPosition), spline, region);
                                        }
                                    };
            }
            public override bool ModelValid
            {
                get { return false; }
            }
        }

        /// <summary>
        /// Replaces a spline with a clone whose points follow the tree between the new ends; the
        /// clone is appended to the end of a new list, so the spline moves to last place.
        /// </summary>
        private RegionPathFinder.SplineData RerouteSpline(Vector3s start, Vector3s end, SplineData spline, Region region) {
            var splines = new List<SplineData>(_splines.Value);
            splines.Remove(spline);
            // A deep clone keeps the old instance unchanged in the previous undo state.
            spline = spline.Clone(true);
            splines.Add(spline);
            spline.Points = CreateSplinePointsFromTree(region.CenterlineTree.FindNode(start), region.CenterlineTree.FindNode(end));
            // Clearing the id makes Draw render the spline as a plain point strip.
            spline.SplineId = Guid.Empty;
            _splines.Value = splines;
            return spline;
        }

        /// <summary>
        /// Centerline mode takes no clicks of its own; it only switches spline models between
        /// read-only and editable.
        /// </summary>
        protected class Sub_Centerline : Sub_Base
        {
            public Sub_Centerline(RegionPathFinder finder) : base(finder)
            {
                StateChange();
            }
            public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container)
            {
                return false;
            }
            public override bool ModelValid
            {
                get { return false; }
            }
            public override void Draw(ImageDrawingArgs e)
            {
            }

            /// <summary>
            /// Called at construction and on every data change, so the editable state follows
            /// whether this mode is active.
            /// </summary>
            public override void StateChange()
            {
                SetSplinesEditable(this._finder.FinderMode == FinderMode.Centerline);
            }

            /// <summary>
            /// Only children that are SplineModels and whose Id matches some spline's SplineId are
            /// affected.
            /// </summary>
            void SetSplinesEditable(bool editable) {
                if (_finder._splines.Value != null)
                {
                    foreach (var spline in Children.Where(c=>_finder._splines.Value.Any(c1=>c1.SplineId == c.Id))
                                                    .OfType<SplineModel>()) {
                        spline.ReadOnly = !editable;
                        spline.ShowControlPoints = editable;
                    }
                }
            }

            public override void FinishWork()
            {
                SetSplinesEditable(false);
            }

            /// <summary>
            /// Reports no mouse mode with the default cursor, unlike the click-create tools.
            /// </summary>
            public override AnnotationMouseMode MouseMode {
                get {
                    Cursor = DefaultCursor;
                    return AnnotationMouseMode.None;
                }
            }
        }

        /// <summary>
        /// The tool for the current FinderMode, or null when the mode is None.
        /// </summary>
        private Sub_Base _subModel;
        /// <summary>
        /// Does nothing while no sampler can be found. Otherwise it marks the finder busy and
        /// suspends change events until the completion handler has run.
        /// </summary>
        protected void RunImageProcessAsync(String title, DoWorkEventHandler doWork, RunWorkerCompletedEventHandler workCompleted, object runArgument, IDrawingContainer container)
        {
            if (Sampler != null) {
                // Without a container, the first open form's handle is used, which requires at
                // least one open form.
                var handle = container != null ? container.Handle : Application.OpenForms[0].Handle;
                IsBackgroundRunning = true;
                ChangeSignal.SuspendEvents();
                // The finally block clears the busy flag and resumes events even when the caller's
                // completion handler throws.
                Sampler.RunImageProcessAsync(title, doWork, (s, e) => {
                    try {
                        workCompleted(s, e);
                    } finally {
                        IsBackgroundRunning = false;
                        ChangeSignal.ResumeEvents();
                    }
                }, runArgument, handle);
            }
        }
        /// <summary>
        /// Starts a search in the background. Exceptions from RunFinder are written to Trace and
        /// not rethrown; afterwards every CameraCrossCurve updates its position.
        /// </summary>
        public virtual void RunFinderAsync(IDrawingContainer container, Vector3? worldSeed = null)
        {
            // A call without a seed runs at most once per finder; a seeded call always runs.
            if (!worldSeed.HasValue && RanOnce) {
                return;
            }
            if (!worldSeed.HasValue) {
				RanOnce = true;
			}
            RunImageProcessAsync("Finding", (sender, e) => {
                try {
                    RunFinder(sender as BackgroundWorker, worldSeed);
                } catch (Exception ex) {
                    Trace.WriteLine(ex.Message);
                    Trace.WriteLine(ex.StackTrace);
                }
            }, (sender, e) =>
            {
                foreach (var curveModel in TopModel.GetAllDecendantsOfType<CameraCrossCurve>()) {
                    curveModel.UpdatePosition(false);
                }
            }, null, container);

        }
        /// <summary>
        /// This base version needs a seed point and throws ArgumentException without one, which
        /// RunFinderAsync catches and traces.
        /// </summary>
        protected virtual void RunFinder(BackgroundWorker worker, Vector3? worldPt) {
			if (worldPt == null) {
				throw new ArgumentException();
			}
            var startpt = Vector3s.Round(Vector3.TransformCoordinate(worldPt.Value, Sampler.FromWorldTransform));
            var progressTracker = new ProgressTracker("Finding Vessel", worker);
            var regions = _regions.Value;
            if (regions != null) {
                foreach (var reg in regions) {
                    // A seed inside an existing region grows that region: a deep clone is extended
                    // and put back at the same index, and the other regions are deep-cloned into
                    // the new list.
                    if (reg.Inside[startpt]) {
                        var newreg = reg.Clone(true);
                        RunFinderExistingRegion(newreg, startpt, progressTracker);
                        var oldregs = _regions.Value;
                        // The old region is left out, and its extended clone is inserted where it
                        // was, so for [A, B, C] with B seeded the result is [A, B', C].
                        var newregs = oldregs.Where(r => r != reg).Select(r => r.Clone(true)).ToList();
                        newregs.Insert(oldregs.IndexOf(reg), newreg);
                        _regions.Value = newregs;
                        return;
                    }
                }
            }
            // A seed outside every region starts a new one; the union of all existing Inside
            // voxels is handed to the subclass as otherInside.
            var otherInside = new BitStreamSystem();
            if (_regions.Value != null) {
                foreach (var r in _regions.Value) {
                    foreach (var bs in r.Inside.GetBitStreams()) {
                        otherInside.OrBits(bs);
                    }
                }
            }
            // The new region then goes through AddNewRegion, which may merge it and compute its
            // centerline under a child progress tracker named Centerline.
            var newRegion = RunFinderNewRegion(otherInside, startpt, progressTracker);
            AddNewRegion(newRegion, progressTracker.NewChild("Centerline", 0.4));

        }

        protected abstract void RunFinderExistingRegion(Region region, Vector3s start, ProgressTracker progressTracker);
        protected abstract Region RunFinderNewRegion(BitStreamSystem otherInside, Vector3s start, ProgressTracker progressTracker);
        protected abstract void ComputeCenterlineTree(Region newreg, IProgressTracker progressTracker);

        /// <summary>
        /// Absorbs every existing region whose Inside overlaps the new one and keeps the rest, so
        /// regions [A, B] with A overlapping become [new+A, B].
        /// </summary>
        protected virtual void AddNewRegion(Region newreg, IProgressTracker progressTracker) {
            var allRegs = _regions.Value;
            var regs = new List<Region>();
            regs.Add(newreg);

            var computeCenterline = false;

            if (allRegs != null) {
                foreach (var r in allRegs) {
                    if (r.Inside.CountIntersection(newreg.Inside) == 0) {
                        regs.Add(r);
                    } else {
                        // Merging combines the clicks, ORs the voxel sets, takes the smaller
                        // MinRadius and widens the Min to Max range, and forces the centerline to
                        // be recomputed.
                        computeCenterline = true;
                        newreg.Clicks.AddRange(r.Clicks);
                        if (r.Sampled != null) {
                            newreg.Sampled.OrBits(r.Sampled);
                        }
                        newreg.Inside.OrBits(r.Inside);
                        newreg.MinRadius = Math.Min(newreg.MinRadius, r.MinRadius);
                        newreg.Max = Math.Max(newreg.Max, r.Max);
                        newreg.Min = Math.Min(newreg.Min, r.Min);
                    }
                }
            }
            // Splines whose first point falls inside the merged region are dropped, because the
            // tree they came from is being replaced.
            var allSplines = _splines.Value ?? new List<SplineData>();
            var newsplines = new List<SplineData>(allSplines);
            foreach (var spline in allSplines.Where(s=>newreg.Inside[s.Points.First()]).ToArray()) {
                newsplines.Remove(spline);
            }
            // The region and spline updates are committed as one undo step.
            _undoRedo.BeginTransaction();
            // The centerline is computed only when regions were merged or the region has none yet,
            // so a region that comes in with a tree and absorbs nothing keeps it.
            if (computeCenterline || newreg.CenterlineTree == null ) {
                ComputeCenterlineTree(newreg, progressTracker);
            }            
            _regions.Value = regs;
            _splines.Value = newsplines;
            _undoRedo.CommitTransaction();
        }

        /// <summary>
        /// Appends by building a new list, so the addition is undoable.
        /// </summary>
        protected virtual void AddNewSplineData(SplineData spline) {
            var splines = new List<SplineData>();
            if (_splines.Value != null) {
                splines.AddRange(_splines.Value);
            }
            splines.Add(spline);
            _splines.Value = splines;
        }
        /// <summary>
        /// Builds a display-only FreehandPath for a spline: read-only, ignored by the mouse, shown
        /// in orthogonal MPR views, and with its context menu replaced by this model's menu.
        /// </summary>
        protected virtual FreehandPath CreateSplineModel(SplineData spline) {
            var model = new FreehandPath();
            model.Text = spline.Label;
            model.ModelFinished = true;
            model.ReadOnly = true;
            model.HideFromMouse = true;
            // Clears the path's own menu items and adds the finder's items instead.
            model.MenuOpening += (sender, args) =>
                                     {
                                         args.ToolStripItems.Clear();
                                         OnMenuOpening(args);
                                     };
            // Voxel points are converted to world coordinates, then approximated with a
            // Catmull-Rom spline using the given arguments.
            model.DrawnPoints = spline.Points.Select(p => Vector3.TransformCoordinate(p, Sampler.ToWorldTransform)).ToList();
            model.Spline.SetControlPointsWithApproximation(model.DrawnPoints, 4, SplineSmoothingType.CatmullRom, 0.21f);
            model.SetSplineControlPoints(model.Spline.ControlPoints);
            model.VisibleViews = FixedView.GroupMprOrtho;
            return model;
        }

        /// <summary>
        /// Places the spline's label at its middle point; with 7 points that is the point at index
        /// 3.
        /// </summary>
        protected LabelModel CreateSplineLabelModel(RegionPathFinder.SplineData spline) {
            var middle = Vector3.TransformCoordinate(spline.Points[spline.Points.Count / 2], Sampler.ToWorldTransform);
            var model = new LabelModel
            {
                VisibleViews = FixedView.Axial | FixedView.Coronal | FixedView.Sagittal | FixedView.ThreeD,
                Alignment = ContentAlignment.MiddleRight,
                Pad = 20,
                ToParentTransform = Matrix.Translation(middle),
                Font = {Size = 14},
                Text = spline.Label,
            };
            model.MenuOpening += (sender, args) =>
                                     {
                                         args.ToolStripItems.Clear();
                                         OnMenuOpening(args);
                                     };
            return model;
        }

        /// <summary>
        /// One shared settings instance for all finders.
        /// </summary>
        private static Settings _settings = new Settings();

        /// <summary>
        /// Collects every node with a parent, together with that parent, as consecutive point
        /// pairs, skipping nodes set in ignore, and draws them in voxel coordinates.
        /// </summary>
        protected void DrawTree(TreeNode<Vector3s> root, ImageDrawingArgs e, PixelValue color, IBitStream ignore) {
            if (Sampler != null) {
                var points = new List<Vector3>();

                // The root is left out by the HasParent filter, so every collected node has a
                // parent to pair with.
                foreach (var node in root.GetAllDescendants(n => n.HasParent)) {
                    if (!ignore[node.Data]) {
                        points.Add(node.Data);
                        points.Add(node.Parent.Data);
                    }
                }
                e.Renderer.DrawSimple(DrawingType.LineStrip, points, color, Sampler.ToWorldTransform);
            }
        }
        /// <summary>
        /// Draws nothing until a sampler is available, because the voxel-to-world transform comes
        /// from it.
        /// </summary>
        protected void DrawLineStrip(IEnumerable<Vector3s> points, ImageDrawingArgs e, PixelValue color) {
            if (Sampler != null) {
                e.Renderer.DrawSimple(DrawingType.LineStrip, points.Select(p => (Vector3)p), color, Sampler.ToWorldTransform);
            }
        }
        /// <summary>
        /// Dots are drawn in voxel coordinates through the sampler's world transform.
        /// </summary>
        protected void DrawDot(Vector3s point, ImageDrawingArgs e, float size, PixelValue color) {
            e.Renderer.DrawDot(point, 10, color, null, Sampler.ToWorldTransform);
        }

        /// <summary>
        /// Yields the points of a path, inserting points in gaps so that consecutive points are neighbors.
        /// </summary>
        IEnumerable<Vector3s> MakeContinuous(IEnumerable<Vector3s> path) {
            // Steps one voxel per axis toward the next point until the two points are
            // 26-neighbours; from (0,0,0) to (3,1,0) it yields (1,1,0), then (2,1,0), then
            // (3,1,0).
            Vector3s? last = null;
            foreach (var p in path) {
                while (last.HasValue && !p.IsNeighbor26(last.Value)) {
                    var p2 = last.Value;
                    p2.X += (short)Math.Sign(p.X - p2.X);
                    p2.Y += (short)Math.Sign(p.Y - p2.Y);
                    p2.Z += (short)Math.Sign(p.Z - p2.Z);
                    last = p2;
                    yield return p2;
                }
                last = p;
                yield return p;
            }
        }

        /// <summary>
        /// Rasterizes a straight line from a to b, both included, moving one voxel along the
        /// longest axis per step.
        /// </summary>
        IEnumerable<Vector3s> MakeContinuousLine(Vector3s a, Vector3s b) {
            yield return a;
            var aa = a;
            var delta = (Vector3)(b - a);
            // m is the largest absolute axis difference, so step changes that axis by exactly 1
            // and the others by less.
            var m = Math.Max(Math.Abs(delta.X), Math.Max(Math.Abs(delta.Y), Math.Abs(delta.Z)));
            var step = delta / m;
            var i = 0;
            while (!aa.IsNeighbor26(b)) {
                i++;
                // Adding .5 before the cast to short rounds non-negative coordinates; for
                // a=(0,0,0), b=(4,2,0) and step (1,.5,0), it yields (1,1,0), (2,1,0), (3,2,0) and
                // then b.
                aa = new Vector3s((short)(a.X + .5f + i * step.X), (short)(a.Y + .5f + i * step.Y), (short)(a.Z + .5f + i * step.Z));
                yield return aa;
            }
            // b is added after the loop stops on a neighbour, unless the last point already equals
            // b.
            if (aa != b) {
                yield return b;
            }
        }

        /// <summary>
        /// First region whose Inside contains the spline's first point; First throws if no region
        /// does.
        /// </summary>
        Region GetRegionForSplineData(SplineData splineData) {
            if (_regions.Value != null) {
                return _regions.Value.First(r => r.Inside[splineData.Points.First()]);
            }
            return null;
        }

        /// <summary>
        /// Nearest centerline node by squared Euclidean distance in voxel coordinates: best node
        /// per region first, then best across regions.
        /// </summary>
        private TreeNode<Vector3s> GetClosestNode(Vector3 v) {
            if (_regions.Value != null) {
                return _regions.Value.Select(r => r.CenterlineTree.GetAllDescendants().
                                                   MinElement(n => Vector3.DistanceSquared(v, n.Data)))
                    .MinElement(n => Vector3.DistanceSquared(v, n.Data));
            }
            return null;
        }

        /// <summary>
        /// Built on first use from every Image3DModel under the top model whose PresentationId
        /// matches SeriesGuid; it stays null while the model has no parent or no image matches.
        /// </summary>
        protected ImageSampler Sampler {
            get {
                if (_sampler == null) {
                    if (Parent != null) {
                        var texture3ds = TopModel.GetAllDecendantsOfType<Image3DModel>()
                                                 .Where(image3d => image3d != null && image3d.PresentationId == _seriesGuid).ToList();
                        if (texture3ds.Count > 0)
                        {
                            _sampler = new ImageSampler(texture3ds);
                        }
                    }
                }
                return _sampler;
            }
        }



        // ******* Events ***********
        private readonly BitStreamSystem _splinePoints = new BitStreamSystem();

        /// <summary>
        /// Lets the active tool react, refreshes bindings, and refreshes the red Region highlight:
        /// the union of all Inside voxels when HighlightInside is on, otherwise none.
        /// </summary>
        protected virtual void OnRegionStateChanged()
        {
            if (_subModel != null)
            {
                _subModel.StateChange();
            }
            OnPropertyChanged("RegionsMoreThan0");
            OnPropertyChanged("RegionsMoreThan1");
            // Turning the highlight on changes image pixels, so the image stage is redrawn;
            // otherwise only the tool overlay is redrawn.
            if (Sampler != null) {
                Sampler.ClearHighlight("Region");
                if (_regions.Value != null && _settings.HighlightInside) {
                    var bs = new BitStreamSystem();
                    foreach (var reg in _regions.Value) {
                        bs.OrBits(reg.Inside);
                    }
                    Sampler.HighlightPixel(bs, HighlightColor.Red, "Region");
                    ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image);
                } else {
                    ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool);
                }
            }
        }

        /// <summary>
        /// A new or cleared drawing is passed to the active tool, which in DrawToExtend rebuilds
        /// the drag handle.
        /// </summary>
        protected virtual void OnDrawingStateChanged() {
            if (_subModel != null) {
                _subModel.StateChange();
            }
        }

        /// <summary>
        /// Rebuilds _splinePoints from every spline point; Draw and Erase use this set to tell
        /// spline voxels apart from unlabeled centerline voxels.
        /// </summary>
        protected virtual void OnSplineStateChanged() {
            _splinePoints.ClearBits();
            if (_splines.Value == null || _splines.Value.Count == 0) {
                _currentSpline = 0;
            } else {
                foreach (var spline in _splines.Value) {
                    foreach (var p in spline.Points) {
                        _splinePoints[p] = true;
                    }
                }
                
                // Keeps the selection in range after splines are removed, and resets it to 0 when
                // there are none.
                _currentSpline = Math.Min(_currentSpline, _splines.Value.Count - 1);
            }
            if (_subModel != null) {
                _subModel.StateChange();
            }
            OnPropertyChanged("SplinesMoreThan0");
            ChangeSignal.Fire(null, false, DrawStage.Stage3_PostImage, DrawType.Tool);
        }



        // ******* DrawingModel ***********

        public override bool ModelValid
        {
            // The finder counts as a valid annotation only once it holds at least one spline.
            get
            {
                return _splines.Value != null && _splines.Value.Count > 0;
            }
        }

		/// <summary>
		/// Check if this model should be displayed on the container
		/// </summary>
		public override bool IsVisibleInContainer(IDrawingContainer container)
		{
			// Visible when the container's fixed view shares at least one flag with VisibleViews.
			return (container.FixedView & this.VisibleViews) != 0;
		}
        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container)
        {
            return container.TransformContainerToWorld(mousePoint.X, mousePoint.Y, container.DefaultDrawingPlane);
        }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) {
            return false;
        }

		// ******* Drawing ***********
        public override void Draw(ImageDrawingArgs e){
            // Centerline trees are shown in every tool mode except None and Centerline, with
            // spline voxels skipped so labeled parts are not drawn twice.
            if (_regions.Value != null && FinderMode != FinderMode.None && FinderMode != FinderMode.Centerline) {
				foreach (var reg in _regions.Value) {
					DrawTree(reg.CenterlineTree, e, _settings.UnlabeledColor, _splinePoints);
				}
			}
            if (_splines.Value != null) {
                // Only splines with an empty id are drawn here, such as rerouted splines or
                // splines not tied to a SplineModel.
                foreach (var spline in _splines.Value.Where(s => s.SplineId == Guid.Empty))
                {
                    DrawLineStrip(spline.Points, e, _settings.LabeledColor);
                }
            }
        }

		#region MenuStrip

		/// <summary>
		/// No click menu and no menu items are offered for this model itself.
		/// </summary>
		public override bool HasClickMenu {
			get
			{
                return false;
            }
		}

		public override void AddToolStripItems(ToolStripItemCollection menu, IDrawingContainer container) {
		}

		#endregion
	}

}
