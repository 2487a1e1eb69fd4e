/*
 * Chooses which pending DICOM file request to serve next by keeping series in three tiers:
 * high-priority dataset series, visible series and hidden background series. AddLoadingStudy
 * registers a study, hooks its series add/remove events, and hooks each series' PropertyChanged so
 * that a "Visible" change moves it between the visible and background lists. GetNextRequest asks
 * the tiers in order for the next dataset, going round-robin within a tier, and returns the
 * pending request whose SOPInstanceUID matches. Each list read or change is done under a lock on
 * that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Meltavex.Applications.PacsViewer.DicomViewer;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Common.ComponentModel;
using static Meltavex.Instrumentation.MemoryMonitor;
using Meltavex.Pacs.ComponentModel;
using Meltavex.Pacs.DocumentServices;

using Microsoft.Practices.Unity;

namespace Meltavex.Pacs.PacsViewer
{
	internal sealed class DicomFileLoadRequestPrioritizer : Model, IDicomFileFromDatasourceRequestPrioritizer
	{
		/// <summary>
		/// The three tiers. Each is created on first access by the matching property below, and
		/// that same instance is the lock object for the tier.
		/// </summary>
		private ArrayList _highPrioritySeries;
		private ArrayList _visibleSeries;	
		private ArrayList _backgroundSeries;
		
		/// <summary>
		/// Round-robin cursors, one per tier, kept between calls so the next search starts after
		/// the series served last. A cursor can exceed the list's Count after removals, and
		/// GetNextSeriesAndDocument resets it to 0 in that case.
		/// </summary>
		private int _visibleSeriesLoadIdx;
		private int _backgroundSeriesLoadIdx;
		private int _highPrioritySeriesLoadIdx;

		public DicomFileLoadRequestPrioritizer()
		{
		}

		/// <summary>
		/// Either condition alone allows background loading, so loading is blocked only when the
		/// quality is not Good and the memory status is not Normal.
		/// </summary>
		private bool CanLoadBackgroundSeries
		{
			get 
			{
				// If we are memory poor CanLoadBackgroundSeries will be false, which
				// can be useful for forbidding certain work to be done, which would
				// only result in a drain on memory.
				return App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().SystemQuality == SystemQuality.Good ||
					   App.Instance.ServiceProvider.Resolve<IMemoryManagementService>().CurrentMemoryStatus == MemoryStatus.Normal;
			}
		}
		
		private ArrayList HighPrioritySeries
		{
			get
			{
				if ( this._highPrioritySeries == null )
				{
					this._highPrioritySeries = new ArrayList();
				}

				return this._highPrioritySeries;
			}
		}

		private ArrayList InternalVisibleSeries
		{
			get
			{
				if ( this._visibleSeries == null )
				{
					this._visibleSeries = new ArrayList();
				}

				return this._visibleSeries;
			}
		}
		
		private ArrayList InternalBackgroundSeries
		{
			get
			{
				if ( this._backgroundSeries == null )
				{
					this._backgroundSeries = new ArrayList();
				}

				return this._backgroundSeries;
			}
		}

		/// <summary>
		/// Dataset series always go to the high-priority tier, even for offline sources. The
		/// study's own series go through OnStudySeriesAdded, which filters out offline sources.
		/// Existing series are queued before the events are hooked, so later additions arrive
		/// through SeriesAdded.
		/// </summary>
		public void AddLoadingStudy( StudyDocumentViewModel study )
		{
			Trace( "AddLoadingStudy", String.Format( "Study being loaded: {0}.", study.ToString() ) );

			foreach ( ILoadDisplaySet series in study.DatasetSeriesList )
			{
				this.AddToHighPrioritySeries( study, series );
			}

			foreach ( ILoadDisplaySet series in study )
			{
				this.OnStudySeriesAdded( study, series );
			}
		
			study.SeriesAdded	+= new StudyDocumentViewModel.SeriesAddedHandler( this.OnStudySeriesAdded );
			study.SeriesRemoved += new StudyDocumentViewModel.SeriesAddedHandler( this.OnStudySeriesRemoved );
		}
		
		/// <summary>
		/// The events are unhooked before the lists are purged. A new delegate instance is enough
		/// to unhook, because delegates compare equal by target and method. Series are removed from
		/// every tier, whichever one holds them.
		/// </summary>
		public void RemoveLoadingStudy( StudyDocumentViewModel study )
		{
			Trace( "RemoveStudy", String.Format( "Study no longer being loaded: {0}.", study.ToString() ) );
			
			study.SeriesAdded	-= new StudyDocumentViewModel.SeriesAddedHandler( this.OnStudySeriesAdded );
			study.SeriesRemoved -= new StudyDocumentViewModel.SeriesAddedHandler( this.OnStudySeriesRemoved );

			foreach ( ILoadDisplaySet series in study )
			{
				this.RemoveSeries( series );
			}
			
			foreach ( ILoadDisplaySet series in study.DatasetSeriesList )
			{
				this.RemoveSeries( series );
			}
		}

		#region IRequestPrioritizer Members

		/// <summary>
		/// Returns null when no tier yields a document, or when no pending
		/// DicomFileFromDatasourceRequest has that document's InstanceUID. Other request types are
		/// never chosen.
		/// </summary>
		IRequest IRequestPrioritizer.GetNextRequest( IEnumerable<IRequest> requests )
		{
			Trace( "GetNextRequest", String.Format( "Number of pending requests: {0}.", requests.Count() ) );

			ILoadDatasetDocument doc = this.GetNextDocumentToLoad();

			IRequest request = null;

			if ( doc != null )
			{
				request = requests.FirstOrDefault( o => o is DicomFileFromDatasourceRequest && ( ( DicomFileFromDatasourceRequest )o ).SOPInstanceUID == ( string )doc.InstanceUID );
			}

			return ( request );
		}

		#endregion

		/// <summary>
		/// A null datasource counts as online, so its series are queued.
		/// </summary>
		private void OnStudySeriesAdded( StudyDocumentViewModel study, ILoadDisplaySet series )
		{
			// Files are loaded locally for a cpu / network hit.
			if ( study.Model.DocumentData.Datasource != null &&
				 study.Model.DocumentData.Datasource.Type == Meltavex.PACS.Data.DataSource.SourceType.Offline )
			{
				return;
			}

			this.AddSeries( study, series );
		}

		private void OnStudySeriesRemoved( StudyDocumentViewModel study, ILoadDisplaySet series )
		{
			this.RemoveSeries( series );
		}

		/// <summary>
		/// Only "Visible" is handled. The flag is read from the concrete view-model type, and any
		/// other type counts as not visible. Remove does nothing if the series is absent. A
		/// high-priority series that raises this event is also added to the visible or background
		/// list. Locks are taken visible first, then background.
		/// </summary>
		private void OnSeriesPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			Meltavex.Pacs.Documents.DicomDocument series = sender as Meltavex.Pacs.Documents.DicomDocument;

			switch ( e.PropertyName )
			{
				case "Visible":
				{
					lock ( series )
					{
						bool visible = false;

						if ( series is DatasetSeriesDocumentViewModel )
						{
							visible = ( series as DatasetSeriesDocumentViewModel ).Visible;
						}
						else if ( series is DisplaySetDocumentViewModel )
						{
							visible = ( series as DisplaySetDocumentViewModel ).Visible;
						}

						lock ( InternalVisibleSeries )
						{
							lock ( InternalBackgroundSeries )
							{
								if ( visible )
								{
									Trace( "OnSeriesPropertyChanged", String.Format( "Series moved from background to foreground: {0}.", series.ToString() ) );
									
									InternalBackgroundSeries.Remove( series );
									InternalVisibleSeries.Add( series );
								}
								else
								{
									Trace( "OnSeriesPropertyChanged", String.Format( "Series moved from foreground to background: {0}.", series.ToString() ) );

									InternalVisibleSeries.Remove( series );
									InternalBackgroundSeries.Add( series );
								}
							}
						}
					}

					break;
				}
			}
		}

		/// <summary>
		/// Tiers are tried in a fixed order, and a later tier is consulted only while doc is still
		/// null. The background tier is also gated by CanLoadBackgroundSeries.
		/// </summary>
		private ILoadDatasetDocument GetNextDocumentToLoad()
		{
			ILoadDatasetDocument doc = null;
			ILoadDisplaySet series  = null;

			lock ( HighPrioritySeries )
			{
				if ( HighPrioritySeries.Count > 0 )
				{
					GetNextSeriesAndDocument( HighPrioritySeries, ref _highPrioritySeriesLoadIdx, out series, out doc );
				}
			}

			lock ( InternalVisibleSeries )
			{
				if ( doc == null &&
					 InternalVisibleSeries.Count > 0 )
				{
					GetNextSeriesAndDocument( InternalVisibleSeries, ref _visibleSeriesLoadIdx, out series, out doc );
				}
			}
		   
			// Only load non-visible series with excess memory and CPU bandwidth.
			lock ( InternalBackgroundSeries )
			{
				if ( doc == null && InternalBackgroundSeries.Count > 0 && this.CanLoadBackgroundSeries )
				{
					GetNextSeriesAndDocument( InternalBackgroundSeries, ref _backgroundSeriesLoadIdx, out series, out doc );
				}
			}

			return ( doc );
		}

		/// <summary>
		/// The list must not be empty, which the callers ensure by checking Count. Example: with 3
		/// series and idx 1, it tries 1, 2 and 0, then idx wraps back to 1, equals termIdx and
		/// stops, leaving doc null. If series 2 yields a document, idx is left at 0, so the next
		/// call starts at series 0.
		/// </summary>
		private void GetNextSeriesAndDocument( ArrayList list, ref int idx, out ILoadDisplaySet series, out ILoadDatasetDocument doc )
		{
			if ( idx >= list.Count )
			{
				idx = 0;
			}

			series = null;
			doc = null;

			// Terminate search if no documents are found after cycling through all the series.
			int termIdx = idx;

			while ( doc == null )
			{
				// The post-increment leaves the cursor past the series just asked.
				series = ( ILoadDisplaySet ) list[ idx++ ];
				doc = series.GetNextDatasetToLoad();

				if ( idx >= list.Count )
				{
					idx = 0;
				}
				
				if ( idx == termIdx )
				{
					// Surveyed all series.
					break;
				}
			}
		}

		/// <summary>
		/// No visibility check is made here. The series is still hooked so that visibility changes
		/// reach OnSeriesPropertyChanged.
		/// </summary>
		private void AddToHighPrioritySeries( StudyDocumentViewModel study, ILoadDisplaySet series )
		{
			lock ( HighPrioritySeries )
			{
				this.HighPrioritySeries.Add( series );
			}

			series.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( this.OnSeriesPropertyChanged );
		}
		
		/// <summary>
		/// The starting tier depends on Visible at the moment the series is added. Later changes
		/// are handled by OnSeriesPropertyChanged.
		/// </summary>
		private void AddSeries( StudyDocumentViewModel study, ILoadDisplaySet series )
		{
			if ( series.Visible )
			{
				lock ( InternalVisibleSeries )
				{
					this.InternalVisibleSeries.Add( series );
				}
			}
			else
			{
				lock ( InternalBackgroundSeries )
				{
					this.InternalBackgroundSeries.Add( series );
				}
			}

			series.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler( this.OnSeriesPropertyChanged );
		}

		/// <summary>
		/// ArrayList.Remove drops only the first matching entry and does nothing when the series is
		/// absent.
		/// </summary>
		private void RemoveSeries( ILoadDisplaySet series )
		{
			series.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler( this.OnSeriesPropertyChanged );

			lock ( InternalVisibleSeries )
			{
				this.InternalVisibleSeries.Remove( series );
			}

			lock ( InternalBackgroundSeries )
			{
				this.InternalBackgroundSeries.Remove( series );
			}

			lock ( HighPrioritySeries )
			{
				this.HighPrioritySeries.Remove( series );
			}
		}

		/// <summary>
		/// Logs a verbose trace line, "method: message", through OnLogRequest while IsTracingEnabled
		/// is on.
		/// </summary>
		private void Trace(string method, string message)
		{
			if (IsTracingEnabled)
			{
				OnLogRequest(new LogRequestEventArgs(string.Format("{0}: {1}", method, message), LogLevel.Verbose, null));
			}
		}
	}
}
