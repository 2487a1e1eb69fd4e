/*
 * Holds the root of a drawing scene: a DrawingModel that wires every added descendant for change
 * notification, tracks the world bounding box, and keeps per-series window/level volume settings,
 * image loaders, named resources, region highlights and the active session. Alongside that it
 * keeps a static registry of cameras and of bookmark syncs (pairs of bookmarks on two different
 * splines), shared by every instance. When a registered cross-curve camera moves along its spline,
 * the syncs between its spline and each other camera's spline define piecewise-linear ranges that
 * move those cameras to the matching location. Highlight edits only set a dirty flag, and the
 * highlights are pushed to the Image3DModel descendants on the next Draw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;//NOTE: MUST ADD .NET REFERENCE in Visual Studio to use.
using System.Linq;
using System.Xml.Serialization;
using Meltavex.PACS.Graphics.Drawing.Modules.Highlighting;

namespace Meltavex.PACS.Graphics.Drawing
{
    public class SceneModel : DrawingModel, System.ComponentModel.INotifyPropertyChanged
    {
        //Histogram used to store data for Auto Levels algorithm in ScrollBarWidget.cs, when scrollbar is released.
        [XmlIgnore]//do not serialize.
        public Histogram _histogram;
        /// <summary>
        /// Static, so the camera registry and the syncs below are shared by every SceneModel
        /// instance rather than owned by one scene.
        /// </summary>
        static List<ICamera> _cameras = new List<ICamera>();

        //Keeps track of how many connections are in the scene
        public struct BookmarkSync : IComparable
        {
            /// <summary>
            /// Item1 is bookmark A and Item2 is bookmark B. A default instance has no pair until
            /// FillSync succeeds.
            /// </summary>
            Tuple<Bookmark, Bookmark> _connection;

            /// <summary>
            /// Gets the location of a certain bokkmark in the sync.
            /// </summary>
            /// <param name="spline">Spline ID</param>
            /// <returns></returns>
            public double GetPos(Guid spline)
            {
                // Returns the location of whichever bookmark lies on the given spline, checking A
                // first. -1 means the spline is in neither bookmark.
                if (_connection.Item1.Spline == spline)
                {
                    return _connection.Item1.Location;
                }
                if (_connection.Item2.Spline == spline)
                {
                    return _connection.Item2.Location;
                }
                return -1;
            }

            public Bookmark BookmarkA
            {
                get
                {
                    return _connection.Item1;
                }
            }
            public Bookmark BookmarkB
            {
                get
                {
                    return _connection.Item2;
                }
            }
            public Guid SplineA 
            { 
                get 
                { 
                    return _connection.Item1.Spline; 
                } 
            }
            public double LocationA
            {
                get 
                { 
                    return _connection.Item1.Location; 
                }
            }
            public Guid SplineB 
            { 
                get 
                { 
                    return _connection.Item2.Spline; 
                } 
            }
            public double LocationB 
            { 
                get 
                { 
                    return _connection.Item2.Location; 
                } 
            }

            /// <summary>
            /// Equality by unordered pair: delegates to the two-bookmark overload with the other
            /// sync's A and B.
            /// </summary>
            public int CompareTo(object obj)
            {
                var other = (BookmarkSync)obj;
                return this.CompareTo(other._connection.Item1, other._connection.Item2);
            }

            /// <summary>
            /// Result 0 means both syncs hold the same two bookmarks in either order. If one side
            /// matches, the result is the comparison of the remaining pair. If nothing matches, it
            /// is -1. Callers only test for 0, so the non-zero values do not form an ordering.
            /// </summary>
            public int CompareTo(Bookmark otherA, Bookmark otherB)
            {
                if (this.BookmarkA.CompareTo(otherA) == 0)
                {
                    return this.BookmarkB.CompareTo(otherB);
                }
                if (this.BookmarkB.CompareTo(otherB) == 0)
                {
                    return this.BookmarkA.CompareTo(otherA);
                }
                if (this.BookmarkA.CompareTo(otherB) == 0)
                {
                    return this.BookmarkB.CompareTo(otherA);
                }
                if (this.BookmarkB.CompareTo(otherA) == 0)
                {
                    return this.BookmarkA.CompareTo(otherB);
                }
                return -1;
            }

            /// <summary>
            /// Returns a bookmark, where 0 is A and 1 is B, -1 if neither.
            /// </summary>
            /// <param name="Spline_Id">Spline ID to fetch</param>
            /// <returns></returns>
            public int Contains(Guid spline)
            {
                // A is checked first, so if both bookmarks were on the same spline this would
                // report 0. SetSync rejects that case before a sync is built.
                if (this.SplineA == spline) return 0;
                if (this.SplineB == spline) return 1;
                return -1;
            }

            /// <summary>
            /// Checks if sync contains A xor B
            /// </summary>
            /// <param name="A"></param>
            /// <param name="B"></param>
            /// <returns></returns>
            public bool Contains(Guid A, Guid B)
            {
                // True when each of the two spline IDs matches either spline of this sync, in
                // either order. With A equal to B, a single matching spline is enough.
                if (this.Contains(A) != -1 && this.Contains(B) != -1)
                {
                    return true;
                }
                return false;
            }
            
            /// <summary>
            /// Returns 1 when bm equals bookmark A, 0 when it equals bookmark B, and -1 otherwise.
            /// Callers only test for a value above -1.
            /// </summary>
            public int Contains(Bookmark bm)
            {
                if (bm.CompareTo(this.BookmarkA) == 0)
                {
                    return 1;
                }
                if (bm.CompareTo(this.BookmarkB) == 0)
                {
                    return 0;
                }
                return -1;
            }

            /// <summary>
            /// Connects the splines in your current construct while validating
            /// the the connection is valid.
            /// 
            /// This method should not be used unless it is absolutley nessesary
            /// as bookmark sync handling should be locked inside of the scene model.
            /// </summary>
            /// <param name="A">First Bookmark</param>
            /// <param name="B">Second Bookmark</param>
            /// <returns>Returns whether the connection is valid or not
            /// the valididty is determined if the bookmarks are valid with their cmaeras</returns>
            public bool FillSync(Bookmark A, Bookmark B)
            {
                // Validates against the static scene-wide list, so a nested struct can reach the
                // outer class's private static method and field. On failure _connection is left
                // unchanged.
                if (isValidSync(_syncs, A, B))
                {
                    _connection = new Tuple<Bookmark, Bookmark>(A, B);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Writes the number onto both bookmark objects. -1 marks them as no longer synced, and
            /// 0..n-1 is their index in the sync list.
            /// </summary>
            public void updateSyncNumber(int num)
            {
                this.BookmarkA.SyncNum = num;
                this.BookmarkB.SyncNum = num;
            }

        }
        [XmlIgnore]
        public bool FixedPlaneSpacing = false;
        /// <summary>
        /// Returns the live static list, so edits made through it bypass the renumbering done by
        /// SetSync and RemoveSyncs.
        /// </summary>
        public List<BookmarkSync> Syncs { get { return _syncs; } }
        public bool ModalityIsCT
        {
            get
            {
                // NOTE: this is some sloppy was to do this
                Image3DModel topImage = GetAllDecendantsOfType<Image3DModel>().FirstOrDefault();
                // Only the first Image3DModel found among the descendants decides, and the
                // modality is compared case-insensitively. A scene without images reports false.
                return topImage != null && topImage.PixelRegion.PixelInfo.Modality.ToUpper() == "CT";
            }
        }

        public static void RegisterCamera(ICamera camera)
        {
            // Duplicate registration is ignored, so the camera is subscribed to
            // SplineLocationChanged once and its movement reaches RegisteredCameraMoved once.
            if (!_cameras.Contains(camera))
            {
                _cameras.Add(camera);
                (camera as CameraEndoscopic).SplineLocationChanged += RegisteredCameraMoved;
            }
        }
        public static void UnregisterCamera(ICamera camera)
        {
            if (_cameras.Contains(camera))
            {
                List<BookmarkSync> toRemove = new List<BookmarkSync>();
                foreach (BookmarkSync s in _syncs)
                {
                    // Only cross-curve cameras with a spline remove syncs. A sync is dropped when
                    // either of its splines is that camera's spline.
                    if (camera is CameraCrossCurve && ((camera as CameraCrossCurve).SplineCurve != null))
                    {
                        var crosscurve = camera as CameraCrossCurve;
                        if (crosscurve.SplineCurve.Id == s.SplineA || crosscurve.SplineCurve.Id == s.SplineB)
                        {
                            toRemove.Add(s);
                            continue;
                        }
                    }
                    
                }
                // Removal happens after the loop because _syncs cannot be modified while it is
                // being enumerated. RemoveSyncs also renumbers the remaining syncs.
                RemoveSyncs(toRemove);
                (camera as CameraEndoscopic).SplineLocationChanged -= RegisteredCameraMoved;
                _cameras.Remove(camera);
            }
        }

        /// <summary>
        /// Sets a sync with a max amount of 10 unqiue syncs created.  
        /// </summary>
        /// <param name="bookmark">Bookmark 1</param>
        /// <param name="other">Botkmark 2</param>
        /// <returns>Returns the sync number of the new sync. If -1, one of the elements was null or one could not be added.</returns>
        public static int SetSync(Bookmark bookmark, Bookmark other)
        {
            // A bookmark cannot be synced to another on its own spline, and a null on either side
            // is rejected.
            if (bookmark == null || other == null || bookmark.Spline == other.Spline)
            {
                return -1;
            }
            
            foreach (var b in _syncs)//error checking (or is it)
            {
                // The same unordered pair already exists, so nothing changes and -1 is returned.
                if (b.CompareTo(bookmark, other) == 0) 
                { 
                    return -1; 
                }
            }
            // Each bookmark ends up in at most one sync: any sync already holding either bookmark
            // is dropped first. This removal stays in effect even if the validation below then
            // fails.
            RemoveSync(bookmark);
            RemoveSync(other);//Remove both of them first because possibily someone has a merge fetish

            var sync = new BookmarkSync();
            // FillSync rejects a pair that would cross an existing sync between the same two
            // splines (see isValidSync).
            if (sync.FillSync(bookmark, other))
            {
                _syncs.Add(sync);
                SetSyncNums();
                // The count after adding is the new sync's index plus one. With two syncs already
                // present this returns 3, while SetSyncNums gives the new pair sync number 2.
                return _syncs.Count;
            }
            else
            {
                return -1;
            }
        }
        
        /// <summary>
        /// Removes a sync from existance
        /// </summary>
        /// <param name="bm">The Bookmark in the Other sync you would like to remove</param>
        public static void RemoveSync(Bookmark bm)
        {
            // Every sync that contains bm as either bookmark is collected and then removed in one
            // pass.
            if (bm == null) return;
            List<BookmarkSync> rem = new List<BookmarkSync>();
            foreach (var sync in _syncs)
            {
                if (sync.Contains(bm) > -1)
                {
                    rem.Add(sync);
                }
            }
            RemoveSyncs(rem);
        }

        public static void RemoveSyncs(List<BookmarkSync> toRemove)
        {
            // An empty list returns early, so no renumbering happens.
            if (toRemove.Count < 1) return;
            foreach (var TR in toRemove)
            {
                // Resets the removed bookmarks to -1 before the sync leaves the list. The
                // survivors are then renumbered from 0.
                TR.updateSyncNumber(-1);
                _syncs.Remove(TR);
            }
            SetSyncNums();
        }

        /// <summary>
        /// Updates the SyncNumbers for the syncs contained in the scenemodel
        /// </summary>
        public static void SetSyncNums()
        {
            // Sync numbers always equal list positions, so removing index 1 of three syncs makes
            // the old index 2 become 1.
            for (int i = 0; i < _syncs.Count; ++i)
            {
                _syncs[i].updateSyncNumber(i);
            }
        }

        /// <summary>
        /// Re-entrancy guard: moving the other cameras raises their own location events, which
        /// would otherwise re-enter this handler and feed back into the camera that started the
        /// move.
        /// </summary>
        private static bool _updatingCameraPositions = false;
        public static void RegisteredCameraMoved(object sender, EventArgs e)
        {
            if (!_updatingCameraPositions && sender is ICamera)
            {
                _updatingCameraPositions = true;
                try
                {
                    // Only cross-curve cameras with a spline can drive the others. The finally
                    // block still clears the guard on these early returns.
                    var movingCamera = sender as CameraCrossCurve;
                    if (movingCamera == null)
                        return;
                    var movingSpline = movingCamera.SplineCurve;
                    if (movingSpline == null)
                        return;
                    double loc = movingCamera.ComputeDistanceToCurveOrigin();
                    // Starts with the moving spline so that neither it nor any spline shared by
                    // several cameras is moved more than once per event.
                    List<ISplineModel> updatedOnce = new List<ISplineModel>();
                    updatedOnce.Add(movingSpline);

                    foreach (CameraCrossCurve cameraa in _cameras)
                    {
                        var aSpline = cameraa.SplineCurve;

                        if (aSpline != null)
                        {
                            var curSync = GetAllSync(movingSpline.Id, aSpline.Id);

                            if (aSpline.CompareTo(movingSpline) != 0 && !updatedOnce.Contains(aSpline) && curSync.Count >= 1)
                            {
                                updatedOnce.Add(aSpline);
                                // Interpolates linearly between the nearest syncs below and above
                                // loc. Example: syncs A10↔B100 and A20↔B300 with loc 15 give
                                // ranges {10,20,100,300}, so (15-10)/(20-10)*(300-100)=100 and the
                                // match is 100+100=200.
                                var rangeArr = GetMatchingRanges(loc, curSync, movingSpline.Id, aSpline.Id);
                                double matchLoc;
                                // A zero-width range means loc sits exactly on a sync's bookmark,
                                // because both the min and max searches accept equality. In that
                                // case the camera goes straight to that sync's location on the
                                // other spline.
                                if (rangeArr[1] - rangeArr[0] == 0)
                                {
                                    matchLoc = rangeArr[2];
                                }
                                else
                                {
                                    // Past the last sync, Max and MaxB stay at double.MaxValue, so
                                    // the ratio times the B span is about loc minus Min, and the
                                    // other camera follows one-for-one from the last synced point.
                                    double computedLoc = (loc - rangeArr[0]) / (rangeArr[1] - rangeArr[0]) * (rangeArr[3] - rangeArr[2]);
                                    matchLoc = rangeArr[2] + computedLoc;
                                }
                                cameraa.UpdatePositionAndCamera((float)matchLoc);

                            }
                        }
                    }
                }
                finally
                {
                    _updatingCameraPositions = false;
                }
            }
        }

        /// <summary>
        /// Gets the maximum and minimum ranges where the camera could possibily move.
        /// The locations that are checked are only relivent to 2 specific splines.
        /// </summary>
        /// <param name="location">The current camera location</param>
        /// <param name="syncs">A Range of Bookmark Syncs</param>
        /// <param name="A">The first spline A</param>
        /// <param name="B">The second spline B</param>
        /// <returns>An array of size 4 containing the { MinA, MaxA, MinB, MaxB } The Camera location in side of the range can be approximated for position P using the formula: 
        ///     Beta = MinB + (Location/(MaxA - MinA)) * (MaxB - MinB);</returns>
        static double[] GetMatchingRanges(double location, List<BookmarkSync> syncs, Guid A, Guid B)
        {
            // Min/Max bracket location on spline A, and the second pair (named MinA/MaxA here)
            // holds the matching locations on spline B. With no sync below or above, the defaults
            // 0 and double.MaxValue stand.
            double Min = 0.0, Max = double.MaxValue, MinA = 0.0, MaxA = double.MaxValue;
            if (A == B)
            {
                // Two IDs for the same spline give the unbounded default range.
                return new double[] { Min, Max, MinA, MaxA };
            }
            foreach (var s in syncs)
            {
                if (s.Contains(A, B))
                {
                    var LocationA = s.GetPos(A);
                    // Min only moves upward (strictly greater), so a bookmark at location 0 keeps
                    // the default 0/0 lower bound.
                    if (LocationA <= location && LocationA > Min) 
                    {
                        Min = LocationA;
                        MinA = s.GetPos(B);
                    }
                    // Max only moves downward. A bookmark exactly at location can set both Min and
                    // Max, which gives the zero-width case in RegisteredCameraMoved.
                    if (LocationA >= location && LocationA < Max) 
                    { 
                        Max = LocationA; 
                        MaxA = s.GetPos(B);
                    }
                }
            }

            return new double[] { Min, Max, MinA, MaxA };
        }


        /// <summary>
        /// Synced locations range from 0 to infinity (normalized values) and are clamped to the containing spline (by clamping when you are using curve, without normalization),
        /// Spline A is taken as the domain and spline B is taken as the range
        /// </summary>
        /// <param name="A">First Bookmark</param>
        /// <param name="B">First Bookmark</param>
        /// <returns>Returns whether syncs, because the values given where are relevent to each other, searching from Max to Min if the Min is not within the Range, 
        /// the camera will jump to one of the extremes in the spline, and vice versa.</returns>
        private static bool isValidSync(List<BookmarkSync> syncs, Bookmark A, Bookmark B)
        {
            // A null bookmark is never valid.
            if (A == null || B == null)
            {
                return false;
            }
            var arr = GetMatchingRanges(A.Location, syncs, A.Spline, B.Spline);
            // Keeps syncs between two splines non-crossing. The new pair must lie inside the
            // bracket that existing syncs form around A's location, on both splines. Example: with
            // A10↔B100 and A20↔B300, A15↔B200 passes but A15↔B50 fails because 50 < 100. An empty
            // scene-wide list accepts anything.
            if (syncs.Count == 0 || (A.Location >= arr[0] && A.Location <= arr[1] && B.Location >= arr[2] && B.Location <= arr[3]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects every sync that has a bookmark on the given spline, as A or B.
        /// </summary>
        private static List<BookmarkSync> GetSyncsForSpline(Guid spline)
        {
            List<BookmarkSync> ret = new List<BookmarkSync>();
            foreach (var b in _syncs)
            {
                if (b.Contains(spline) > -1)
                {
                    ret.Add(b);
                }
            }
            return ret;
        }
        /// <summary>
        /// Collects syncs that link the two splines. This relies on the two-ID Contains, so passing
        /// the same ID twice matches any sync touching that spline.
        /// </summary>
        private static List<BookmarkSync> GetAllSync(Guid A, Guid B)
        {
            List<BookmarkSync> ret = new List<BookmarkSync>();
            foreach (var sync in _syncs)
            {
                if (sync.Contains(A, B))
                {
                    ret.Add(sync);
                }
            }
            return ret;
        }


        /// <summary>
        /// Static, shared list of all bookmark syncs. Positions in it are the sync numbers written
        /// onto the bookmarks.
        /// </summary>
        private static List<BookmarkSync> _syncs = new List<BookmarkSync>();
        /// <summary>
        /// Dirty flag: set by any highlight change and consumed by WriteOutHighlights during Draw.
        /// </summary>
        private bool _writeOutHighlights = false;
        private ObservableCollection<RegionHighlighting> _highlights;

        #region MOFIDIED FROM CORE


                /// <summary>
        /// A dictionary in <stylename,labellist> format. The Name parameter is the name of the table_entry from the XCV style,
        /// and ControlsList is a list of labelBase objects corresponding to each label listed in the scrollview.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, IEnumerable<Controls.LabelBase> > StudyLabels
        {
            get { return _studyLabels; }
            set { _studyLabels = value; }
        }
        Dictionary<string, IEnumerable<Controls.LabelBase>> _studyLabels =
            new Dictionary<string, IEnumerable<Controls.LabelBase>>();

        [XmlIgnore]
        public Dictionary<string, IEnumerable<Controls.LabelBase>> DemographicsLabels
        {
            get { return _demographicsLabels; }
            set { _demographicsLabels = value; }
        }
        Dictionary<string, IEnumerable<Controls.LabelBase>> _demographicsLabels =
            new Dictionary<string, IEnumerable<Controls.LabelBase>>();

        [XmlIgnore]
        public List<Controls.LabelBase> WarningLabels { get; set; }

        /// <summary>
        /// Filled from the first Image3DModel wired up when empty, and also settable directly.
        /// Volume settings lookups for the current view are keyed by this ID.
        /// </summary>
        string _currentSeriesID = string.Empty;
        /// <summary>
        /// Current series is the series Id associated with the cursor and current orientation. This is not updated
        /// if you manually set the images presentation Id on the image loader, however (only cursor movements or
        /// orienation changes).
        /// /// </summary>
        public string CurrentSeriesID
        {
            get { return _currentSeriesID; }
            set
            {
                _currentSeriesID = value;
            }
        }

        [XmlIgnore]
        public string FusionAlignmentID { get; set; }

        ClippingPlaneList _clippingPlanes;
        internal ClippingPlaneList ClippingPlaneList { get { return _clippingPlanes; } set { _clippingPlanes = value; } } 

        /// <summary>
        /// Last world bounding box seen on a non-rapid change. BoundingBoxChanged fires only when a
        /// new value differs from this.
        /// </summary>
        System.Nullable<BoundingBox> _lastBoundingBox;
        VolumeSettingsContainer _volumeSettingsContainer;

        Dictionary<string, Object> _namedResources = new Dictionary<string, object>();
        List<IImageLoader> _imageLoaders = new List<IImageLoader>();

        [XmlIgnore]
        public Dictionary<string, Object> NamedResources { get { return _namedResources; } }

        [XmlIgnore]
        public List<decimal> TriggerTimes = new List<decimal>();

        [XmlIgnore]
        public ObservableCollection<Modules.Highlighting.HighlightMacro> Macros
        {
            get
            {
                // Created lazily and cached under a fixed named-resource key, so every caller gets
                // the same collection. It is disposed with the other named resources only if it
                // implements IDisposable.
                object obj;
                if (!NamedResources.TryGetValue("Highlight_Macros", out obj))
                {
                    obj = new ObservableCollection<HighlightMacro>();
                    NamedResources["Highlight_Macros"] = obj;
                }
                return obj as ObservableCollection<Modules.Highlighting.HighlightMacro>;
            }
        }

        public SceneModel()
        {
            DrawType = DrawType.Image;
            DrawStage = DrawStage.Stage1_PreImage;
            VisibleViews = FixedView.GroupAll;


            // Subscribed before any child is added, so the default light source below and every
            // later child are wired for change notification.
            Children.CollectionChanged += OnModelAnywhereAdded;

            // Default models go here, in the order you'd like them to apper
            Children.Add(new LightSourceModel());

            _volumeSettingsContainer = new VolumeSettingsContainer();
            // Handing the container to TrackDisposable ties its disposal to this model's disposal.
            TrackDisposable(_volumeSettingsContainer);

            InitializeHighlights();
        }


        protected override void DisposeManaged()
        {
            // Disposes the loaders and any disposable named resources before clearing both
            // collections, then lets the base class finish disposal.
            foreach(var loader in ImageLoaders)
                loader.Dispose();

            foreach (var resource in _namedResources.Values)
            {
                if (resource != null && resource is IDisposable)
                    (resource as IDisposable).Dispose();
            }
            _namedResources.Clear();
            ImageLoaders.Clear();

            base.DisposeManaged();
        }

        #endregion
        [XmlIgnore]
        public SharedAnnotationSettings AnnotationSettings = new SharedAnnotationSettings();

        [XmlIgnore]
        public List<IImageLoader> ImageLoaders { get { return _imageLoaders; } }

        [XmlIgnore]
        public Controls.AlignmentMode AlignMode { get; set; }

        #region EVENTS

        public event EventHandler BoundingBoxChanged;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler<ChangeSignalArgs> ModelAnywhereChanged;

        void OnModelAnywhereAdded(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only added items are handled. Each is wired recursively along with its existing
            // children.
            if (e.NewItems != null) 
            {
                foreach (IDrawingModel item in e.NewItems)
                {
                    if (item != null)
                        WireUpModelForChangeNotification(item);
                }
            }
            
        }

        void WireUpModelForChangeNotification(IDrawingModel model)
        {
            // Subscribes to the model's own changes and to its children collection, so descendants
            // added later at any depth are wired through OnModelAnywhereAdded.
            model.ChangeSignal.Fired += OnModelAnywhereChanged;

            model.Children.CollectionChanged += OnModelAnywhereAdded;
            foreach (var subModel in model.Children)
            {
                WireUpModelForChangeNotification(subModel);
            }

            // The first Image3DModel wired while no series is set becomes the current series. This
            // writes the field directly, so no property notification is raised.
            if (string.IsNullOrEmpty(_currentSeriesID) && model is Image3DModel)
                _currentSeriesID = (model as Image3DModel).PresentationId;
        }
        
        void OnModelAnywhereChanged(object sender, ChangeSignalArgs e)
        {
            // Rapid changes skip the bounding-box recomputation. The change is still forwarded to
            // ModelAnywhereChanged below.
            if(!e.Rapid)
            {
                var newBoundingbox = WorldBoundingBox;
                if (_lastBoundingBox != newBoundingbox)
                {
                    _lastBoundingBox = newBoundingbox;
                    OnBoundingBoxChanged();
                }
            }
            if (ModelAnywhereChanged != null)
                ModelAnywhereChanged(sender, e);
        }

        public void OnBoundingBoxChanged()
        {
            if (BoundingBoxChanged != null)
            {
                try
                {
                    // Change events are suspended while bounding-box handlers run, so their edits
                    // do not cascade back through change notification. The finally block resumes
                    // events even if a handler throws.
                    ChangeSignal.SuspendEvents();

                    BoundingBoxChanged(this, new EventArgs());
                }
                finally
                {
                    ChangeSignal.ResumeEvents();
                }
            }
        }

        #endregion EVENTS

        #region Volume Settings

        public VolumeSettings
            GetCurrentVolumeSettings(FixedView fixedview)
        {
            // Settings are keyed by the current series ID plus the view, so changing
            // CurrentSeriesID switches which settings are read and written.
            return _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(CurrentSeriesID, fixedview);
        }

        public void SetCurrentVolumeSettings(FixedView fixedview, VolumeSettings settings)
        {
            _volumeSettingsContainer.SetVolumeSettingsByGuidAndFixedView(CurrentSeriesID, fixedview, settings);
        }

        public VolumeSettings
            GetVolumeSettingsByGuidAndFixedView(
                string id, FixedView fixedview)
        {
            return _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(id, fixedview);
        }

        string GetModality(string id)
        {
            // Returns the modality of the first loader with a matching presentation ID, or an
            // empty string, so callers can lowercase the result without a null check.
            foreach(var loader in _imageLoaders)
            {
                if (loader.PresentationId == id)
                {
                    return loader.Modality;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// The sender must be a Histogram; its presentation ID selects which settings are updated.
        /// </summary>
        public void OnHistogramChanged(object sender, EventArgs e)
        {
            var histogram = sender as Histogram;
            string id = histogram.PresentationId;
            var settingsAxial = _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(id, FixedView.Axial);
            var settings3D = _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(id, FixedView.ThreeD);
            
            // For PT the window spans the full intensity range with its center at the midpoint.
            // For example, min 0 and max 1000 give width 1000 and center 500.
            if (GetModality(id).ToLower()==("pt"))//PT needs Min-Max algorithm.
            {
                float minInt = histogram.Stats.Min;
                float maxInt = histogram.Stats.Max;
                settingsAxial.UpdateWindowLevelSource(WindowLevelSource.Histogram, maxInt - minInt, 0.5F * (maxInt + minInt));
            }
            else
            {
                
                // Other modalities use a width of 4 standard deviations centred on the mean. Mean
                // 200 and deviation 50 give width 200 and center 200.
                settingsAxial.UpdateWindowLevelSource(WindowLevelSource.Histogram, 4 * histogram.Stats2.StDev, histogram.Stats2.Average);
            }
            // The 3D view gets a narrower window shifted upward: the same figures give width 62.5
            // and center 237.5.
            settings3D.UpdateWindowLevelSource(WindowLevelSource.Histogram, 1.25F * histogram.Stats2.StDev, histogram.Stats2.Average + .75F * histogram.Stats2.StDev);
            
            _histogram = histogram;
            // Keeps the histogram for later use, then fires a non-rapid image-stage change so the
            // views redraw with the new window/level.
            ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, histogram.PixelRegion.PixelInfo);
        }
        // Old way of updating window/level.
        public void UpdateVolumeSettings(object sender, EventArgs e)
        {
            // Only PixelInfo senders are handled. Anything else is ignored.
            var pixinfo = sender as PixelInfo;
            if (pixinfo != null)
            {
                //This function is set as a pixelinfo's delegate in the Image3DLoader and gets called when the pixel info updates.

                float intercept = pixinfo.RescaleIntercept;
                float slope = pixinfo.RescaleSlope;
                // Signed data was shifted into unsigned range, so 32767 is added back to the
                // center before scaling.
                float sinned = pixinfo.SignShifted ? 32767 : 0.0f;

                string id = pixinfo.PresentationId; // just in case there are multiple images, need to sift through volume settings.
                VolumeSettings settingsAxial = _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(id, FixedView.Axial);
                VolumeSettings settings3D = _volumeSettingsContainer.GetVolumeSettingsByGuidAndFixedView(id, FixedView.ThreeD);

                float windowCenter = pixinfo.WindowCenter;
                float windowWidth = pixinfo.WindowWidth;
                // Skips a zero or negative DICOM center and a zero slope, which would otherwise
                // divide by zero below.
                if (windowCenter > 0.0f && slope != 0.0f) 
                {
                    //We need to convert the DICOM center/width into our center/width.  SAP uses a 16-bit UV texture input and we need the center to range from [-32768, 32767].
                    //The signed number is associated differently in SAP, because we cannot import signed textures given our graphics hardware.
                    windowCenter = ((windowCenter - intercept)/slope + sinned) / 65535;
                    // The width needs only the slope and the 16-bit scale. Width 400 with slope 1
                    // gives about 0.0061.
                    windowWidth = windowWidth / slope / 65535;

                    settingsAxial.UpdateWindowLevelSource(WindowLevelSource.Dicom, windowWidth, windowCenter);
                    settings3D.UpdateWindowLevelSource(WindowLevelSource.Dicom, windowWidth, windowCenter);
                    ChangeSignal.Fire(null, false, DrawStage.Stage2_Image, DrawType.Image, pixinfo);
                }
            }
        }

        #endregion

        public IEnumerable<string> ImageGuids
        {
            get
            {
                var returnValues = new List<string>();
                // Presentation IDs come out distinct, in the order the image models are first
                // found.
                foreach (var image in GetAllDecendantsOfType<Image3DModel>())
                {
                    if (!returnValues.Contains(image.PresentationId))
                        returnValues.Add(image.PresentationId);
                }
                return returnValues;
            }
        }

        public IEnumerable<string> ImageModalities
        {
            get
            {
                var returnValues = new List<string>();
                foreach (var loader in ImageLoaders)
                {
                    string modality = loader.Modality;
                    // An empty modality stops the scan, and only the modalities gathered so far
                    // are returned.
                    if (modality.Length == 0) 
                        return returnValues;
                    if (returnValues.Contains(modality))
                    {
                        // A repeated modality gets a numeric suffix from how many exact matches
                        // exist already. Loaders CT, PT, CT yield CT, PT, CT2.
                        int currentCount = returnValues.FindAll(aModality => modality == aModality).Count;
                        returnValues.Add(modality + (currentCount+1).ToString());
                    }
                    else
                    {
                        returnValues.Add(modality);
                    }
                }
                return returnValues;
            }
        }

        #region DrawingModel
        /// <summary>
        /// The scene itself is never hit-tested or projected. It always reports valid and visible,
        /// MouseToWorld gives Vector3.Zero, and intersection tests are false.
        /// </summary>
        public override string Name { get { return "3D Scene"; } }
        public override bool ModelValid { get { return true; } }
        
        public override bool IsVisibleInContainer(IDrawingContainer container) { return true; } 

        public override Vector3 MouseToWorld(Vector2 mousePoint, IDrawingContainer container) { return Vector3.Zero; }

        public override bool DoesIntersect(Vector2 mousePoint, IDrawingContainer container) { return false; }

        public override void Draw(ImageDrawingArgs e)
        {
            // Drawing the scene only flushes pending highlight changes to the image models.
            WriteOutHighlights();
        }
        #endregion
        #region HIGHLIGHTING
        void InitializeHighlights()
        {
            // Goes through the property setter, so the new collection is subscribed and the dirty
            // flag is set.
            if (Highlights == null)
                Highlights = new UndoRedoObservableCollection<RegionHighlighting>();
        }

        public ObservableCollection<RegionHighlighting> Highlights
        {
            get { return _highlights; }
            
            set
            {
                // Assigning the same collection does nothing. A new one takes over the collection
                // and item handlers from the old one before being marked dirty and announced.
                if (_highlights != value)
                {
                    if(_highlights != null)
                    {
                        _highlights.CollectionChanged -= Highlights_CollectionChanged;

                        foreach (var h in _highlights)
                            h.PropertyChanged -= Highlight_PropertyChanged;
                    }

                    _highlights = value;
                    
                    if (_highlights != null)
                    {
                        _highlights.CollectionChanged += Highlights_CollectionChanged;

                        foreach (var h in _highlights)
                            h.PropertyChanged += Highlight_PropertyChanged;
                    }

                    _writeOutHighlights = true;
                    OnPropertyChanged("Highlights");
                }
            }
        }

        public void MarkHighlightsDirty()
        {
            _writeOutHighlights = true;
        }
        
        /// <summary>
        /// Marks highlights dirty and moves the PropertyChanged subscription from removed items to
        /// added ones, so edits to any current highlight also mark them dirty.
        /// </summary>
        void Highlights_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            _writeOutHighlights = true;

            if (e.OldItems != null)
            {
                foreach (RegionHighlighting highlighting in e.OldItems)
                {
                    highlighting.PropertyChanged -= Highlight_PropertyChanged;
                }
            }

            if(e.NewItems != null)
            {
                foreach (RegionHighlighting highlighting in e.NewItems)
                {
                    highlighting.PropertyChanged += Highlight_PropertyChanged;
                }
            }
        }

        void Highlight_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _writeOutHighlights = true;
        }

        public void AddHighlight(string presentationID, BitStreamSystem bits, HighlightColor color, string name, bool enabled = true, IEnumerable<float> thresholds = null)
        {
            //theres a unique constraint on name because we dont want more than one of the same highlights
            RegionHighlighting h = Highlights.FirstOrDefault(x => x.Name == name);
            
            RegionHighlighting newhighlight = new RegionHighlighting() { Name = name, PresentationID= presentationID, Region = bits, Color = color, Enabled = enabled  };
            if (thresholds != null)
            {
                // Thresholds are applied only when supplied.
                newhighlight.Addthresholds(thresholds);
            }

            if (h != null)
            {
                // Index assignment raises a replace notification, so the old item is unsubscribed
                // and the new one subscribed by Highlights_CollectionChanged.
                Highlights[Highlights.IndexOf(h)] = newhighlight;
            }
            else
            {
                Highlights.Add(newhighlight);
            }
            _writeOutHighlights = true;
        }

        public BitStreamSystem GetHighlight(string name)
        {
            // Returns the region of the first highlight with this name, or null when none matches.
            RegionHighlighting h = Highlights.Where(x => x.Name == name).FirstOrDefault();
            if (h == null)
                return null;
            return h.Region;
        }

        public void ClearHighlight(string name)
        {
            // The matches are copied to an array first, because removing from the collection while
            // enumerating the Where query over it would fail.
            foreach (var highlight in Highlights.Where(r => r.Name == name).ToArray())
            {
                Highlights.Remove(highlight);
                _writeOutHighlights = true;
            }
        }

        protected void WriteOutHighlights()
        {
            //clear out the old
            //loop through my models and highlights and send them down to all of my children image3dmodels; 
            if (_writeOutHighlights == true)
            {
                // The flag is cleared before rewriting, so a change made during the rewrite marks
                // the highlights dirty again for the next Draw.
                _writeOutHighlights = false;

                foreach (Image3DModel image in GetAllDecendantsOfType<Image3DModel>())
                {
                    // Each image is rebuilt from scratch: its highlights and sculpting data are
                    // cleared, and then only enabled highlights for its own presentation ID are
                    // added before FinishHightlight.
                    image.ClearHighlights();
                    image.ClearSculptingData();
                    foreach (RegionHighlighting regionHighlight in Highlights.Where(r => r.Enabled && r.PresentationID == image.PresentationId))
                    {
                        image.AddHighlightPixel(regionHighlight.Region, regionHighlight.Color);
                    }
                    image.FinishHightlight();
                }
            }
        }
        #endregion

        #region SESSIONS
        private Session _activeSession;

        [XmlIgnore]
        public Session ActiveSession
        {
            get { 
                // Created lazily and flagged as new. This creation raises no property
                // notification, unlike assignment through the setter.
                if (_activeSession == null)
                {
                    _activeSession = new Session();

                    _activeSession.IsNew = true;
                }
                return _activeSession; 
            }
            set
            {
                if (_activeSession != value)
                {
                    _activeSession = value;

                    OnPropertyChanged("ActiveSession");
                }
            }
        }
        #endregion

        /// <summary>
        /// Used mostly for forensic replay.
        /// </summary>
        [XmlIgnore]
        public ICamera SelectedCamera { get; set; }

        public bool ContainsFixedView(FixedView view)
        {
            // Only direct children are checked; cameras deeper in the tree are not found.
            foreach (IDrawingModel model in Children)
            {
                if (model is CameraModel && (model as CameraModel).FixedView == view)
                {
                    return true;
                }
            }
            return false;
        }

        public void AnnotationSelected_EventHandler(object sender, EventArgs e)
        {
            // KLUDGE - set to false other annotations
            foreach (DrawingModel model in Children)
            {
                // Every direct child except the sender has its annotation selection cleared,
                // leaving at most the sender selected among them.
                if (model != null && model != sender)
                    model.IsAnnotationSelected = false;
            }
        }

        public void ReplaceClippingPlaneList()
        {
            var bb = WorldBoundingBox;
            // Nothing happens when the scene has no bounding box. Otherwise the old list is
            // detached and a new one sized to the current box is added as a child, which also
            // wires it for change notification.
            if (bb.HasValue && bb != null)
            {
                if (this.ClippingPlaneList != null)
                {
                    ClippingPlaneList.RemoveFromParent();
                }
                ClippingPlaneList = new ClippingPlaneList(bb.Value);
                Children.Add(this.ClippingPlaneList);
            }
        }

        public string FindImageLoaderGUIDByModality(Predicate<string> modalityFilter)
        {
            var loader = this.FindFirstImageLoaderByModality(modalityFilter);
            // Returns the presentation ID of the first loader that passes the filter, or an empty
            // string when none does.
            if (loader != null)
                return loader.PresentationId;
            return String.Empty;
        }

        public IImageLoader FindFirstImageLoaderByModality(Predicate<string> modalityFilter)
        {
            if (this.ImageLoaders != null)
            {
                foreach (var loader in this.ImageLoaders)
                {
                    // A null filter matches no loader, so the method returns null. Loaders are
                    // tested in list order, and the first accepted one wins.
                    if (loader != null && modalityFilter != null && modalityFilter(loader.Modality))
                    {
                        return loader;
                    }
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Plain data holder for a highlight's name, enabled flag, color, color name, presentation ID
    /// and size. It has no behavior of its own.
    /// </summary>
    public class DummyRegionHighlighting
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }

        //these are for the old stuff - haven't been text proofed against legacy files.
        public HighlightColor Color { get; set; }
        public String ColorName{ get; set; }

        public Guid PresentationID { get; set; }
        public int Size { get; set; }

    }
}
