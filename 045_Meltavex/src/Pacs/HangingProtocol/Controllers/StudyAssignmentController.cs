/*
 * Distributes study view models across image set content controllers according to each
 * controller's time-based image set selector. Adding or removing a study, or adding a controller,
 * triggers a full remapping: the study with the latest StudyDate is marked current, then each
 * controller is given exactly the studies its selector picks and loses any others. A study that is
 * neither Loaded nor Loading is told to load before it is handed over. Removing or clearing
 * controllers only empties them of studies and does not remap, and both lists are created on first
 * use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
    internal sealed class StudyAssignmentController : Model, IStudyAssignmentController
    {
        #region Fields

        /// <summary>
        /// Both lists are created on demand by the Internal properties and set back to null in
        /// Dispose.
        /// </summary>
        private IList<StudyDocumentViewModel> _studies;
        private IList<IImageSetContentController> _imageSetContentControllers;

        #endregion

        #region Dispose

        /// <summary>
        /// Empties every controller of its studies before dropping the references; a later access
        /// through the Internal properties would create new empty lists.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AllStudiesRemoved();
                AllImageSetContentControllersRemoved();

                _studies = null;
                _imageSetContentControllers = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the internal list itself, typed as IEnumerable so callers go through the Add and
        /// Remove methods.
        /// </summary>
        public IEnumerable<StudyDocumentViewModel> Studies
        {
            get
            {
                return InternalStudies;
            }
        }

        public IEnumerable<IImageSetContentController> ImageSetContentControllers
        {
            get
            {
                return InternalImageSetContentControllers;
            }
        }

        #endregion


        #region Private

        private IList<IImageSetContentController> InternalImageSetContentControllers
        {
            get
            {
                if (_imageSetContentControllers == null)
                {
                    _imageSetContentControllers = new List<IImageSetContentController>();
                }

                return _imageSetContentControllers;
            }
        }

        private IList<StudyDocumentViewModel> InternalStudies
        {
            get
            {
                if (_studies == null)
                {
                    _studies = new List<StudyDocumentViewModel>();
                }

                return _studies;
            }
        }

        #endregion

        #region StudyAssignmentController

        public void AddImageSetContentController(IImageSetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            ImageSetContentControllerAdded(controller);
        }

        public void RemoveImageSetContentController(IImageSetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            ImageSetContentControllerRemoved(controller);
        }

        public void ClearImageSetContentControllers()
        {
            AllImageSetContentControllersRemoved();
        }

        /// <summary>
        /// Duplicate instances are rejected, so the study list holds each study once.
        /// </summary>
        public void AddStudy(StudyDocumentViewModel study)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }

            if (InternalStudies.Contains(study))
            {
                throw new InvalidOperationException("study already exists in collection.");
            }


            StudyAdded(study);
        }

        /// <summary>
        /// A study that is not in the list is ignored by List.Remove, but a remapping still runs.
        /// </summary>
        public void RemoveStudy(StudyDocumentViewModel study)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }

            StudyRemoved(study);
        }

        public void ClearStudies()
        {
            AllStudiesRemoved();
        }

        #endregion

        #region Private Methods

        private void StudyAdded(StudyDocumentViewModel study)
        {
            InternalStudies.Add(study);

            MapStudiesToImageSetContentControllers(InternalStudies);
        }

        private void StudyRemoved(StudyDocumentViewModel study)
        {
            InternalStudies.Remove(study);

            MapStudiesToImageSetContentControllers(InternalStudies);
        }

        /// <summary>
        /// Controllers are emptied before the list is cleared; no remapping follows, so the
        /// current-study flags stay as they were.
        /// </summary>
        private void AllStudiesRemoved()
        {
            foreach (IImageSetContentController controller in InternalImageSetContentControllers)
            {
                controller.ClearStudies();
            }

            InternalStudies.Clear();
        }

        /// <summary>
        /// A new controller is filled at once from the current studies by the remapping.
        /// </summary>
        private void ImageSetContentControllerAdded(IImageSetContentController controller)
        {

            InternalImageSetContentControllers.Add(controller);

            MapStudiesToImageSetContentControllers(InternalStudies);
        }

        /// <summary>
        /// Only the removed controller is emptied of its studies; the remaining controllers are
        /// left as they are.
        /// </summary>
        private void ImageSetContentControllerRemoved(IImageSetContentController controller)
        {
            controller.ClearStudies();

            InternalImageSetContentControllers.Remove(controller);
        }

        private void AllImageSetContentControllersRemoved()
        {
            foreach (IImageSetContentController controller in InternalImageSetContentControllers)
            {
                controller.ClearStudies();
            }

            InternalImageSetContentControllers.Clear();
        }

        #region TimeBasedImage Methods

        /// <summary>
        /// Rebuilds each controller's study set against the full list: studies its selector no
        /// longer picks are removed, then picked studies it lacks are added. The removal set is
        /// materialized with ToList so that removing does not happen while the lazy Except is still
        /// reading controller.Studies.
        /// </summary>
        private void MapStudiesToImageSetContentControllers(IEnumerable<StudyDocumentViewModel> studies)
        {
            EstablishCurrentStudy(studies);

            foreach (IImageSetContentController controller in InternalImageSetContentControllers)
            {
                IEnumerable<StudyDocumentViewModel> studiesForTimeBasedImageSet = GetStudiesForTimeBasedImageSet(controller.TimeBasedImageSet, studies);

                // Remove studies based on this TimeBasedImageSet.
                IEnumerable<StudyDocumentViewModel> studiesToRemove = controller.Studies.Except(studiesForTimeBasedImageSet).ToList();
                foreach (StudyDocumentViewModel study in studiesToRemove)
                {
                    controller.RemoveStudy(study);
                }

                // Studies the controller already has are skipped, so a remapping adds only what is
                // missing and does not reload them.
                foreach (StudyDocumentViewModel study in studiesForTimeBasedImageSet)
                {
                    if (!controller.Studies.Contains(study))
                    {
                        // Loading is requested only for studies in neither state, so a study
                        // already loading is not started a second time.
                        if (study.Model.State != Pacs.Documents.DocumentState.Loaded && study.Model.State != Pacs.Documents.DocumentState.Loading)
                        {
                            study.LoadOld();
                        }

                        controller.AddStudy(study);
                    }
                }
            }
        }

        /// <summary>
        /// Any selector category other than RelativeTime and AbstractPrior selects nothing, so such
        /// a controller ends up with no studies after a remapping.
        /// </summary>
        private IEnumerable<StudyDocumentViewModel> GetStudiesForTimeBasedImageSet(TimeBasedImageSetDefinitionViewModel tbisvm, IEnumerable<StudyDocumentViewModel> studies)
        {
            IEnumerable<StudyDocumentViewModel> observedStudies = null;

            switch (tbisvm.SelectorCategory)
            {
                case Common.DicomData.ImageSetSelectorCategory.RelativeTime:
                    observedStudies = GetRelativeStudies(tbisvm, studies);
                    break;
                case Common.DicomData.ImageSetSelectorCategory.AbstractPrior:
                    observedStudies = GetAbstractPriorStudies(tbisvm, studies);
                    break;
                default:
                    observedStudies = new List<StudyDocumentViewModel>();
                    break;
            }

            return observedStudies;
        }

        /// <summary>
        /// Picks a window of prior studies by one-based position, where position 1 is the newest
        /// prior and the current study is excluded; (-1,-1) picks only the oldest prior and an end
        /// of -1 means through the oldest. With priors P1 newest, P2, P3: (1,2) gives P1 and P2;
        /// (2,-1) gives P2 and P3; (-1,-1) gives P3; (2,5) gives P2 and P3, as the loop stops at
        /// the list end; (4,-1) and (4,5) give nothing.
        /// </summary>
        private IEnumerable<StudyDocumentViewModel> GetAbstractPriorStudies(TimeBasedImageSetDefinitionViewModel tbisvm, IEnumerable<StudyDocumentViewModel> studies)
        {
            List<StudyDocumentViewModel> observedStudies = new List<StudyDocumentViewModel>();

            if (studies.Count() > 0)
            {
                // Single throws unless exactly one study is flagged current, which
                // EstablishCurrentStudy ensures before every call made by the remapping.
                StudyDocumentViewModel currentStudy = studies.Single(o => o.IsCurrentStudy);

                IEnumerable<StudyDocumentViewModel> priorStudies =
                    studies.Where(o => !o.IsCurrentStudy).
                    OrderByDescending(o => o.Model.DocumentData.StudyDate);

                // Study positions are one based.....
                Int32 start = tbisvm.AbstractPriorValue.Value1;
                Int32 end = tbisvm.AbstractPriorValue.Value2;

                // These zero checks run only when at least one study exists, even if there are no
                // priors to select from.
                if (start == 0)
                {
                    throw new ArgumentOutOfRangeException("Start value can not equal zero.");
                }

                if (end == 0)
                {
                    throw new ArgumentOutOfRangeException("End value can not equal zero.");
                }

                if (priorStudies.Count() > 0)
                {
                    Int32 startIndex = -1;
                    Int32 endIndex = -1;
                    Int32 priorStudiesCount = priorStudies.Count();

                    if (start == -1)
                    {
                        if (end != -1)
                        {
                            throw new ArgumentOutOfRangeException("When start value is -1, end value must also be -1.");
                        }

                        startIndex = priorStudiesCount - 1;
                        endIndex = priorStudiesCount;
                    }
                    else if (end == -1)
                    {
                        // if start is greater than the number of prior studies, this tbisvm will not include any studies.
                        if (start <= priorStudiesCount)
                        {
                            startIndex = start - 1;
                            endIndex = priorStudiesCount;
                        }
                    }
                    else
                    {
                        startIndex = start - 1;
                        endIndex = end;

                        // Compares the zero-based start with the exclusive end, so an end one less
                        // than start passes and selects nothing: (3,2) gives startIndex 2 and
                        // endIndex 2.
                        if (endIndex < startIndex)
                        {
                            throw new ArgumentOutOfRangeException("End value must be greater than or equal to start value.");
                        }
                    }

                    // startIndex will be -1 if start is greater than the number of prior studies
                    if (startIndex != -1 && endIndex != -1 && startIndex < priorStudies.Count())
                    {
                        for (Int32 i = startIndex; i < endIndex; i++)
                        {
                            // this account for scenarios where the end index is greater than the number of prior studies, 
                            // end study position is greater than the number of available studies.
                            if (i >= priorStudies.Count())
                            {
                                break;
                            }

                            observedStudies.Add(priorStudies.ElementAt(i));
                        }
                    }
                }
            }

            return observedStudies;
        }

        /// <summary>
        /// Checks that start and end are non-negative and ordered; the (0,0) window selects just
        /// the current study.
        /// </summary>
        private IEnumerable<StudyDocumentViewModel> GetRelativeStudies(TimeBasedImageSetDefinitionViewModel tbisvm, IEnumerable<StudyDocumentViewModel> studies)
        {
            List<StudyDocumentViewModel> observedStudies = new List<StudyDocumentViewModel>();

            if (studies.Count() > 0)
            {
                StudyDocumentViewModel currentStudy = studies.Single(o => o.IsCurrentStudy);

                IEnumerable<StudyDocumentViewModel> priorStudis = studies.Where(o => !o.IsCurrentStudy).
                    OrderByDescending(o => o.Model.DocumentData.StudyDate);

                Int32 start = tbisvm.RelativeTime.Value1;
                Int32 end = tbisvm.RelativeTime.Value2;

                if (start < 0)
                {
                    throw new ArgumentOutOfRangeException("Start value must be greater than or equal to zero.");
                }

                if (end < 0)
                {
                    throw new ArgumentOutOfRangeException("End value must be greater than or equal to zero.");
                }

                if (end < start)
                {
                    throw new ArgumentOutOfRangeException("End value must be greater than or equal to start value.");
                }

                if (start == 0 && end == 0)
                {
                    observedStudies.Add(currentStudy);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            return observedStudies;
        }

        /// <summary>
        /// Flags the study with the latest StudyDate as current and clears the flag on all others;
        /// OrderByDescending is stable, so on equal dates the study earlier in the list wins. An
        /// empty list leaves no study flagged.
        /// </summary>
        private void EstablishCurrentStudy(IEnumerable<StudyDocumentViewModel> studies)
        {
            Boolean found = false;
            foreach (StudyDocumentViewModel study in studies.OrderByDescending(o => o.Model.DocumentData.StudyDate))
            {
                if (!found)
                {
                    found = true;
                    study.IsCurrentStudy = true;
                }
                else
                {
                    study.IsCurrentStudy = false;
                }
            }
        }

        #endregion
        #endregion
    }
}
