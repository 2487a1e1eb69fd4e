/*
 * Keeps a list of maps, each pairing a display set with its documents, and decides which mapped
 * document the image boxes of each display set show. When it can, it moves documents between
 * display sets so that a document appears in only one of them. Adding a map places the map's
 * current documents, then subscribes to changes in its MappedDocuments, so later additions,
 * removals and resets go through the same placement and cleanup methods. Next and previous
 * navigation walk a map's documents in a circle, starting from the document in the first image box
 * and skipping documents already visible anywhere. This code always assigns one document to all
 * image boxes of a display set at once, so the first box stands for the whole set.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Extensions;

namespace Meltavex.Pacs.SeriesStudyPresenter.Controllers
{
    internal sealed class DisplaySetDocumentNavigationController : Model, IDisplaySetDocumentNavigationController
    {
        /// <summary>
        /// Created lazily by InternalDisplaySetDocumentMaps and set to null on dispose, after which
        /// any access creates a fresh empty list.
        /// </summary>
        private IList<DisplaySetDocumentMap> _displaySetDocumentMaps;

        public DisplaySetDocumentNavigationController()
        {
            IsDisposeValidationEnabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing unsubscribes from every MappedDocuments collection and empties all
                // image boxes before the list is dropped.
                ClearDisplaySetDocumentMaps();
                _displaySetDocumentMaps = null;
            }
            base.Dispose(disposing);
        }

        #region IDisplaySetDocumentNavigationController Members

        /// <summary>
        /// Returns the live internal list typed as IEnumerable, not a copy, so callers see later
        /// additions and removals.
        /// </summary>
        public IEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps
        {
            get { return InternalDisplaySetDocumentMaps; }
        }

        private IList<DisplaySetDocumentMap> InternalDisplaySetDocumentMaps
        {
            get
            {
                if (_displaySetDocumentMaps == null)
                {
                    _displaySetDocumentMaps = new List<DisplaySetDocumentMap>();
                }

                return _displaySetDocumentMaps;
            }
        }

        public void AddDisplaySetDocumentMap(DisplaySetDocumentMap dsdm)
        {
            if (dsdm == null)
            {
                throw new ArgumentNullException("dsdm");
            }

            DisplaySetDocumentMapAdded(dsdm);
        }

        public void RemoveDisplaySetDocumentMap(DisplaySetDocumentMap dsdm)
        {
            if (dsdm == null)
            {
                throw new ArgumentNullException("dsdm");
            }

            DisplaySetDocumentMapRemoved(dsdm);
        }

        public void ClearDisplaySetDocumentMaps()
        {
            AllDisplaysetDocumentMapsRemoved();
        }

        /// <summary>
        /// With no target, the selected display set is used. If none is selected, or no eligible
        /// next document exists, nothing changes.
        /// </summary>
        public void NavigateToNextDisplaySet(
            DisplaySetDefinitionViewModel target = null)
        {
            if (target == null)
            {
                target = GetSelectedDisplaySet();
            }
            if (target != null)
            {
                var nextDocument = GetNextMappedDocument(target);
                if (nextDocument != null)
                {
                    foreach (var imageBox in target.ImageBoxesSequence)
                    {
                        imageBox.Document = nextDocument;
                    }
                }
            }
        }

        /// <summary>
        /// Parameterless interface form; it forwards a null target, so the selected display set is
        /// navigated.
        /// </summary>
        void IDisplaySetDocumentNavigationController.NavigateToNextDisplaySet()
        {
            NavigateToNextDisplaySet();
        }

        /// <summary>
        /// Mirrors NavigateToNextDisplaySet but steps backwards through the map, wrapping from the
        /// first document to the last.
        /// </summary>
        public void NavigateToPreviousDisplaySet(
            DisplaySetDefinitionViewModel target = null)
        {
            if (target == null)
            {
                target = GetSelectedDisplaySet();
            }
            if (target != null)
            {
                var previousDocument = GetPreviousMappedDocument(target);
                if (previousDocument != null)
                {
                    foreach (var imageBox in target.ImageBoxesSequence)
                    {
                        imageBox.Document = previousDocument;
                    }
                }
            }
        }

        void IDisplaySetDocumentNavigationController.NavigateToPreviousDisplaySet()
        {
            NavigateToPreviousDisplaySet();
        }

        /// <summary>
        /// Returns true when the document ends up visible. Without a target, a document that is
        /// already visible counts as moved and nothing changes; otherwise the selected display set
        /// is tried first, then the first map in list order that contains the document. With a
        /// target, the document is shown only if the target's map contains it, and other display
        /// sets showing it move on; false results when the target has no map or its map lacks the
        /// document.
        /// </summary>
        public bool BringDisplaySetToFront(
            DisplaySetDocumentViewModel dsdvm,
            DisplaySetDefinitionViewModel target = null)
        {
            if (dsdvm == null)
            {
                throw new ArgumentNullException("displaySet");
            }
            bool moved = false;
            if (target == null)
            {
                moved = IsDisplaySetDocumentVisible(dsdvm);
                if (!moved)
                {
                    var selectedDisplaySetDocumentMap = (
                        from o in InternalDisplaySetDocumentMaps
                        where o.DisplaySet.IsSelected == true
                        select o).SingleOrDefault();

                    if (selectedDisplaySetDocumentMap != null)
                    {
                        if (selectedDisplaySetDocumentMap.MappedDocuments.Contains(
                            dsdvm))
                        {
                            // This path needs no AdjustVisibleContentInOtherDisplaySets call,
                            // because IsDisplaySetDocumentVisible just found the document in no
                            // display set.
                            ShowDocumentInDisplaySet(
                                selectedDisplaySetDocumentMap.DisplaySet,
                                dsdvm);
                            moved = true;
                        }
                    }
                    if (!moved)
                    {
                        foreach (var displaySetDocumentMap in
                            InternalDisplaySetDocumentMaps)
                        {
                            if (displaySetDocumentMap.MappedDocuments.Contains(
                                dsdvm))
                            {
                                ShowDocumentInDisplaySet(
                                    displaySetDocumentMap.DisplaySet,
                                    dsdvm);
                                moved = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                // SingleOrDefault throws if two maps share the same display set.
                var desiredDisplaySetDocumentMap = (
                    from o in InternalDisplaySetDocumentMaps
                    where o.DisplaySet == target
                    select o).SingleOrDefault();

                if (desiredDisplaySetDocumentMap != null)
                {
                    if (desiredDisplaySetDocumentMap.MappedDocuments.Contains(
                        dsdvm))
                    {
                        ShowDocumentInDisplaySet(
                            desiredDisplaySetDocumentMap.DisplaySet,
                            dsdvm);
                        AdjustVisibleContentInOtherDisplaySets(
                            desiredDisplaySetDocumentMap.DisplaySet,
                            dsdvm);
                        moved = true;
                    }
                }
            }
            return moved;
        }

        /// <summary>
        /// Forwards a null target, so the no-target search order applies.
        /// </summary>
        bool IDisplaySetDocumentNavigationController.BringDisplaySetToFront(
            DisplaySetDocumentViewModel displaySet)
        {
            return BringDisplaySetToFront(displaySet);
        }

        #endregion

        /// <summary>
        /// Finds the map whose MappedDocuments instance raised the event. Single throws if the
        /// sender belongs to no registered map, and the unsubscribes on map removal keep removed
        /// maps from reaching here.
        /// </summary>
        private void OnDisplaySetDocumentMapMappedDocumentsCollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            var displaySetDocumentMap =
                (from o in InternalDisplaySetDocumentMaps
                 where o.MappedDocuments == sender
                 select o).Single();

            // Old items are handled before new ones, so for a Replace or Move the outgoing
            // document is cleared away before the incoming one is placed.
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    DisplaySetDocumentRemovedFromDisplaySetDocumentMap(
                        displaySetDocumentMap,
                        (DisplaySetDocumentViewModel)oldItem);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    DisplaySetDocumentAddedToDisplaySetDocumentMap(
                        displaySetDocumentMap, (DisplaySetDocumentViewModel)newItem);
                }
            }
            // A Reset carries no item lists, so every image box of the map's display set is
            // emptied instead, and the documents are not disposed on this path.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(
                    displaySetDocumentMap);
            }
        }

        /// <summary>
        /// Documents are placed before the handler is attached and before the map joins the list.
        /// So during this placement, visibility checks, adjustments to other display sets and
        /// cascaded re-placement only see maps that were already registered.
        /// </summary>
        private void DisplaySetDocumentMapAdded(
            DisplaySetDocumentMap dsdm)
        {
            foreach(var dsdvm in dsdm.MappedDocuments)
            {
                DisplaySetDocumentAddedToDisplaySetDocumentMap(dsdm, dsdvm);
            }
            dsdm.MappedDocuments.CollectionChanged +=
                OnDisplaySetDocumentMapMappedDocumentsCollectionChanged;

            InternalDisplaySetDocumentMaps.Add(dsdm);
        }

        /// <summary>
        /// Unsubscribes, drops the map, then empties its display set's boxes. Unlike removing a
        /// single document through the collection, this does not dispose the documents.
        /// </summary>
        private void DisplaySetDocumentMapRemoved(
            DisplaySetDocumentMap dsdm)
        {
            dsdm.MappedDocuments.CollectionChanged -=
                OnDisplaySetDocumentMapMappedDocumentsCollectionChanged;

            InternalDisplaySetDocumentMaps.Remove(dsdm);
            AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(dsdm);
        }

        /// <summary>
        /// Clears the list only after the loop, because changing a List inside its own foreach
        /// invalidates the enumerator.
        /// </summary>
        private void AllDisplaysetDocumentMapsRemoved()
        {
            foreach (var dsdm in InternalDisplaySetDocumentMaps)
            {
                dsdm.MappedDocuments.CollectionChanged -=
                    OnDisplaySetDocumentMapMappedDocumentsCollectionChanged;

                foreach (var imageBox in dsdm.DisplaySet.ImageBoxesSequence)
                {
                    imageBox.Document = null;
                }
            }

            InternalDisplaySetDocumentMaps.Clear();
        }

        /// <summary>
        /// Decides whether a document newly added to dsdm should be shown in dsdm's display set.
        /// The document must first pass DisplaySetDocumentWillHaveContent. It then qualifies if it
        /// matches the set's valid filters, or failing that, if the set has an empty image box. At
        /// recursionLevel 0 a filter match forces the document in even when it is visible
        /// elsewhere; otherwise it is placed only if it is visible nowhere.
        /// </summary>
        private void DisplaySetDocumentAddedToDisplaySetDocumentMap(
            DisplaySetDocumentMap dsdm,
            DisplaySetDocumentViewModel dsdvm,
            int recursionLevel = 0)
        {
            var moveDisplaysetVisibilityToThis = false;
            var validForDisplay = false;
            if (DisplaySetDocumentWillHaveContent(dsdvm) == true)
            {
                if (dsdm.DisplaySet.HasValidFilters() == true &&
                    dsdm.DisplaySet.IsDocumentAFilterMatch(dsdvm) == true)
                {
                    if (recursionLevel == 0)
                    {
                        moveDisplaysetVisibilityToThis = true;
                    }
                    validForDisplay = true;
                }
                else
                {
                    // Without a filter match, the document may only fill a display set that has an
                    // empty image box; the loop stops at the first one found.
                    foreach (var imageBox in dsdm.DisplaySet.ImageBoxesSequence)
                    {
                        if (imageBox.Document == null)
                        {
                            validForDisplay = true;
                            break;
                        }
                    }
                }
                if (validForDisplay == true)
                {
                    if (moveDisplaysetVisibilityToThis == true ||
                        IsDisplaySetDocumentVisible(dsdvm) == false)
                    {
                        // Captured before ShowDocumentInDisplaySet overwrites it. ElementAt(0)
                        // requires the display set to have at least one image box.
                        var previousDocument =
                            dsdm.DisplaySet.ImageBoxesSequence.ElementAt(0).Document;

                        ShowDocumentInDisplaySet(dsdm.DisplaySet, dsdvm);

                        // Any other display set that was showing dsdvm moves to its next document
                        // not visible anywhere, or is emptied if there is none.
                        AdjustVisibleContentInOtherDisplaySets(dsdm.DisplaySet, dsdvm);

                        // The displaced document is offered to every map one level deeper,
                        // compared by Name rather than by reference. Trace: level 0 displaces A; A
                        // placed at level 1 displaces B; B at level 2 displaces C; C is offered at
                        // level 3, but whatever C displaces is not offered again, since 3 > 2.
                        // From level 1 on, a filter match no longer forces placement, so a
                        // displaced document only lands where it is not already visible.
                        if (previousDocument != null &&
                            dsdvm.Name != previousDocument.Name &&
                            recursionLevel <= 2)
                        {
                            foreach (var displaySetDocumentMap in
                                InternalDisplaySetDocumentMaps)
                            {
                                DisplaySetDocumentAddedToDisplaySetDocumentMap(
                                    displaySetDocumentMap,
                                    previousDocument,
                                    recursionLevel + 1);
                            }
                        }

                        // If no display set is selected, the first image box of the display set
                        // just filled is selected.
                        if ((GetSelectedDisplaySet() == null) &&
                            (dsdm.DisplaySet.ImageBoxesSequence.Count() > 0))
                        {
                            dsdm.DisplaySet.ImageBoxesSequence.ElementAt(0).IsSelected =
                                true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A removed document that was shown in this display set is disposed here, so it must not
        /// be used after leaving the collection; a removed document that was not shown here is left
        /// undisposed.
        /// </summary>
        private void DisplaySetDocumentRemovedFromDisplaySetDocumentMap(
            DisplaySetDocumentMap dsdm,
            DisplaySetDocumentViewModel dsdvm)
        {
            var documentRemovedFromDisplaySet = false;
            foreach (var imageBox in dsdm.DisplaySet.ImageBoxesSequence)
            {
                if (imageBox.Document == dsdvm)
                {
                    imageBox.Document.Dispose();
                    imageBox.Document = null;
                    documentRemovedFromDisplaySet = true;
                }
            }
            if (documentRemovedFromDisplaySet == true)
            {
                // With the boxes now null, GetNextMappedDocument gets index -1 and picks the first
                // mapped document that has content and is not visible; if there is none, the boxes
                // stay empty. The event fires after the item leaves the collection, so the removed
                // document cannot be picked.
                NavigateToNextDisplaySet(dsdm.DisplaySet);
            }
        }

        /// <summary>
        /// Empties the boxes without disposing anything; used for Reset and for map removal.
        /// </summary>
        private void AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(
            DisplaySetDocumentMap dsdm)
        {
            foreach (var imageBox in dsdm.DisplaySet.ImageBoxesSequence)
            {
                imageBox.Document = null;
            }
        }

        /// <summary>
        /// Returns null when no display set is selected; SingleOrDefault throws
        /// InvalidOperationException if several are selected.
        /// </summary>
        private DisplaySetDefinitionViewModel GetSelectedDisplaySet()
        {
            return (
                from o in (
                    from o in InternalDisplaySetDocumentMaps
                    select o.DisplaySet)
                where o.IsSelected == true
                select o).SingleOrDefault();
        }

        /// <summary>
        /// True if any image box of any registered display set holds this exact instance, compared
        /// by reference.
        /// </summary>
        private bool IsDisplaySetDocumentVisible(
            DisplaySetDocumentViewModel dsdvm)
        {
            return (
                from o in (
                    from o in InternalDisplaySetDocumentMaps
                    from d in o.DisplaySet.ImageBoxesSequence
                    select d)
                where o.Document == dsdvm
                select o).FirstOrDefault() != null;
        }

        /// <summary>
        /// True when the document's own Displayset disallows non-filtered content or has at least
        /// one filter operation. Placement and navigation skip documents for which this is false.
        /// </summary>
        private bool DisplaySetDocumentWillHaveContent(
            DisplaySetDocumentViewModel dsdvm)
        {
            return dsdvm.Displayset.AllowNonFilteredContent == false ||
                dsdvm.Displayset.FilterOperationsSequence.Count != 0;
        }

        /// <summary>
        /// Single throws unless exactly one map holds dsvm. Returns null when the display set has
        /// no image boxes or no eligible document.
        /// </summary>
        private DisplaySetDocumentViewModel GetNextMappedDocument(
            DisplaySetDefinitionViewModel dsvm)
        {
            DisplaySetDocumentViewModel nextDocument = null;
            var displaySetDocumentMap =
                (from o in InternalDisplaySetDocumentMaps
                 where o.DisplaySet == dsvm
                 select o).Single();

            if (dsvm.ImageBoxesSequence.Count() > 0)
            {
                var visibleDocument = dsvm.ImageBoxesSequence.ElementAt(0).Document;
                var index = displaySetDocumentMap.MappedDocuments.IndexOf(
                    visibleDocument);
                // The first box's document is null or not in this map, so the scan runs from the
                // first mapped document.
                if (index == -1)
                {
                    foreach (var document in displaySetDocumentMap.MappedDocuments)
                    {
                        if (DisplaySetDocumentWillHaveContent(document) == true &&
                            IsDisplaySetDocumentVisible(document) == false)
                        {
                            nextDocument = document;
                            break;
                        }
                    }
                }
                else
                {
                    // Circular scan starting just after the shown document. Trace with 3 documents
                    // and index 2: startAt 3 wraps to 0, documents 0 and 1 are checked, and
                    // reaching 2 again ends the scan. With one document the scan wraps straight
                    // back to index and yields null, so the shown document itself is never
                    // returned.
                    var startAt = index + 1;
                    var movedToBeginning = false;
                    while (true)
                    {
                        if (startAt >=
                            displaySetDocumentMap.MappedDocuments.Count())
                        {
                            startAt = 0;
                            movedToBeginning = true;
                        }
                        if (movedToBeginning == true && startAt == index)
                        {
                            break;
                        }
                        else
                        {
                            visibleDocument =
                                displaySetDocumentMap.MappedDocuments[startAt];
                            if (DisplaySetDocumentWillHaveContent(visibleDocument) ==
                                true && IsDisplaySetDocumentVisible(
                                visibleDocument) == false)
                            {
                                nextDocument = visibleDocument;
                                break;
                            }
                            startAt++;
                        }
                    }
                }
            }

            return nextDocument;
        }

        private DisplaySetDocumentViewModel GetPreviousMappedDocument(
            DisplaySetDefinitionViewModel dsvm)
        {
            DisplaySetDocumentViewModel previousDocument = null;
            var displaySetDocumentMap =
                (from o in InternalDisplaySetDocumentMaps
                 where o.DisplaySet == dsvm
                 select o).Single();

            if (dsvm.ImageBoxesSequence.Count() > 0)
            {
                var visibleDocument = dsvm.ImageBoxesSequence.ElementAt(0).Document;
                var index = displaySetDocumentMap.MappedDocuments.IndexOf(
                    visibleDocument);
                // The shown document is null or unmapped, so the scan starts from the last mapped
                // document.
                if (index == -1)
                {
                    for (int i = displaySetDocumentMap.MappedDocuments.Count() - 1;
                        i >= 0; i--)
                    {
                        var document = displaySetDocumentMap.MappedDocuments[i];
                        if (DisplaySetDocumentWillHaveContent(document) == true &&
                            IsDisplaySetDocumentVisible(document) == false)
                        {
                            previousDocument = document;
                            break;
                        }
                    }
                }
                else
                {
                    // Downward circular scan. Trace with 3 documents and index 0: startAt -1 wraps
                    // to 2, documents 2 and 1 are checked, and reaching 0 ends the scan.
                    var startAt = index - 1;
                    var movedToEnd = false;
                    while (true)
                    {
                        if (startAt < 0)
                        {
                            startAt =
                                displaySetDocumentMap.MappedDocuments.Count() - 1;
                            movedToEnd = true;
                        }
                        if (movedToEnd == true && startAt == index)
                        {
                            break;
                        }
                        else
                        {
                            visibleDocument =
                                displaySetDocumentMap.MappedDocuments[startAt];
                            if (DisplaySetDocumentWillHaveContent(visibleDocument) ==
                                true && IsDisplaySetDocumentVisible(
                                visibleDocument) == false)
                            {
                                previousDocument = visibleDocument;
                                break;
                            }
                            startAt--;
                        }
                    }
                }
            }

            return previousDocument;
        }

        /// <summary>
        /// A null dsdvm empties every box of the display set.
        /// </summary>
        private void ShowDocumentInDisplaySet(
            DisplaySetDefinitionViewModel dsvm,
            DisplaySetDocumentViewModel dsdvm)
        {
            foreach (var imageBox in dsvm.ImageBoxesSequence)
            {
                imageBox.Document = dsdvm;
            }
        }

        /// <summary>
        /// Moves every other display set that shows dsdvm on to its next document.
        /// GetNextMappedDocument skips visible documents and never returns the document a set
        /// currently shows, so these sets never get dsdvm back; with nothing eligible they receive
        /// null and are emptied.
        /// </summary>
        private void AdjustVisibleContentInOtherDisplaySets(
            DisplaySetDefinitionViewModel dsvm,
            DisplaySetDocumentViewModel dsdvm)
        {
            var availableDisplaySets =
                from o in InternalDisplaySetDocumentMaps
                select o.DisplaySet;

            foreach (var displaySetDefiniition in availableDisplaySets)
            {
                var requiresRefresh = false;
                if (displaySetDefiniition != dsvm)
                {
                    foreach (var imageBox in
                        displaySetDefiniition.ImageBoxesSequence)
                    {
                        if (imageBox.Document == dsdvm)
                        {
                            requiresRefresh = true;
                            break;
                        }
                    }
                }

                if (requiresRefresh == true)
                {
                    // GetNextMappedDocument uses Single, so this throws if the display set belongs
                    // to more than one map.
                    var nextDocument = GetNextMappedDocument(displaySetDefiniition);
                    ShowDocumentInDisplaySet(displaySetDefiniition, nextDocument);
                }
            }
        }
    }
}
