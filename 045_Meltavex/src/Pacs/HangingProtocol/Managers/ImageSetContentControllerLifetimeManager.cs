/*
 * Keeps one content controller for each time-based image set of every image set in an observable
 * sequence, making controllers through the factory and disposing them when an image set or one of
 * its time-based sets leaves. Setting ImageSetsSequence walks the items already present and
 * subscribes to change events on the outer sequence and on each image set's time-based list. Each
 * event sends old items down the removal path and new items down the add path. A private list
 * remembers the subscribed image sets, so a reset, which lists no old items, can still unsubscribe
 * each one.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Common;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
    /// <summary>
    /// Factory that creates <see cref="Entities.Content">content</see> 
    /// in response to image set creation and deletion.
    /// </summary>
    internal sealed class ImageSetContentControllerLifetimeManager : Model, IImageSetContentControllerLifetimeManager
    {
        private IContentControllerFactory _contentControllerFactory;
        private IObservableEnumerable<ImageSetDefinitionViewModel> _imageSetsSequence;
        /// <summary>
        /// Image sets whose time-based lists are currently subscribed; after a reset the source
        /// sequence can no longer name them, so only this list can unsubscribe them.
        /// </summary>
        private IList<ImageSetDefinitionViewModel> _privateImageSetsCollection;
        /// <summary>
        /// Created lazily as a ThreadSafeObservableCollection; each controller is found again by
        /// comparing its TimeBasedImageSet.
        /// </summary>
        private IObservableList<IImageSetContentController> _imageSetContentControllers;

        /// <summary>
        /// Initializes a new instanceof the <see cref="ImageSetContentControllerLifetimeManager"/> class.
        /// </summary>
        /// <param name="contentControllerFactory">
        /// The <see cref="IContentControllerFactory"/> used to create new <see cref="Entities.Content"/> and to delete
        /// <see cref="Entities.Content"/>.  This parameter cannot be <b>null</b>.
        /// </param>
        /// <remarks>
        /// When <see cref="ImageSetsSequence"/> is set, it may then be manipulated to Add new ImageSets or delete
        /// ImageSets.  For each TimeBasedImageSet of an added ImageSet, a new <see cref="IImageSetContentController"/>
        /// is created.  When an ImageSet is removed, the controllers of its TimeBasedImageSets are disposed.
        /// </remarks>
        public ImageSetContentControllerLifetimeManager(IContentControllerFactory contentControllerFactory)
        {
            if (contentControllerFactory == null)
                throw new System.ArgumentNullException("contentControllerFactory");
            _contentControllerFactory = contentControllerFactory;
        }

        /// <see cref="Model.Dispose"/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Going through the property disposes every controller and unsubscribes all
                // handlers. This must run before the fields are nulled, or the lazy getter would
                // build a new empty list and the existing controllers would never be disposed.
                ImageSetsSequence = null;
                _contentControllerFactory = null;
                _imageSetContentControllers = null;
                _privateImageSetsCollection = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// An <see cref="IObservableEnumerable"/> of <see cref="ImageSetDefinitionViewModel"/> objects.  Manipulate this
        /// collection to generate <see cref="ImageSetContentControllers"/>.
        /// </summary>
        public IObservableEnumerable<ImageSetDefinitionViewModel> ImageSetsSequence
        {
            get { return _imageSetsSequence; }
            set
            {
                // Assigning the same instance again does nothing, so handlers are never attached
                // twice.
                if (value != _imageSetsSequence)
                {
                    if (_imageSetsSequence != null)
                        DeinitializeImageSetsSequence(_imageSetsSequence);
                    // The field is assigned before initialization because
                    // TimeBasedImageSetAddedToImageSet finds each owning image set through
                    // ImageSetsSequence.
                    if ((_imageSetsSequence = value) != null)
                        InitializeImageSetsSequence(_imageSetsSequence);
                }
            }
        }

        /// <summary>
        /// An <see cref="IObservableEnumerable"/> of <see cref="IImageSetContentController"/> objects.  This
        /// collection is dependent upon <see cref="ImageSetsSequence"/>.
        /// </summary>
        public IObservableEnumerable<IImageSetContentController> ImageSetContentControllers
        {
            get { return InternalImageSetContentControllers; }
        }

        private IList<ImageSetDefinitionViewModel> InternalPrivateImageSetsCollection
        {
            get
            {
                if(_privateImageSetsCollection == null)
                    _privateImageSetsCollection = new List<ImageSetDefinitionViewModel>();
                return _privateImageSetsCollection;
            }
        }

        private IObservableList<IImageSetContentController> InternalImageSetContentControllers
        {
            get
            {
                if (_imageSetContentControllers == null)
                    _imageSetContentControllers = new ThreadSafeObservableCollection<IImageSetContentController>();
                return _imageSetContentControllers;
            }
        }

        /// <summary>
        /// Old items are handled before new ones, so a Replace disposes the outgoing image set's
        /// controllers before creating controllers for the incoming one.
        /// </summary>
        private void OnImageSetsSequenceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var imageSet in e.OldItems.Cast<ImageSetDefinitionViewModel>())
                    ImageSetRemovedFromSequence(imageSet);
            }
            if (e.NewItems != null)
            {
                foreach (var imageSet in e.NewItems.Cast<ImageSetDefinitionViewModel>())
                    ImageSetAddedToSequence(imageSet);
            }
            // A reset disposes every controller and unsubscribes every remembered image set.
            if(e.Action == NotifyCollectionChangedAction.Reset)
                AllImageSetsRemovedFromSequence();
        }

        private void OnImageSetTimeBasedImageSetsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var tbis in e.OldItems.Cast<TimeBasedImageSetDefinitionViewModel>())
                    TimeBasedImageSetRemovedFromImageSet(tbis);
            }
            if (e.NewItems != null)
            {
                foreach (var tbis in e.NewItems.Cast<TimeBasedImageSetDefinitionViewModel>())
                    TimeBasedImageSetAddedToImageSet(tbis);
            }

            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // The cast forces a reference comparison against the raising list; Single throws
                // unless exactly one image set owns it.
                var imageSet = ImageSetsSequence.Single(o => (object)o.TimeBasedImageSetsSequence == sender);
                AllTimeBasedImageSetsRemovedFromImageSet(imageSet);
            }
        }

        private void InitializeImageSetsSequence(IObservableEnumerable<ImageSetDefinitionViewModel> sequence)
        {
            foreach (var item in sequence)
                ImageSetAddedToSequence(item);
            // Existing items are handled before subscribing, so an item is not processed twice by
            // the loop and by an event.
            sequence.CollectionChanged += OnImageSetsSequenceCollectionChanged;
        }

        private void DeinitializeImageSetsSequence(IObservableEnumerable<ImageSetDefinitionViewModel> sequence)
        {
            // Unsubscribing comes first so no event arrives while the controllers are being torn
            // down.
            sequence.CollectionChanged -= OnImageSetsSequenceCollectionChanged;
            AllImageSetsRemovedFromSequence();
        }

        private void InitializeTimeBasedImageSets(ImageSetDefinitionViewModel isvm)
        {
            foreach (var tbis in isvm.TimeBasedImageSetsSequence)
                TimeBasedImageSetAddedToImageSet(tbis);
            isvm.TimeBasedImageSetsSequence.CollectionChanged += OnImageSetTimeBasedImageSetsCollectionChanged;
        }

        private void DeinitializeTimeBasedImageSets(ImageSetDefinitionViewModel isvm)
        {
            isvm.TimeBasedImageSetsSequence.CollectionChanged -= OnImageSetTimeBasedImageSetsCollectionChanged;
            AllTimeBasedImageSetsRemovedFromImageSet(isvm);
        }

        private void ImageSetAddedToSequence(ImageSetDefinitionViewModel isvm)
        {
            // Subscribing comes before the image set is remembered. The owner lookup in
            // TimeBasedImageSetAddedToImageSet requires the image set to already be in
            // ImageSetsSequence.
            InitializeTimeBasedImageSets(isvm);
            InternalPrivateImageSetsCollection.Add(isvm);
        }

        private void ImageSetRemovedFromSequence(ImageSetDefinitionViewModel isvm)
        {
            DeinitializeTimeBasedImageSets(isvm);
            InternalPrivateImageSetsCollection.Remove(isvm);
        }

        private void AllImageSetsRemovedFromSequence()
        {
            // The controllers are copied, the list is cleared, and only then is each one disposed.
            // Observers see the removal before disposal, and the loop never runs over a list that
            // is changing.
            var contents = InternalImageSetContentControllers.ToList();
            InternalImageSetContentControllers.Clear();
            foreach (var content in contents)
                content.Dispose();
            // The controllers are already gone, so each deinitialization only detaches its
            // handler.
            foreach (var isvm in InternalPrivateImageSetsCollection)
                DeinitializeTimeBasedImageSets(isvm);
            InternalPrivateImageSetsCollection.Clear();
        }

        private void TimeBasedImageSetAddedToImageSet(TimeBasedImageSetDefinitionViewModel tbisvm)
        {
            // Single throws if no image set, or more than one image set, holds this time-based
            // set. For example, image set A holding t1 and t2 yields two controllers, and both get
            // A's ImageSetSelectorSequence.
            var isvm = ImageSetsSequence.Single(o => o.TimeBasedImageSetsSequence.Contains(tbisvm));
            IImageSetContentController controller = _contentControllerFactory.CreateImageSetContentController(tbisvm);
            controller.ImageSetSelectors = isvm.ImageSetSelectorSequence;
            InternalImageSetContentControllers.Add(controller);
        }

        private void TimeBasedImageSetRemovedFromImageSet(TimeBasedImageSetDefinitionViewModel tbisvm)
        {
            // Single throws if there is no controller, or more than one, for this time-based set.
            IImageSetContentController controller =
                InternalImageSetContentControllers.Single(o => o.TimeBasedImageSet == tbisvm);
            // The controller is removed from the observable list before it is disposed, so
            // subscribers never see a disposed controller still listed.
            InternalImageSetContentControllers.Remove(controller);
            controller.Dispose();
        }

        private void AllTimeBasedImageSetsRemovedFromImageSet(ImageSetDefinitionViewModel isvm)
        {
            // This query is lazy and is re-evaluated for each controller tested. A controller
            // survives only if its time-based set still belongs to some other image set.
            var remainingTimeBasedImageSets = ImageSetsSequence
                .Where(o => o != isvm)
                .SelectMany(o => o.TimeBasedImageSetsSequence);
            // ToList takes a snapshot so controllers can be removed inside the loop. For example,
            // with A holding t1 and B holding t2 and t3, a reset of B leaves only t1 as remaining.
            // The controllers for t2 and t3 are disposed, and the one for t1 stays.
            foreach (var controller in InternalImageSetContentControllers
                .Where(o => !remainingTimeBasedImageSets.Contains(o.TimeBasedImageSet))
                .ToList())
            {
                InternalImageSetContentControllers.Remove(controller);
                controller.Dispose();
            }
        }
    }
}
