/*
 * Wraps each content controller handed to it in a DisplaySetDocumentViewModel and publishes those
 * documents as an observable collection. Callers drive it through Add, Remove and Clear. Documents
 * are found by their Model matching the controller, and each document is disposed once it is taken
 * out of the collection. Dispose clears all documents the same way before dropping the
 * collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol.ViewModels;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
    /// <summary>
    /// DisplaySetDocumentLifetimeManager class.
    /// </summary>
    internal sealed class DisplaySetDocumentLifetimeManager : Model, IDisplaySetDocumentLifetimeManager
    {
        private IObservableList<DisplaySetDocumentViewModel> _displaySetDocuments;
        private IList<IDisplaySetContentController> _displaySetContentControllers;

        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Documents are disposed before the collection references are dropped.
                ClearDisplaySetContentControllers();
                _displaySetDocuments = null;
                _displaySetContentControllers = null;
            }
            base.Dispose(disposing);
        }

        public IObservableEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments
        {
            get
            {
                return InternalDisplaySetDocuments;
            }
        }

        public IEnumerable<IDisplaySetContentController> DisplaySetContentControllers
        {
            get
            {
                return InternalDisplaySetContentControllers;
            }
        }

        private IObservableList<DisplaySetDocumentViewModel> InternalDisplaySetDocuments
        {
            get
            {
                if (_displaySetDocuments == null)
                {
                    // Creation is lazy, so reading after Dispose gives a new empty collection.
                    _displaySetDocuments = new ThreadSafeObservableCollection<DisplaySetDocumentViewModel>();
                }
                return _displaySetDocuments;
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

        public void AddDisplaySetContentController(IDisplaySetContentController controller)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }
            // Each call adds a new document, even for a controller that was already added.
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

        private void DisplaySetContentControllerAdded(IDisplaySetContentController controller)
        {
            DisplaySetDocumentViewModel doc = new DisplaySetDocumentViewModel(controller);
            InternalDisplaySetDocuments.Add(doc);
        }

        private void DisplaySetContentControllerRemoved(IDisplaySetContentController controller)
        {
            // SingleOrDefault returns null when no document wraps the controller, so removing an
            // unknown controller does nothing. It throws InvalidOperationException if the same
            // controller was added more than once.
            DisplaySetDocumentViewModel doc =
                InternalDisplaySetDocuments.SingleOrDefault(o => o.Model == controller);
            if (doc != null)
            {
                InternalDisplaySetDocuments.Remove(doc);
                // Only the document is disposed; the controller it wraps is not disposed here.
                doc.Dispose();
            }
        }

        private void AllDisplaySetContentControllersRemoved()
        {
            // The documents are copied first so the collection can be cleared in one step, and
            // disposal runs after observers see it empty.
            var docs = InternalDisplaySetDocuments.ToList();
            InternalDisplaySetDocuments.Clear();
            foreach (var doc in docs)
            {
                doc.Dispose();
            }
        }
    }
}
