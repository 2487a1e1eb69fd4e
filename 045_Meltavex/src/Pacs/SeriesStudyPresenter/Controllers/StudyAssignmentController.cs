using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.Documents;
using Meltavex.Common.ComponentModel;
using Meltavex.Common;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.SeriesStudyPresenter.Controllers
{
    /// <summary>
    /// Keeps every image-set content controller holding the same studies as this object: a new
    /// controller receives all current studies, and a new study goes to all current controllers.
    /// </summary>
    internal sealed class StudyAssignmentController : Model,
                                                      IStudyAssignmentController
    {
        /// <summary> The collection of studies managed by this object. </summary>
        private IList<StudyDocumentViewModel> _studies;

        /// <summary> The collection of resource controllers managed by this object. </summary>
        private IList<IImageSetContentController> _imageSetContentControllers;

        /// <summary> Default constructor. </summary>
        public StudyAssignmentController()
        {
            this.IsDisposeValidationEnabled = true;
        }

        /// <summary> Dispose of this object. </summary>
        /// <param name="disposing"> <code>true</code> if the managed resources should be disposed;
        ///                          <code>false</code> for finalizer calls.  No managed code should
        ///                          be called if <code>disposing</code> is <code>false</code>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Both lists are cleared only when managed resources are disposed; the finalizer path
            // must not call into the controllers or studies.
            if (disposing)
            {
                // Clear before setting to null so that studies can remove themselves from the display.

                ClearStudies();
                // Studies are cleared first, while the controllers are still registered, so each
                // controller is told to drop its studies before the controllers themselves are
                // released.
                ClearImageSetContentControllers();

                _studies = null;
                _imageSetContentControllers = null;
            }

            base.Dispose(disposing);
        }

        #region Public Properties
        public IEnumerable<StudyDocumentViewModel> Studies
        {
            // Reading either property creates the backing list if needed, so the collection is
            // empty rather than null, even after Dispose has set the field to null.
            get { return InternalStudies; }
        }

        public IEnumerable<IImageSetContentController> ImageSetContentControllers
        {
            get { return InternalImageSetContentControllers; }
        }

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

        #region IStudyAssignmentController Members

        public void AddImageSetContentController(IImageSetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            this.ImageSetContentControllerAdded(controller);
        }

        public void RemoveImageSetContentController(IImageSetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            this.ImageSetContentControllerRemoved(controller);
        }

        public void ClearImageSetContentControllers()
        {
            this.AllImageSetContentControllersRemoved();
        }

        public void AddStudy(StudyDocumentViewModel study)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }

            // Duplicates are rejected so a controller is never given the same study twice, which
            // would make one study's removal leave a copy behind.
            if (InternalStudies.Contains(study))
            {
                throw new InvalidOperationException("study already exists in collection.");
            }

            this.StudyAdded(study);
        }

        public void RemoveStudy(StudyDocumentViewModel study)
        {
            if (study == null)
            {
                throw new ArgumentNullException("study");
            }

            // A study that was never added is not an error; each controller is still told to
            // remove it.
            this.StudyRemoved(study);
        }

        public void ClearStudies()
        {
            this.AllStudiesRemoved();
        }
        #endregion

        /// <summary> Study added. </summary>
        /// <param name="study"> The study. </param>
        private void StudyAdded(StudyDocumentViewModel study)
        {
            InternalStudies.Add(study);

            // Loop through the collection of controllers and notify them that the
            // study has been added.

            foreach (IImageSetContentController controller in this.InternalImageSetContentControllers)
            {
                controller.AddStudy(study);
            }

            // Loading starts only after every controller has the study, and only when it is
            // neither loaded nor already loading, so adding a study twice over time never starts a
            // second load.
            if (study.Model.State != DocumentState.Loaded &&
                study.Model.State != DocumentState.Loading)
            {
                study.LoadOld();
            }
        }

        /// <summary> Study removed. </summary>
        /// <param name="study"> The study. </param>
        private void StudyRemoved(StudyDocumentViewModel study)
        {
            InternalStudies.Remove(study);

            // Loop through the collection of controllers and notify them that the
            // study has been removed.

            foreach (IImageSetContentController controller in this.InternalImageSetContentControllers)
            {
                controller.RemoveStudy(study);
            }
        }

        /// <summary> All studies removed. </summary>
        private void AllStudiesRemoved()
        {
            // Controllers are cleared before the list, so the studies are still present while the
            // controllers remove them.
            foreach (IImageSetContentController controller in this.InternalImageSetContentControllers)
            {
                controller.ClearStudies();
            }

            InternalStudies.Clear();
        }

        /// <summary> Resource controller added. </summary>
        /// <param name="controller"> The controller. </param>
        private void ImageSetContentControllerAdded(IImageSetContentController controller)
        {
            InternalImageSetContentControllers.Add(controller);

            // Loop through all studies and add them to the controller.

            foreach (StudyDocumentViewModel study in this.InternalStudies)
            {
                controller.AddStudy(study);
            }
        }

        /// <summary> Resource removed. </summary>
        /// <param name="controller"> The controller. </param>
        private void ImageSetContentControllerRemoved(IImageSetContentController controller)
        {
            // The controller drops its studies before it is unregistered; one that was never added
            // is still cleared.
            controller.ClearStudies();
            InternalImageSetContentControllers.Remove(controller);
        }

        /// <summary> All resource controllers removed. </summary>
        private void AllImageSetContentControllersRemoved()
        {
            // A copy is taken and the list emptied before any controller is called, so a
            // controller that unregisters itself while clearing does not change the list being
            // looped over.
            List<IImageSetContentController> controllers = this.InternalImageSetContentControllers.ToList();
            this.InternalImageSetContentControllers.Clear();

            foreach (IImageSetContentController controller in controllers)
            {
                controller.ClearStudies();
            }
        }
    }
}
