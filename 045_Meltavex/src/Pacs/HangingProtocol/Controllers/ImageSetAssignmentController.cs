/*
 * Links display-set content controllers to the image-set content controller whose time-based image
 * set has the same ImageSetNumber. Either kind can be registered first: adding an image-set
 * controller assigns it to every matching display set, and adding a display-set controller looks
 * up its match. While both sides are registered, their PropertyChanged events are watched, so a
 * change of ImageSetNumber on either side re-links the affected display sets. Removing an
 * image-set controller clears the links on display sets with its number, and removing a
 * display-set controller clears its own link.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol.Controllers {
    internal sealed class ImageSetAssignmentController : Model, IImageSetAssignmentController {
        /// <summary>
        /// Both lists are created lazily by their Internal properties and set to null on disposal.
        /// </summary>
        private IList<IImageSetContentController> _imageSetContentControllers;
        private IList<IDisplaySetContentController> _displaySetContentControllers;

        /// <summary>
        /// Image sets are detached first, which clears every display set's link; then the display
        /// sets are unsubscribed and dropped.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                AllImageSetContentControllersRemoved();
                AllDisplaySetContentControllersRemoved();
                _imageSetContentControllers = null;
                _displaySetContentControllers = null;
            }

            base.Dispose(disposing);
        }

        #region Properties

        public IEnumerable<IImageSetContentController> ImageSetContentControllers { get { return InternalImageSetContentControllers; } }

        public IEnumerable<IDisplaySetContentController> DisplaySetContentControllers { get { return InternalDisplaySetContentControllers; } }

        private IList<IImageSetContentController> InternalImageSetContentControllers {
            get {
                if (_imageSetContentControllers == null) {
                    _imageSetContentControllers = new List<IImageSetContentController>();
                }
                return _imageSetContentControllers;
            }
        }

        private IList<IDisplaySetContentController> InternalDisplaySetContentControllers {
            get {
                if (_displaySetContentControllers == null) {
                    _displaySetContentControllers = new List<IDisplaySetContentController>();
                }
                return _displaySetContentControllers;
            }
        }

        #endregion

        #region Methods

        public void AddImageSetContentController(IImageSetContentController controller) {
            if (controller == null) {
                throw new ArgumentNullException("controller");
            }

            ImageSetContentControllerAdded(controller);
        }

        public void RemoveImageSetContentController(IImageSetContentController controller) {
            if (controller == null) {
                throw new ArgumentNullException("controller");
            }

            ImageSetContentControllerRemoved(controller);
        }

        public void ClearImageSetContentControllers() {
            AllImageSetContentControllersRemoved();
        }

        public void AddDisplaySetContentController(IDisplaySetContentController controller) {
            if (controller == null) {
                throw new ArgumentNullException("controller");
            }

            DisplaySetContentControllerAdded(controller);
        }

        public void RemoveDisplaySetContentController(IDisplaySetContentController controller) {
            if (controller == null) {
                throw new ArgumentNullException("controller");
            }

            DisplaySetContentControllerRemoved(controller);
        }

        public void ClearDisplaySetContentControllers() {
            AllDisplaySetContentControllersRemoved();
        }

        /// <summary>
        /// Only ImageSetNumber changes matter here; other property names are ignored.
        /// </summary>
        private void OnTimeBasedImageSetPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case "ImageSetNumber":
                    TimeBasedImageSetNumberPropertyChanged(sender as TimeBasedImageSetDefinitionViewModel);
                    break;
            }
        }

        private void OnDisplaySetPropertyChanged(object sender, PropertyChangedEventArgs e) {
            switch (e.PropertyName) {
                case "ImageSetNumber":
                    DisplaySetImageSetNumberPropertyChanged(sender as DisplaySetDefinitionViewModel);
                    break;
            }
        }

        private void ImageSetContentControllerAdded(IImageSetContentController controller) {
            InternalImageSetContentControllers.Add(controller);
            // Display sets are matched by number, so a link a display set already holds to another
            // controller with the same number is overwritten.
            foreach (var dscc in GetDisplaySetsByImageSetNumber(controller.TimeBasedImageSet.ImageSetNumber)) {
                dscc.ImageSetContentController = controller;
            }
            controller.TimeBasedImageSet.PropertyChanged += new PropertyChangedEventHandler(OnTimeBasedImageSetPropertyChanged);
        }

        private void ImageSetContentControllerRemoved(IImageSetContentController controller) {
            // Links are cleared on every display set whose number matches the number the image set
            // has at removal time.
            controller.TimeBasedImageSet.PropertyChanged -= new PropertyChangedEventHandler(OnTimeBasedImageSetPropertyChanged);
            InternalImageSetContentControllers.Remove(controller);
            foreach (var dscc in GetDisplaySetsByImageSetNumber(controller.TimeBasedImageSet.ImageSetNumber)) {
                dscc.ImageSetContentController = null;
            }
        }

        private void AllImageSetContentControllersRemoved() {
            // Every display-set link is cleared, including links that match no registered image
            // set.
            foreach (var dscc in InternalDisplaySetContentControllers) {
                dscc.ImageSetContentController = null;
            }
            foreach (var iscc in InternalImageSetContentControllers) {
                // A new delegate instance detaches the handler because delegates compare equal by
                // target and method.
                iscc.TimeBasedImageSet.PropertyChanged -= new PropertyChangedEventHandler(OnTimeBasedImageSetPropertyChanged);
            }
            InternalImageSetContentControllers.Clear();
        }

        private void DisplaySetContentControllerAdded(IDisplaySetContentController controller) {
            InternalDisplaySetContentControllers.Add(controller);
            // Null when no image set has this number; SingleOrDefault throws if two registered
            // image sets share it.
            IImageSetContentController iscc = GetImageSetByImageSetNumber(controller.DisplaySet.ImageSetNumber);
            controller.ImageSetContentController = iscc;
            controller.DisplaySet.PropertyChanged += new PropertyChangedEventHandler(OnDisplaySetPropertyChanged);
        }

        private void DisplaySetContentControllerRemoved(IDisplaySetContentController controller) {
            controller.DisplaySet.PropertyChanged -= new PropertyChangedEventHandler(OnDisplaySetPropertyChanged);
            controller.ImageSetContentController = null;
            InternalDisplaySetContentControllers.Remove(controller);
        }

        private void AllDisplaySetContentControllersRemoved() {
            foreach (var dscc in InternalDisplaySetContentControllers) {
                dscc.DisplaySet.PropertyChanged -= new PropertyChangedEventHandler(OnDisplaySetPropertyChanged);
                dscc.ImageSetContentController = null;
            }
            InternalDisplaySetContentControllers.Clear();
        }

        private void TimeBasedImageSetNumberPropertyChanged(TimeBasedImageSetDefinitionViewModel tbisvm) {
            // Display sets still linked to this image set under its old number are unlinked first.
            // For example, if the number changes from 1 to 2, display sets numbered 1 lose the
            // link and those numbered 2 gain it.
            var ds = InternalDisplaySetContentControllers.Where(o => o.ImageSetContentController != null && o.ImageSetContentController.TimeBasedImageSet == tbisvm);
            foreach (var dscc in ds) {
                dscc.ImageSetContentController = null;
            }

            // Single throws if this image set has no registered controller; handlers are attached
            // only while its controller is registered.
            IImageSetContentController iscc = InternalImageSetContentControllers.Single(o => o.TimeBasedImageSet == tbisvm);
            foreach (var dscc in GetDisplaySetsByImageSetNumber(tbisvm.ImageSetNumber)) {
                dscc.ImageSetContentController = iscc;
            }
        }

        private void DisplaySetImageSetNumberPropertyChanged(DisplaySetDefinitionViewModel dsvm) {
            var ds = InternalDisplaySetContentControllers.Single(o => o.DisplaySet == dsvm);
            // The display set is re-linked to the image set matching its new number, or set to
            // null if none matches.
            ds.ImageSetContentController = GetImageSetByImageSetNumber(dsvm.ImageSetNumber);
        }

        private IImageSetContentController GetImageSetByImageSetNumber(uint imageSetNumber) {
            return InternalImageSetContentControllers.SingleOrDefault(o => o.TimeBasedImageSet.ImageSetNumber == imageSetNumber);
        }

        private IEnumerable<IDisplaySetContentController> GetDisplaySetsByImageSetNumber(uint imageSetNumber) {
            // Where is deferred, so callers see the display sets' numbers at the time they
            // enumerate.
            return InternalDisplaySetContentControllers.Where(o => o.DisplaySet.ImageSetNumber == imageSetNumber);
        }

        #endregion
    }
}
