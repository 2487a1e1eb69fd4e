using System;
using System.Linq;
using System.Collections.Generic;

using Meltavex.Common.DicomData;
using Meltavex.Common.DicomImaging;
using Meltavex.Common.DicomData.Iod;

namespace Meltavex.Libraries.Dicom
{
	public class PresentationStateManager : IAnnotationManager, IPresentationStateManager
	{
		private List<GrayscaleSoftcopyPresentationStateIOD> presentationStates = new List<GrayscaleSoftcopyPresentationStateIOD>();
		private Dictionary<Uid, List<Annotation>> annotations = new Dictionary<Uid, List<Annotation>>();
		private Dictionary<string, List<Annotation>> undoneAnnotations = new Dictionary<string, List<Annotation>>();
		private Dictionary<string, Annotation> activeAnnotations = new Dictionary<string, Annotation>();
		private Dictionary<string, List<Annotation>> editedAnnotations = new Dictionary<string, List<Annotation>>();
		private List<ColorSoftcopyPresentationStateIOD> colorPresentationStates = new List<ColorSoftcopyPresentationStateIOD>();
        private List<PseudoColorSoftcopyPresentationStateIOD> pseudoColorPresentationStates = new List<PseudoColorSoftcopyPresentationStateIOD>();
		private GrayscaleSoftcopyPresentationStateIOD grayscaleFile;
		private ColorSoftcopyPresentationStateIOD colorFile;
        private bool annotationsSaved;
        private Func<AbstractSyntax, DicomFile> createDicomFile;

		#region Constructor
		public PresentationStateManager(IEnumerable<DicomFile> presentationStates, Func<AbstractSyntax, DicomFile> createDicomFile)
		{
			// A null sequence is allowed and gives a manager with no stored annotations.
			if (presentationStates is not null)
				foreach (var file in presentationStates)
					AddPresentationState(file);
			this.createDicomFile = createDicomFile;
		}
		#endregion

		public IEnumerable<GrayscaleSoftcopyPresentationStateIOD> PresentationStates
		{
			get { return presentationStates; }
		}

		public string MeltavexPRContentLabel
		{
			get { return "MELTAVEX PR"; }
		}

		#region Public Methods

		/// <summary>
		/// This method adds the given presentation state file to the presentation state manager
		/// and loads its annotations.
		/// </summary>
		/// <param name="presentationState"></param>
		public void AddPresentationState(DicomFile presentationState)
		{
			var sopCommonIOD = new SOPCommonModuleIOD(presentationState.Dataset);
			// Only grayscale, colour and pseudo-colour presentation states are loaded. Files of
			// any other SOP class are ignored, but AnnotationsChanged is still raised.
			if (sopCommonIOD.SOPClassUID.Equals(WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage))
			{
				//make sure this PR doesn't already exist
				var newPS = new GrayscaleSoftcopyPresentationStateIOD(presentationState.Dataset);
				// Duplicates are detected by SOP instance UID, so loading the same file twice does
				// not double its annotations.
				if (!this.presentationStates.Exists(s => newPS.SOPCommonModule.SOPInstanceUID.Equals(s.SOPCommonModule.SOPInstanceUID)))
				{
					presentationStates.Add(newPS);
					AddAnnotations(newPS.GraphicAnnotationSequence, newPS.PresentationState);
				}
			}
			else if (sopCommonIOD.SOPClassUID.Equals(WellKnownASNs.ColorSoftcopyPresentationStateStorage))
			{
                //make sure this PR doesn't already exist
                var newPS = new ColorSoftcopyPresentationStateIOD(presentationState.Dataset);
                if (!this.colorPresentationStates.Exists(s => newPS.SOPCommonModule.SOPInstanceUID.Equals(s.SOPCommonModule.SOPInstanceUID)))
                {
                    colorPresentationStates.Add(newPS);
                    AddAnnotations(newPS.GraphicAnnotationSequence, newPS.PresentationState);
                }
			}
            else if (sopCommonIOD.SOPClassUID.Equals(WellKnownASNs.PseudoColorSoftcopyPresentationStateStorage))
            {
                //make sure this PR doesn't already exist
                var newPS = new PseudoColorSoftcopyPresentationStateIOD(presentationState.Dataset);
                if (!this.pseudoColorPresentationStates.Exists(s => newPS.SOPCommonModule.SOPInstanceUID.Equals(s.SOPCommonModule.SOPInstanceUID)))
                {
                    pseudoColorPresentationStates.Add(newPS);
                    AddAnnotations(newPS.GraphicAnnotationSequence, newPS.PresentationState);
                }
            }

		    if (AnnotationsChanged is not null) 
                AnnotationsChanged(this, EventArgs.Empty);
		}

		public event EventHandler AnnotationsSaved;
		public event EventHandler AnnotationsChanged;

		/// <summary>
		/// This method creates new Presentation States for any new Annotations
		/// </summary>
		public void Save()
		{
			var annotationsGenerated = false;
			// Both plain and multi-frame edits are keyed as image_frame, and each annotation is
			// appended to one shared presentation state per colour type.
			foreach (var frameUID in editedAnnotations.Keys)
				foreach (var annotation in editedAnnotations[frameUID])
				{
					annotation.Save();

					SequenceIOD<GraphicAnnotationIOD> graphicAnnotationSequence;
					PresentationStateModuleIOD presentationState;
					// Colour images get a colour presentation state and all others a grayscale
					// one, so each annotation lands in the state type that matches its image.
					if (annotation.Image.IsColorImage)
					{
						CreateNewColorPresentationState();
						graphicAnnotationSequence = colorFile.GraphicAnnotationSequence;
						presentationState = colorFile.PresentationState;
					}
					else
					{
						CreateNewGrayscalePresentationState();
						graphicAnnotationSequence = grayscaleFile.GraphicAnnotationSequence;
						presentationState = grayscaleFile.PresentationState;
					}

					// An annotation whose store is not a GraphicAnnotationIOD is still saved
					// through annotation.Save(), but it is not added to either presentation state.
					var graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
					if (graphicAnnotation is not null)
					{
						graphicAnnotationSequence.Add(graphicAnnotation);
						// Each saved annotation adds its own referenced-series item, so several
						// annotations on one series produce several entries for that series.
						var newReferencedSeries = new PSReferencedSeriesIOD();
						newReferencedSeries.SeriesInstanceUID = new Uid(annotation.Image.OriginalSeriesUID);
						foreach (var newImageReference in graphicAnnotation.ReferencedImageSequence)
						    newReferencedSeries.ReferencedImageSequence.Add(newImageReference);

					    presentationState.ReferencedSeriesSequence.Add(newReferencedSeries);
						annotationsGenerated = true;
					}
				}

			if(annotationsGenerated || annotationsSaved)
                if (AnnotationsSaved is not null) 
                    AnnotationsSaved(this, EventArgs.Empty);
                    
			// Clearing after the event means handlers still see the pending edits. Any later Save
			// starts empty until new markup is added.
			annotationsSaved = false;
			editedAnnotations.Clear();
		}

		#endregion

		#region IAnnotationManager

		IEnumerable<Annotation> IAnnotationManager.GetAnnotations(Uid uid, int frameNumber)
		{
            // An unknown UID gives an empty list, never null.
            if (annotations.ContainsKey(uid))
            {
                // The per-image list serves as the lock object, so each image is locked
                // independently of the others.
                lock (annotations[uid])
                {
                    // The filter runs inside the lock and is materialised with ToList, so the
                    // caller gets a snapshot rather than a live view of the list. An annotation
                    // with no store shows on every frame. A reference with no frame numbers means
                    // every frame of the image.
                    return annotations[uid].Where(Annotation =>
                       Annotation.AnnotationStore is null ||
                       Annotation.AnnotationStore is GraphicAnnotationIOD &&
                       (Annotation.AnnotationStore as GraphicAnnotationIOD)
                        .ReferencedImageSequence.Any(s => s.ReferencedFrameNumber.Count == 0 || s.ReferencedFrameNumber.Contains(frameNumber))
                        ).ToList();
                }
            }

            return new List<Annotation>();
		}


		Annotation IAnnotationManager.GetActiveAnnotation(Uid instanceUid, int frame)
		{
			if (instanceUid != null)
			{
				// Keys have the form "<instance UID>_<frame>", the same format used by
				// AddEditedAnnotation and RemoveEditedAnnotation. Frame 0 is used for single-frame
				// images.
				var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
				if (activeAnnotations.ContainsKey(key))
					return activeAnnotations[key];
			}
			return null;
		}

		void IAnnotationManager.SetActiveAnnotation(Uid instanceUid, int frame, Annotation annotation)
		{
			var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
			if (activeAnnotations.ContainsKey(key))
				activeAnnotations[key] = annotation;
			else
				activeAnnotations.Add(key, annotation);
		}

		void IAnnotationManager.EraseUnsavedAnnotations(Uid instanceUid, int frame)
		{
			var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
			if (this.editedAnnotations.ContainsKey(key))
			{
				// RemoveAnnotation can call RemoveEditedAnnotation, which removes items from this
				// same list. Iterating over a copy keeps the loop from failing with a
				// modified-collection error.
				var array = new Annotation[editedAnnotations[key].Count()];
				editedAnnotations[key].CopyTo(array);
				foreach (var annotation in array)
					(this as IAnnotationManager).RemoveAnnotation(instanceUid, frame, annotation);
				editedAnnotations[key].Clear();
			}
		}

		bool IAnnotationManager.UndoAnnotation(Uid instanceUid, int frame, Annotation annotation)
		{
			var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
			if (this.editedAnnotations.ContainsKey(key) && editedAnnotations[key].Contains(annotation))
			{
				(this as IAnnotationManager).RemoveAnnotation(instanceUid, frame, annotation);
				// The annotation moves from the edited list to the undone list for the same
				// image_frame key, so RedoAnnotation can find it there.
				if (undoneAnnotations.ContainsKey(key))
					undoneAnnotations[key].Add(annotation);
				else
					undoneAnnotations.Add(key, new List<Annotation>() { annotation });
				editedAnnotations[key].Remove(annotation);
				return true;
			}
			return false;
		}

		bool IAnnotationManager.RedoAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frame, bool multiFrame)
		{
			var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
			if (this.undoneAnnotations.ContainsKey(key) && undoneAnnotations[key].Contains(annotation))
			{
				undoneAnnotations[key].Remove(annotation);
				// Clearing the store makes AddAnnotation build a fresh one and mark the annotation
				// as edited again, so a redone annotation is saved like a new one.
				annotation.AnnotationStore = null;
				(this as IAnnotationManager).AddAnnotation(annotation, instanceUid, classUid, frame, multiFrame);
				return true;
			}
			return false;
		}

		IEnumerable<Annotation> IAnnotationManager.GetUndoneAnntations(Uid instanceUid, int frame)
		{
			var key = String.Format("{0}_{1}", instanceUid.AsString, frame);
			if (undoneAnnotations.ContainsKey(key))
				return undoneAnnotations[key];
			// Unlike GetAnnotations, an unknown key gives null here, so callers must check for it.
			return null;
		}

		void IAnnotationManager.AddAnnotation(Annotation annotation, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
		{
			if (!annotations.ContainsKey(instanceUid))
				annotations.Add(instanceUid, new List<Annotation>());
			lock (annotations[instanceUid])
			{
				annotations[instanceUid].Add(annotation);
			}

			// An annotation with no store is new markup. It gets a store that references this
			// image and frame, and it is queued for the next Save.
			if (annotation.AnnotationStore is null)
			{
				annotation.AnnotationStore = CreateAnnotationStore(instanceUid, classUid, frameNumber, multiFrame);
				annotation.Layer = "1";
				AddEditedAnnotation(annotation, instanceUid,frameNumber);
			}
			else if (annotation.AnnotationStore is GraphicAnnotationIOD)
			{
				//If this annotation already has a "place" for it to be stored then see if there is a referenced image for this frame
				//if not create one to put it in.  This will create an new empty list for Graphic Objects and Text Objects.

				var graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
				// This is a stored annotation seen on another image or frame. Its existing store
				// gains a reference rather than a second copy being made.
				var NVRefImage = graphicAnnotation.ReferencedImageSequence.FirstOrDefault(s =>
					  s.SOPInstanceReference.ReferencedSOPInstanceUID == instanceUid);
				if (NVRefImage is null)
				{
					NVRefImage = new ImageSOPInstanceReferenceMacroIOD();
					NVRefImage.SOPInstanceReference.ReferencedSOPInstanceUID = instanceUid;
					NVRefImage.SOPInstanceReference.ReferencedSOPClassUID = classUid;
					// Frame numbers are recorded only for multi-frame images. An empty list means
					// the reference covers the whole image.
					if (multiFrame)
						NVRefImage.ReferencedFrameNumber.Add(frameNumber);
					graphicAnnotation.ReferencedImageSequence.Add(NVRefImage);
				}
				else
				{
					//This is so that if the annotation is fetched from the annotation store it will only be added once
					if (multiFrame && !NVRefImage.ReferencedFrameNumber.Contains(frameNumber))
						NVRefImage.ReferencedFrameNumber.Add(frameNumber);
				}
			}
		}

		void IAnnotationManager.AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
		{
			AddAnnotations(annotations,instanceUid, classUid, frameNumber, multiFrame, true);
		}

		void IAnnotationManager.RemoveAnnotation(Uid instanceUid, int frameNumber, Annotation annotation)
		{
			if (!annotations.ContainsKey(instanceUid))
				return;

			//If it already has a spot to be saved lets see if there is anything we can remove
			if (annotation.AnnotationStore is not null)
			{
				var graphicAnnotation = annotation.AnnotationStore as GraphicAnnotationIOD;
				if (graphicAnnotation is not null)
				{
					//For any reference that reference the frame we are removing
                    foreach (var refImage in graphicAnnotation.ReferencedImageSequence.Where(s => s.SOPInstanceReference.ReferencedSOPInstanceUID == instanceUid).ToArray())
					{
						//Remove just the reference ie. the slice away for the given list
						if (refImage.ReferencedFrameNumber.Contains(frameNumber))
							refImage.ReferencedFrameNumber.Remove(frameNumber);

						//If this is the last slice,  remove the whole thing
						if (refImage.ReferencedFrameNumber.Count == 0)
						{
							graphicAnnotation.ReferencedImageSequence.Remove(refImage);
							// The lock is taken on the referenced image's list, which for this
							// loop is always the instanceUid list.
							lock (annotations[refImage.SOPInstanceReference.ReferencedSOPInstanceUID])
							{
								annotations[refImage.SOPInstanceReference.ReferencedSOPInstanceUID].Remove(annotation);
							}
						}

                        // This flag makes the next Save raise AnnotationsSaved even when no new
                        // markup is generated, so removals get persisted.
                        annotationsSaved = true;
					}

					//At this point if we have removed all the slices we want that are in the store lets remove this from edited list.
					if (graphicAnnotation.ReferencedImageSequence.Count == 0)
						RemoveEditedAnnotation(annotation, instanceUid, frameNumber);

				}
			}
			else
			{
				lock (annotations[instanceUid])
				{
					annotations[instanceUid].Remove(annotation);
				}

                annotationsSaved = true;
			}

			if (AnnotationsChanged is not null) 
                AnnotationsChanged(this, EventArgs.Empty);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// This creates a new grayscale state if one doesn't already exist
		/// </summary>
        void CreateNewGrayscalePresentationState()
		{
			// The file is created once and then reused by every later Save. An existing
			// presentation state carrying this system's content label is preferred over creating a
			// new file.
			if (this.grayscaleFile is null && editedAnnotations.Count > 0)
			{
				grayscaleFile = presentationStates.Find(CanUseState);
				// When no factory was supplied and no reusable state exists, grayscaleFile stays
				// null.
				if (grayscaleFile is null && createDicomFile is not null)
				{
					var newFile = createDicomFile(WellKnownASNs.GrayscaleSoftcopyPresentationStateStorage);
					grayscaleFile = new GrayscaleSoftcopyPresentationStateIOD(newFile.Dataset);
					grayscaleFile.GeneralSeriesModule.SeriesDescription = "Meltavex mark-up";
					// This label is what CanUseState matches on, so a state written here is picked
					// up for reuse the next time a manager loads this study.
					grayscaleFile.PresentationState.ContentLabel = MeltavexPRContentLabel;
					grayscaleFile.PresentationState.PresentationCreationDateTime = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// This creates a new color state if one doesn't already exist
		/// </summary>
		private void CreateNewColorPresentationState()
		{
			// Unlike the grayscale path, this does not check for pending edits. It is only reached
			// from Save while an edited annotation is being processed.
			if (colorFile is null)
			{
				colorFile = colorPresentationStates.Find(CanUseState);
				if (colorFile is null && createDicomFile is not null)
				{
					var newFile = createDicomFile(WellKnownASNs.ColorSoftcopyPresentationStateStorage);
					colorFile = new ColorSoftcopyPresentationStateIOD(newFile.Dataset);
					colorFile.GeneralSeriesModule.SeriesDescription = "Meltavex mark-up";
					colorFile.PresentationState.ContentLabel = MeltavexPRContentLabel;
					colorFile.PresentationState.PresentationCreationDateTime = DateTime.Now;
				}
			}
		}

		/// <summary>
		/// This method returns a New Annotation Store that is referring to the given instance UID.
		/// </summary>
		/// <param name="instanceUid"></param>
		/// <returns></returns>
		private MeltavexGraphicAnnotationIOD CreateAnnotationStore(Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame)
		{
			var annotationStore = new MeltavexGraphicAnnotationIOD();
			var annotationReference = new ImageSOPInstanceReferenceMacroIOD();
			annotationReference.SOPInstanceReference.ReferencedSOPInstanceUID = instanceUid;
			annotationReference.SOPInstanceReference.ReferencedSOPClassUID = classUid;
			if (multiFrame)
				annotationReference.ReferencedFrameNumber.Add(frameNumber);
			annotationStore.ReferencedImageSequence.Add(annotationReference);
			return annotationStore;
		}

		/// <summary>
		/// This method cycles through all the Graphic annotation store, remove any psReferencedSeriesIODs
		/// then adds them to the current annotationManager in the manager
		/// </summary>
		/// <param name="graphicAnnotationSequence"></param>
		/// <param name="presentationState"></param>
		private void AddAnnotations(SequenceIOD<GraphicAnnotationIOD> graphicAnnotationSequence, PresentationStateModuleIOD presentationState)
		{
			// Entries come from the annotation's own referenced images when it has any; otherwise
			// they come from every referenced series of the presentation state.
			var AddPrs = new AnnotationSequenceAction<SequenceIOD<ImageSOPInstanceReferenceMacroIOD>, MeltavexGraphicAnnotationIOD>(addAnnotations);

			foreach (var graphicAnnotation in graphicAnnotationSequence)
			{
				// A copy of the stored element list is wrapped, and the stored item itself is left
				// as it is.
				var newAnnotationStore = new MeltavexGraphicAnnotationIOD(graphicAnnotation.BaseElementList);
				//Remove the references and place them into the annotationStore for future tracking
				if (graphicAnnotation.ReferencedImageSequence.Count > 0)
				{
                    AddPrs(graphicAnnotation.ReferencedImageSequence, newAnnotationStore);
				}
				//If they are not in the graphic annotation referenced sequence, then they must be in the presentation state 
				else
				{
					foreach (var series in presentationState.ReferencedSeriesSequence)
					{
						if (series.ReferencedImageSequence.Count > 0)
						{
							AddPrs(series.ReferencedImageSequence, newAnnotationStore);
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the annotation as unsaved.  Through the Save() method these annotations can later be 
		/// turned into Presentation State Iod's and added to the dataset for storage or transfer.
		/// 
		/// The PresentationStates get counted by slice if they are going to be saved in the AddAnnotation
		/// phase.  Hence why Frame number makes more sense now and can be of use.
		/// 
		/// </summary>
		/// <param name="Annotation">The annotation that has been marked as unsaved.</param>
		/// <param name="imageUid">The Image Instance UID that the marked Annotation is referencing.</param>
		/// <param name="frameNumber">The Frame Number of the marked Annotation.  This should be null if there is no known frame.</param>
		private void AddEditedAnnotation(Annotation Annotation, Uid imageUid,int? frameNumber)
		{
			string key;
			// Every caller shown passes an int, so the key always takes the image_frame form that
			// Undo and Erase look up.
			if (frameNumber.HasValue)
				key = String.Format("{0}_{1}", imageUid.AsString, frameNumber);
			else
				key = (string)imageUid;

			if (editedAnnotations.ContainsKey(key))
				editedAnnotations[key].Add(Annotation);
			else
				editedAnnotations.Add(key, new List<Annotation>() { Annotation });

		}

		/// <summary>
		/// Marks the given annotation as saved
		/// </summary>
		/// <param name="Annotation">The annotaion to save.</param>
		/// <param name="imageUid">The Image UID that the annotation is saved for.</param>
		/// <param name="frameNumber">The Frame number that the annotation is saved for.</param>
		/// <returns>Always false.</returns>
		private bool RemoveEditedAnnotation(Annotation Annotation, Uid imageUid, int frameNumber)
		{
			var key = String.Format("{0}_{1}", imageUid.AsString, frameNumber);
			if (editedAnnotations.ContainsKey(key))
				editedAnnotations[key].Remove(Annotation);

			return false;
		}

		/// <summary>
		/// Adds a given list of the annotations to the manager.
		/// </summary>
		/// <param name="annotations">The list of annotations to be added.</param>
		/// <param name="instanceUid">The Image UID that these annotations reference.</param>
		/// <param name="classUid">The Class UID of the DICOM image.</param>
		/// <param name="frameNumber">The Frame Number that this annotation is located on, or zero if there is no frame.</param>
		/// <param name="multiFrame">This value, if true, will cause the system to take into consideration frame numbers.  If not, the system will not.</param>
		/// <param name="markAsNew">Add each of the newly added annotations into a list that will get created into Presentation States.  Only set TRUE if these are 
		/// annotations that are not already defined into the presentation state. </param>
		private void AddAnnotations(IEnumerable<Annotation> annotations, Uid instanceUid, AbstractSyntax classUid, int frameNumber, bool multiFrame, bool markAsNew)
		{
			if (!this.annotations.ContainsKey(instanceUid)) 	this.annotations.Add(instanceUid, new List<Annotation>());
			lock (this.annotations[instanceUid])
			{
				this.annotations[instanceUid].AddRange(annotations);
			}
			foreach (var Annotation in annotations)
			{
				if (Annotation.AnnotationStore is null)
				{
					// Annotations loaded from a store already have one, so this branch handles
					// only new markup.
					Annotation.AnnotationStore = CreateAnnotationStore(instanceUid,classUid, frameNumber, multiFrame);
					Annotation.Layer = "1";
					AddEditedAnnotation(Annotation, instanceUid, frameNumber);
				}
			}
		}

		/// <summary>
		/// Tests if the PresentationState produced by the Meltavex system is the type of PresentationState
		/// passed.
		/// </summary>
		/// <param name="state">A PresentationState to test whether or not it was produced by the Meltavex system.</param>
		/// <returns>true if match, false if not.</returns>
		private bool CanUseState(GrayscaleSoftcopyPresentationStateIOD state)
		{
			// This overload is passed to List.Find as a Predicate, so it must stay a pure test of
			// the content label.
			return state.PresentationState.ContentLabel == MeltavexPRContentLabel; 
		}

		/// <summary>
		/// Tests if the PresentationState produced by the Meltavex system is the type of PresentationState
		/// passed.
		/// </summary>
		/// <param name="state">A PresentationState to test whether or not it was produced by the Meltavex system.</param>
		/// <returns>true if match, false if not.</returns>
		private bool CanUseState(ColorSoftcopyPresentationStateIOD state)
		{
            return state.PresentationState.ContentLabel == MeltavexPRContentLabel;
		}

		/// <summary>
		/// A delegate that operates on a referenced image sequence together with an annotation store.
		/// </summary>
		/// <param name="firstParam">The first list of Image Referenced Macros, referencing the frames that this annotationStore applies to.</param>
		/// <param name="secondParam">The Annotation Store.</param>
		delegate void AnnotationSequenceAction<T0, T1>(T0 firstParam, T1 secondParam);

		/// <summary>
		/// Converts an Annotation store sequence to an annotation and adds that annotation to the manager.
		/// </summary>
		/// <param name="referencedImageSequence">The reference image sequence that will be iterated over for either all images in study to be applied to, or for specific frames to be applied to.</param>
		/// <param name="graphicAnnotationIOD">The annotation storage which contains an ROI.</param>
		private void addAnnotations(SequenceIOD<ImageSOPInstanceReferenceMacroIOD> referencedImageSequence, MeltavexGraphicAnnotationIOD graphicAnnotationIOD)
		{
			//Get a list of annotations to be placed in the respective image referenced macro iods
			var newAnnotations = Annotation.CreateAnnotations(graphicAnnotationIOD);
			foreach (var referenceImageMacroIOD in referencedImageSequence)
			{
				// The same annotation objects are registered under every frame and image they
				// reference. Removing one frame then affects the shared store.
				if (referenceImageMacroIOD.ReferencedFrameNumber.Count > 0)
				{
					foreach (var frameNum in referenceImageMacroIOD.ReferencedFrameNumber)
					{
						AddAnnotations(newAnnotations, referenceImageMacroIOD.SOPInstanceReference.ReferencedSOPInstanceUID,
									   referenceImageMacroIOD.SOPInstanceReference.ReferencedSOPClassUID, frameNum, true, false);

					}
				}
				else
				{
					// A reference without frame numbers is registered as frame 0 with multiFrame
					// false, matching how single-frame images are keyed elsewhere.
					AddAnnotations(newAnnotations, referenceImageMacroIOD.SOPInstanceReference.ReferencedSOPInstanceUID,
									referenceImageMacroIOD.SOPInstanceReference.ReferencedSOPClassUID, 0, false, false);
				}

			}

		}


		#endregion
	}


	public class PresentationStateManagerCache
	{
		public delegate IEnumerable<DicomFile> PRRetrieverDelegate(string uid);
		private PRRetrieverDelegate getPresentationStates;
		private Dictionary<string, CacheEntry> psManagers = new Dictionary<string, CacheEntry>();
		private System.Timers.Timer cleanTimer = new System.Timers.Timer();
		public PresentationStateManagerCache(PRRetrieverDelegate getPRDicomFiles)
		{
			getPresentationStates = getPRDicomFiles;
			// The interval is in milliseconds: 60000 ms is one minute.
			cleanTimer.Interval = 60000;//60 seconds
			cleanTimer.Elapsed += new System.Timers.ElapsedEventHandler(cleanTimer_Elapsed);
			cleanTimer.Start();
		}

		void cleanTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The timer raises Elapsed on a thread-pool thread, so the dictionary is locked
			// against concurrent GetPresentationStateManager calls.
			lock(psManagers)
			{
				List<string> remove = new List<string>();
				foreach (var key in psManagers.Keys)
				{
					// An entry is dropped once it has gone unused for more than one minute.
					// Because the timer also fires every minute, an idle manager may last almost
					// two minutes before it is removed. Callers that still hold a reference keep
					// using it, but later lookups build a new manager.
					if(DateTime.Now - psManagers[key].LastAccessTime > new TimeSpan(0,1,0))
						remove.Add(key);
				}

				foreach (var key in remove)
					psManagers.Remove(key);
			}

		}

		class CacheEntry
		{
			public PresentationStateManager Manager;
			public DateTime LastAccessTime;
		}

		public PresentationStateManager GetPresentationStateManager(string studyUID)
		{
			lock(psManagers)
			{
				if(psManagers.ContainsKey(studyUID))
				{
					psManagers[studyUID].LastAccessTime = DateTime.Now;
					// A cache hit refreshes the access time, so a manager in steady use is never
					// evicted, however long it has been cached.
					return psManagers[studyUID].Manager;
				}

			}

			
			// The files are fetched outside the lock, so a slow retrieval does not block lookups
			// of other studies.
			var dicomFiles = new List<DicomFile>();
			
			
			if (getPresentationStates is not null)
			{
				foreach (var file in getPresentationStates(studyUID))
					dicomFiles.Add(file);
			}


			lock(psManagers)
			{
				// Check again under the lock: two callers may both miss and fetch the same study.
				// Only the first one to get here stores its manager, and both callers get that
				// same instance back.
				if(!psManagers.ContainsKey(studyUID))
					psManagers.Add(studyUID, new CacheEntry() { Manager = new PresentationStateManager(dicomFiles, CreateDicomFile), LastAccessTime = DateTime.Now });
				return psManagers[studyUID].Manager;
			}


		}

		private DicomFile CreateDicomFile(AbstractSyntax syntax)
		{
		    return null;
		}
	}

}
