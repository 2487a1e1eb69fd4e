/*
 * Mirrors an ImageSetDefinition's image set selectors and time-based image sets as two observable
 * lists of child view models. At construction it wraps each model entry in its own view model,
 * keeping the model's order. Outside code sees the lists only as observable enumerables; adding
 * and removing goes through the private helpers. Disposal empties both lists and then disposes
 * every child, so this object owns the children it creates.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;

namespace Meltavex.Pacs.HangingProtocol {
    internal class ImageSetDefinitionViewModel : ViewModel<ImageSetDefinition> {
        private IObservableList<ImageSetSelectorDefinitionViewModel> _imageSetSelectorSequence;
        private IObservableList<TimeBasedImageSetDefinitionViewModel> _timeBasedImageSetsSequence;

        public ImageSetDefinitionViewModel(ImageSetDefinition model) : base(model) {
            InitializeModel();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                DeinitializeModel();
            }
            base.Dispose(disposing);
        }

        public IObservableEnumerable<ImageSetSelectorDefinitionViewModel> ImageSetSelectorSequence {
            get { return InternalImageSetSelectors; }
        }

        public IObservableEnumerable<TimeBasedImageSetDefinitionViewModel> TimeBasedImageSetsSequence {
            get { return InternalTimeBasedImageSets; }
        }

        /// <summary>
        /// Created on first access, so the public sequences never return null even if the model had
        /// no entries.
        /// </summary>
        private IObservableList<ImageSetSelectorDefinitionViewModel> InternalImageSetSelectors {
            get {
                if (_imageSetSelectorSequence == null) {
                    _imageSetSelectorSequence = new ThreadSafeObservableCollection<ImageSetSelectorDefinitionViewModel>();
                }
                return _imageSetSelectorSequence;
            }
        }

        private IObservableList<TimeBasedImageSetDefinitionViewModel> InternalTimeBasedImageSets {
            get {
                if (_timeBasedImageSetsSequence == null) {
                    _timeBasedImageSetsSequence = new ThreadSafeObservableCollection<TimeBasedImageSetDefinitionViewModel>();
                }
                return _timeBasedImageSetsSequence;
            }
        }

        private void InitializeModel() {
            foreach (ImageSetSelectorDefinition iss in Model.ImageSetSelectorSequence) {
                ImageSetSelectorAddedToImageSet(iss);
            }
            foreach (TimeBasedImageSetDefinition tbis in Model.TimeBasedImageSetsSequence) {
                TimeBasedImageSetAddedToImageSet(tbis);
            }
        }

        private void DeinitializeModel() {
            AllImageSetSelectorsRemovedFromImageSet();
            AllTimeBasedImageSetsRemovedFromImageSet();
        }

        /// <summary>
        /// Each model item is wrapped by a new view model, which this object owns and must later
        /// dispose.
        /// </summary>
        private void ImageSetSelectorAddedToImageSet(ImageSetSelectorDefinition iss) {
            ImageSetSelectorDefinitionViewModel corpuscleViewModel = new ImageSetSelectorDefinitionViewModel(iss);
            InternalImageSetSelectors.Add(corpuscleViewModel);
        }

        /// <summary>
        /// Single throws InvalidOperationException if no wrapper, or more than one, holds this
        /// model item. Each model item is expected to appear exactly once.
        /// </summary>
        private void ImageSetSelectorRemovedFromImageSet(ImageSetSelectorDefinition iss) {
            ImageSetSelectorDefinitionViewModel corpuscleViewModel = InternalImageSetSelectors.Single(o => o.Model == iss);
            InternalImageSetSelectors.Remove(corpuscleViewModel);
            corpuscleViewModel.Dispose();
        }

        /// <summary>
        /// Copies the list before clearing it, so observers see the removal before the children are
        /// disposed and disposal does not run while the collection is being enumerated.
        /// </summary>
        private void AllImageSetSelectorsRemovedFromImageSet() {
            List<ImageSetSelectorDefinitionViewModel> tmp = new List<ImageSetSelectorDefinitionViewModel>(InternalImageSetSelectors);
            InternalImageSetSelectors.Clear();
            foreach (ImageSetSelectorDefinitionViewModel corpuscleViewModel in tmp) {
                corpuscleViewModel.Dispose();
            }
        }

        private void TimeBasedImageSetAddedToImageSet(TimeBasedImageSetDefinition tbis) {
            TimeBasedImageSetDefinitionViewModel corpuscleViewModel = new TimeBasedImageSetDefinitionViewModel(tbis);
            InternalTimeBasedImageSets.Add(corpuscleViewModel);
        }

        private void TimeBasedImageSetRemovedFromImageSet(TimeBasedImageSetDefinition tbis) {
            TimeBasedImageSetDefinitionViewModel corpuscleViewModel = InternalTimeBasedImageSets.Single(o => o.Model == tbis);
            InternalTimeBasedImageSets.Remove(corpuscleViewModel);
            corpuscleViewModel.Dispose();
        }

        /// <summary>
        /// Uses the same copy-clear-dispose order as the selector list, for the same reason.
        /// </summary>
        private void AllTimeBasedImageSetsRemovedFromImageSet() {
            List<TimeBasedImageSetDefinitionViewModel> tmp = new List<TimeBasedImageSetDefinitionViewModel>(InternalTimeBasedImageSets);
            InternalTimeBasedImageSets.Clear();
            foreach (TimeBasedImageSetDefinitionViewModel corpuscleViewModel in tmp) {
                corpuscleViewModel.Dispose();
            }
        }
    }
}
