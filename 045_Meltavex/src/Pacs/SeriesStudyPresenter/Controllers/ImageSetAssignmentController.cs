/*
 * Links each display-set content controller to an image-set content controller by setting its
 * ImageSetContentController property as controllers of either kind are added, removed or cleared.
 * Adding an image-set controller points every registered display-set controller at it. A newly
 * added display-set controller gets the first image-set controller in the list. Removing any
 * image-set controller, or clearing them, sets every display-set controller's link to null,
 * whether or not other image-set controllers remain.
 */
using System;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;

namespace Meltavex.Pacs.SeriesStudyPresenter.Controllers
{
    internal sealed class ImageSetAssignmentController : Model,
        IImageSetAssignmentController
    {
        /// <summary>
        /// Both lists are created lazily by the Internal properties and set to null on dispose.
        /// </summary>
        private IList<IImageSetContentController> _imageSetContentControllers;
        private IList<IDisplaySetContentController> _displaySetContentControllers;

        public ImageSetAssignmentController()
        {
            IsDisposeValidationEnabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Image-set controllers are cleared first, which nulls every display-set link;
                // then the display-set controllers are cleared and nulled again.
                ClearImageSetContentControllers();
                ClearDisplaySetContentControllers();
                _imageSetContentControllers = null;
                _displaySetContentControllers = null;
            }
            base.Dispose(disposing);
        }

        #region IImageSetAssignmentController Members

        /// <summary>
        /// Both properties return the live lists, not copies.
        /// </summary>
        public IEnumerable<IImageSetContentController>
            ImageSetContentControllers
        {
            get { return InternalImageSetContentControllers; }
        }

        public IEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            get { return InternalDisplaySetContentControllers; }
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

        private IList<IDisplaySetContentController> InternalDisplaySetContentControllers
        {
            get
            {
                if (_displaySetContentControllers == null)
                {
                    _displaySetContentControllers = new List<IDisplaySetContentController>();
                }

                return _displaySetContentControllers;
            }
        }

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

        public void AddDisplaySetContentController(IDisplaySetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            DisplaySetContentControllerAdded(controller);
        }

        public void RemoveDisplaySetContentController(IDisplaySetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            DisplaySetContentControllerRemoved(controller);
        }

        public void ClearDisplaySetContentControllers()
        {
            AllDisplaySetContentControllersRemoved();
        }

        #endregion

        /// <summary>
        /// The newest image-set controller replaces whatever each display-set controller was linked
        /// to. Trace: add image A; add display D1, which gets A; add image B, so D1 gets B; add
        /// display D2, which gets A, the first in the list.
        /// </summary>
        private void ImageSetContentControllerAdded(IImageSetContentController controller)
        {
            InternalImageSetContentControllers.Add(controller);

            foreach (var displaySetController in InternalDisplaySetContentControllers)
            {
                displaySetController.ImageSetContentController = controller;
            }
        }

        /// <summary>
        /// Every display-set controller is unlinked, including those pointing elsewhere. Continuing
        /// the trace, removing B leaves A registered, but D1 and D2 both end up null.
        /// </summary>
        private void ImageSetContentControllerRemoved(IImageSetContentController controller)
        {
            InternalImageSetContentControllers.Remove(controller);

            foreach (var displaySetController in InternalDisplaySetContentControllers)
            {
                displaySetController.ImageSetContentController = null;
            }
        }

        private void AllImageSetContentControllersRemoved()
        {
            InternalImageSetContentControllers.Clear();

            foreach (var displaySetController in InternalDisplaySetContentControllers)
            {
                displaySetController.ImageSetContentController = null;
            }
        }

        private void DisplaySetContentControllerAdded(
            IDisplaySetContentController controller)
        {
            InternalDisplaySetContentControllers.Add(controller);

            // Takes index 0, the earliest image-set controller still registered. With none
            // registered, the new controller's link is left unchanged.
            if (InternalImageSetContentControllers.Count > 0)
            {
                controller.ImageSetContentController = InternalImageSetContentControllers[0];
            }
        }

        private void DisplaySetContentControllerRemoved(
            IDisplaySetContentController controller)
        {
            InternalDisplaySetContentControllers.Remove(controller);
            // The link is cleared even if controller was not in the list.
            controller.ImageSetContentController = null;
        }

        private void AllDisplaySetContentControllersRemoved()
        {
            // The snapshot lets the list be emptied first, so it is already empty while each link
            // is set to null.
            var currentDisplaySetControllers = new List<IDisplaySetContentController>(
                InternalDisplaySetContentControllers);

            InternalDisplaySetContentControllers.Clear();

            foreach (var displaySetController in currentDisplaySetControllers)
            {
                displaySetController.ImageSetContentController = null;
            }
        }
    }
}
