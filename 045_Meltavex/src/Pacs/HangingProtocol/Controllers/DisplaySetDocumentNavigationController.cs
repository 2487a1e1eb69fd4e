/*
 * Decides which document each registered display set shows, where each display set is mapped to an
 * ordered list of documents and every image box of a display set gets the same document. Maps are
 * registered through the add, remove and clear methods. While a map is registered, changes to its
 * document collection are tracked, so arriving documents fill empty display sets and departing
 * ones are cleared and replaced. Next, previous and bring-to-front pick documents by walking a
 * map's list. They skip documents that would have no content or that are already shown in any
 * registered display set, so one document tends to appear in only one display set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Common.ComponentModel;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Pacs.HangingProtocol.Controllers {
    internal sealed class DisplaySetDocumentNavigationController : Model, IDisplaySetDocumentNavigationController {
        /// <summary>
        /// Created lazily by InternalDisplaySetDocumentMaps; null before first use and again after
        /// disposal.
        /// </summary>
        private IList<DisplaySetDocumentMap> _displaySetDocumentMaps;

        /// <summary>
        /// Clearing detaches the collection handlers and empties every image box before the list is
        /// dropped; a later access would create a new empty list.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                ClearDisplaySetDocumentMaps();
                _displaySetDocumentMaps = null;
            }

            base.Dispose(disposing);
        }

        public IEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps { get { return InternalDisplaySetDocumentMaps; } }

        private IList<DisplaySetDocumentMap> InternalDisplaySetDocumentMaps {
            get {
                if (_displaySetDocumentMaps == null) {
                    _displaySetDocumentMaps = new List<DisplaySetDocumentMap>();
                }
                return _displaySetDocumentMaps;
            }
        }

        public void AddDisplaySetDocumentMap(DisplaySetDocumentMap dsdm) {
            if (dsdm == null) {
                throw new ArgumentNullException("dsdm");
            }

            // The map's existing documents are placed first, and only then is its collection
            // watched and the map added to the list.
            DisplaySetDocumentMapAdded(dsdm);
        }

        public void RemoveDisplaySetDocumentMap(DisplaySetDocumentMap dsdm) {
            if (dsdm == null) {
                throw new ArgumentNullException("dsdm");
            }

            DisplaySetDocumentMapRemoved(dsdm);
        }

        public void ClearDisplaySetDocumentMaps() {
            AllDisplaysetDocumentMapsRemoved();
        }

        /// <summary>
        /// With no target, the selected display set is used; if none is selected or no candidate is
        /// found, nothing changes. The target must belong to a registered map, because
        /// GetNextMappedDocument looks it up with Single, which throws otherwise.
        /// </summary>
        public void NavigateToNextDisplaySet(DisplaySetDefinitionViewModel target = null) {
            if (target == null) {
                target = GetSelectedDisplaySet();
            }

            if (target != null) {
                DisplaySetDocumentViewModel nextDocument = GetNextMappedDocument(target);
                if (nextDocument != null) {
                    foreach (var ibdvm in target.ImageBoxesSequence) {
                        ibdvm.Document = nextDocument;
                    }
                }
            }
        }

        /// <summary>
        /// Interface members take no target, so these forward with target null and act on the
        /// selected display set.
        /// </summary>
        void IDisplaySetDocumentNavigationController.NavigateToNextDisplaySet() {
            NavigateToNextDisplaySet();
        }

        /// <summary>
        /// Mirrors NavigateToNextDisplaySet but searches the map's list backwards.
        /// </summary>
        public void NavigateToPreviousDisplaySet(DisplaySetDefinitionViewModel target = null) {
            if (target == null) {
                target = GetSelectedDisplaySet();
            }

            if (target != null) {
                DisplaySetDocumentViewModel previousDocument = GetPreviousMappedDocument(target);
                if (previousDocument != null) {
                    foreach (var ibdvm in target.ImageBoxesSequence) {
                        ibdvm.Document = previousDocument;
                    }
                }
            }
        }

        void IDisplaySetDocumentNavigationController.NavigateToPreviousDisplaySet() {
            NavigateToPreviousDisplaySet();
        }

        /// <summary>
        /// Returns true if the document is already visible somewhere or was placed into a display
        /// set, and false if no suitable map lists it.
        /// </summary>
        public bool BringDisplaySetToFront(DisplaySetDocumentViewModel dsdvm, DisplaySetDefinitionViewModel target = null) {
            if (dsdvm == null) {
                throw new ArgumentNullException("displaySet");
            }

            bool result = false;

            // Without a target, an already visible document is left where it is. Otherwise the
            // selected display set's map is preferred, and then the first registered map that
            // lists the document.
            if (target == null) {
                result = IsDisplaySetDocumentVisible(dsdvm);
                if (!result) {
                    // SingleOrDefault throws if more than one registered display set reports
                    // IsSelected.
                    DisplaySetDocumentMap selectedDisplaySet = InternalDisplaySetDocumentMaps.SingleOrDefault(o => o.DisplaySet.IsSelected);
                    if (selectedDisplaySet != null && selectedDisplaySet.MappedDocuments.Contains(dsdvm)) {
                        ShowDocumentInDisplaySet(selectedDisplaySet.DisplaySet, dsdvm);
                        result = true;
                    }

                    if (!result) {
                        foreach (var dsdm in InternalDisplaySetDocumentMaps) {
                            if (dsdm.MappedDocuments.Contains(dsdvm)) {
                                ShowDocumentInDisplaySet(dsdm.DisplaySet, dsdvm);
                                result = true;
                                break;
                            }
                        }
                    }
                }
            } else {
                // With a target, the document is shown there even if it is visible elsewhere, and
                // any other display set showing it is then moved to its next candidate.
                DisplaySetDocumentMap dsdm = InternalDisplaySetDocumentMaps.SingleOrDefault(o => o.DisplaySet == target);
                if (dsdm != null && dsdm.MappedDocuments.Contains(dsdvm)) {
                    ShowDocumentInDisplaySet(dsdm.DisplaySet, dsdvm);
                    AdjustVisibleContentInOtherDisplaySets(dsdm.DisplaySet, dsdvm);
                    result = true;
                }
            }

            return result;
        }

        bool IDisplaySetDocumentNavigationController.BringDisplaySetToFront(DisplaySetDocumentViewModel displaySet) {
            return BringDisplaySetToFront(displaySet);
        }

        private void OnDisplaySetDocumentMapMappedDocumentsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            // The sender is a map's MappedDocuments collection; Single throws if no registered map
            // owns it.
            DisplaySetDocumentMap dsdm = InternalDisplaySetDocumentMaps.Single(o => o.MappedDocuments == sender);

            // Removed items are handled before added ones, so a replace first clears the old
            // document and then places the new one.
            if (e.OldItems != null) {
                foreach (DisplaySetDocumentViewModel dsdvm in e.OldItems) {
                    DisplaySetDocumentRemovedFromDisplaySetDocumentMap(dsdm, dsdvm);
                }
            }

            if (e.NewItems != null) {
                foreach (DisplaySetDocumentViewModel dsdvm in e.NewItems) {
                    DisplaySetDocumentAddedToDisplaySetDocumentMap(dsdm, dsdvm);
                }
            }

            // A Reset carries no old items, so the whole display set is emptied instead.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) {
                AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(dsdm);
            }
        }

        private void DisplaySetDocumentMapAdded(DisplaySetDocumentMap dsdm) {
            // Because this map is not yet in the list, the visibility and selection checks made
            // during this loop do not see its own image boxes.
            foreach (var dsdvm in dsdm.MappedDocuments) {
                DisplaySetDocumentAddedToDisplaySetDocumentMap(dsdm, dsdvm);
            }
            dsdm.MappedDocuments.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnDisplaySetDocumentMapMappedDocumentsCollectionChanged);
            InternalDisplaySetDocumentMaps.Add(dsdm);
        }

        private void DisplaySetDocumentMapRemoved(DisplaySetDocumentMap dsdm) {
            // A new delegate instance detaches the handler because delegates compare equal by
            // target and method.
            dsdm.MappedDocuments.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnDisplaySetDocumentMapMappedDocumentsCollectionChanged);
            InternalDisplaySetDocumentMaps.Remove(dsdm);
            // Boxes are emptied without disposing the documents, unlike the removal of a single
            // document.
            AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(dsdm);
        }

        private void AllDisplaysetDocumentMapsRemoved() {
            foreach (var dsdm in InternalDisplaySetDocumentMaps) {
                dsdm.MappedDocuments.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnDisplaySetDocumentMapMappedDocumentsCollectionChanged);
                foreach (var ibdvm in dsdm.DisplaySet.ImageBoxesSequence) {
                    ibdvm.Document = null;
                }
            }
            InternalDisplaySetDocumentMaps.Clear();
        }

        private void DisplaySetDocumentAddedToDisplaySetDocumentMap(DisplaySetDocumentMap dsdm, DisplaySetDocumentViewModel dsdvm) {
            bool doNavigation = false;
            // A document is placed only if it will have content, at least one image box is empty,
            // and it is not shown in any registered display set. It then replaces the document in
            // every box of this display set.
            if (DisplaySetDocumentWillHaveContent(dsdvm)) {
                foreach (var ibdvm in dsdm.DisplaySet.ImageBoxesSequence) {
                    if (ibdvm.Document == null) {
                        doNavigation = true;
                        break;
                    }
                }

                if (doNavigation && !IsDisplaySetDocumentVisible(dsdvm)) {
                    foreach (var ibdvm in dsdm.DisplaySet.ImageBoxesSequence) {
                        ibdvm.Document = dsdvm;
                    }
                    // When no registered display set is selected, the first image box of this one
                    // is marked selected.
                    if(GetSelectedDisplaySet() == null && dsdm.DisplaySet.ImageBoxesSequence.Count() > 0) {
                        dsdm.DisplaySet.ImageBoxesSequence.ElementAt(0).IsSelected = true;
                    }
                }
            }
        }

        private void DisplaySetDocumentRemovedFromDisplaySetDocumentMap(DisplaySetDocumentMap dsdm, DisplaySetDocumentViewModel dsdvm) {
            bool documentWasRemoved = false;
            // Dispose is called on the document through each box that shows it, and then that box
            // is cleared.
            foreach (var ibdvm in dsdm.DisplaySet.ImageBoxesSequence) {
                if (ibdvm.Document == dsdvm) {
                    ibdvm.Document.Dispose();
                    ibdvm.Document = null;
                    documentWasRemoved = true;
                }
            }

            // The emptied display set moves on to the next candidate in its map, or stays empty if
            // none qualifies.
            if (documentWasRemoved) {
                NavigateToNextDisplaySet(dsdm.DisplaySet);
            }
        }

        private void AllDisplaySetDocumentsRemovedFromDisplaySetDocumentMap(DisplaySetDocumentMap dsdm) {
            foreach (var ibdvm in dsdm.DisplaySet.ImageBoxesSequence) {
                ibdvm.Document = null;
            }
        }

        private DisplaySetDefinitionViewModel GetSelectedDisplaySet() {
            return InternalDisplaySetDocumentMaps.Select(o => o.DisplaySet).SingleOrDefault(o => o.IsSelected);
        }

        private bool IsDisplaySetDocumentVisible(DisplaySetDocumentViewModel dsdvm) {
            return InternalDisplaySetDocumentMaps.SelectMany(o => o.DisplaySet.ImageBoxesSequence).FirstOrDefault(o => o.Document == dsdvm) != null;
        }

        /// <summary>
        /// True when the display set disallows unfiltered content or has at least one filter
        /// operation. For example, AllowNonFilteredContent true with zero filters gives false, so
        /// such documents are skipped when adding and when navigating.
        /// </summary>
        private bool DisplaySetDocumentWillHaveContent(DisplaySetDocumentViewModel dsdvm) {
            return !dsdvm.Displayset.AllowNonFilteredContent || dsdvm.Displayset.FilterOperationsSequence.Count > 0;

        }

        /// <summary>
        /// Starts from the document in the first image box. If that document is not in the map's
        /// list, the first qualifying document from the start is returned. Otherwise the search
        /// wraps forward and stops before reaching the current index again; with four documents and
        /// the current one at index 2, indexes 3, 0 and 1 are tried. Returns null if nothing
        /// qualifies or if the display set has no image boxes.
        /// </summary>
        private DisplaySetDocumentViewModel GetNextMappedDocument(DisplaySetDefinitionViewModel dsvm) {
            DisplaySetDocumentViewModel result = null;
            DisplaySetDocumentMap dsdm = InternalDisplaySetDocumentMaps.Single(o => o.DisplaySet == dsvm);
            if (dsvm.ImageBoxesSequence.Count() > 0) {
                DisplaySetDocumentViewModel dsdvm1 = dsvm.ImageBoxesSequence.ElementAt(0).Document;
                int i1 = dsdm.MappedDocuments.IndexOf(dsdvm1);
                if (i1 == -1) {
                    foreach (var dsdvm2 in dsdm.MappedDocuments) {
                        if (DisplaySetDocumentWillHaveContent(dsdvm2) && !IsDisplaySetDocumentVisible(dsdvm2)) {
                            result = dsdvm2;
                            break;
                        }
                    }
                } else {
                    // With a single document, i2 wraps to 0, which equals i1, and the loop ends
                    // without a result.
                    int i2 = i1 + 1;
                    while (i2 != i1) {
                        if (i2 >= dsdm.MappedDocuments.Count) {
                            i2 = 0;
                        }
                        if (i2 != i1) {
                            dsdvm1 = dsdm.MappedDocuments[i2];
                            if (DisplaySetDocumentWillHaveContent(dsdvm1) && !IsDisplaySetDocumentVisible(dsdvm1)) {
                                result = dsdvm1;
                                break;
                            }
                            ++i2;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the same search backwards: with four documents and the current one at index 1,
        /// indexes 0, 3 and 2 are tried. If the current document is not in the list, the search
        /// starts from the end.
        /// </summary>
        private DisplaySetDocumentViewModel GetPreviousMappedDocument(DisplaySetDefinitionViewModel dsvm) {
            DisplaySetDocumentViewModel result = null;
            DisplaySetDocumentMap dsdm = InternalDisplaySetDocumentMaps.Single(o => o.DisplaySet == dsvm);
            if (dsvm.ImageBoxesSequence.Count() > 0) {

                DisplaySetDocumentViewModel dsdvm2 = dsvm.ImageBoxesSequence.ElementAt(0).Document;
                int i1 = dsdm.MappedDocuments.IndexOf(dsdvm2);
                if (i1 == -1) {
                    for (int i2 = dsdm.MappedDocuments.Count - 1; i2 >= 0; i2--) {
                        DisplaySetDocumentViewModel dsdvm1 = dsdm.MappedDocuments[i2];
                        if (DisplaySetDocumentWillHaveContent(dsdvm1) && !IsDisplaySetDocumentVisible(dsdvm1)) {
                            result = dsdvm1;
                            break;
                        }
                    }
                } else {
                    int i2 = i1 - 1;
                    while (i2 != i1) {
                        if (i2 < 0) {
                            i2 = dsdm.MappedDocuments.Count - 1;
                        }
                        if (i2 != i1) {
                            dsdvm2 = dsdm.MappedDocuments[i2];
                            if (DisplaySetDocumentWillHaveContent(dsdvm2) && !IsDisplaySetDocumentVisible(dsdvm2)) {
                                result = dsdvm2;
                                break;
                            }
                            i2--;
                        }
                    }
                }
            }

            return result;
        }

        private void ShowDocumentInDisplaySet(DisplaySetDefinitionViewModel dsvm, DisplaySetDocumentViewModel dsdvm) {
            foreach (var ibdvm in dsvm.ImageBoxesSequence) {
                ibdvm.Document = dsdvm;
            }
        }

        /// <summary>
        /// Every other registered display set showing dsdvm is given its next candidate instead;
        /// when it has none, its boxes are set to null.
        /// </summary>
        private void AdjustVisibleContentInOtherDisplaySets(DisplaySetDefinitionViewModel dsvm, DisplaySetDocumentViewModel dsdvm) {
            foreach (var dsvm2 in InternalDisplaySetDocumentMaps.Select(o => o.DisplaySet)) {
                bool containsDocument = false;
                if (dsvm2 != dsvm) {
                    foreach (var ibdvm in dsvm2.ImageBoxesSequence) {
                        if (ibdvm.Document == dsdvm) {
                            containsDocument = true;
                            break;
                        }
                    }
                }

                if (containsDocument) {
                    DisplaySetDocumentViewModel nextDocument = GetNextMappedDocument(dsvm2);
                    ShowDocumentInDisplaySet(dsvm2, nextDocument);
                }
            }
        }
    }
}
