using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Pacs.Documents;
using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Instrumentation;

namespace Meltavex.Pacs.HangingProtocol.Controllers
{
	/// <summary>
	/// Controls which studies and files are set as actively required by the time-based image set.
	/// </summary>
	internal sealed class ImageSetContentController : Common.ComponentModel.Model, IImageSetContentController
	{

		#region Constructors

		public ImageSetContentController( TimeBasedImageSetDefinitionViewModel timeBasedImageSet )
		{
			// A null image set is rejected here, so TimeBasedImageSet is set for the controller's
			// whole life until Dispose.
			if (timeBasedImageSet.IsNull())
			{
				throw new ArgumentNullException("timeBasedImageSet");
			}

			TimeBasedImageSet = timeBasedImageSet;
		}

		#endregion


		#region Model Cleanup 

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Handlers on studies and series are removed before the fields are nulled.
				// Otherwise the documents would keep calling into a disposed controller.
				AllStudiesRemovedFromCollection();
				// Setting the selectors to null detaches the selector collection handler through
				// the property setter.
				ImageSetSelectors = null;
				TimeBasedImageSet = null;
				_studies = null;
				_dicomFiles = null;
				_studySeriesMap = null;
			}
			base.Dispose(disposing);
		}

		#endregion


		#region Public Members

		/// <summary>
		/// Gets and sets the image set selectors the controller will use to manage the image set.
		/// </summary>
		public IObservableEnumerable<ImageSetSelectorDefinitionViewModel> ImageSetSelectors
		{
			get { return _imageSetSelectors; }
			set
			{
				// Assigning the same instance again does nothing. Otherwise the old collection is
				// detached first, so only one selector collection ever drives the filter.
				if( value != _imageSetSelectors )
				{
					if( _imageSetSelectors != null )
					{
						DeinitializeImageSetSelectors( _imageSetSelectors );
					}
					if( ( _imageSetSelectors = value ) != null )
					{
						InitializeImageSetSelectors( _imageSetSelectors );
					}
				}
			}
		}

		/// <summary>
		/// Gets the time-based image set definition.
		/// </summary>
		public TimeBasedImageSetDefinitionViewModel TimeBasedImageSet
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the observable collection of <c>StudyDocumentViewModel</c>.
		/// </summary>
		public IObservableEnumerable<StudyDocumentViewModel> Studies
		{
			get
			{
				return InternalStudies;
			}
		}

		/// <summary>
		/// Gets the observable collection of <c>DicomFileDocument</c>.
		/// </summary>
		public IObservableEnumerable<DicomFileDocument> DicomFiles
		{
			get
			{
				return InternalDicomFiles;
			}
		}

		public void AddStudy( StudyDocumentViewModel study )
		{
			if (study == null)
			{
				throw new ArgumentNullException("study");
			}

			StudyAdded(study);
		}

		public void RemoveStudy( StudyDocumentViewModel study )
		{
			if (study == null)
			{
				throw new ArgumentNullException("study");
			}

			StudyRemoved(study);
		}

		public void ClearStudies()
		{
			AllStudiesRemovedFromCollection();
		}

		#endregion


		#region Protected Members

        /// <summary>
        /// A collection of studies viewed in the viewport.
        /// </summary>
		private IObservableList<StudyDocumentViewModel> InternalStudies
		{
			get
			{
				// The collections are created lazily, so if a method reaches them after Dispose
				// has nulled the fields, it gets a new empty collection and not a null reference.
				if (_studies.IsNull())
				{
					_studies = new ThreadSafeObservableCollection<StudyDocumentViewModel>();
				}
				return _studies;
			}
		}

        /// <summary>
        /// A collection of dicom files displayed in the viewport.
        /// </summary>
		private IObservableList<DicomFileDocument> InternalDicomFiles
		{
			get
			{
				if (_dicomFiles.IsNull())
				{
					_dicomFiles = new ThreadSafeObservableCollection<DicomFileDocument>();
				}
				return _dicomFiles;
			}
		}

        /// <summary>
        /// A map of which series are in which studies
        /// </summary>
		private IDictionary<StudyDocumentViewModel, IList<DisplaySetDocumentViewModel>> InternalStudySeriesMap
		{
			get
			{
				if (_studySeriesMap.IsNull())
				{
					_studySeriesMap = new Dictionary<StudyDocumentViewModel, IList<DisplaySetDocumentViewModel>>();
				}
				return _studySeriesMap;
			}
		}

		#endregion


		#region Event handlers

		private void OnImageSetSelectorsCollectionChangd( object sender, NotifyCollectionChangedEventArgs e )
		{
			if (e.OldItems.IsNotNull())
			{
				foreach (ImageSetSelectorDefinitionViewModel oldItem in e.OldItems)
				{
					ImageSetSelectorRemoved(oldItem);
				}
			}
			if (e.NewItems.IsNotNull())
			{
				foreach (ImageSetSelectorDefinitionViewModel newItem in e.NewItems)
				{
					ImageSetSelectorAdded(newItem);
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllImageSetSelectorsRemoved();
			}
		}

		/// <summary>
		/// Occurs when there is a change to the studies series.
		/// </summary>
		private void OnStudySeriesCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			StudyDocumentViewModel study = sender as StudyDocumentViewModel;
			if (e.OldItems.IsNotNull())
			{
				foreach (DisplaySetDocumentViewModel removedSeries in e.OldItems)
				{
					SeriesRemovedFromStudy(study, removedSeries);
				}
			}
			if (e.NewItems.IsNotNull())
			{
				foreach (DisplaySetDocumentViewModel addedSeries in e.NewItems)
				{
					SeriesAddedToStudy(study, addedSeries);
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllSeriesRemovedFromStudy(study);
			}
		}

		/// <summary>
		/// Occurs when there is a change to a series dicom files.
		/// </summary>
		private void OnSeriesDicomFilesCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			if (e.OldItems.IsNotNull())
			{
				foreach (DicomFileDocument remove in e.OldItems)
				{
					DicomFileRemovedFromSeries(remove);
				}
			}
			if (e.NewItems.IsNotNull())
			{
				foreach (DicomFileDocument add in e.NewItems)
				{
					DicomFileAddedToSeries(add);
				}
			}
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				AllDicomFilesRemovedFromSeries(sender as DisplaySetDocumentViewModel);
			}
		}

		/// <summary>
		/// Occurs when there is a change to a series property.
		/// </summary>
		private void OnSeriesPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			switch (e.PropertyName)
			{
				case "ExcludeFromLayout":
					SeriesExcludeFromLayoutPropertyChanged(sender as DisplaySetDocumentViewModel);
					break;
			}
		}

		#endregion


		#region ImageSetSelectorDefinition Management

		private void InitializeImageSetSelectors( IObservableEnumerable<ImageSetSelectorDefinitionViewModel> selectors )
		{
			foreach (ImageSetSelectorDefinitionViewModel issvm in selectors)
			{
				ImageSetSelectorAdded(issvm);
			}
			selectors.CollectionChanged += new NotifyCollectionChangedEventHandler(OnImageSetSelectorsCollectionChangd);
		}

		private void DeinitializeImageSetSelectors( IObservableEnumerable<ImageSetSelectorDefinitionViewModel> selectors )
		{
			selectors.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnImageSetSelectorsCollectionChangd);

			// Clean up.
			AllImageSetSelectorsRemoved();
		}

		#endregion


		#region Series Management

		private void InitializeSeriesDicomFiles( DisplaySetDocumentViewModel series )
		{
			foreach (DicomFileDocument df in series)
			{
				DicomFileAddedToSeries(df);
			}
			series.CollectionChanged += new NotifyCollectionChangedEventHandler(OnSeriesDicomFilesCollectionChanged);
		}

		private void DeinitializeSeriesDicomFiles( DisplaySetDocumentViewModel series )
		{
			series.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSeriesDicomFilesCollectionChanged);
			UpdateDicomFileCollection();
		}

		#endregion


		#region Image Set Selector Definition

		/// <summary>
		/// Called when an <c>ImageSetSelectorDefinition</c> is added.
		/// </summary>
		private void ImageSetSelectorAdded( ImageSetSelectorDefinitionViewModel issvm )
		{
			// A new selector can only narrow the set, but the list is rebuilt from scratch so
			// every file is tested against the full current selector list, including the one just
			// added.
			InternalDicomFiles.Clear();
			// Add all remaining files.
			foreach (DicomFileDocument df in GetAllDicomFiles())
			{
				DicomFileAddedToSeries(df);
			}
		}

		/// <summary>
		/// Called when an <c>ImageSetSelectorDefinition</c> is removed.
		/// </summary>
		private void ImageSetSelectorRemoved( ImageSetSelectorDefinitionViewModel issvm )
		{
			// A removed selector can widen the set, so files it used to reject must be tested
			// again. Clearing and re-adding from every included series brings them back.
			InternalDicomFiles.Clear();
			// Add all remaining files.
			foreach (DicomFileDocument df in GetAllDicomFiles())
			{
				DicomFileAddedToSeries(df);
			}
		}

		/// <summary>
		/// Called when all <c>ImageSetSelectorDefinition</c>s are removed.
		/// </summary>
		private void AllImageSetSelectorsRemoved()
		{
			InternalDicomFiles.Clear();
			// Add all remaining files.
			foreach (DicomFileDocument df in GetAllDicomFiles())
			{
				// With no selectors left, every file from a series that is not excluded belongs in
				// the set, so the filter is skipped and each file is added directly.
				InternalDicomFiles.Add(df);
			}
		}

		#endregion


		#region Study Content Control

		private void StudyAdded( StudyDocumentViewModel study )
		{
			InternalStudies.Add(study);

			// The empty list must exist before the series loop below, because SeriesAddedToStudy
			// indexes the map by this study and would throw if the entry were missing.
			InternalStudySeriesMap[study] = new List<DisplaySetDocumentViewModel>();

			foreach (DisplaySetDocumentViewModel series in study.Series)
			{
				SeriesAddedToStudy(study, series);
			}

			// The subscription comes after the existing series are walked, so series already in
			// the study are added once by the loop and not again through an event.
			study.CollectionChanged += new NotifyCollectionChangedEventHandler(OnStudySeriesCollectionChanged);
		}

		private void StudyRemoved( StudyDocumentViewModel study )
		{
			// Handlers come off before the study leaves the map, while its tracked series can
			// still be found. After that the series can no longer be reached for unsubscribing.
			study.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnStudySeriesCollectionChanged);
			if (InternalStudySeriesMap.ContainsKey(study))
			{
				foreach (DisplaySetDocumentViewModel series in InternalStudySeriesMap[study])
				{
					series.PropertyChanged -= new PropertyChangedEventHandler(OnSeriesPropertyChanged);
					series.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSeriesDicomFilesCollectionChanged);
				}
				InternalStudySeriesMap[study].Clear();
			}

			InternalStudies.Remove(study);
			InternalStudySeriesMap.Remove(study);
			// This recomputes the set from the studies that remain, because a file can drop out
			// only when no included series still holds it.
			UpdateDicomFileCollection();
		}

		private void AllStudiesRemovedFromCollection()
		{
			// This loop only detaches handlers. The collections are cleared after it because
			// clearing InternalStudies while it is being enumerated would fail.
			foreach (StudyDocumentViewModel study in InternalStudies)
			{
				study.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnStudySeriesCollectionChanged);
				if (InternalStudySeriesMap.ContainsKey(study))
				{
					foreach (DisplaySetDocumentViewModel series in InternalStudySeriesMap[study])
					{
						series.PropertyChanged -= new PropertyChangedEventHandler(OnSeriesPropertyChanged);
						series.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSeriesDicomFilesCollectionChanged);
					}
					InternalStudySeriesMap[study].Clear();
				}
			}

			InternalStudies.Clear();
			InternalDicomFiles.Clear();
			InternalStudySeriesMap.Clear();
		}

		#endregion


		#region Series Management

		private void SeriesAddedToStudy( StudyDocumentViewModel study, DisplaySetDocumentViewModel series)
		{
			// The property handler is attached even to excluded series, so that switching
			// ExcludeFromLayout off later brings the series' files into the set.
			series.PropertyChanged += new PropertyChangedEventHandler(OnSeriesPropertyChanged);
			InternalStudySeriesMap[study].Add(series);

			// If the new series is not excluded from layout then add its DicomFiles. 
			if (!series.ExcludeFromLayout)
			{
				InitializeSeriesDicomFiles(series);
			}
		}

		private void SeriesRemovedFromStudy( StudyDocumentViewModel study, DisplaySetDocumentViewModel series)
		{
			series.PropertyChanged -= new PropertyChangedEventHandler(OnSeriesPropertyChanged);

			// Remove the series from the study's list.
			if (InternalStudySeriesMap.ContainsKey(study))
			{
				InternalStudySeriesMap[study].Remove(series);
			}

			// If the removed series was not excluded from layout then remove its DicomFiles. 
			if (!series.ExcludeFromLayout)
			{
				// An excluded series was never subscribed for file changes and its files are not
				// in the set, so only series that are still included have anything to undo.
				DeinitializeSeriesDicomFiles(series);
			}
		}

		private void AllSeriesRemovedFromStudy( StudyDocumentViewModel study )
		{
			if (InternalStudySeriesMap.ContainsKey(study))
			{
				foreach (DisplaySetDocumentViewModel series in InternalStudySeriesMap[study])
				{
					series.PropertyChanged -= new PropertyChangedEventHandler(OnSeriesPropertyChanged);
					if (!series.ExcludeFromLayout)
					{
						// Only series that are not excluded had a file-change handler attached
						// (see SeriesAddedToStudy), so this removal matches that rule.
						series.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnSeriesDicomFilesCollectionChanged);
					}
				}

				InternalStudySeriesMap[study].Clear();
			}

			// Update the collection.
			UpdateDicomFileCollection();
		}

		/// <summary>
		/// Called when a <c>DicomFile</c> document is added to a <c>DisplaySetDocument</c>
		/// </summary>
		private void DicomFileAddedToSeries(DicomFileDocument df)
		{
			// Check if there are any selectors on collection
			// Return true since the file will be displayed if there are no selectors
            var isMemberOf = true;
			// With a null or empty selector list, isMemberOf stays true and the file is added
			// unfiltered.
			if (ImageSetSelectors.IsNotNull())
			{
				foreach(ImageSetSelectorDefinitionViewModel selector in ImageSetSelectors)
				{
					// If the dicom file does not fit into ANY of the selectors then break and do not 
					// add the file to the collection
					isMemberOf = DicomFileFilterComparer.IsMemberOf( selector.Model, df.DicomFile );
					if( !isMemberOf ) break;
				}
			}
			if (isMemberOf)
			{
				// The add takes the same lock as the removals in UpdateDicomFileCollection, so the
				// two cannot change the list at the same time.
				AcquireLock( InternalDicomFiles );
				try
				{
					InternalDicomFiles.Add(df);
				}
				catch(Exception ex)
				{
					// A failed add is reported and logged but never rethrown, so one bad file does
					// not stop the series or selector loop that called this method.
					ex.CreateMeltavexExceptionReport( this, df );
					Logging.Default.Error("Error adding dicom file to series.", ErrorSeverity.Warning, ex);
				}
				finally
				{
					ReleaseLock( InternalDicomFiles );
				}
			}
		}

		/// <summary>
		/// Called when a <c>DicomFile</c> document is removed to a <c>DisplaySetDocument</c>
		/// </summary>
		private void DicomFileRemovedFromSeries(DicomFileDocument df)
		{
			AcquireLock( InternalDicomFiles );
			try
			{
				InternalDicomFiles.Remove(df);
			}
			finally
			{
				ReleaseLock( InternalDicomFiles );
			}
		}

		/// <summary>
		/// Called when all <c>DicomFiles</c> are removed to a <c>DisplaySetDocument</c>
		/// </summary>
		private void AllDicomFilesRemovedFromSeries( DisplaySetDocumentViewModel series )
		{
			UpdateDicomFileCollection();
		}

		/// <summary>
		/// Updates the overall collection of <c>DicomFiles</c> when a <c>DicomFile</c> has been removed.
		/// </summary>
		private void UpdateDicomFileCollection()
		{
			// ToList takes the difference once, before the lock, so the removals below do not
			// change a sequence that is still being enumerated.
			IEnumerable<DicomFileDocument> removed = InternalDicomFiles.Except( GetAllDicomFiles() ).ToList();
			// Must acquire lock, otherwise removing objects from a collection may cause it to be modified. 
			AcquireLock( InternalDicomFiles );
			try
			{
				// When every current file is stale, for example after the last study is removed, a
				// single Clear replaces one Remove per file.
				if (InternalDicomFiles.Count() == removed.Count())
				{
					InternalDicomFiles.Clear();
				}
				else
				{
					foreach (DicomFileDocument df in removed)
					{
						InternalDicomFiles.Remove(df);
					}
				}
			}
			finally
			{
				ReleaseLock( InternalDicomFiles );
			}
		}

		#endregion


		#region Utility Methods

		/// <summary>
		/// Returns an enumerator of all <c>DicomFiles</c> in all studies and series. Uses <c>ExcludeFromLayout</c> to filter
		/// series with that bit set to True (so they aren't considered when calculating image layout).
		/// </summary>
		private IEnumerable<DicomFileDocument> GetAllDicomFiles()
		{
			List<DicomFileDocument> dicomFiles = new List<DicomFileDocument>();

			// The file list is rebuilt from each study's own Series collection and not from
			// InternalStudySeriesMap, so it follows the documents as they currently are.
			foreach (DisplaySetDocumentViewModel series in Studies.SelectMany(o => o.Series))
			{
				// Series marked ExcludeFromLayout give no files, which keeps them out of the image
				// layout even though their studies stay tracked.
				if (!series.ExcludeFromLayout)
				{
					foreach (DicomFileDocument df in series)
					{
						dicomFiles.Add(df);
					}
				}
            }
			return dicomFiles;
		}

		#endregion


		#region Series Event Handelers

		/// <summary>
		/// Called when the <c>ExcludeFromLayout</c> property is changed for a series.
		/// </summary>
		private void SeriesExcludeFromLayoutPropertyChanged(DisplaySetDocumentViewModel series)
		{
			// When a series becomes excluded, its file-change handler comes off and the set is
			// recomputed. When it becomes included, its files pass through the selector filter and
			// its changes are followed again.
			if (series.ExcludeFromLayout)
			{
				DeinitializeSeriesDicomFiles(series);
			}
			else
			{
				InitializeSeriesDicomFiles(series);
			}
		}

		#endregion


		#region Private Members

		/// <summary>
		/// <see cref="Studies"/>
		/// </summary>
		private IObservableList<StudyDocumentViewModel> _studies;

		/// <summary>
		/// <see cref="DicomFiles"/>
		/// </summary>
		private IObservableList<DicomFileDocument> _dicomFiles;

		/// <summary>
		/// <see cref="ImageSetSelectors"/>
		/// </summary>
		private IObservableEnumerable<ImageSetSelectorDefinitionViewModel> _imageSetSelectors;

		/// <summary>
		/// <see cref="InternalStudySeriesMap"/>
		/// </summary>
		private IDictionary<StudyDocumentViewModel, IList<DisplaySetDocumentViewModel>> _studySeriesMap;

		#endregion

	}
}
