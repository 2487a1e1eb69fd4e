/*
 * Keeps an observable list of image-set content controllers in step with whatever image-set
 * sequence is assigned to the manager. Assigning a new sequence clears the controllers built for
 * the previous one. It then asks the injected factory for one controller, built from a fixed
 * time-based definition, and appends it to the list. The list is created lazily and exposed
 * read-only, so observers of ImageSetContentControllers see each clear and add. Disposal detaches
 * the sequence first, which empties the list, and only then drops the references.
 */
using System;
using Meltavex.Pacs.ComponentModel;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Pacs.SeriesStudyPresenter.Interfaces;

namespace Meltavex.Pacs.SeriesStudyPresenter.Managers
{
    internal sealed class ImageSetContentControllerLifetimeManager
        : Model, IImageSetContentControllerLifetimeManager
    {
        // Constructor //////////////////////////////////////////////////

        public ImageSetContentControllerLifetimeManager(
            IContentControllerFactory contentControllerFactory)
        {
            IsDisposeValidationEnabled = true;

            // The factory is required up front because every non-null sequence assignment calls
            // it.
            if (contentControllerFactory == null)
            {
                throw new ArgumentNullException("contentControllerFactory");
            }

            _contentControllerFactory = contentControllerFactory;
        }

        // Disposer /////////////////////////////////////////////////////

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the setter runs DeinitializeImageSetsSequence, which clears the
                // list. This must happen before the field below is nulled; otherwise the lazy
                // getter would allocate a fresh empty collection and the old controllers would
                // stay in the discarded one.
                ImageSetsSequence = null;

                _contentControllerFactory = null;
                _imageSetContentControllers = null;
            }

            base.Dispose(disposing);
        }

        // Properties ///////////////////////////////////////////////////

        public IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence
        {
            get
            {
                return _imageSetsSequence;
            }

            set
            {
                // This is a reference comparison, so assigning the same instance again does
                // nothing and adds no duplicate controller. Assigning A and then B leaves exactly
                // one controller, the one built for B.
                if (value != _imageSetsSequence)
                {
                    if (_imageSetsSequence != null)
                    {
                        DeinitializeImageSetsSequence(_imageSetsSequence);
                    }

                    // Assigning null only runs the clear above and leaves the list empty.
                    if ((_imageSetsSequence = value) != null)
                    {
                        InitializeImageSetsSequence(_imageSetsSequence);
                    }
                }
            }
        }

        public IObservableEnumerable<IImageSetContentController> ImageSetContentControllers
        {
            get
            {
                return InternalImageSetContentControllers;
            }
        }

        /// <summary>
        /// Created on first access, and shared by ImageSetContentControllers. After Dispose has
        /// nulled the field, a read here creates a new empty collection.
        /// </summary>
        private IObservableList<IImageSetContentController> InternalImageSetContentControllers
        {
            get
            {
                if (_imageSetContentControllers == null)
                {
                    _imageSetContentControllers = new ThreadSafeObservableCollection<IImageSetContentController>();
                }

                return _imageSetContentControllers;
            }
        }

        // Helpers //////////////////////////////////////////////////////

        private void InitializeImageSetsSequence(
            IObservableEnumerable<ImageSetDefinitionViewModel> sequence)
        {
            // Placeholder definition with set number 1, an empty label, the NA selector category
            // and a relative time pair of (0, 0).
            var item = new TimeBasedImageSetDefinitionViewModel(new TimeBasedImageSetDefinition()
            {
                ImageSetNumber = 1,
                ImageSetLabel = string.Empty,
                SelectorCategory = Common.DicomData.ImageSetSelectorCategory.NA,
                RelativeTime = new ObjectPair<int, int>(0, 0)
            });
            IImageSetContentController controller = _contentControllerFactory.CreateImageSetContentController(item);
            InternalImageSetContentControllers.Add(controller);
        }

        private void DeinitializeImageSetsSequence(
            IObservableEnumerable<ImageSetDefinitionViewModel> sequence)
        {
            InternalImageSetContentControllers.Clear();
        }

        // Data /////////////////////////////////////////////////////////

        private IObservableEnumerable<ImageSetDefinitionViewModel> _imageSetsSequence;
        private IContentControllerFactory _contentControllerFactory;
        private IObservableList<IImageSetContentController> _imageSetContentControllers;
    }
}
