/*
 * Keeps a list of ImageBoxControl windows in step with a presentation group's display sets and
 * their image boxes, one control per image box definition. Assigning DisplaySetPresentationGroup
 * walks the group and creates a control for each image box through the factory, choosing the
 * control by layout type. It also subscribes to the group, to each display set and to each image
 * box, so later adds, removes, resets, sequence replacements and layout changes create, recreate
 * or close controls. Closing a control works in the other direction: its image box, and its
 * display set once empty, are removed from the model by command while _ignoreEvents mutes the
 * echoed collection events. The cached display-set list records which display sets are hooked, so
 * that teardown can reach them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Meltavex.Applications.PacsViewer.AdvancedImaging;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Common.DicomData;
using Meltavex.Pacs.ViewerCore;
using System.Diagnostics;

namespace Meltavex.Pacs.HangingProtocol.Managers
{
	internal sealed class ImageBoxControlLifetimeManager : Model, IImageBoxControlLifetimeManager
	{
		public ImageBoxControlLifetimeManager( IImageBoxControlFactory controlFactory )
		{
			if( controlFactory == null )
				throw new ArgumentNullException( "controlFactory" );

			// Every control is created through this factory.
			_controlFactory = controlFactory;
		}

		protected override void Dispose( Boolean disposing )
		{
			if( disposing )
			{
				// Clearing the group first unhooks it and closes and disposes all listed controls;
				// the collections are dropped only afterward.
				DisplaySetPresentationGroup = null;
				_controlFactory = null;
				_imageBoxControls = null;
				_cachedDisplaySetsCollection = null;
			}
			base.Dispose( disposing );
		}

		public DisplaySetPresentationGroupDefinitionViewModel DisplaySetPresentationGroup
		{
			get { return _presentationGroup; }
			set
			{
				// Compared by reference, so reassigning the same group does nothing; the old group
				// is fully torn down before the new one is hooked.
				if( value != _presentationGroup )
				{
					if( _presentationGroup != null )
						DeinitializePresenationGroup( _presentationGroup );

					if( ( _presentationGroup = value ) != null )
						InitializePresentationGroup( _presentationGroup );
				}
			}
		}

		public IObservableEnumerable<ImageBoxControl> ImageBoxControls
		{
			get { return InternalImageBoxControls; }
		}

		/// <summary>
		/// Created on first use, so after Dispose clears the field, a later access yields a fresh
		/// empty list.
		/// </summary>
		private IObservableList<ImageBoxControl> InternalImageBoxControls
		{
			get
			{
				if( _imageBoxControls == null )
					_imageBoxControls = new ThreadSafeObservableCollection<ImageBoxControl>();

				return _imageBoxControls;
			}
		}

		/// <summary>
		/// Holds the display sets whose property events are hooked, so teardown can still reach
		/// them after a Reset has already emptied the group's sequence.
		/// </summary>
		private IList<DisplaySetDefinitionViewModel> CachedDisplaySetsCollection
		{
			get
			{
				if( _cachedDisplaySetsCollection == null )
					_cachedDisplaySetsCollection = new List<DisplaySetDefinitionViewModel>();
				return _cachedDisplaySetsCollection;
			}
		}

		/// <summary>
		/// Raised around the removal of a control whose layout type changed.
		/// </summary>
		public event EventHandler SuspendLayoutRequest;
		public event EventHandler ResumeLayoutRequest;

		private void OnSuspendLayoutRequest()
		{
			DispatchEvent( SuspendLayoutRequest, EventArgs.Empty );
		}

		private void OnResumeLayoutRequest()
		{
			DispatchEvent( ResumeLayoutRequest, EventArgs.Empty );
		}

		/// <summary>
		/// PropertyChanging arrives while the old DisplaySetsSequence is still in place, so
		/// unhooking runs against it; the matching PropertyChanged handler then hooks the
		/// replacement.
		/// </summary>
		private void OnPresentationGroupPropertyChanging( Object sender, PropertyChangingEventArgs e )
		{
			switch( e.PropertyName )
			{
				case "DisplaySetsSequence":
					DeinitializeDisplaySets( sender as DisplaySetPresentationGroupDefinitionViewModel );
					break;
			}
		}

        private void OnPresentationGroupPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplaySetsSequence":
                    InitializeDisplaySets(sender as DisplaySetPresentationGroupDefinitionViewModel);
                    break;
            }
        }

		/// <summary>
		/// Removals are handled before additions, so a Replace closes the old display set's
		/// controls before creating the new ones; a Reset carries no item lists and is handled by
		/// tearing down every cached display set.
		/// </summary>
		private void OnPresentationGroupDisplaySetsCollectionChanged( Object sender, NotifyCollectionChangedEventArgs e )
		{
			if( !_ignoreEvents )
			{
				if( e.OldItems != null )
				{
					foreach( DisplaySetDefinitionViewModel dsvm in e.OldItems )
						DisplaySetRemovedFromPresentationGroup( dsvm );
				}

				if( e.NewItems != null )
				{
					foreach( DisplaySetDefinitionViewModel dsvm in e.NewItems )
						DisplaySetAddedToPresentationGroup( dsvm );
				}

				if( e.Action == NotifyCollectionChangedAction.Reset )
					AllDisplaySetsRemovedFromPresentationGroup();
			}
		}

        private void OnDisplaySetPropertyChanging(Object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ImageBoxesSequence":
                    DeinitializeImageBoxes(sender as DisplaySetDefinitionViewModel);
                    break;
            }
        }

        private void OnDisplaySetPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ImageBoxesSequence":
                    InitializeImageBoxes(sender as DisplaySetDefinitionViewModel);
                    break;
            }
        }

		private void OnDisplaSetImageBoxesCollectionChanged( Object sender, NotifyCollectionChangedEventArgs e )
		{
			if( !_ignoreEvents )
			{

				if( e.OldItems != null )
				{
					foreach( ImageBoxDefinitionViewModel ibvm in e.OldItems )
						ImageBoxRemovedFromDisplaySet( ibvm );
				}

				if( e.NewItems != null )
				{
					foreach( ImageBoxDefinitionViewModel ibvm in e.NewItems )
						ImageBoxAddedToDisplaySet( ibvm );
				}

				if( e.Action == NotifyCollectionChangedAction.Reset )
				{
					// A Reset carries no items, so the owning display set is found by matching the
					// sender against each ImageBoxesSequence; Single requires exactly one match.
					DisplaySetDefinitionViewModel dsvm = DisplaySetPresentationGroup.DisplaySetsSequence.Single( o => o.ImageBoxesSequence == sender );
					AllImageBoxesRemovedFromDisplaySet( dsvm );
				}

			}
		}

        private void OnImageBoxPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LayoutType":
                    ImageBoxLayoutTypePropertyChanged(sender as ImageBoxDefinitionViewModel);
                    break;
            }
        }

		private void OnImageBoxControlClosed( Object sender, System.Windows.Forms.FormClosedEventArgs e )
		{
			var ibc = sender as ImageBoxControl;

			if( ibc == null )
				return;

			// The adapter and the definition are read before DeinitializeImageBoxControl clears
			// DataContext.
			IStudyPresenterAdapter adapter = ibc.ParentLightBox != null ? ibc.ParentLightBox.StudyPresenterAdapter : null;

			ImageBoxDefinitionViewModel ibvm = ibc.DataContext;
			// The control leaves the list before its definition is removed from the model. That
			// removal runs with events muted, so no handler looks for this control again.
			InternalImageBoxControls.Remove( ibc );
			DeinitializeImageBoxControl( ibc );
			RemoveImageBoxDefinitionFromDisplaySet( ibvm );

			if( adapter != null )
				adapter.RefreshWpfHpPreviewControl();
		}

		private void InitializePresentationGroup( DisplaySetPresentationGroupDefinitionViewModel presentationGroup )
		{
			// Existing display sets are handled first, and only then are the group's property
			// events subscribed.
			InitializeDisplaySets( presentationGroup );
			presentationGroup.PropertyChanged += OnPresentationGroupPropertyChanged;
			presentationGroup.PropertyChanging += OnPresentationGroupPropertyChanging;
		}

		private void DeinitializePresenationGroup( DisplaySetPresentationGroupDefinitionViewModel presentationGroup )
		{
			presentationGroup.PropertyChanged -= OnPresentationGroupPropertyChanged;
			presentationGroup.PropertyChanging -= OnPresentationGroupPropertyChanging;
			DeinitializeDisplaySets( presentationGroup );
		}

		private void InitializeDisplaySets( DisplaySetPresentationGroupDefinitionViewModel presentationGroup )
		{
			// Current items are processed before subscribing, so later collection events cover
			// only changes made after this point.
			foreach( DisplaySetDefinitionViewModel dsvm in presentationGroup.DisplaySetsSequence )
				DisplaySetAddedToPresentationGroup( dsvm );

			presentationGroup.DisplaySetsSequence.CollectionChanged += OnPresentationGroupDisplaySetsCollectionChanged;
		}

		private void DeinitializeDisplaySets( DisplaySetPresentationGroupDefinitionViewModel presentationGroup )
		{
			// Unsubscribes first; the teardown then closes every listed control and unhooks every
			// cached display set.
			presentationGroup.DisplaySetsSequence.CollectionChanged -= OnPresentationGroupDisplaySetsCollectionChanged;
			AllDisplaySetsRemovedFromPresentationGroup();
		}

		private void InitializeImageBoxes( DisplaySetDefinitionViewModel dsvm )
		{
			foreach( ImageBoxDefinitionViewModel ibvm in dsvm.ImageBoxesSequence )
				ImageBoxAddedToDisplaySet( ibvm );

			dsvm.ImageBoxesSequence.CollectionChanged += OnDisplaSetImageBoxesCollectionChanged;
		}

		private void DeinitializeImageBoxes( DisplaySetDefinitionViewModel dsvm )
		{
			dsvm.ImageBoxesSequence.CollectionChanged -= OnDisplaSetImageBoxesCollectionChanged;
			AllImageBoxesRemovedFromDisplaySet( dsvm );
		}
		private void InitializeDisplaySet( DisplaySetDefinitionViewModel dsvm )
		{
			dsvm.PropertyChanged += OnDisplaySetPropertyChanged;
			dsvm.PropertyChanging += OnDisplaySetPropertyChanging;

			CachedDisplaySetsCollection.Add(dsvm);
		}

		private void DeinitializeDisplaySet(DisplaySetDefinitionViewModel dsvm)
		{
			dsvm.PropertyChanged -= OnDisplaySetPropertyChanged;
			dsvm.PropertyChanging -= OnDisplaySetPropertyChanging;

			CachedDisplaySetsCollection.Remove(dsvm);
		}

        private void InitializeImageBox( ImageBoxDefinitionViewModel ibvm )
		{
			ibvm.PropertyChanged += OnImageBoxPropertyChanged;
		}

        private void DeinitializeImageBox( ImageBoxDefinitionViewModel ibvm )
		{
			ibvm.PropertyChanged -= OnImageBoxPropertyChanged;
		}

		private void InitializeImageBoxControl( ImageBoxControl ibc )
		{
			ibc.ControlClosed += OnImageBoxControlClosed;
		}

		private void DeinitializeImageBoxControl( ImageBoxControl ibc )
		{
			ibc.ControlClosed -= OnImageBoxControlClosed;
			ibc.DataContext = null;
		}

		private void DisplaySetAddedToPresentationGroup( DisplaySetDefinitionViewModel dsvm )
		{
			// Controls for the display set's image boxes are created before the display set enters
			// the cache.
			InitializeImageBoxes( dsvm );
			InitializeDisplaySet( dsvm );
		}

		private void DisplaySetRemovedFromPresentationGroup( DisplaySetDefinitionViewModel dsvm )
		{
			DeinitializeDisplaySet( dsvm );
			DeinitializeImageBoxes( dsvm );
		}

		private void AllDisplaySetsRemovedFromPresentationGroup()
		{
			// The controls are copied and the list is cleared up front; each copied control is
			// then unhooked, closed and disposed after the display sets are released.
			var imageBoxControls = new List<ImageBoxControl>( InternalImageBoxControls );
			InternalImageBoxControls.Clear();

			// ToList is needed because DeinitializeDisplaySet removes each entry from the cache
			// during the loop.
			foreach( var dsvm in CachedDisplaySetsCollection.ToList() )
			{
				dsvm.ImageBoxesSequence.CollectionChanged -= OnDisplaSetImageBoxesCollectionChanged;
				DeinitializeDisplaySet( dsvm );
			}

			foreach( ImageBoxControl ibc in imageBoxControls )
			{
				DeinitializeImageBox( ibc.DataContext );
				DeinitializeImageBoxControl( ibc );
				ibc.Close();
				ibc.Dispose();
			}
		}

		private void ImageBoxAddedToDisplaySet( ImageBoxDefinitionViewModel ibvm )
		{
			// The document is detached while the control is created, wired and listed. It is put
			// back at the end even when no control was created.
			DisplaySetDocumentViewModel document = ibvm.Document;
			ibvm.Document = null;
			ImageBoxControl ibc = CreateImageBoxControl( ibvm );
			if( ibc != null )
			{
				// Only a definition that received a control is subscribed to for layout changes.
				InitializeImageBox( ibvm );
				InitializeImageBoxControl( ibc );
				InternalImageBoxControls.Add( ibc );
			}
			ibvm.Document = document;
		}

		private void ImageBoxRemovedFromDisplaySet( ImageBoxDefinitionViewModel ibvm )
		{
			// Single expects exactly one listed control bound to this definition.
			ImageBoxControl ibc = InternalImageBoxControls.Single( o => o.DataContext == ibvm );

			DeinitializeImageBox( ibvm );
			DeinitializeImageBoxControl( ibc );
			InternalImageBoxControls.Remove( ibc );
			ibc.Close();
			ibc.Dispose();
		}

        private void AllImageBoxesRemovedFromDisplaySet(DisplaySetDefinitionViewModel dsvm)
        {
            // Both queries are lazy and are re-evaluated against the current cache for each
            // control. A control is closed unless its definition belongs to another cached display
            // set. For example, with cached A (a1, a2) and B (b1), a call for A closes the
            // controls for a1 and a2 and keeps b1's; it also closes any control tied to no cached
            // set.
            var others = CachedDisplaySetsCollection.Where(o => o != dsvm);
            var otherDisplaySetsImageBoxes = others.SelectMany(o => o.ImageBoxesSequence);
            // ToList takes a snapshot of the matches because the loop removes items from the same
            // list.
            foreach (var ibc in InternalImageBoxControls.Where(o => !otherDisplaySetsImageBoxes.Contains(o.DataContext)).ToList())
            {
                DeinitializeImageBox(ibc.DataContext);
                DeinitializeImageBoxControl(ibc);
                InternalImageBoxControls.Remove(ibc);
                ibc.Close();
                ibc.Dispose();
            }
        }

        /// <summary>
        /// Swaps the control for one matching the new layout type, carrying over the definition's
        /// selection, its maximized state and its document.
        /// </summary>
        private void ImageBoxLayoutTypePropertyChanged(ImageBoxDefinitionViewModel ibvm)
        {
            ImageBoxControl ibc = InternalImageBoxControls.Single( o => o.DataContext == ibvm );

            // Selection is cleared and the document detached during the swap. Both are restored at
            // the end, but selection only if a new control was created.
            Boolean selected = ibc.DataContext.IsSelected;
            ibc.DataContext.IsSelected = false;

            DisplaySetDocumentViewModel document = ibvm.Document;
            ibvm.Document = null;

            Boolean maximized = ibc.Maximized;
            if( maximized )
                ibc.Maximize( false );

            // Failures while unhooking or removing the old control are written to the trace and
            // swallowed, so ResumeLayoutRequest is still raised.
            OnSuspendLayoutRequest();
            try
            {
                DeinitializeImageBoxControl( ibc );
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
            try
            {
                InternalImageBoxControls.Remove( ibc );
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }

            OnResumeLayoutRequest();

            ibc.Close();
            ibc.Dispose();
            // The definition keeps its layout-change subscription, so only the control side is
            // rewired.
            ibc = CreateImageBoxControl( ibvm );

            if( ibc != null )
            {
                InitializeImageBoxControl( ibc );
                InternalImageBoxControls.Add( ibc );

                if( maximized )
                    ibc.Maximize( true );

                ibc.DataContext.IsSelected = selected;
            }

            ibvm.Document = document;
        }

		/// <summary>
		/// A returned control already has DataContext set to the definition; layouts not listed
		/// throw NotSupportedException.
		/// </summary>
		private ImageBoxControl CreateImageBoxControl( ImageBoxDefinitionViewModel ibvm )
		{
			ImageBoxControl ibc = null;

			switch( ibvm.LayoutType )
			{
				// A single-image box (the presenter's grid and "show all series") is a tiled box
				// of one tile.
				case ImageBoxLayoutType.Tiled:
				case ImageBoxLayoutType.Single:
					ibc = _controlFactory.Create( ImageBoxControlUIDs.TiledImageBoxUID );
					break;

				case ImageBoxLayoutType.Cine:
					ibc = _controlFactory.Create( ImageBoxControlUIDs.MovieImageBoxUID );
					break;

				case ImageBoxLayoutType.Reformat:
				{
					switch( ibvm.ReformattingOperation )
					{
						case ImageBoxReformattingOperation.MPR:
						case ImageBoxReformattingOperation.Rendering_3D:
							ibc = _controlFactory.Create( ViewerMprProviders.GetProviderImageBoxUID() );
							break;

						case ImageBoxReformattingOperation.Fusion:
							ibc = _controlFactory.Create( FusionProviders.GetProviderImageBoxUID() );
							break;
					}

					// Reformat with no operation handled here, or a provider whose Create
					// returns null, falls back to a tiled panel.
					if( ibc == null )
						ibc = _controlFactory.Create( ImageBoxControlUIDs.TiledImageBoxUID );
				}
					break;

				// ECG layout with any other operation yields no control, and the caller then adds
				// nothing.
				case ImageBoxLayoutType.ECG:
				{
					switch( ibvm.ReformattingOperation )
					{
						case ImageBoxReformattingOperation.Unknown:
						case ImageBoxReformattingOperation.ECG:
							ibc = _controlFactory.Create( ImageBoxControlUIDs.EcgImageBoxUID );
							break;

						case ImageBoxReformattingOperation.Doc:
							ibc = _controlFactory.Create( ImageBoxControlUIDs.DocImageBoxUID );
							break;
					}
				}
					break;

				default:
					throw new NotSupportedException();
			}

			if( ibc != null )
				ibc.DataContext = ibvm;

			return ibc;
		}

		private void RemoveImageBoxDefinitionFromDisplaySet( ImageBoxDefinitionViewModel ibvm )
		{
			DeinitializeImageBox( ibvm );

			// The owning display set is found by membership. _ignoreEvents mutes the collection
			// event raised by the remove command, because the control has already been taken out
			// of the list.
			DisplaySetDefinitionViewModel dsvm = DisplaySetPresentationGroup.DisplaySetsSequence.Single( o => o.ImageBoxesSequence.Contains( ibvm ) );
			_ignoreEvents = true;
			dsvm.RemoveImageBoxCommand.Execute( ibvm.Model );
			_ignoreEvents = false;

			// A display set left with no image boxes is removed from the group as well.
			if( dsvm.ImageBoxesSequence.Count() == 0 )
				RemoveDisplaySetDefinitionFromPresentationGroup( dsvm );
		}

		private void RemoveDisplaySetDefinitionFromPresentationGroup( DisplaySetDefinitionViewModel dsvm )
		{
			// The display set is unhooked and dropped from the cache before its remove command
			// runs with events muted.
			DeinitializeDisplaySet( dsvm );
			DeinitializeImageBoxes( dsvm );
			_ignoreEvents = true;
			DisplaySetPresentationGroup.RemoveDisplaySetCommand.Execute( dsvm.Model );
			_ignoreEvents = false;
		}

		private DisplaySetPresentationGroupDefinitionViewModel _presentationGroup;
		private IImageBoxControlFactory _controlFactory;

		private IObservableList<ImageBoxControl> _imageBoxControls;

		private IList<DisplaySetDefinitionViewModel> _cachedDisplaySetsCollection; 

		/// <summary>
		/// Set only while this class runs a remove command on the model, so the collection-changed
		/// handlers skip the changes that command causes.
		/// </summary>
		private Boolean _ignoreEvents = false;
	}
}
