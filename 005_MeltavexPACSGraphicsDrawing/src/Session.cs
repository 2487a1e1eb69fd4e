/*
 * Captures and restores the annotation state of a LayoutPanel as XML-serializable objects.
 * Session.Update snapshots the layout's volume settings, layout type and splits, its distinct view
 * settings and one ContainerSession per drawing container. Session.Apply writes such a snapshot
 * back into a layout, together with the session's highlight collection. SessionBundle carries a
 * layout's non-empty sessions, merges loaded sessions into a layout and picks the active one from
 * the scene's startup setting, opening a chooser dialog when no rule applies.
 */
namespace Meltavex.PACS.Graphics.Drawing
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Meltavex.PACS.Graphics.Drawing.Controls;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Xml;

    public class Session : DummyModel, INotifyPropertyChanged, ICloneable<Session>
    {
        bool _isActive;

        /// <summary>
        /// A new session gets a fresh Id, identical created and modified UTC times and an empty
        /// highlight collection.
        /// </summary>
        public Session()
        {
            this.Id = Guid.NewGuid();
            this.CreatedUTC = this.ModifiedUTC = DateTime.UtcNow;
            this.Highlights = new UndoRedoObservableCollection<RegionHighlighting>();
        }

        [XmlIgnore] public override string Name { get { return "Annotation Session"; } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // copy with thread safety
            var propChanged = PropertyChanged;
            if (propChanged != null)
                propChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A deep clone round-trips through XML serialization, so only serialized members carry
        /// over and [XmlIgnore] state such as Readonly and IsNew is not copied. A shallow clone
        /// shares the Highlights collection, the lists and the settings objects with the original.
        /// </summary>
        public Session Clone(bool deep)
        {
            if (deep)
            {
                return SerializingBase.DeserializeFromString<Session>(SerializingBase.SerializeToString(this));
            }
            else
            {
                Session clone = (Session)MemberwiseClone();
                return clone;
            }
        }

        /// <summary>
        /// Elements and attributes the serializer does not recognise are kept here so they survive
        /// a load-and-save round trip.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] UnknownXmlElements { get; set; }
        [XmlAnyAttribute]
        public XmlAttribute[] UnknownXmlAttributes { get; set; }

        [XmlAttribute("user")]
        public string User { get; set; }
        [XmlAttribute("created")]
        public DateTime CreatedUTC { get; set; }
        [XmlAttribute("modified")]
        public DateTime ModifiedUTC { get; set; }
        [XmlAttribute("parent")]
        public Guid ParentSession { get; set; }

        [XmlElement("Highlights")]
        public UndoRedoObservableCollection<RegionHighlighting> Highlights { get; set; }

        public List<ContainerSession> Containers { get; set; }
        public List<ViewSettings> ViewSettings { get; set; }
        public VolumeSettings MPRVolumeSettings { get; set; }
        public VolumeSettings ThreeDVolumeSettings { get; set; }
        public VolumeSettings EndoVolumeSettings { get; set; }
        public LayoutType LayoutType { get; set; }
        public float[] LayoutSplits { get; set; }

        [XmlIgnore]
        public string Created
        {
            get
            {
                if (IsNew) return "< New >";
                else return CreatedUTC.ToLocalTime().ToString("g");
            }
        }

        [XmlIgnore]
        public DateTime Modified { get { return ModifiedUTC.ToLocalTime(); } }

        [XmlIgnore]
        public bool Readonly { get; set; }

        [XmlIgnore]
        public bool CanDelete { get { return !Readonly && !IsNew; } }

        [XmlIgnore]
        public bool IsNew { get; set; }

        /// <summary>
        /// SessionBundle.Get uses this to leave out sessions that have neither highlights nor
        /// children.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty
        {
            get { return (Highlights == null || Highlights.Count == 0) && (Children == null || Children.Count == 0); }
        }

        [XmlIgnore]
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                    // Changing highlights visible is relevant
                    if (!Readonly) OnPropertyChanged("CanDelete");
                }
            }
        }

        /// <summary>
        /// Adds the session to the scene's children and gives the scene its highlights, or a new
        /// empty collection if it has none. Volume settings are applied only when stored, so
        /// missing ones leave the scene's current values in place.
        /// </summary>
        public void Apply(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            layout.Scene.Children.Add(this);
            // Add all of the session's highlights
            layout.Scene.Highlights = Highlights ?? new UndoRedoObservableCollection<RegionHighlighting>();

            // Set all the settings
            if (MPRVolumeSettings != null)
            {
                layout.Scene.SetCurrentVolumeSettings(FixedView.Axial, MPRVolumeSettings);
            }
            if (ThreeDVolumeSettings != null)
            {
                layout.Scene.SetCurrentVolumeSettings(FixedView.ThreeD, ThreeDVolumeSettings);
            }
            if (EndoVolumeSettings != null)
            {
                layout.Scene.SetCurrentVolumeSettings(FixedView.Endoscopic, EndoVolumeSettings);
            }
            if (layout.LayoutType != LayoutType) layout.LayoutType = LayoutType;
            if (LayoutSplits != null) LayoutPanel.ApplyLayoutSplits(layout, LayoutSplits);
            // Do all container updates
            List<SwitchableContainer> containers = layout.SwitchableControls;
            // Per-container state is paired by index with SwitchableControls and is applied only
            // when both counts are equal; on a mismatch every container keeps its current camera
            // and view settings. A stored fixed view that differs first replaces the container
            // with one built for that view, before the transform is set.
            if (Containers != null && containers.Count == Containers.Count)
            {
                for (int i = 0; i < containers.Count; i++)
                {
                    var container = containers[i];
                    var session = Containers[i];

                    if (container.FixedView != session.FixedView)
                    {
                        container.ReplaceNewFixedViewContainer(CameraModel.CreateCamera(session.FixedView));
                    }

                    // Don't check if transforms are different
                    // sometimes viewSetting transforms override
                    container.DrawingContainer.Camera.ToParentTransform = session.ToParentTransform;

                    if (ViewSettings != null)
                    {
                        // ContainerSession stores only the ID of its view settings, and the object
                        // is looked up in this session's ViewSettings list; an unknown ID leaves
                        // the container's settings unchanged.
                        var viewSetting = ViewSettings.FirstOrDefault(v => v.ID == session.ViewSettings);
                        if (viewSetting != null)
                            container.DrawingContainer.ViewSettings = viewSetting;
                    }

                    var cam = container.DrawingContainer.Camera;

                    // Curve properties are restored only on cameras of the matching interface or
                    // type.
                    if (cam is ICameraCurve) (cam as ICameraCurve).SplineCurveId = session.SplineCurve;
                    if (cam is ICameraCurveLocation) (cam as ICameraCurveLocation).SplineLocation = session.SplineLocation;
                    if (cam is CameraCrossCurve) (cam as CameraCrossCurve).CompareLocation = session.CompareLocation;
                }
            }
        }

        /// <summary>
        /// Does nothing for a read-only session. Otherwise it stamps ModifiedUTC and replaces all
        /// stored layout state with a fresh snapshot.
        /// </summary>
        public void Update(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            if (!Readonly)
            {
                ModifiedUTC = DateTime.UtcNow;

                // Distinct keeps a single entry for view settings shared by several containers,
                // and each ContainerSession refers to its entry by ID.
                var viewSettings = layout.GetAllDrawingContainers()
                    .Select(d => d.ViewSettings)
                    .Distinct().ToList();
                this.ViewSettings = new List<ViewSettings>(viewSettings);

                MPRVolumeSettings = layout.Scene.GetCurrentVolumeSettings(FixedView.Axial);
                ThreeDVolumeSettings = layout.Scene.GetCurrentVolumeSettings(FixedView.ThreeD);
                EndoVolumeSettings = layout.Scene.GetCurrentVolumeSettings(FixedView.Endoscopic);

                LayoutType = layout.LayoutType;
                LayoutSplits = LayoutPanel.GetLayoutSplits(layout);

                // Containers are recorded in GetAllDrawingContainers order, while Apply pairs them
                // by index with SwitchableControls, so those two orders have to match.
                Containers = new List<ContainerSession>();

                foreach (var container in layout.GetAllDrawingContainers())
                {
                    // Containers that are not curve types get an empty Guid and default spline
                    // locations.
                    Containers.Add(new ContainerSession()
                    {
                        FixedView = container.FixedView,
                        ToParentTransform = container.Camera.ToParentTransform,
                        ViewSettings = container.ViewSettings.ID,

                        SplineCurve = (container is ICameraCurve) ? (container as ICameraCurve).SplineCurve.Id : new Guid(),
                        SplineLocation = (container is ICameraCurveLocation) ? (container as ICameraCurveLocation).SplineLocation : new SplineLocation(),
                        CompareLocation = (container is CameraCrossCurve) ? (container as CameraCrossCurve).CompareLocation : new SplineLocation(),
                    });
                }
            }
        }

        /// <summary>
        /// Update runs before detaching, so the removed session keeps the layout's current state;
        /// the session then leaves its parent if it has one.
        /// </summary>
        public void Remove(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            // If ActiveSession was removed, they all need to save their state
            this.Update(layout);
            if (Parent != null) RemoveFromParent();
        }
    }

    [Serializable]
    public class SessionBundle : SerializingBase
    {
        public List<Session> Sessions { get; set; }

        /// <summary>
        /// Inserts each bundle session not already in layout.Sessions (matched by Id) at the front,
        /// keeping the bundle's order, with insertIndex counting them. An active session is chosen
        /// only when at least one was inserted.
        /// </summary>
        public void Add(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            int insertIndex = 0;
            foreach (var s in Sessions)
                if (!layout.Sessions.Any(s2 => s2.Id == s.Id))
                    layout.Sessions.Insert(insertIndex++, s);

            if (insertIndex > 0)
            {
                // Should we show the session chooser
                var behavior = layout.Scene.AnnotationSettings.SessionStartupBehavior;
                // AlwaysLast, or PromptIfMultiple with exactly one non-new session, activates the
                // non-new session with the latest CreatedUTC. For example, PromptIfMultiple with
                // two non-new sessions falls through to the chooser.
                if (behavior == SessionStartup.AlwaysLast ||
                    (behavior == SessionStartup.PromptIfMultiple && layout.Sessions.Where(s => !s.IsNew).Count() == 1))
                {
                    // The latest session containing something
                    var lastSession = layout.Sessions.Where(s => !s.IsNew).MaxElement(s => s.CreatedUTC);
                    layout.ActiveSession = lastSession;
                }
                else if (behavior == SessionStartup.AlwaysNew)
                {
                    // AlwaysNew reuses the first session flagged as new, or creates one for the
                    // layout's user, then clears IsNew so it counts as an ordinary session.
                    Session newSession = layout.Sessions.Where(s => s.IsNew).FirstOrDefault();
                    if (newSession == null)
                    {
                        newSession = new Session() { User = layout.User };
                        layout.Sessions.Add(newSession);
                    }
                    newSession.IsNew = false;
                    layout.ActiveSession = newSession;
                }
                else
                {
                    this.OpenSessionChooser(layout);
                }
            }
        }

        /// <summary>
        /// Uses the first open form to reach its UI thread, so at least one form must be open.
        /// Called from another thread, it re-invokes itself there and waits; on the UI thread it
        /// registers the modal SessionsView with the layout's dialog tracker and shows it, bound to
        /// a view model for this layout.
        /// </summary>
        public void OpenSessionChooser(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            var mainOpenForm = System.Windows.Forms.Application.OpenForms[0];
            if (mainOpenForm.InvokeRequired)
            {
                mainOpenForm.Invoke(new System.Windows.Forms.MethodInvoker(() => OpenSessionChooser(layout)) );
            }
            else
            {
                Meltavex.PACS.Graphics.Drawing.Sessions.SessionsView chooser = new Meltavex.PACS.Graphics.Drawing.Sessions.SessionsView();
                chooser.DataContext = new Meltavex.PACS.Graphics.Drawing.Sessions.SessionsViewModel(layout);
                layout.DialogTracker.AddDialog(chooser, DialogPositioning.None);
                chooser.ShowDialog();
            }
        }

        /// <summary>
        /// Updates the active session first so its snapshot is current, then copies every non-empty
        /// session into a new bundle; ActiveSession must not be null.
        /// </summary>
        static public SessionBundle Get(Meltavex.PACS.Graphics.Drawing.Controls.LayoutPanel layout)
        {
            SessionBundle bundle = new SessionBundle();
            layout.ActiveSession.Update(layout); // update the active
            bundle.Sessions = new List<Session>(layout.Sessions.Where(s => !s.IsEmpty));
            return bundle;
        }
    }

    /// <summary>
    /// Per-container snapshot written by Session.Update and read back by Session.Apply.
    /// ViewSettings holds the ID of an entry in the owning session's ViewSettings list, and the
    /// spline fields take effect only on matching curve cameras.
    /// </summary>
    public class ContainerSession
    {
        public FixedView FixedView { get; set; }
        public Matrix ToParentTransform { get; set; }
        public Guid ViewSettings { get; set; }

        public Guid SplineCurve { get; set; }
        public SplineLocation SplineLocation { get; set; }
        public SplineLocation CompareLocation { get; set; }

        public List<Bookmark> BookMarks { get; set; }
    }
}
