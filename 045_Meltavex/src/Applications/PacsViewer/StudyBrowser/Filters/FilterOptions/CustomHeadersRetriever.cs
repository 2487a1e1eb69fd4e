/*
 * Works out the three custom header labels the study browser should show for the data sources
 * behind its filters. Labels are read per NovaPacs data source from the ISiteData service and
 * cached in _cachedCustomLabels, while _activeFilters remembers the last active filter set. Both
 * are guarded by _filterslock because the active-set message is handled on a background task. The
 * single-filter and active-filters methods share one rule: if every NovaPacs source involved
 * reports the same three labels, those labels are sent, and if any two differ, three empty strings
 * are sent through StudyBrowserIncomingMediator instead.
 */
using System.Collections.Generic;
using System.Linq;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using System.Threading.Tasks;
using Meltavex.PACS.Services;
using Meltavex.Pacs.StudyBrowserView.ViewModels;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomHeaders;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.PACS.Data;
using Meltavex.Pacs.PacsViewer;
using Meltavex.PACS.Common;
using Meltavex.Applications.PacsViewer.DicomViewer;

namespace Meltavex.Applications.PacsViewer.StudyBrowser.Filters.FilterOptions
{
	public class CustomHeadersRetriever
	{
		/// <summary>
		/// Labels per data source, filled on first lookup and only ever added to in this class; the
		/// lists stored here are the same instances later sent in messages.
		/// </summary>
		private readonly Dictionary<DataSource, List<string>> _cachedCustomLabels = new Dictionary<DataSource, List<string>>();
		private readonly List<FilterListViewModel> _activeFilters = new List<FilterListViewModel>();
		private readonly object _filterslock = new object();
		private readonly bool _demoOrTest;
		private int _demoCount;

		public CustomHeadersRetriever()
        {
            StudyBrowserOutgoingMediator.Instance.Register(StudyBrowserOutgoingMessages.RequestForFilterOptionsActiveSet, OnActiveFilterSetChanged);
        }

		private void OnActiveFilterSetChanged(object obj)
		{
			var activeFilters = obj as List<FilterListViewModel>;
			if (activeFilters != null)
			{
				// The work runs on a thread-pool task, so the handler returns at once and label
				// lookups that call a data source's service stay off the caller's thread.
				Task.Factory.StartNew(() =>
				{
					UpdateCustomHeadersForActiveFilters(activeFilters);
				});
			}
		}

		public void UpdateCustomHeadersForSingleFilterSet(List<DataSource> dataSources, FilterListViewModel filterList, bool callUpdateCustomHeadersForActiveFilters)
		{
			// Stays three empty strings if no source is of type NovaPacs; other source types are
			// skipped and not counted.
			List<string> activeCustomLabels = new List<string> { "", "", "" };
                
			lock (_filterslock)
			{
				List<string> prevCustomLabels = new List<string> { "", "", "" };
				List<string> emptyCustomLabels = new List<string> { "", "", "" };

				int count = 0;
				foreach (var dataSource in dataSources)
				{
					if (dataSource.Type == DataSource.SourceType.NovaPacs)
					{
						if (_cachedCustomLabels.ContainsKey(dataSource))
						{
							activeCustomLabels = _cachedCustomLabels[dataSource];
						}
						else
						{
							activeCustomLabels = RetrieveCustomLabelsForDataSource(dataSource);
							_cachedCustomLabels[dataSource] = activeCustomLabels;
						}

						if (count > 0)
						{
							// Example: the first source gives A, empty, B and the second gives C,
							// D, E; index 0 differs, so the result becomes three empty strings and
							// the remaining sources are not examined.
							if (activeCustomLabels[0] != prevCustomLabels[0] ||
								activeCustomLabels[1] != prevCustomLabels[1] ||
								activeCustomLabels[2] != prevCustomLabels[2])
							{
								//data sources have different custom headers
								activeCustomLabels = emptyCustomLabels;
								break;
							}
						}

						count++;
						prevCustomLabels = activeCustomLabels;
					}
				}
			}

			StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.CustomHeadersForSingleFilterUpdateRequest, 
				new SingleFilterCustomHeadersMessage { CustomHeaders = activeCustomLabels, FilterList = filterList }, true);

			// Passing true also re-runs the active-filters check, and the null argument makes it
			// reuse the stored _activeFilters.
			if (callUpdateCustomHeadersForActiveFilters)
			{
				UpdateCustomHeadersForActiveFilters(null);
			}
		}

		public void UpdateCustomHeadersForActiveFilters(List<FilterListViewModel> activeFilters)
		{
			// While all studies are closing, nothing is computed and no message is sent.
			if (Workspace.ClosingAllStudies)
			{
				return;
			}
			List<string> activeCustomLabels = new List<string> { "", "", "" };

			lock (_filterslock)
			{
				// A null argument reuses the stored set; a non-null list, even an empty one,
				// replaces it.
				if (activeFilters != null)
				{
					_activeFilters.Clear();

					if (activeFilters.Count > 0)
					{
						foreach (var filterListViewModel in activeFilters)
						{
							_activeFilters.Add(filterListViewModel);
						}
					}
				}

				List<string> prevCustomLabels = new List<string> { "", "", "" };
				List<string> emptyCustomLabels = new List<string> { "", "", "" };
				int count = 0;
                // The comparison spans every source of every active filter, and doBreak turns
                // false on a mismatch so the outer loop over filters stops as well.
                bool doBreak = true;
				foreach (var activeFilter in _activeFilters)
				{
					string sources = activeFilter.DataSources.SelectedValues;

					var dataSourcesForActiveFilter = GetSelectedDataSources(sources);
					foreach (var dataSource in dataSourcesForActiveFilter)
					{
						if (dataSource.Type == DataSource.SourceType.NovaPacs)
						{
							if (_cachedCustomLabels.ContainsKey(dataSource))
							{
								activeCustomLabels = _cachedCustomLabels[dataSource];
							}
							else
							{
								activeCustomLabels = RetrieveCustomLabelsForDataSource(dataSource);
								_cachedCustomLabels[dataSource] = activeCustomLabels;
							}

							if (count > 0)
							{
								if (activeCustomLabels[0] != prevCustomLabels[0] ||
									activeCustomLabels[1] != prevCustomLabels[1] ||
									activeCustomLabels[2] != prevCustomLabels[2])
								{
									//data sources have different custom headers
									activeCustomLabels = emptyCustomLabels;
									doBreak = false;
									break;
								}
							}

							count++;
							prevCustomLabels = activeCustomLabels;
						}
					}

					if (!doBreak)
					{
						break;
					}
				}
			}

            StudyBrowserIncomingMediator.Instance.NotifyColleagues(StudyBrowserIncomingMessages.CustomHeadersForActiveFiltersUpdateRequest, new ActiveFiltersCustomHeadersMessage { CustomHeaders = activeCustomLabels }, true);
		}

		/// <summary>
		/// Turns a '|'-separated list of source names into DataSource objects; null input gives
		/// null, and any string containing CommonStrings.All gives every enabled source.
		/// </summary>
		public List<DataSource> GetSelectedDataSources(string dataSourceList)
		{
			if (dataSourceList == null)
			{
				return null;
			}

			// if all data sources are selected just return all enabled data sources
			if (dataSourceList.Contains(CommonStrings.All))
			{
				return App.Instance.DataSources.EnabledSources.ToList();
			}

			// Names are sorted, then each is matched against all configured sources, not only
			// enabled ones; unknown names are dropped and a name listed twice yields its source
			// twice. Example: "B|A" gives the source named A, then the one named B.
			var sourceList = from source in dataSourceList.Split('|').OrderBy(o=>o).ToList()
							 from dataSource in App.Instance.DataSources.Sources
							 where dataSource.SourceName == source
							 select dataSource;

			return sourceList.ToList();
		}

		private List<string> RetrieveCustomLabelsForDataSource(DataSource dataSource)
		{
			List<string> label = new List<string> { "", "", "" };

			//testing only
			if (_demoOrTest)
			{
				if (0 == _demoCount || 4 == _demoCount)
				{
					label[0] = "Patient Location";
					label[1] = "";
					label[2] = "Patient Type";
				}

				if (1 == _demoCount || 2 == _demoCount)
				{
					label[0] = "Billing Entity";
					label[1] = "Origin";
					label[2] = "CPT";
				}

				if (3 == _demoCount)
				{
					label[0] = "Tech Name";
					label[1] = "Resident Name";
					label[2] = "";
				}
			 
				_demoCount++;
				return label;
			}

			// Positions 1 to 3 map to label slots 0 to 2; other positions are ignored, and a later
			// element with the same position overwrites an earlier one.
			var extraElementList = dataSource.GetMeltavexServiceInterface<ISiteData>().ReadExtraElements();

			foreach (var info in extraElementList)
			{
				switch (info.Position)
				{
					case 1:
						label[0] = info.Name;
						break;
					case 2:
						label[1] = info.Name;
						break;
					case 3:
						label[2] = info.Name;
						break;
				}
			}

			return label;
		}
	}
}
