/*
 * Keeps an in-memory set of image mark-up built from softcopy presentation-state files, and writes
 * new mark-up back into presentation-state datasets. Each loaded file goes through
 * AddPresentationState, which sorts it by SOP class into the grayscale, color or pseudo-color
 * list, turns its graphic annotation items into Annotation objects through CreateAnnotationsFromPS
 * and AddAnnotations, and passes its orientations to the OrientationManager. Viewer code then
 * adds, removes, undoes and redoes marks through the IAnnotationManager members, which share
 * dictionaries keyed by instance UID or by "uid_frame" strings. Save moves the queued unsaved
 * marks into the labelled grayscale or color record, stores orientations and raises
 * PresentationStateChanged when anything changed.
 */
using Meltavex.Common.DicomData;
using Meltavex.Common.DicomData.Iod;
using Meltavex.Common.DicomData.MeltavexIods;
using Meltavex.Common.DicomImaging;
using Meltavex.Instrumentation;
using Meltavex.Pacs.ViewerDicomImaging.Resources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Meltavex.Pacs.ViewerDicomImaging
{
    /// <summary>
    /// Holds the mark-up drawn on images and the display-state records it came from. Marks are
    /// indexed by image instance UID; unsaved, undone and active marks are keyed by the string
    /// "instanceUid_frame". On Save, new marks go into one grayscale or one color record labelled
    /// with MeltavexPRContentLabel, created on first need.
    /// </summary>
    public class PresentationStateManager : IAnnotationManager, IPresentationStateManager
    {
        /// <summary>
        /// Loaded grayscale records; AddPresentationState keeps at most one entry per SOP instance
        /// UID in each of these three lists.
        /// </summary>
        private List<GrayscaleSoftcopyPresentationStateIOD> _gsPresentationStates;
        private List<ColorSoftcopyPresentationStateIOD> _csPresentationStates;
        private List<PseudoColorSoftcopyPresentationStateIOD> _pseudoCSPresentationStates;
        /// <summary>
        /// Grayscale record used as the save target; found among loaded files by content label, or
        /// created by InitializeMeltavexGSPS, and null until then.
        /// </summary>
        private GrayscaleSoftcopyPresentationStateIOD _meltavexGSPS;
        /// <summary>
        /// Color counterpart of _meltavexGSPS; Save writes marks for color images here instead.
        /// </summary>
        private ColorSoftcopyPresentationStateIOD _meltavexCSPS;
        /// <summary>
        /// Factory that creates a new DICOM file of the given SOP class; when it is null,
        /// InitializeMeltavexGSPS and InitializeMeltavexCSPS cannot create a record and the target
        /// field stays null.
        /// </summary>
        private Func<AbstractSyntax, DicomFile> _createDicomFile;

        /// <summary>
        /// Every annotation known for each image instance UID; one Annotation object can be listed
        /// under several UIDs. Readers and writers lock the list itself, not the dictionary, while
        /// they use it.
        /// </summary>
        private ConcurrentDictionary<Uid, List<Annotation>> _annotationsByUID = new ConcurrentDictionary<Uid, List<Annotation>>();
        /// <summary>
        /// Marks taken back by UndoAnnotation and waiting for RedoAnnotation, keyed "uid_frame"
        /// like the unsaved set.
        /// </summary>
        private ConcurrentDictionary<string, List<Annotation>> _undoneAnnotationsByUID = new ConcurrentDictionary<string, List<Annotation>>();
        /// <summary>
        /// At most one active annotation per "uid_frame" key; SetActiveAnnotation with null removes
        /// the key.
        /// </summary>
        private ConcurrentDictionary<string, Annotation> _activeAnnotations = new ConcurrentDictionary<string, Annotation>();
        /// <summary>
        /// Marks created in this session and not yet written into a record; Save walks these, then
        /// clears the whole dictionary.
        /// </summary>
        private ConcurrentDictionary<string, List<Annotation>> _unsavedAnnotations = new ConcurrentDictionary<string, List<Annotation>>();
        /// <summary>
        /// Set by the private RemoveAnnotation and reset by Save; kept apart from the public
        /// AnnotationsModified, which callers can set.
        /// </summary>
        private bool annotationsChanged;
        private OrientationManager _orientationManager = new OrientationManager();

        /// <summary>
        /// Two-parameter delegate named Action; inside this class it hides
        /// System.Action&lt;T1,T2&gt;, and it types the local helper in CreateAnnotationsFromPS.
        /// </summary>
        private delegate void Action<T, U>(T firstParam, U secondParam);

        #region Constructors
        public PresentationStateManager(IEnumerable<DicomFile> presentationStates, Func<AbstractSyntax, DicomFile> createDicomFile)
        {
            // The lists must exist before the loop below, since AddPresentationState writes into
            // them.
            _gsPresentationStates = new List<GrayscaleSoftcopyPresentationStateIOD>();
            _csPresentationStates = new List<ColorSoftcopyPresentationStateIOD>();
            _pseudoCSPresentationStates = new List<PseudoColorSoftcopyPresentationStateIOD>();

            AnnotationsModified = false;

            // A null sequence is treated as no files, giving an empty manager.
            if (presentationStates != null)
            {
                foreach (DicomFile presentationState in presentationStates)
                {
                    AddPresentationState(presentationState);
                }
            }

            // The factory is stored only after loading; loading never creates a record anyway, it
            // only looks for labelled ones.
            _createDicomFile = createDicomFile;
        }

        #endregion Constructors

        #region Public Interface (PresentationStateManager)

        #region Properties
        /// <summary>
        /// Only grayscale records are exposed here; color and pseudo-color records are not
        /// included.
        /// </summary>
        public IEnumerable<GrayscaleSoftcopyPresentationStateIOD> PresentationStates
        {
            get { return _gsPresentationStates; }
        }

        /// <summary>
        /// Content label that marks a record as the save target, both when searching loaded files
        /// and when creating a new record.
        /// </summary>
        public String MeltavexPRContentLabel
        {
            get { return "MELTAVEX PR"; }
        }

        public bool AnnotationsModified { get; set; }

        /// <summary>
        /// Exposed as the interface so callers use the shared orientation store that
        /// AddPresentationState fills and Save writes out.
        /// </summary>
        public IOrientationManager OrientationManager { get { return _orientationManager; } }
        #endregion Properties

        #region Methods

        public bool ContainsPresentationState(DicomFile presentationState)
        {
            // Matches on SOP instance UID alone across all three lists, so the file's SOP class
            // does not affect the answer.
            SOPCommonModuleIOD sopInfo = new SOPCommonModuleIOD(presentationState.DataSet);
            if(_gsPresentationStates.Exists(ps => sopInfo.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID))) return true;
            if(_csPresentationStates.Exists(ps => sopInfo.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID))) return true;
            if(_pseudoCSPresentationStates.Exists(ps => sopInfo.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID))) return true;

            return false;
        }

        public void AddPresentationState(DicomFile presentationState)
        {
            var sopInfo = new SOPCommonModuleIOD(presentationState.DataSet);
            // The SOP class picks the list; a file of any other class adds no record or marks but
            // still reaches the orientation loading and the event at the end.
            if (sopInfo.SOPClassUID.Equals(WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage))
            {
                GrayscaleSoftcopyPresentationStateIOD newPS = new GrayscaleSoftcopyPresentationStateIOD(presentationState.DataSet);
                // A file whose instance UID is already loaded is skipped, so loading the same file
                // twice does not duplicate its marks.
                if (!_gsPresentationStates.Exists(ps => newPS.SOPCommonModule.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID)))
                {
                    _gsPresentationStates.Add(newPS);
                    CreateAnnotationsFromPS(newPS.GraphicAnnotationSequence, newPS.PresentationState);

                    // The first labelled grayscale record becomes the save target; later labelled
                    // ones stay in the list but are not written to by Save.
                    if (_meltavexGSPS == null)
                    {
                        _meltavexGSPS = _gsPresentationStates.Find(ps => (ps.PresentationState.ContentLabel == MeltavexPRContentLabel));
                    }
                }
            }
            else if (sopInfo.SOPClassUID.Equals(WellKnownASNs.ColorSoftcopyPresentationStateStorage))
            {
                ColorSoftcopyPresentationStateIOD newPS = new ColorSoftcopyPresentationStateIOD(presentationState.DataSet);
                if (!_csPresentationStates.Exists(ps => newPS.SOPCommonModule.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID)))
                {
                    _csPresentationStates.Add(newPS);
                    CreateAnnotationsFromPS(newPS.GraphicAnnotationSequence, newPS.PresentationState);

                    if (_meltavexCSPS == null)
                    {
                        _meltavexCSPS = _csPresentationStates.Find(ps => (ps.PresentationState.ContentLabel == MeltavexPRContentLabel));
                    }
                }
            }
            else if (sopInfo.SOPClassUID.Equals(WellKnownASNs.PseudoColorSoftcopyPresentationStateStorage))
            {
                // Pseudo-color records contribute marks but never become a save target.
                PseudoColorSoftcopyPresentationStateIOD newPS = new PseudoColorSoftcopyPresentationStateIOD(presentationState.DataSet);
                if (!_pseudoCSPresentationStates.Exists(ps => newPS.SOPCommonModule.SOPInstanceUID.Equals(ps.SOPCommonModule.SOPInstanceUID)))
                {
                    _pseudoCSPresentationStates.Add(newPS);
                    CreateAnnotationsFromPS(newPS.GraphicAnnotationSequence, newPS.PresentationState);
                }
            }

            // Runs for every file, including duplicates and unrecognised classes, before listeners
            // are told.
            _orientationManager.LoadOrientationsFromPresentationState(new
                NRPresentationStateIOD(presentationState.DataSet));

            // Raised even when the file was a duplicate and nothing was added.
            if (AnnotationsChanged != null) AnnotationsChanged(this, EventArgs.Empty);
        }

        public void Save()
        {
            // Failures are shown in a message box, reported and logged, not rethrown; an exception
            // skips the clearing at the end, so queued unsaved marks stay queued.
            try
            {
                bool anythingWasSaved = false;

                // Keys are "uid_frame" strings; marks are routed by the image bound to each
                // annotation, not by the key.
                foreach (String instanceUID in _unsavedAnnotations.Keys)
                {
                    foreach (Annotation annotation in _unsavedAnnotations[instanceUID])
                    {
                        SequenceIOD<GraphicAnnotationIOD> sequence;
                        PresentationStateModuleIOD prModule;
                        // Only marks bound to an image flagged as color go to the color record;
                        // marks with no bound image and grayscale marks go to the grayscale
                        // record.
                        if (annotation.Image != null && annotation.Image.IsColorImage)
                        {
                            // Creates the color record on first need when none was loaded with the
                            // label.
                            InitializeMeltavexCSPS();
                            sequence = _meltavexCSPS.GraphicAnnotationSequence;
                            prModule = _meltavexCSPS.PresentationState;
                        }
                        else
                        {
                            InitializeMeltavexGSPS();
                            sequence = _meltavexGSPS.GraphicAnnotationSequence;
                            prModule = _meltavexGSPS.PresentationState;
                        }

                        // Stores that are not GraphicAnnotationIOD are skipped and do not count
                        // towards anythingWasSaved.
                        GraphicAnnotationIOD graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
                        if (graphicAnnotation != null)
                        {
                            // The series is taken from the bound image's OriginalSeriesUID, or
                            // from the annotation's own series UID when no image is bound.
                            Uid instanceReferenceUid = annotation.Image == null ? annotation.SeriesInstanceUid :
                                new Uid(annotation.Image.OriginalSeriesUID);

                            // Reuses an existing series entry in the record so each series is
                            // listed once.
                            var prSeriesReference = prModule.ReferencedSeriesSequence.FirstOrDefault(item => (item.SeriesInstanceUID != null) &&
                                (item.SeriesInstanceUID == instanceReferenceUid));

                            // The series entry is added even when the mark turns out to have no
                            // image references below.
                            if (prSeriesReference == null)
                            {
                                prSeriesReference = new PSReferencedSeriesIOD { SeriesInstanceUID = instanceReferenceUid };
                                prModule.ReferencedSeriesSequence.Add(prSeriesReference);
                            }

                            // A mark whose image references were all removed is not written into
                            // the record's graphic annotation sequence.
                            if (graphicAnnotation.ReferencedImageSequence.Count > 0)
                            {
                                annotation.Save();
                                sequence.Add(graphicAnnotation);
                            }

                            // Copies each image the mark points at into the series entry unless
                            // that SOP instance is already listed there; an existing entry for the
                            // same instance is left as it is, so its frame list is not merged with
                            // the new one.
                            foreach (ImageSOPInstanceReferenceMacroIOD referencedImage in graphicAnnotation.ReferencedImageSequence)
                            {
                                if (prSeriesReference.ReferencedImageSequence.FirstOrDefault(item => item.SOPInstanceReference.ReferencedSOPInstanceUID == referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID) == null)
                                {
                                    // A separate reference item is built, so the series entry does
                                    // not reuse the item held in the mark's own sequence.
                                    var primageReference = new ImageSOPInstanceReferenceMacroIOD();
                                    primageReference.SOPInstanceReference.ReferencedSOPClassUID = referencedImage.SOPInstanceReference.ReferencedSOPClassUID;
                                    primageReference.SOPInstanceReference.ReferencedSOPInstanceUID = referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID;

                                    foreach (int frameNumber in referencedImage.ReferencedFrameNumber)
                                    {
                                        primageReference.ReferencedFrameNumber.Add(frameNumber);
                                    }

                                    foreach (int segment in referencedImage.ReferencedSegmentNumber)
                                    {
                                        primageReference.ReferencedSegmentNumber.Add(segment);
                                    }

                                    prSeriesReference.ReferencedImageSequence.Add(primageReference);
                                }
                            }

                            anythingWasSaved = true;
                        }
                    }
                }

                // Second pass over every known mark, loaded or new: those flagged SaveAnnotation
                // write themselves back too.
                foreach (Uid instanceUid in _annotationsByUID.Keys)
                {
                    foreach (Annotation annotation in _annotationsByUID[instanceUid])
                    {
                        if (annotation.SaveAnnotation) { annotation.Save(); anythingWasSaved = true; }
                    }
                }

                bool orientationsChanged = false;
                // Orientations alone are enough to create a grayscale record when neither target
                // exists yet.
                if ((_meltavexGSPS == null) && (_meltavexCSPS == null) && (_orientationManager.Count() > 0))
                {
                    InitializeMeltavexGSPS();
                }

                // Orientations go to the grayscale record when there is one; the color record's
                // orientation sequence is then emptied, so only one record carries them.
                if (_orientationManager.Count() > 0)
                {
                    if (_meltavexGSPS != null)
                    {
                        orientationsChanged = _orientationManager.SaveOrientations(_meltavexGSPS.PresentationState);
                        if (_meltavexCSPS != null)
                        {
                            new NRPresentationStateIOD(_meltavexCSPS.BaseElementList).OrientationSequence.Clear();
                        }
                    }
                    else if (_meltavexCSPS != null)
                    {
                        orientationsChanged = _orientationManager.SaveOrientations(_meltavexCSPS.PresentationState);
                    }
                }

                // The event fires when marks were written, removed or flagged as modified, or when
                // SaveOrientations reported a change.
                if ((anythingWasSaved || annotationsChanged || AnnotationsModified) | orientationsChanged)
                {
                    AnnotationsModified = false;
                    if (PresentationStateChanged != null) PresentationStateChanged(this, EventArgs.Empty);
                }

                // Both are reset whether or not anything was written, so the next Save starts from
                // an empty queue.
                annotationsChanged = false;
                _unsavedAnnotations.Clear();
            }
            catch (Exception ex)
            {
                MessageBox.Show(String.Format(Strings.ErrorSavingAnnotations, ex.Message));
                ex.CreateMeltavexExceptionReport(this);
                Logging.Default.Error("Error saving annotations", ErrorSeverity.Moderate, ex);
            }
        }

        #endregion Methods

        #region Events
        /// <summary>
        /// Raised by Save when a save changed a record.
        /// </summary>
        public event EventHandler PresentationStateChanged;
        /// <summary>
        /// Raised after a file is loaded and after each removal through the interface.
        /// </summary>
        public event EventHandler AnnotationsChanged;
        #endregion Events
        #endregion Public Interface (PresentationStateManager)

        #region Hidden Public Interface (IAnnotationManager)

        /// <summary>
        /// Returns a list built under the list lock, so callers can enumerate it while other
        /// threads change the dictionary. Marks with no store are returned for every frame. As a
        /// side effect, each match is bound to the given image, which Save later uses to choose the
        /// grayscale or color record.
        /// </summary>
        IEnumerable<Annotation> IAnnotationManager.GetAnnotations(ImageDicomFileDocumentViewModel image, int frameNumber)
        {
            // Lookups use the image's InstanceUidForAnnotations, which must match the UID the
            // marks were added under.
            Uid instanceUID = image.InstanceUidForAnnotations;
            if (_annotationsByUID.ContainsKey(instanceUID))
            {
                lock (_annotationsByUID[instanceUID])
                {
                    return _annotationsByUID[instanceUID].Where(annotation =>
                    {
                        if (annotation.AnnotationStore == null) return true;
                        GraphicAnnotationIOD graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
                        if (graphicAnnotation == null) return false;

                        // An empty frame list means every frame: a reference with frames {2, 3}
                        // shows on frame 3 but not on frame 1, while a reference with no frames
                        // shows on all of them.
                        var result = graphicAnnotation.ReferencedImageSequence.Any(reference => (reference.SOPInstanceReference.ReferencedSOPInstanceUID == instanceUID) &&
                            ((reference.ReferencedFrameNumber.Count == 0) || reference.ReferencedFrameNumber.Contains(frameNumber)));
                        if (result) annotation.Image = image;
                        return result;
                    }).ToList();
                }
            }
            else return new List<Annotation>();
        }

        /// <summary>
        /// Collects ThreeDAnnotation marks of one series across the given instances, listing each
        /// mark once even when it is stored under several of those instances.
        /// </summary>
        IEnumerable<Annotation> IAnnotationManager.Get3DAnnotations(Uid seriesInstanceUID, IEnumerable<Uid> sopInstanceUids)
        {
            IList<Annotation> result = new List<Annotation>();
            foreach (var sopInstanceUID in sopInstanceUids)
            {
                if (_annotationsByUID.ContainsKey(sopInstanceUID))
                {
                    IEnumerable<Annotation> annotations = null;
                    lock (_annotationsByUID[sopInstanceUID])
                    {
                        // A copy is taken under the lock so the loop below runs without holding
                        // it.
                        annotations = _annotationsByUID[sopInstanceUID].Where(o => o.SeriesInstanceUid == seriesInstanceUID).ToList();
                    }
                    foreach (var annotation in annotations)
                    {
                        if (annotation.AnnotationType == AnnotationType.ThreeDAnnotation && !result.Contains(annotation))
                        {
                            result.Add(annotation);
                        }
                    }
                }
            }

            return result;
        }

        bool IAnnotationManager.HasActiveAnnotations
        {
            // True while any key remains; keys disappear only when SetActiveAnnotation is called
            // with null.
            get { return _activeAnnotations.Keys.Any(); }
        }

        Annotation IAnnotationManager.GetActiveAnnotation(Uid instanceUid, int frame)
        {
            // A null UID yields null here, while the other key-building members format the key
            // without this check.
            if (instanceUid != null)
            {
                string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
                if (_activeAnnotations.ContainsKey(key)) return _activeAnnotations[key];
            }
            return null;
        }

        void IAnnotationManager.SetActiveAnnotation(Uid instanceUid, int frame, Annotation annotation)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
            // Passing null clears the active mark for that image and frame instead of storing a
            // null.
            if (annotation == null)
            {
                Annotation removedAnnotation;
                _activeAnnotations.TryRemove(key, out removedAnnotation);
                return;
            }
            // Replaces an existing active mark for the key, or adds one.
            if (_activeAnnotations.ContainsKey(key)) _activeAnnotations[key] = annotation;
            else _activeAnnotations.TryAdd(key, annotation);
        }

        /// <summary>
        /// Removes every queued unsaved mark for one image and frame, raising AnnotationsChanged
        /// once per mark.
        /// </summary>
        void IAnnotationManager.EraseUnsavedAnnotations(Uid instanceUid, int frame)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
            if (_unsavedAnnotations.ContainsKey(key))
            {
                // The list is copied first because RemoveAnnotation can reach
                // RemoveUnsavedAnnotation, which removes from this same list; enumerating the list
                // itself would then throw.
                Annotation[] unsavedAnnotations = new Annotation[_unsavedAnnotations[key].Count()];
                _unsavedAnnotations[key].CopyTo(unsavedAnnotations);
                foreach (Annotation annotation in unsavedAnnotations)
                {
                    (this as IAnnotationManager).RemoveAnnotation(instanceUid, frame, annotation);
                }

                // Clears what the removals left behind, such as marks that still point at another
                // frame and so were not dropped from the queue.
                _unsavedAnnotations[key].Clear();
            }
        }

        /// <summary>
        /// Only a mark still queued as unsaved for this exact "uid_frame" can be undone; a saved or
        /// loaded mark returns false.
        /// </summary>
        bool IAnnotationManager.UndoAnnotation(Uid instanceUid, int frame, Annotation annotation)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
            if (_unsavedAnnotations.ContainsKey(key) && _unsavedAnnotations[key].Contains(annotation))
            {
                (this as IAnnotationManager).RemoveAnnotation(instanceUid, frame, annotation);

                // Pushes the mark onto the undone list for this key, creating the list on first
                // use.
                if (_undoneAnnotationsByUID.ContainsKey(key))
                {
                    _undoneAnnotationsByUID[key].Add(annotation);
                }
                else
                {
                    _undoneAnnotationsByUID.TryAdd(key, new List<Annotation> { annotation });
                }

                // Taken out of the queue explicitly, since RemoveAnnotation drops it only when no
                // image references remain.
                _unsavedAnnotations[key].Remove(annotation);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reflects only the unsaved queue for the key; the undone list plays no part.
        /// </summary>
        bool IAnnotationManager.CanUndo(Uid instanceUid, int frame)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
            if (_unsavedAnnotations.ContainsKey(key) && _unsavedAnnotations[key].Count > 0) return true;

            return false;
        }

        bool IAnnotationManager.IsAnnotationSaved(Annotation annotation)
        {
            // A mark counts as saved when it is neither active nor queued anywhere; a mark this
            // manager never received also returns true.
            return !_activeAnnotations.Values.Contains(annotation) && (!_unsavedAnnotations.Values.Any(list => list.Contains(annotation)));
        }

        /// <summary>
        /// Redo only applies to a mark undone under the same key.
        /// </summary>
        bool IAnnotationManager.RedoAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frame, bool multiFrame)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);
            if (_undoneAnnotationsByUID.ContainsKey(key) && _undoneAnnotationsByUID[key].Contains(annotation))
            {
                _undoneAnnotationsByUID[key].Remove(annotation);

                // Resetting the store makes AddAnnotation build a fresh one and queue the mark as
                // unsaved again, so it can be undone once more.
                annotation.AnnotationStore = null;
                (this as IAnnotationManager).AddAnnotation(annotation, instanceUid, classUid, frame, multiFrame);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the live undone list, not a copy, so callers see later undo and redo changes.
        /// </summary>
        IEnumerable<Annotation> IAnnotationManager.GetUndoneAnntations(Uid instanceUid, int frame)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frame);

            if (_undoneAnnotationsByUID.ContainsKey(key))
            {
                return _undoneAnnotationsByUID[key];
            }
            else return new List<Annotation>();
        }

        /// <summary>
        /// Lists the mark once under the instance, comparing by reference. A mark without a store
        /// is new: it gets a store pointing at this image and frame and is queued as unsaved. A
        /// mark that already has a store, as marks loaded from a file do, only gets this image and
        /// frame added to its references and is never queued.
        /// </summary>
        void IAnnotationManager.AddAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
        {
            // Ensures the per-instance list exists before locking on it.
            if (!_annotationsByUID.ContainsKey(instanceUid)) _annotationsByUID.TryAdd(instanceUid, new List<Annotation>());

            lock (_annotationsByUID[instanceUid])
            {
                if (!_annotationsByUID[instanceUid].Exists(item => item == annotation))
                    _annotationsByUID[instanceUid].Add(annotation);
            }

            if (annotation.AnnotationStore == null)
            {
                // The frame number is recorded only for multi-frame images; see
                // CreateGraphicAnnotationIOD.
                annotation.AnnotationStore = CreateGraphicAnnotationIOD(instanceUid, classUid, frameNumber, multiFrame);
                annotation.Layer = "1";

                AddUnsavedAnnotation(annotation, instanceUid, frameNumber);
            }
            else
            {
                AddReference(annotation.AnnotationStore as GraphicAnnotationIOD, instanceUid, classUid, frameNumber, multiFrame);
            }
        }

        /// <summary>
        /// Adds through the private helper; unlike RemoveAnnotation, this raises no
        /// AnnotationsChanged.
        /// </summary>
        void IAnnotationManager.AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
        {
            AddAnnotations(annotations, instanceUid, classUid, frameNumber, multiFrame);
        }

        void IAnnotationManager.RemoveAnnotation(Uid instanceUid, int frameNumber, Annotation annotation)
        {
            // The private removal raises no event, so this wrapper raises AnnotationsChanged after
            // each call.
            RemoveAnnotation(instanceUid, frameNumber, annotation);

            if (AnnotationsChanged != null) AnnotationsChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds one mark to several instances. The store is built only for the first instance; it
        /// is then non-null, so later instances take the AddReference path. With UIDs A, B and C
        /// and no store, A creates the store and queues the mark under "A_-1", and B and C are
        /// appended as references without frame numbers.
        /// </summary>
        void IAnnotationManager.AddAnnotation(Annotation annotation, AbstractSyntax sopClassUid, IEnumerable<Uid> sopInstanceUids)
        {
            foreach (Uid sopInstanceUid in sopInstanceUids)
            {
                if (!_annotationsByUID.ContainsKey(sopInstanceUid)) _annotationsByUID.TryAdd(sopInstanceUid, new List<Annotation>());

                lock (_annotationsByUID[sopInstanceUid])
                {
                    if (!_annotationsByUID[sopInstanceUid].Exists(item => item == annotation))
                        _annotationsByUID[sopInstanceUid].Add(annotation);
                }

                if (annotation.AnnotationStore == null)
                {
                    annotation.Layer = "1";
                    annotation.AnnotationStore = CreateGraphicAnnotationIOD(sopInstanceUid, sopClassUid);

                    // Queued with frame -1, the same frame the multi-instance removal below uses.
                    AddUnsavedAnnotation(annotation, sopInstanceUid, -1);
                }
                else
                {
                    AddReference(annotation.AnnotationStore as GraphicAnnotationIOD, sopInstanceUid, sopClassUid);
                }
            }
        }

        /// <summary>
        /// Removes with frame -1; references without frame numbers have an empty list and are
        /// therefore dropped outright.
        /// </summary>
        void IAnnotationManager.RemoveAnnotation(Annotation annotation, IEnumerable<Uid> sopInstanceUids)
        {
            foreach (Uid sopInstanceUid in sopInstanceUids)
            {
                RemoveAnnotation(sopInstanceUid, -1, annotation);
            }

            // One event for the whole batch, after every instance is handled.
            if (AnnotationsChanged != null) AnnotationsChanged(this, EventArgs.Empty);
        }
        #endregion Hidden Public Interface (IAnnotationManager)

        #region Private Interface (PresentationStateManager)
        /// <summary>
        /// Looks for a loaded labelled record first and only then creates one. A created record is
        /// not added to _gsPresentationStates, so PresentationStates does not list it.
        /// </summary>
        private void InitializeMeltavexGSPS()
        {
            if (_meltavexGSPS == null)
            {
                _meltavexGSPS = _gsPresentationStates.Find(ps => (ps.PresentationState.ContentLabel == MeltavexPRContentLabel));
                // Without a factory, the field stays null when no labelled record was loaded.
                if ((_meltavexGSPS == null) && (_createDicomFile != null))
                {
                    var newPresentationState = _createDicomFile(WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage);
                    _meltavexGSPS = new GrayscaleSoftcopyPresentationStateIOD(newPresentationState.DataSet);
                    _meltavexGSPS.GeneralSeriesModule.SeriesDescription = "Meltavex mark-up";
                    _meltavexGSPS.PresentationState.ContentLabel = MeltavexPRContentLabel;
                    _meltavexGSPS.PresentationState.PresentationCreationDateTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Same steps as InitializeMeltavexGSPS, for color images and with the color storage class.
        /// </summary>
        private void InitializeMeltavexCSPS()
        {
            if (_meltavexCSPS == null)
            {
                _meltavexCSPS = _csPresentationStates.Find(ps => (ps.PresentationState.ContentLabel == MeltavexPRContentLabel));
                if ((_meltavexCSPS == null) && (_createDicomFile != null))
                {
                    var newPresentationState = _createDicomFile(WellKnownASNs.ColorSoftcopyPresentationStateStorage);
                    _meltavexCSPS = new ColorSoftcopyPresentationStateIOD(newPresentationState.DataSet);
                    _meltavexCSPS.GeneralSeriesModule.SeriesDescription = "Meltavex mark-up for color images";
                    _meltavexCSPS.PresentationState.ContentLabel = MeltavexPRContentLabel;
                    _meltavexCSPS.PresentationState.PresentationCreationDateTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Builds a store with a single image reference. The frame is recorded only when multiFrame
        /// is true, so single-frame marks carry an empty frame list, which GetAnnotations reads as
        /// every frame.
        /// </summary>
        private MeltavexGraphicAnnotationIOD CreateGraphicAnnotationIOD(Uid instanceUID, AbstractSyntax classUid, int frameNumber = -1, bool multiFrame = false)
        {
            MeltavexGraphicAnnotationIOD graphicAnnotation = new MeltavexGraphicAnnotationIOD();

            var imageReference = new ImageSOPInstanceReferenceMacroIOD();
            imageReference.SOPInstanceReference.ReferencedSOPInstanceUID = instanceUID;
            imageReference.SOPInstanceReference.ReferencedSOPClassUID = classUid;
            if (multiFrame) imageReference.ReferencedFrameNumber.Add(frameNumber);

            graphicAnnotation.ReferencedImageSequence.Add(imageReference);

            return graphicAnnotation;
        }

        /// <summary>
        /// Turns each graphic annotation item of a loaded record into Annotation objects and files
        /// them under every image and frame the item refers to.
        /// </summary>
        private void CreateAnnotationsFromPS(SequenceIOD<GraphicAnnotationIOD> annotationSequence, PresentationStateModuleIOD prModule)
        {
            Action<SequenceIOD<ImageSOPInstanceReferenceMacroIOD>, GraphicAnnotationIOD> createAnnotation =
                (SequenceIOD<ImageSOPInstanceReferenceMacroIOD> referencedImages, GraphicAnnotationIOD graphicAnnotation) =>
                {
                    // The Annotation objects are built once per item, and the same objects are
                    // added under every referenced image and frame.
                    var imageAnnotations = Annotation.CreateAnnotations(new MeltavexGraphicAnnotationIOD(graphicAnnotation.BaseElementList));

                    foreach (var referencedImage in referencedImages)
                    {
                        // A reference listing frames is added once per frame as multi-frame; a
                        // reference without frames is added at frame 0 as single-frame.
                        if (referencedImage.ReferencedFrameNumber.Count > 0)
                        {
                            foreach (int frameNumber in referencedImage.ReferencedFrameNumber)
                            {
                                AddAnnotations(imageAnnotations, referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID, referencedImage.SOPInstanceReference.ReferencedSOPClassUID, frameNumber, true);
                            }
                        }
                        else
                        {
                            // Single frame
                            AddAnnotations(imageAnnotations, referencedImage.SOPInstanceReference.ReferencedSOPInstanceUID, referencedImage.SOPInstanceReference.ReferencedSOPClassUID, 0, false);
                        }
                    }
                };

            // Walks the record's graphic annotation items in order; an item without its own image
            // references falls back to the record's series references.
            foreach (GraphicAnnotationIOD graphicAnnotation in annotationSequence)
            {
                // If ReferencesImageSequence isn't defined, go through prModule.ReferencedSeriesSequence to get Series, and there reference images
                if (graphicAnnotation.ReferencedImageSequence.Count > 0)
                {
                    createAnnotation(graphicAnnotation.ReferencedImageSequence, graphicAnnotation);
                }
                else
                {
                    // Every series entry that lists images receives the item, so such an item is
                    // shown on all images the record refers to.
                    foreach (var prSeriesReference in prModule.ReferencedSeriesSequence)
                    {
                        if (prSeriesReference.ReferencedImageSequence.Count > 0)
                        {
                            createAnnotation(prSeriesReference.ReferencedImageSequence, graphicAnnotation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends a mark to the unsaved queue under its key, creating the list on first use.
        /// </summary>
        private void AddUnsavedAnnotation(Annotation annotation, Uid instanceUid, int? frameNumber)
        {
            string key;
            // Produces keys such as "1.2.3_0" or "1.2.3_-1", the same form that Undo, CanUndo and
            // EraseUnsavedAnnotations build.
            if (frameNumber != null) key = String.Format("{0}_{1}", instanceUid.AsString, frameNumber);
            else key = instanceUid;

            if (_unsavedAnnotations.ContainsKey(key))
            {
                _unsavedAnnotations[key].Add(annotation);
            }
            else
            {
                _unsavedAnnotations.TryAdd(key, new List<Annotation> { annotation });
            }
        }

        /// <summary>
        /// Detaches a mark from one image and frame. With a reference to image A listing frames {2,
        /// 5}, removing frame 2 leaves {5} and the mark stays under A; removing frame 5 empties the
        /// list, so the reference is dropped and the mark leaves A's list. A reference without
        /// frames is dropped for any frame number.
        /// </summary>
        private void RemoveAnnotation(Uid instanceUid, int frameNumber, Annotation annotation)
        {
            if (!_annotationsByUID.ContainsKey(instanceUid)) return; // Can't remove if no points at anything

            if (annotation.AnnotationStore != null)
            {
                GraphicAnnotationIOD graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
                if (graphicAnnotation != null)
                {
                    // Materialised with ToArray because the loop removes items from
                    // ReferencedImageSequence.
                    foreach (var instanceReference in graphicAnnotation.ReferencedImageSequence.Where(instanceReference => instanceReference.SOPInstanceReference.ReferencedSOPInstanceUID == instanceUid).ToArray())
                    {
                        if (instanceReference.ReferencedFrameNumber.Contains(frameNumber))
                        {
                            instanceReference.ReferencedFrameNumber.Remove(frameNumber);
                        }

                        if (instanceReference.ReferencedFrameNumber.Count == 0)
                        {
                            // Remove annotation from _annotationsByUID
                            var list = _annotationsByUID[instanceReference.SOPInstanceReference.ReferencedSOPInstanceUID];
                            lock (list)
                            {
                                _annotationsByUID[instanceReference.SOPInstanceReference.ReferencedSOPInstanceUID].Remove(annotation);
                            }

                            graphicAnnotation.ReferencedImageSequence.Remove(instanceReference);
                        }

                        // The flag is set for each reference to this instance, even when the given
                        // frame was not in its list.
                        annotationsChanged = true;
                    }

                    // If all image references are deleted at this point..
                    if (graphicAnnotation.ReferencedImageSequence.Count == 0)
                    {
                        // Remove from unsaved annotations (if it was there)
                        RemoveUnsavedAnnotation(annotation, instanceUid, frameNumber);

                        // Delete the annotation store
                        graphicAnnotation.BaseElementList.Clear();
                    }
                }
            }
            else
            {
                // Annotation store not defined, but annotation might exist. Remove from dictionary
                var list = _annotationsByUID[instanceUid];
                // Marks without a store are removed from the instance list directly, under the
                // same list lock.
                lock (list)
                {
                    _annotationsByUID[instanceUid].Remove(annotation);
                }

                annotationsChanged = true;
            }
        }

        /// <summary>
        /// Uses the same "uid_frame" key form; a missing key leaves the queue untouched.
        /// </summary>
        private bool RemoveUnsavedAnnotation(Annotation annotation, Uid instanceUid, int frameNumber)
        {
            string key = String.Format("{0}_{1}", instanceUid.AsString, frameNumber);
            if (_unsavedAnnotations.ContainsKey(key)) _unsavedAnnotations[key].Remove(annotation);
            return false;
        }

        /// <summary>
        /// Registers each mark through AddAnnotation; no event is raised here.
        /// </summary>
        private void AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
        {
            // Creates the per-instance list even when the sequence of marks is empty.
            if (!_annotationsByUID.ContainsKey(instanceUid)) _annotationsByUID.TryAdd(instanceUid, new List<Annotation>());
            foreach (Annotation annotation in annotations)
            {
                (this as IAnnotationManager).AddAnnotation(annotation, instanceUid, classUid, frameNumber, multiFrame);
            }
        }

        /// <summary>
        /// Keeps at most one reference per instance in the store. With a reference to A listing
        /// {1}, a multi-frame call for frame 3 makes it {1, 3}, and repeating the call changes
        /// nothing; with multiFrame false, no frame is ever added.
        /// </summary>
        private void AddReference(GraphicAnnotationIOD graphicAnnotation, Uid instanceUid, AbstractSyntax classUid, int frameNumber = -1, bool multiFrame = false)
        {
            // A store that is not a GraphicAnnotationIOD arrives here as null from the callers'
            // cast and is ignored.
            if (graphicAnnotation != null)
            {
                var imageReference = graphicAnnotation.ReferencedImageSequence.FirstOrDefault(reference => reference.SOPInstanceReference.ReferencedSOPInstanceUID == instanceUid);
                if (imageReference == null)
                {
                    imageReference = new ImageSOPInstanceReferenceMacroIOD();
                    imageReference.SOPInstanceReference.ReferencedSOPInstanceUID = instanceUid;
                    imageReference.SOPInstanceReference.ReferencedSOPClassUID = classUid;
                    if (multiFrame) imageReference.ReferencedFrameNumber.Add(frameNumber);

                    graphicAnnotation.ReferencedImageSequence.Add(imageReference);
                }
                else
                {
                    if (multiFrame && !imageReference.ReferencedFrameNumber.Contains(frameNumber)) imageReference.ReferencedFrameNumber.Add(frameNumber);
                }
            }
        }
        #endregion Private Interface PresentationStateManager
    }
}
