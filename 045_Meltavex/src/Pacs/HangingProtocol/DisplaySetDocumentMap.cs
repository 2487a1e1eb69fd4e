/*
 * Ties one display set definition to a list of document view models mapped to it. The constructor
 * requires a non-null display set. The list is created on first read of MappedDocuments. Disposing
 * clears and releases it, so a later read builds a new empty list.
 */
using System;
using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol
{
    internal sealed class DisplaySetDocumentMap : Model
    {
        public DisplaySetDocumentMap(DisplaySetDefinitionViewModel displaySet)
        {
            if (displaySet.IsNull()) { throw new ArgumentNullException("displaySet"); }

            DisplaySet = displaySet;
        }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs only on an explicit dispose, and is skipped when the list was never
            // created.
            if (disposing && _mappedDocuments.IsNotNull())
            {
                _mappedDocuments.Clear();
                _mappedDocuments = null;
            }

            base.Dispose(disposing);
        }

        public DisplaySetDefinitionViewModel DisplaySet { get; private set; }

        public IObservableList<DisplaySetDocumentViewModel> MappedDocuments
        {
            get
            {
                // Lazy creation means a map whose documents are never read allocates no
                // collection.
                if (_mappedDocuments.IsNull())
                {
                    _mappedDocuments = new ThreadSafeObservableCollection<DisplaySetDocumentViewModel>();
                }

                return _mappedDocuments;
            }
        }

        private IObservableList<DisplaySetDocumentViewModel> _mappedDocuments;
    }
}
