/*
 * Keeps a set of display set documents spread across one DisplaySetDocumentMap per display set of
 * the current presentation group. Assigning a group builds a map for each entry in its
 * DisplaySetsSequence and fills it with the documents that CanMapDocumentToDisplaySet accepts.
 * Event handlers on the group, its sequence and each document keep the maps current as display
 * sets come and go and as documents toggle ExcludeFromLayout. Documents attached through
 * MapDisplaySetDocumentToDisplaySet are tracked as user-mapped and disposed by this controller.
 * All handlers share three lazily created lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.Specialized;

using Meltavex.Common.ComponentModel;

using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.HangingProtocol;
using Meltavex.Pacs.SeriesStudyPresenter.Extensions;
using Meltavex.Pacs.SeriesStudyPresenter.ViewModels;

namespace Meltavex.Pacs.SeriesStudyPresenter.Controllers
{
    internal sealed class DisplaySetDocumentAssignmentController : Model, IDisplaySetDocumentAssignmentController
    {
        private PresentationGroupViewModel _presentationGroup;
        /// <summary>
        /// Documents that entered only through MapDisplaySetDocumentToDisplaySet; each is also in
        /// _displaySetDocuments, and this controller unsubscribes and disposes them itself.
        /// </summary>
        private IList<DisplaySetDocumentViewModel> _userMappedDocuments;
        /// <summary>
        /// One map per display set of the current group, looked up by reference equality on
        /// DisplaySet.
        /// </summary>
        private IObservableList<DisplaySetDocumentMap> _displaySetDocumentMaps;
        private IObservableList<DisplaySetDocumentViewModel> _displaySetDocuments;

        public DisplaySetDocumentAssignmentController ()
        {
            IsDisposeValidationEnabled = true;
        }

		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				// Setting null runs DeinitializeDisplaySetPresentationGroup, which detaches the
				// group, drops its maps and disposes user-mapped documents before the remaining
				// documents are cleared.
				DisplaySetPresentationGroup = null;
                ClearDisplaySetDocuments ();

				_displaySetDocuments = null;
				_displaySetDocumentMaps = null;
                _userMappedDocuments = null;
			}

			base.Dispose (disposing);
		}

		public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
        {
			get
			{
				return _presentationGroup;
			}
			set
			{
				// Reassigning the same group is a no-op, so its maps are not rebuilt.
				if (value != _presentationGroup)
				{
					if(_presentationGroup != null)
					{
						DeinitializeDisplaySetPresentationGroup (_presentationGroup);
					}

					// Only a PresentationGroupViewModel is kept; any other value stores null, so
					// the old group is detached and nothing new is attached.
					_presentationGroup = value as PresentationGroupViewModel;

					if(_presentationGroup != null)
					{
						InitializeDisplaySetPresentationGroup (_presentationGroup);
					}
				}
			}
        }

        public IEnumerable<DisplaySetDocumentViewModel> DisplaySetDocuments
        {
            get
            {
                return InternalDisplaySetDocuments;
            }
        }

        public IObservableEnumerable<DisplaySetDocumentMap> DisplaySetDocumentMaps
        {
            get
            {
                return InternalDisplaySetDocumentMaps;
            }
        }

        private IObservableList<DisplaySetDocumentViewModel> InternalDisplaySetDocuments
		{
			get
			{
				// Created on first use; after Dispose nulls the field, a later access yields a
				// fresh empty collection.
				if(_displaySetDocuments == null)
				{
					_displaySetDocuments = new ThreadSafeObservableCollection<DisplaySetDocumentViewModel> ();
				}

				return _displaySetDocuments;
			}
		}

		private IObservableList<DisplaySetDocumentMap> InternalDisplaySetDocumentMaps
        {
			get
			{
				if(_displaySetDocumentMaps == null)
				{
					_displaySetDocumentMaps = new ThreadSafeObservableCollection<DisplaySetDocumentMap> ();
				}

				return _displaySetDocumentMaps;
			}
        }

        private IList<DisplaySetDocumentViewModel> InternalUserMappedDocuments
        {
            get
            {
                if (_userMappedDocuments == null)
                {
                    _userMappedDocuments = new List<DisplaySetDocumentViewModel>();
                }

                return _userMappedDocuments;
            }
        }

		public void AddDisplaySetDocument (DisplaySetDocumentViewModel displaySet)
		{
			if (displaySet == null)
				throw new ArgumentNullException ("displaySet");

			DisplaySetDocumentAdded (displaySet);
		}

		public void RemoveDisplaySetDocument (DisplaySetDocumentViewModel displaySet)
		{
			if (displaySet == null)
				throw new ArgumentNullException ("displaySet");

            DisplaySetDocumentRemoved (displaySet);
		}

        public void ClearDisplaySetDocuments ()
        {
            AllDisplaySetDocumentsRemoved();
        }

		/// <summary>
		/// Inserts the document into the given display set's map without consulting
		/// CanMapDocumentToDisplaySet, and returns false with no change when that display set has
		/// no map. A document not yet tracked is added, subscribed and recorded as user-mapped.
		/// </summary>
		public bool MapDisplaySetDocumentToDisplaySet (DisplaySetDefinitionViewModel dsvm, DisplaySetDocumentViewModel dsdvm)
        {
            // SingleOrDefault throws if two maps share the same display set.
            var dsdm = InternalDisplaySetDocumentMaps.SingleOrDefault(o => o.DisplaySet == dsvm);
            if (dsdm != null)
            {
                if (!dsdm.MappedDocuments.Contains(dsdvm))
                {
                    InsertDocumentIntoMap(dsdm, dsdvm);
                }

                if (!InternalDisplaySetDocuments.Contains(dsdvm))
                {
                    InternalDisplaySetDocuments.Add(dsdvm);

                    InternalUserMappedDocuments.Add(dsdvm);
                    dsdvm.PropertyChanged += OnDisplaySetDocumentPropertyChanged;
                }
            }

            return dsdm != null;
        }

		/// <summary>
		/// Fires before the sequence is replaced, so the handler comes off the old collection and
		/// its maps are dropped; the Changed handler then builds maps for the new collection.
		/// </summary>
		private void OnDisplaySetPresentationGroupPropertyChanging (object sender, PropertyChangingEventArgs e)
		{
			switch (e.PropertyName)
			{
			case "DisplaySetsSequence" :
				if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
				{
					DeinitializeDisplaySets (DisplaySetPresentationGroup);
				}
				break;
			}
		}

		private void OnDisplaySetPresentationGroupPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
			case "DisplaySetsSequence" :
				if (DisplaySetPresentationGroup.DisplaySetsSequence != null)
				{
					InitializeDisplaySets (DisplaySetPresentationGroup);
				}
				break;
			}
		}

		private void OnDisplaySetPresentationGroupDisplaySetsCollectionChanged (object sender, NotifyCollectionChangedEventArgs e)
		{
			// Removals are handled before additions, so a Replace first drops the old map and then
			// builds one for the new display set.
			if(e.OldItems != null)
			{
				foreach (DisplaySetDefinitionViewModel displaySet in e.OldItems)
				{
					DisplaySetRemovedFromPresentationGroup (displaySet);
				}
			}

			if(e.NewItems != null)
			{
				foreach (DisplaySetDefinitionViewModel displaySet in e.NewItems)
				{
					DisplaySetAddedToPresentationGroup (displaySet);
				}
			}

			// On Reset every map is dropped, whatever the item lists contain.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllDisplaySetsRemovedFromPresentationGroup ();
			}
		}

        private void OnDisplaySetDocumentPropertyChanged (object sender, PropertyChangedEventArgs e)
        {

            switch (e.PropertyName)
            {
            case "ExcludeFromLayout":
                DisplaySetDocumentExludeFromLayoutPropertyChanged (sender as DisplaySetDocumentViewModel);
                break;
            }
        }

        #region Helper Functions

		private void InitializeDisplaySetPresentationGroup (DisplaySetPresentationGroupDefinitionViewModel dspgvm)
		{
			// Documents excluded under the previous group are brought back, except key image
			// documents and disposed ones, which keep their ExcludeFromLayout value.
			foreach (var dsdvm in InternalDisplaySetDocuments)
			{
				dsdvm.ResetViewPositions ();

				if (!dsdvm.IsDisposed && !dsdvm.DocumentData.IsKeyImages)
				{
					dsdvm.ExcludeFromLayout = false;
				}
			}

			// Runs after the exclusion reset so AssignDisplaySetDocumentsToDisplaySet sees the
			// updated flags when filling the new maps.
			InitializeDisplaySets (dspgvm);

			dspgvm.PropertyChanged += OnDisplaySetPresentationGroupPropertyChanged;
			dspgvm.PropertyChanging += OnDisplaySetPresentationGroupPropertyChanging;
		}

		private void DeinitializeDisplaySetPresentationGroup (DisplaySetPresentationGroupDefinitionViewModel dspgvm)
		{
			dspgvm.PropertyChanged -= OnDisplaySetPresentationGroupPropertyChanged;
			dspgvm.PropertyChanging -= OnDisplaySetPresentationGroupPropertyChanging;

			DeinitializeDisplaySets (dspgvm);

			// User-mapped documents belong to the old group's maps, so they leave the tracked list
			// and are disposed.
			foreach (var dsdvm in InternalUserMappedDocuments)
			{
				InternalDisplaySetDocuments.Remove (dsdvm);

				dsdvm.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;
				dsdvm.Dispose ();
            }

            InternalUserMappedDocuments.Clear();
		}

		private void InitializeDisplaySets (DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			foreach(var display_set in pgvm.DisplaySetsSequence)
			{
				DisplaySetAddedToPresentationGroup (display_set);
			}

			// Subscribed after the initial pass so existing display sets are not added twice.
			pgvm.DisplaySetsSequence.CollectionChanged += OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;
		}

		private void DeinitializeDisplaySets (DisplaySetPresentationGroupDefinitionViewModel pgvm)
		{
			pgvm.DisplaySetsSequence.CollectionChanged -= OnDisplaySetPresentationGroupDisplaySetsCollectionChanged;
			AllDisplaySetsRemovedFromPresentationGroup ();
		}

		private void DisplaySetAddedToPresentationGroup (DisplaySetDefinitionViewModel dsvm)
		{
			var map = new DisplaySetDocumentMap (dsvm);
			AssignDisplaySetDocumentsToDisplaySet (map);
			InternalDisplaySetDocumentMaps.Add (map);
		}

        private void DisplaySetRemovedFromPresentationGroup(DisplaySetDefinitionViewModel dsvm)
        {
            // Single throws if the removed display set has no map or more than one.
            var map = InternalDisplaySetDocumentMaps.Single(o => o.DisplaySet == dsvm);
            
            InternalDisplaySetDocumentMaps.Remove(map);
            map.MappedDocuments.Clear();
			map.Dispose ();
        }

		private void AllDisplaySetsRemovedFromPresentationGroup ()
		{
            // Copied because the observable list is cleared first and the maps are then emptied
            // and disposed from the copy.
            var docMaps = InternalDisplaySetDocumentMaps.ToList();
			InternalDisplaySetDocumentMaps.Clear ();
			foreach (var map in docMaps)
			{
                map.MappedDocuments.Clear ();
				map.Dispose ();
			}
		}

		private void DisplaySetDocumentAdded (DisplaySetDocumentViewModel dsdvm)
		{
			InternalDisplaySetDocuments.Add (dsdvm);
			// An excluded document is tracked but sits in no map until its flag is cleared.
			if (!dsdvm.ExcludeFromLayout)
			{
				AssignDisplaySetDocumentToDisplaySets (dsdvm);
			}
			dsdvm.PropertyChanged += OnDisplaySetDocumentPropertyChanged;
		}

		private void DisplaySetDocumentRemoved (DisplaySetDocumentViewModel dsdvm)
		{
			InternalDisplaySetDocuments.Remove (dsdvm);
			dsdvm.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;

			// An excluded document already left every map when its flag was set, so unassigning is
			// skipped.
			if (!dsdvm.ExcludeFromLayout)
			{
				UnassignDisplaySetDocumentFromDisplaySets (dsdvm);
			}
		}

        /// <summary>
        /// Empties every map but keeps the maps, since the display sets are unchanged; the
        /// user-mapped list is not touched here.
        /// </summary>
        private void AllDisplaySetDocumentsRemoved ()
        {
            foreach (var map in InternalDisplaySetDocumentMaps)
            {
                map.MappedDocuments.Clear();
            }

            foreach (var dsdvm in InternalDisplaySetDocuments)
            {
                dsdvm.PropertyChanged -= OnDisplaySetDocumentPropertyChanged;
            }

            InternalDisplaySetDocuments.Clear ();
        }

        /// <summary>
        /// Reached through OnDisplaySetDocumentPropertyChanged, so every flag change moves the
        /// document into or out of the maps at once.
        /// </summary>
        private void DisplaySetDocumentExludeFromLayoutPropertyChanged (DisplaySetDocumentViewModel dsdvm)
        {
            if (dsdvm.ExcludeFromLayout)
            {
                UnassignDisplaySetDocumentFromDisplaySets (dsdvm);
            }
            else
            {
                AssignDisplaySetDocumentToDisplaySets (dsdvm);
            }
        }
        
        /// <summary>
        /// Does nothing when one of the group's display sets is the document's own
        /// Model.DisplaySet; otherwise the document goes into each map that
        /// CanMapDocumentToDisplaySet accepts.
        /// </summary>
        private void AssignDisplaySetDocumentToDisplaySets(DisplaySetDocumentViewModel dsdvm)
        {
			// SingleOrDefault throws if more than one map holds the document's display set.
			if(InternalDisplaySetDocumentMaps.SingleOrDefault (o => o.DisplaySet == dsdvm.Model.DisplaySet) == null)
			{
				foreach(var map in InternalDisplaySetDocumentMaps)
				{
					if(CanMapDocumentToDisplaySet (map.DisplaySet, dsdvm))
					{
						InsertDocumentIntoMap (map, dsdvm);
					}
				}
			}
        }

        private void UnassignDisplaySetDocumentFromDisplaySets(DisplaySetDocumentViewModel dsdvm)
        {
            foreach (var map in InternalDisplaySetDocumentMaps)
            {
                map.MappedDocuments.Remove(dsdvm);
            }

            // A user-mapped document that leaves the layout is also dropped from the tracked list
            // and disposed.
            if (InternalUserMappedDocuments.Contains(dsdvm))
            {
                InternalDisplaySetDocuments.Remove(dsdvm);

                InternalUserMappedDocuments.Remove(dsdvm);
                dsdvm.Dispose();
            }
        }

		private void AssignDisplaySetDocumentsToDisplaySet (DisplaySetDocumentMap dsdm)
		{
			// Called before the new map is added to the list, so documents are placed into it
			// without change notifications for each insert.
			foreach (var dsdvm in InternalDisplaySetDocuments)
			{
				if(!dsdvm.ExcludeFromLayout && CanMapDocumentToDisplaySet(dsdm.DisplaySet, dsdvm))
				{
					InsertDocumentIntoMap (dsdm, dsdvm);
				}
			}
		}

        /// <summary>
        /// Finds a slot in the map ordered by series number, then by case-insensitive series
        /// description. For example, with A (match, series 3), B (no match, 2), C (no match, 5) and
        /// a new document of series 4: start is 1, i=1 fails 4&lt;2, i=2 passes 4&lt;5, so the list
        /// becomes A, B, new, C.
        /// </summary>
        private void InsertDocumentIntoMap(DisplaySetDocumentMap dsdm, DisplaySetDocumentViewModel dsdvm)
        {
            // We expect the list to be storted in a specific order
            var firstNonMatchingDocumentInMap = dsdm.MappedDocuments.FirstOrDefault(o => !dsdm.DisplaySet.IsDocumentAFilterMatch (o));
            // Scanning begins at the first document that is not a filter match, or at the end when
            // all match, so earlier entries are never passed over.
            int start = (firstNonMatchingDocumentInMap == null) ? dsdm.MappedDocuments.Count : dsdm.MappedDocuments.IndexOf(firstNonMatchingDocumentInMap);
            // Defaults to appending when no later entry sorts after the new document.
            int insertionIndex = (dsdm.MappedDocuments.Count);

            // Both branches apply the same ordering over the same range, whether or not the
            // document matches the filters.
            if (dsdm.DisplaySet.HasValidFilters() && dsdm.DisplaySet.IsDocumentAFilterMatch (dsdvm))
            {
                int seriesNumber = dsdvm.DocumentData.SeriesNumber;
                for (int i = start; i < insertionIndex; ++i)
                {
                    int existingSeriesNumber = dsdm.MappedDocuments[i].DocumentData.SeriesNumber;
                    if (seriesNumber < existingSeriesNumber)
                    {
                        insertionIndex = i;
                        break;
                    }
                    else if (seriesNumber == existingSeriesNumber &&
                        string.Compare(dsdvm.DocumentData.SeriesDescription, dsdm.MappedDocuments[i].DocumentData.SeriesDescription, true) < 0)
                    {
                        insertionIndex = i;
                        break;
                    }
                }
            }
            else
            {
                int seriesNumber = dsdvm.DocumentData.SeriesNumber;
                for(int i = start; i < insertionIndex; ++i)
                {
                    int existingSeriesNumber = dsdm.MappedDocuments[i].DocumentData.SeriesNumber;
                    if (seriesNumber < existingSeriesNumber)
                    {
                        insertionIndex = i;
                        break;
                    }
                    else if (seriesNumber == existingSeriesNumber && 
                        string.Compare(dsdvm.DocumentData.SeriesDescription, dsdm.MappedDocuments[i].DocumentData.SeriesDescription,true) < 0)
                    {
                        insertionIndex = i;
                        break;
                    }
                }
            }

            dsdm.MappedDocuments.Insert (insertionIndex, dsdvm);
        }
        
        /// <summary>
        /// A display set with valid filters accepts a document that matches them, or any document
        /// when AllowOtherDisplaySetsInImageBoxes is set; one without valid filters accepts all.
        /// Every case also requires equal ImageSetNumber, so a document from image set 2 is never
        /// mapped to a display set of image set 1.
        /// </summary>
        private bool CanMapDocumentToDisplaySet (DisplaySetDefinitionViewModel dsvm, DisplaySetDocumentViewModel dsdvm)
        {
            bool filterMatch = false;
            
            if(dsvm.HasValidFilters())
            {
                filterMatch = dsvm.IsDocumentAFilterMatch (dsdvm) || dsvm.AllowOtherDisplaySetsInImageBoxes;
            }
            else
            {
                filterMatch = true;
            }
            
            return filterMatch && dsvm.ImageSetNumber == dsdvm.Model.DisplaySet.ImageSetNumber; 
        }

        #endregion
    }
}
