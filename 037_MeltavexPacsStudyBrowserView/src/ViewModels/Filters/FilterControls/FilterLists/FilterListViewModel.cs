/*
 * Holds the filter controls for one study-browser filter tab and keeps them in step with a
 * FilterData dictionary keyed by StudyFilterType. UpdateFiltersFromDictionary pushes a stored
 * dictionary into the controls, while UpdateDictionaryFromFilters reads every control back into
 * the dictionary and returns a clone. Edits, resets, visibility toggles and width changes update
 * the dictionary and are broadcast on the study-browser and filter mediators. Option lists, custom
 * headers and saved filters arrive as mediator messages. Static fields (the first instance, the
 * current tab type and a shown flag) are shared by every instance. FilterValues must be assigned
 * before any method that indexes it without a null check runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.AnatomicLocation;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomFilterData;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes.Filters.CustomHeaders;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Models.Filters;
using Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands;
using Meltavex.Pacs.StudyBrowserView.Models.Filters.FilterElements;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterSubElements;
using Meltavex.Pacs.StudyBrowserView.Messages.MessageDataTypes;
using Meltavex.Pacs.StudyBrowserView.Resources;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterTabs;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Filters.FilterControls.FilterLists;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists
{
	/// <summary>
	/// Base view model for a filter tab's control list. Subclasses supply the tab-specific defaults
	/// and visibility, and each instance subscribes to the mediators from its constructor.
	/// </summary>
	public abstract class FilterListViewModel : NotifyPropertyObject
	{
		#region Public methods
		public abstract void ResetVisibility();
		/// <summary>
		/// Invoked by OnResetFilters after ResetControls has cleared the controls, so tab-specific
		/// defaults are applied on top of the cleared state before the dictionary is captured.
		/// </summary>
		public abstract void ResetDefaultValues();

		/// <summary>
		/// Returns a new FilterData holding a clone of each current entry, so callers can change
		/// the result without touching this list's state. A null or empty FilterValues yields an
		/// empty FilterData rather than null.
		/// </summary>
		public FilterData GetFilterValues()
		{
			FilterData returnValue = new FilterData();

			if (FilterValues != null && FilterValues.Count > 0)
			{
				foreach (KeyValuePair<StudyFilterType, FilterInfo> pair in FilterValues)
				{
					returnValue[pair.Key] = pair.Value.Clone();
				}
			}

			return returnValue;
		}

		/// <summary>
		/// The SavedFilters entry is excluded from custom data. For any other type, the result is
		/// null unless FilterValues exists and contains the key.
		/// </summary>
		public ICustomFilterData GetCustomData(StudyFilterType filterType)
		{
			ICustomFilterData returnValue = null;

			if (filterType == StudyFilterType.SavedFilters)
				return null;

			if (FilterValues != null && FilterValues.ContainsKey(filterType))
			{
				returnValue = FilterValues[filterType].GetCustomFilterData();
			}

			return returnValue;
		}

		/// <summary>
		/// Mirrors GetCustomData. SavedFilters is ignored, and a type missing from FilterValues
		/// leaves everything unchanged instead of adding an entry.
		/// </summary>
		public void SetCustomData(StudyFilterType filterType, ICustomFilterData customData)
		{
			if (filterType == StudyFilterType.SavedFilters)
				return;

			if (FilterValues != null && FilterValues.ContainsKey(filterType))
			{
				FilterValues[filterType].SetCustomFilterData(customData);
			}
		}
		#endregion

		#region Properties

		#region Filter controls

		/// <summary>
		/// SavedFilters, TimeFrames, BirthDate and AssignedTo are plain auto-properties and raise
		/// no change notification. They are assigned once in InitalizeStringLists.
		/// </summary>
		public FilterStringListViewModel SavedFilters { get; set; }
		public FilterStringListViewModel TimeFrames { get; set; }

		private FilterGroupMultiSelectViewModel _dataSources;
		/// <summary>
		/// Every control property below follows the same pattern. The setter raises PropertyChanged
		/// only when a different instance (by reference) is assigned, so reassigning the same
		/// control is silent.
		/// </summary>
		public FilterGroupMultiSelectViewModel DataSources
		{
			get { return _dataSources; }
			set
			{
				if (!ReferenceEquals(_dataSources, value))
				{
					_dataSources = value;
					RaisePropertyChanged(() => DataSources);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _modalities;
		public FilterGroupMultiSelectViewModel Modalities
		{
			get { return _modalities; }
			set
			{
				if (!ReferenceEquals(_modalities, value))
				{
					_modalities = value;
					RaisePropertyChanged(() => Modalities);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _patientGroup;
		public FilterGroupMultiSelectViewModel PatientGroup
		{
			get { return _patientGroup; }
			set
			{
				if (!ReferenceEquals(_patientGroup, value))
				{
					_patientGroup = value;
					RaisePropertyChanged(() => PatientGroup);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _statuses;
		public FilterGroupMultiSelectViewModel Statuses
		{
			get { return _statuses; }
			set
			{
				if (!ReferenceEquals(_statuses, value))
				{
					_statuses = value;
					RaisePropertyChanged(() => Statuses);
				}
			}
		}

		/// <summary>
		/// BirthDate is a string-list filter like TimeFrames, assigned in InitalizeStringLists
		/// rather than through a notifying setter.
		/// </summary>
		public FilterStringListViewModel BirthDate { get; set; }

		private FilterGroupMultiSelectViewModel _hasKeyImages;
		public FilterGroupMultiSelectViewModel HasKeyImages
		{
			get { return _hasKeyImages; }
			set
			{
				if (!ReferenceEquals(_hasKeyImages, value))
				{
					_hasKeyImages = value;
					RaisePropertyChanged(() => HasKeyImages);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _isTeachingFile;
		public FilterGroupMultiSelectViewModel IsTeachingFile
		{
			get { return _isTeachingFile; }
			set
			{
				if (!ReferenceEquals(_isTeachingFile, value))
				{
					_isTeachingFile = value;
					RaisePropertyChanged(() => IsTeachingFile);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _isStudyOfInterest;
		public FilterGroupMultiSelectViewModel IsStudyOfInterest
		{
			get { return _isStudyOfInterest; }
			set
			{
				if (!ReferenceEquals(_isStudyOfInterest, value))
				{
					_isStudyOfInterest = value;
					RaisePropertyChanged(() => IsStudyOfInterest);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _hasReport;
		public FilterGroupMultiSelectViewModel HasReport
		{
			get { return _hasReport; }
			set
			{
				if (!ReferenceEquals(_hasReport, value))
				{
					_hasReport = value;
					RaisePropertyChanged(() => HasReport);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _hasNotes;
		public FilterGroupMultiSelectViewModel HasNotes
		{
			get { return _hasNotes; }
			set
			{
				if (!ReferenceEquals(_hasNotes, value))
				{
					_hasNotes = value;
					RaisePropertyChanged(() => HasNotes);
				}
			}
		}


		private FilterGroupMultiSelectViewModel _priority;
		public FilterGroupMultiSelectViewModel Priority
		{
			get { return _priority; }
			set
			{
				if (!ReferenceEquals(_priority, value))
				{
					_priority = value;
					RaisePropertyChanged(() => Priority);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _procedureStatus;
		public FilterGroupMultiSelectViewModel ProcedureStatus
		{
			get { return _procedureStatus; }
			set
			{
				if (!ReferenceEquals(_procedureStatus, value))
				{
					_procedureStatus = value;
					RaisePropertyChanged(() => ProcedureStatus);
				}
			}
		}

		/// <summary>
		/// The backing field spelling differs from the property name. Only the property name
		/// appears in the change notification.
		/// </summary>
		private FilterGroupMultiSelectViewModel _prelimaryReadResult;
		public FilterGroupMultiSelectViewModel PreliminaryReadResult
		{
			get { return _prelimaryReadResult; }
			set
			{
				if (!ReferenceEquals(_prelimaryReadResult, value))
				{
					_prelimaryReadResult = value;
					RaisePropertyChanged(() => PreliminaryReadResult);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _facilities;
		public FilterGroupMultiSelectViewModel Facilities
		{
			get { return _facilities; }
			set
			{
				if (!ReferenceEquals(_facilities, value))
				{
					_facilities = value;
					RaisePropertyChanged(() => Facilities);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _physician;
		public FilterGroupMultiSelectViewModel Physician
		{
			get { return _physician; }
			set
			{
				if (!ReferenceEquals(_physician, value))
				{
					_physician = value;
					RaisePropertyChanged(() => Physician);
				}
			}
		}


		private FilterGroupMultiSelectViewModel _organSystem;
		public FilterGroupMultiSelectViewModel OrganSystem
		{
			get { return _organSystem; }
			set
			{
				if (!ReferenceEquals(_organSystem, value))
				{
					_organSystem = value;
					RaisePropertyChanged(() => OrganSystem);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _anatomicLocation;
		public FilterGroupMultiSelectViewModel AnatomicLocation
		{
			get { return _anatomicLocation; }
			set
			{
				if (!ReferenceEquals(_anatomicLocation, value))
				{
					_anatomicLocation = value;
					RaisePropertyChanged(() => AnatomicLocation);
				}
			}
		}


		private FilterGroupMultiSelectViewModel _pathologicCategory;
		public FilterGroupMultiSelectViewModel PathologicCategory
		{
			get { return _pathologicCategory; }
			set
			{
				if (!ReferenceEquals(_pathologicCategory, value))
				{
					_pathologicCategory = value;
					RaisePropertyChanged(() => PathologicCategory);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _difficulty;
		public FilterGroupMultiSelectViewModel Difficulty
		{
			get { return _difficulty; }
			set
			{
				if (!ReferenceEquals(_difficulty, value))
				{
					_difficulty = value;
					RaisePropertyChanged(() => Difficulty);
				}
			}
		}

		private FilterGroupMultiSelectViewModel _quality;
		public FilterGroupMultiSelectViewModel Quality
		{
			get { return _quality; }
			set
			{
				if (!ReferenceEquals(_quality, value))
				{
					_quality = value;
					RaisePropertyChanged(() => Quality);
				}
			}
		}

		/// <summary>
		/// The text filters below (patient id through current user) are created directly into their
		/// backing fields by InitializeTextLists, which bypasses these setters and raises no
		/// notification at construction.
		/// </summary>
		FilterTextViewModel _patientId;
		public FilterTextViewModel PatientId
		{
			get { return _patientId; }
			set
			{
				if (!ReferenceEquals(_patientId, value))
				{
					_patientId = value;
					RaisePropertyChanged(() => PatientId);
				}
			}
		}

		FilterTextViewModel _institution;
		public FilterTextViewModel Institution
		{
			get { return _institution; }
			set
			{
				if (!ReferenceEquals(_institution, value))
				{
					_institution = value;
					RaisePropertyChanged(() => Institution);
				}
			}
		}

		FilterTextViewModel _firstName;
		public FilterTextViewModel FirstName
		{
			get { return _firstName; }
			set
			{
				if (!ReferenceEquals(_firstName, value))
				{
					_firstName = value;
					RaisePropertyChanged(() => FirstName);
				}
			}
		}

		FilterTextViewModel _lastName;
		public FilterTextViewModel LastName
		{
			get { return _lastName; }
			set
			{
				if (!ReferenceEquals(_lastName, value))
				{
					_lastName = value;
					RaisePropertyChanged(() => LastName);
				}
			}
		}

		FilterTextViewModel _studyID;
		public FilterTextViewModel StudyID
		{
			get { return _studyID; }
			set
			{
				if (!ReferenceEquals(_studyID, value))
				{
					_studyID = value;
					RaisePropertyChanged(() => StudyID);
				}
			}
		}

		FilterTextViewModel _accessionNumber;
		public FilterTextViewModel AccessionNumber
		{
			get { return _accessionNumber; }
			set
			{
				if (!ReferenceEquals(_accessionNumber, value))
				{
					_accessionNumber = value;
					RaisePropertyChanged(() => AccessionNumber);
				}
			}
		}

		FilterTextViewModel _radiologist;
		public FilterTextViewModel Radiologist
		{
			get { return _radiologist; }
			set
			{
				if (!ReferenceEquals(_radiologist, value))
				{
					_radiologist = value;
					RaisePropertyChanged(() => Radiologist);
				}
			}
		}

		FilterTextViewModel _referringPhysician;
		public FilterTextViewModel ReferringPhysician
		{
			get { return _referringPhysician; }
			set
			{
				if (!ReferenceEquals(_referringPhysician, value))
				{
					_referringPhysician = value;
					RaisePropertyChanged(() => ReferringPhysician);
				}
			}
		}

		/// <summary>
		/// Custom1 to Custom3 take their display names from _customHeaders, which
		/// OnUpdateCustomHeaders can replace at runtime.
		/// </summary>
		FilterTextViewModel _custom1;
		public FilterTextViewModel Custom1
		{
			get { return _custom1; }
			set
			{
				if (!ReferenceEquals(_custom1, value))
				{
					_custom1 = value;
					RaisePropertyChanged(() => Custom1);
				}
			}
		}

		FilterTextViewModel _custom2;
		public FilterTextViewModel Custom2
		{
			get { return _custom2; }
			set
			{
				if (!ReferenceEquals(_custom2, value))
				{
					_custom2 = value;
					RaisePropertyChanged(() => Custom2);
				}
			}
		}

		FilterTextViewModel _custom3;
		public FilterTextViewModel Custom3
		{
			get { return _custom3; }
			set
			{
				if (!ReferenceEquals(_custom3, value))
				{
					_custom3 = value;
					RaisePropertyChanged(() => Custom3);
				}
			}
		}

		FilterTextViewModel _pathologicEntity;
		public FilterTextViewModel PathologicEntity
		{
			get { return _pathologicEntity; }
			set
			{
				if (!ReferenceEquals(_pathologicEntity, value))
				{
					_pathologicEntity = value;
					RaisePropertyChanged(() => PathologicEntity);
				}
			}
		}

		FilterTextViewModel _anatomicalArea;
		public FilterTextViewModel AnatomicalArea
		{
			get { return _anatomicalArea; }
			set
			{
				if (!ReferenceEquals(_anatomicalArea, value))
				{
					_anatomicalArea = value;
					RaisePropertyChanged(() => AnatomicalArea);
				}
			}
		}

		FilterTextViewModel _currentUser;
		public FilterTextViewModel CurrentUser
		{
			get { return _currentUser; }
			set
			{
				if (!ReferenceEquals(_currentUser, value))
				{
					_currentUser = value;
					RaisePropertyChanged(() => CurrentUser);
				}
			}
		}

		/// <summary>
		/// AssignedTo is reset to Strings.AssignedToMe for AssignedWorklistFilterViewModel
		/// instances in ResetStringLists.
		/// </summary>
		public FilterStringListViewModel AssignedTo { get; set; }

		string _customHeader1;
		/// <summary>
		/// Header text bound for the custom columns. Unlike the control properties, these compare
		/// by string value, so assigning an equal string raises nothing.
		/// </summary>
		public string CustomHeader1
		{
			get { return _customHeader1; }
			set
			{
				if (_customHeader1 != value)
				{
					_customHeader1 = value;
					RaisePropertyChanged(() => CustomHeader1);
				}
			}
		}

		string _customHeader2;
		public string CustomHeader2
		{
			get { return _customHeader2; }
			set
			{
				if (_customHeader2 != value)
				{
					_customHeader2 = value;
					RaisePropertyChanged(() => CustomHeader2);
				}
			}
		}

		string _customHeader3;
		public string CustomHeader3
		{
			get { return _customHeader3; }
			set
			{
				if (_customHeader3 != value)
				{
					_customHeader3 = value;
					RaisePropertyChanged(() => CustomHeader3);
				}
			}
		}
		#endregion

		#region Commands
		/// <summary>
		/// Created and wired to this instance in InitializeCommands, which the constructor runs
		/// before any control exists.
		/// </summary>
		public FilterVisibilityChangeCommand FilterVisibilityChangeCommand { get; set; }
		#endregion

		#region Other
		/// <summary>
		/// Dictionary mirror of the controls, keyed by filter type. Many methods index it directly,
		/// so it has to be assigned (normally through UpdateFiltersFromDictionary) before they run.
		/// </summary>
		protected FilterData FilterValues;
		/// <summary>
		/// Saved filter name to filter snapshot. It holds the same dictionary reference passed to
		/// LoadSavedFilters, so additions and removals here also change the caller's dictionary.
		/// </summary>
		private Dictionary<string, FilterData> _savedFilters;
		/// <summary>
		/// The tab this list belongs to. It tags outgoing messages and is compared with
		/// CurrentTabType to decide whether this instance reacts to a reset.
		/// </summary>
		protected FilterTabType TabType;


		public FilterTabType ListTabType
		{
			get { return TabType; }
		}

		/// <summary>
		/// Static, so every filter list sees the same value. It is updated by whichever instance
		/// handles the SelectedTabChanging message.
		/// </summary>
		private static FilterTabType _currentTabType;
		public static FilterTabType CurrentTabType
		{
			get { return _currentTabType; }
		}

		/// <summary>
		/// Not read by the code shown here. It is exposed for callers to record initialisation
		/// state.
		/// </summary>
		public bool FilterDataInitialized { get; set; }
		#endregion

		#endregion
		/// <summary>
		/// Three header names for the custom filters, indexed 0 to 2 to match Custom1 to Custom3.
		/// Filled with defaults before the text filters read them.
		/// </summary>
		readonly string[] _customHeaders = new string[3];
		/// <summary>
		/// Static reference to the first instance constructed. Later instances copy some option
		/// lists from it in InitalizeStringLists and InitializeMultiSelectLists.
		/// </summary>
		private static FilterListViewModel _firstFilterListViewModel;
		/// <summary>
		/// Lookup from group type to the multi-select control. Incoming option lists are routed
		/// through it, and controls not registered here cannot receive options by message.
		/// </summary>
		readonly Dictionary<FilterGroupMultiSelectViewModel.FilterGroupTypes, FilterGroupMultiSelectViewModel> _checkboxFilters = new Dictionary<FilterGroupMultiSelectViewModel.FilterGroupTypes, FilterGroupMultiSelectViewModel>();
		/// <summary>
		/// Static flag set once StudyBrowserShown arrives. Until then, value changes never clear
		/// the saved filter selection.
		/// </summary>
		private static bool _studyBrowserShown = false;
		/// <summary>
		/// Last size index seen by OnSizeChanged. The -1 sentinel marks that no size has been
		/// recorded yet, so the first notification adjusts nothing.
		/// </summary>
		private int _size = -1;
		private List<AnatomicLocationInfo> _anatomicLocationData;
		/// <summary>
		/// True only while SwitchSavedFilter is loading a saved filter, so the resulting control
		/// changes do not blank the saved filter selection.
		/// </summary>
		private bool _switchingSavedFilter;

		public FilterListViewModel()
		{
			// The order of these calls matters. The header array must exist before
			// InitializeTextLists reads it, and InitializeFirstViewModel runs last, so the very
			// first instance finds _firstFilterListViewModel still null while building its lists.
			CurrentSizes = new CurrentSizes();
			InitCustomHeaderArray();
			InitializeCommands();
			InitalizeStringLists();
			InitializeMultiSelectLists();
			InitializeTextLists();
			RegisterForMessages();
			InitializeFirstViewModel();
		}

		private void InitCustomHeaderArray()
		{
			_customHeaders[0] = Strings.Custom1;
			_customHeaders[1] = Strings.Custom2;
			_customHeaders[2] = Strings.Custom3;
			CustomHeader1 = Strings.Custom1;
			CustomHeader2 = Strings.Custom2;
			CustomHeader3 = Strings.Custom3;
		}

		/// <summary>
		/// Only the first constructed instance is stored. Later instances leave the static field
		/// unchanged.
		/// </summary>
		void InitializeFirstViewModel()
		{
			if (_firstFilterListViewModel == null)
			{
				_firstFilterListViewModel = this;
			}
		}

		/// <summary>
		/// Subscribes to the filter mediator, the study-browser and file-explorer incoming
		/// mediators, and the themes mediator. The handlers are instance methods, so each instance
		/// receives every broadcast and filters by tab or reference itself.
		/// </summary>
		void RegisterForMessages()
		{
			RegisterForInternalMessages();
			RegisterForIncomingMessages();
			ThemesMediator.Instance.Register(ThemesMediatorMessages.SizeChanged, OnSizeChanged);
		}

		public CurrentSizes CurrentSizes { get; set; }

		/// <summary>
		/// Each size step changes every control width by 31 units. For example, a change from size
		/// 2 to 4 gives (4 - 2) * 31 = 62, and a change from 3 to 1 gives (3 - 1) * -31 = -62. The
		/// first call only records the size, because _size is still -1.
		/// </summary>
		void OnSizeChanged(object obj)
		{
			// The message payload is cast directly to int, so the SizeChanged message must carry a
			// boxed int.
			int newSize = (int)obj;

			if (_size != -1)
			{
				int sizeDifference = 0;

				// When the size is unchanged, neither branch runs and sizeDifference stays 0.
				// Widths keep their values, but the dictionary is still refreshed and broadcast.
				if (newSize > _size)
				{
					sizeDifference = (newSize - _size) * 31;
				}

				if (newSize < _size)
				{
					sizeDifference = (_size - newSize) * -31;
				}

				DataSources.Width += sizeDifference;
				TimeFrames.Width += sizeDifference;
				Modalities.Width += sizeDifference;
				Radiologist.Width += sizeDifference;
				ReferringPhysician.Width += sizeDifference;
				Statuses.Width += sizeDifference;
				CurrentUser.Width += sizeDifference;
				PatientGroup.Width += sizeDifference;
				Institution.Width += sizeDifference;
				StudyID.Width += sizeDifference;
				PatientId.Width += sizeDifference;
				LastName.Width += sizeDifference;
				FirstName.Width += sizeDifference;
				AnatomicalArea.Width += sizeDifference;
				AccessionNumber.Width += sizeDifference;
				HasKeyImages.Width += sizeDifference;
				IsTeachingFile.Width += sizeDifference;
				Custom1.Width += sizeDifference;
				Custom2.Width += sizeDifference;
				Custom3.Width += sizeDifference;
				HasReport.Width += sizeDifference;
				HasNotes.Width += sizeDifference;
				ProcedureStatus.Width += sizeDifference;
				PreliminaryReadResult.Width += sizeDifference;
				Priority.Width += sizeDifference;
				Facilities.Width += sizeDifference;
				BirthDate.Width += sizeDifference;
				CurrentUser.Width += sizeDifference;
				AssignedTo.Width += sizeDifference;
				Physician.Width += sizeDifference;
				PathologicEntity.Width += sizeDifference;
				OrganSystem.Width += sizeDifference;
				AnatomicLocation.Width += sizeDifference;
				PathologicCategory.Width += sizeDifference;
				Difficulty.Width += sizeDifference;
				Quality.Width += sizeDifference;
				IsStudyOfInterest.Width += sizeDifference;
				SavedFilters.Width += sizeDifference;

				// Syncronize changes
				UpdateDictionaryFromFilters();
				StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilterValuesUpdated, new FilterResetMessage() { Dictionary = FilterValues, TabType = TabType });
			}

			// The size is recorded after any adjustment, so the next difference is measured from
			// this value.
			_size = newSize;
		}

		/// <summary>
		/// These handlers react to tab switches, resets and saved-filter edits raised inside the
		/// filter UI.
		/// </summary>
		void RegisterForInternalMessages()
		{
			FilterMediator.Instance.Register(FilterMessages.SelectedTabChanging, OnSelectedTabChanged);
			FilterMediator.Instance.Register(FilterMessages.ResetFilters, OnResetFilters);
			FilterMediator.Instance.Register(FilterMessages.SavedFilterAdded, OnSavedFilterAdded);
			FilterMediator.Instance.Register(FilterMessages.SavedFiltersRemoved, OnSavedFiltersRemoved);
		}

		/// <summary>
		/// String lists and checked-option lists are accepted from both the study-browser and the
		/// file-explorer mediators through the same handlers. Only custom headers and the shown
		/// signal come from the study browser alone.
		/// </summary>
		void RegisterForIncomingMessages()
		{
			StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ReceivedStringFilterList, ReceiveFilterList);
			StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.ReceivedCheckedOptionFilters, ReceiveGroupOptionFilterList);
			StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.CustomHeadersForSingleFilterUpdated, OnUpdateCustomHeaders);
			StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserShown, OnStudyBrowserShown);

			FileExplorerIncomingMediator.Instance.Register(FileExplorerIncomingMessages.ReceivedStringFilterList, ReceiveFilterList);
			FileExplorerIncomingMediator.Instance.Register(FileExplorerIncomingMessages.ReceivedCheckedOptionFilters, ReceiveGroupOptionFilterList);
		}

		/// <summary>
		/// Static handler that flips the shared shown flag. It is never reset in this code.
		/// </summary>
		static void OnStudyBrowserShown(object obj)
		{
			_studyBrowserShown = true;
		}

		/// <summary>
		/// Only search-tab lists handle this message, and the payload must be a string. A name
		/// already present is ignored, so a duplicate never overwrites an existing snapshot.
		/// _savedFilters must have been set through LoadSavedFilters first.
		/// </summary>
		void OnSavedFilterAdded(object obj)
		{
			if ((TabType == FilterTabType.SearchTab) && (obj is string))
			{
				string filterName = obj as string;

				if (!_savedFilters.ContainsKey(filterName))
				{
					// The snapshot is the clone returned after all controls are read. It is
					// rebuilt into the option list and then selected.
					FilterData tempValues = UpdateDictionaryFromFilters();
					_savedFilters.Add(filterName, tempValues);
					UpdateSavedFiltersControl(null);
					SavedFilters.SelectedItem = filterName;
				}
			}
		}

		/// <summary>
		/// Applies to the search tab only and expects a string array. Names not present are
		/// skipped, and the option list is rebuilt once after all removals.
		/// </summary>
		void OnSavedFiltersRemoved(object obj)
		{
			if ((TabType == FilterTabType.SearchTab) && (obj is string[]))
			{
				foreach (string filterName in obj as string[])
				{
					if (_savedFilters.ContainsKey(filterName))
					{
						_savedFilters.Remove(filterName);
					}
				}

				UpdateSavedFiltersControl(null);
			}
		}

		/// <summary>
		/// A payload that is not a FilterTabBase is ignored. Otherwise the shared current tab type
		/// is updated.
		/// </summary>
		protected void OnSelectedTabChanged(object obj)
		{
			FilterTabBase selectedTab = obj as FilterTabBase;

			if (selectedTab != null)
			{
				SetCurrentTabType(selectedTab);
			}
		}

		/// <summary>
		/// Maps the tab view model type to its FilterTabType. A tab of any other type leaves
		/// _currentTabType unchanged.
		/// </summary>
		static void SetCurrentTabType(FilterTabBase currentTab)
		{
			if (currentTab is SearchTabViewModel)
			{
				_currentTabType = FilterTabType.SearchTab;
			}
			else if (currentTab is AssignedWorklistTabViewModel)
			{
				_currentTabType = FilterTabType.AssignedWorklistTab;
			}
			else if (currentTab is TeachingFilesTabViewModel)
			{
				_currentTabType = FilterTabType.TeachingFilesTab;
			}
			else if (currentTab is PreliminaryReportsTabViewModel)
			{
				_currentTabType = FilterTabType.PreliminaryResultsTab;
			}
			else if (currentTab is CustomQueryTabViewModel)
			{
				_currentTabType = FilterTabType.CustomTab;
			}
		}

		void InitializeCommands()
		{
			FilterVisibilityChangeCommand = new FilterVisibilityChangeCommand();
			FilterVisibilityChangeCommand.Wire(this);
		}

		/// <summary>
		/// Each text filter is tagged with its StudyFilterType and parent so it can report changes
		/// back to this list. The anatomical area filter is labelled with the study description
		/// string.
		/// </summary>
		void InitializeTextLists()
		{
			_patientId = new FilterTextViewModel() { FilterType = StudyFilterType.PatientId, FilterName = Strings.PatientId, ParentListView = this };
			_institution = new FilterTextViewModel() { FilterType = StudyFilterType.Institution, FilterName = Strings.Institution, ParentListView = this };
			_firstName = new FilterTextViewModel() { FilterType = StudyFilterType.FirstName, FilterName = Strings.FirstName, ParentListView = this };
			_lastName = new FilterTextViewModel() { FilterType = StudyFilterType.LastName, FilterName = Strings.LastName, ParentListView = this };
			_studyID = new FilterTextViewModel() { FilterType = StudyFilterType.StudyID, FilterName = Strings.StudyID, ParentListView = this };
			_accessionNumber = new FilterTextViewModel() { FilterType = StudyFilterType.AccessionNumber, FilterName = Strings.AccessionNumber, ParentListView = this };
			_radiologist = new FilterTextViewModel() { FilterType = StudyFilterType.Radiologist, FilterName = Strings.Radiologist, ParentListView = this };
			_referringPhysician = new FilterTextViewModel() { FilterType = StudyFilterType.ReferringPhysician, FilterName = Strings.ReferringPhysician, ParentListView = this };
			_custom1 = new FilterTextViewModel() { FilterType = StudyFilterType.Custom1, FilterName = _customHeaders[0], ParentListView = this };
			_custom2 = new FilterTextViewModel() { FilterType = StudyFilterType.Custom2, FilterName = _customHeaders[1], ParentListView = this };
			_custom3 = new FilterTextViewModel() { FilterType = StudyFilterType.Custom3, FilterName = _customHeaders[2], ParentListView = this };
			_pathologicEntity = new FilterTextViewModel() { FilterType = StudyFilterType.PathologicEntity, FilterName = Strings.PathologicEntity, ParentListView = this };
			_anatomicalArea = new FilterTextViewModel() { FilterType = StudyFilterType.AnatomicalArea, FilterName = Strings.StudyDescription, ParentListView = this };
			_currentUser = new FilterTextViewModel() { FilterType = StudyFilterType.CurrentUser, FilterName = Strings.CurrentUser, ParentListView = this };
		}

		/// <summary>
		/// Clears every text filter. The filter values are not pushed into FilterValues here; that
		/// happens in UpdateDictionaryFromFilters.
		/// </summary>
		void ResetTextLists()
		{
			_patientId.Reset();
			_institution.Reset();
			_firstName.Reset();
			_lastName.Reset();
			_studyID.Reset();
			_accessionNumber.Reset();
			_radiologist.Reset();
			_referringPhysician.Reset();
			_custom1.Reset();
			_custom2.Reset();
			_custom3.Reset();
			_pathologicEntity.Reset();
			_anatomicalArea.Reset();
			_currentUser.Reset();
		}

		/// <summary>
		/// Each list is passed the first instance's matching list, which is null for the first
		/// instance itself because it is registered only at the end of the constructor.
		/// </summary>
		void InitalizeStringLists()
		{
			SavedFilters = new FilterStringListViewModel(_firstFilterListViewModel?.SavedFilters) { FilterType = StudyFilterType.SavedFilters, FilterName = Strings.SavedFilters, ParentListView = this };
			TimeFrames = new FilterStringListViewModel(_firstFilterListViewModel?.TimeFrames) { FilterType = StudyFilterType.TimeFrames, FilterName = Strings.TimeFrames, ParentListView = this };
			BirthDate = new FilterStringListViewModel(_firstFilterListViewModel?.BirthDate) { FilterType = StudyFilterType.BirthDate, FilterName = Strings.BirthDate, ParentListView = this };
			AssignedTo = new FilterStringListViewModel(_firstFilterListViewModel?.AssignedTo) { FilterType = StudyFilterType.AssignedTo, FilterName = Strings.AssignedTo, ParentListView = this };
		}

		/// <summary>
		/// SavedFilters is deliberately left out, so resetting keeps the saved filter list. The
		/// assigned-worklist tab then selects the assigned-to-me entry instead of the reset
		/// default.
		/// </summary>
		void ResetStringLists()
		{
			TimeFrames.Reset();
			BirthDate.Reset();
			AssignedTo.Reset();

			if (this is AssignedWorklistFilterViewModel)
			{
				AssignedTo.SelectedItem = Strings.AssignedToMe;
			}
		}

		/// <summary>
		/// The yes/no lists are created first. Each multi-select is registered in _checkboxFilters
		/// under its group type. DataSources, Statuses, Priority, ProcedureStatus and
		/// PreliminaryReadResult copy values from the first instance, and the remaining groups
		/// start empty until options arrive by message.
		/// </summary>
		void InitializeMultiSelectLists()
		{
			InitializeYesNoLists();
			DataSources = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.DataSources, FilterName = Strings.DataSources, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.DataSources, AddClearChecked = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.DataSources] = DataSources;
			DataSources.CopyValues(_firstFilterListViewModel?.DataSources);
			Modalities = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Modalities, FilterName = Strings.Modality, ParentListView = this, FilterGroupType =FilterGroupMultiSelectViewModel.FilterGroupTypes.Modalities, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Modalities] = Modalities;
			PatientGroup = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.PatientGroup, FilterName = Strings.PatientGroup, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.PatientGroup, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.PatientGroup] = PatientGroup;
			Statuses = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Statuses, FilterName = Strings.Status, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Statuses };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Statuses] = Statuses;
			Statuses.CopyValues(_firstFilterListViewModel?.Statuses);
			Priority = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Priority, FilterName = Strings.Priority, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Priority, SortContents = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Priority] = Priority;
			Priority.CopyValues(_firstFilterListViewModel?.Priority);
			ProcedureStatus = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.ProcedureStatus, FilterName = Strings.ProcedureStatus, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.ProcedureStatus, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.ProcedureStatus] = ProcedureStatus;
			ProcedureStatus.CopyValues(_firstFilterListViewModel?.ProcedureStatus);
			PreliminaryReadResult = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.PreliminaryReadResult, FilterName = Strings.PreliminaryImpressionResult, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.PreliminaryReadResult, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.PreliminaryReadResult] = PreliminaryReadResult;
			PreliminaryReadResult.CopyValues(_firstFilterListViewModel?.PreliminaryReadResult);
			// Set after CopyValues, so the All option is present whenever this list is rebuilt
			// from incoming options.
			PreliminaryReadResult.AddDefaultSelectAllOption = true;

			// When preliminary reports are unsupported, this control starts hidden, and the reset
			// and dictionary methods skip it.
			if(!StudyBrowserViewWindow.SupportsPreliminaryReports)
			{
				PreliminaryReadResult.Visibility = Visibility.Collapsed;
			}

			Facilities = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Facilities, FilterName = Strings.Facility, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Facilities, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Facilities] = Facilities;
			Physician = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Physician, FilterName = Strings.Physician, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Physician, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Physician] = Physician;
			OrganSystem = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.OrganSystem, FilterName = Strings.OrganSystem, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.OrganSystem, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.OrganSystem] = OrganSystem;
			AnatomicLocation = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.AnatomicLocation, FilterName = Strings.AnatomicLocation, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.AnatomicLocation, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.AnatomicLocation] = AnatomicLocation;
			PathologicCategory = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.PathologicCategory, FilterName = Strings.PathologicCategory, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.PathologicCategory, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.PathologicCategory] = PathologicCategory;
			Difficulty = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Difficulty, FilterName = Strings.Difficulty, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Difficulty, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Difficulty] = Difficulty;
			Quality = new FilterGroupMultiSelectViewModel() { FilterType = StudyFilterType.Quality, FilterName = Strings.Quality, ParentListView = this, FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.Quality, SupportsDICOM = false };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.Quality] = Quality;
		}

		/// <summary>
		/// The preliminary read result list is reset only when the feature is supported, matching
		/// how it is skipped elsewhere.
		/// </summary>
		void ResetMultiSelectLists()
		{
			ResetYesNoLists();
			DataSources.Reset();
			Modalities.Reset();
			PatientGroup.Reset();
			Statuses.Reset();
			Priority.Reset();
			ProcedureStatus.Reset();

			if (StudyBrowserViewWindow.SupportsPreliminaryReports)
			{
				PreliminaryReadResult.Reset();
			}

			Facilities.Reset();
			Physician.Reset();
			OrganSystem.Reset();
			AnatomicLocation.Reset();
			PathologicCategory.Reset();
			Difficulty.Reset();
			Quality.Reset();
		}

		/// <summary>
		/// The yes/no groups are built with their label passed to the constructor and are
		/// registered in _checkboxFilters like the other multi-selects.
		/// </summary>
		void InitializeYesNoLists()
		{
			HasKeyImages = new FilterYesNoGroupMultiSelect(Strings.KeyImages) { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.HasKeyImages, FilterType = StudyFilterType.HasKeyImages, ParentListView = this };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.HasKeyImages] = HasKeyImages;
			IsTeachingFile = new FilterYesNoGroupMultiSelect(Strings.TeachingFile) { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.IsTeachingFile, FilterType = StudyFilterType.IsTeachingFile, ParentListView = this };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.IsTeachingFile] = IsTeachingFile;
			HasReport = new FilterYesNoGroupMultiSelect(Strings.Report) { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.HasReport, FilterType = StudyFilterType.HasReport, ParentListView = this };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.HasReport] = HasReport;
			HasNotes = new FilterYesNoGroupMultiSelect(Strings.Notes) { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.HasNotes, FilterType = StudyFilterType.HasNotes, ParentListView = this };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.HasNotes] = HasNotes;
			IsStudyOfInterest = new FilterYesNoGroupMultiSelect(Strings.StudyOfInterest) { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.IsStudyOfInterest, FilterType = StudyFilterType.IsStudyOfInterest, ParentListView = this };
			_checkboxFilters[FilterGroupMultiSelectViewModel.FilterGroupTypes.IsStudyOfInterest] = IsStudyOfInterest;
		}

		void ResetYesNoLists()
		{
			HasKeyImages.Reset();
			IsTeachingFile.Reset();
			HasReport.Reset();
			HasNotes.Reset();
			IsStudyOfInterest.Reset();
		}

		/// <summary>
		/// Stamps the change with this list's tab before the shared change handling runs, so
		/// listeners know which tab produced it.
		/// </summary>
		public void OnMultiSelectComboValueChanged(FilterChangedData changeData)
		{
			changeData.TabType = TabType;
			OnFilterValueChanged(changeData);
		}

		/// <summary>
		/// Any number of lists may receive this message. Only the list referenced in the payload
		/// stores the anatomic data and rebuilds its anatomic location options from the current
		/// organ system selection.
		/// </summary>
		public void OnAnatomicLocationDataLoaded(object obj)
		{
			if (obj is AnatomicLocationListData)
			{
				AnatomicLocationListData anatomicLocationData = obj as AnatomicLocationListData;

				if (ReferenceEquals(anatomicLocationData.FilterList, this))
				{
					_anatomicLocationData = anatomicLocationData.AnatomicLocationList;
					HandleOrganSystemChange();
				}
			}
		}

		/// <summary>
		/// The custom query tab ignores resets, and so does any list whose tab is not the current
		/// one. The reset runs in order: clear controls, apply subclass defaults, read the controls
		/// back into FilterValues, blank the saved filter selection, then broadcast the whole
		/// dictionary.
		/// </summary>
		void OnResetFilters(object obj)
		{
			if (this is CustomQueryFilterViewModel)
			{
				return;
			}

			if (TabType != CurrentTabType)
			{
				return;
			}

			ResetControls();
			ResetDefaultValues();
			UpdateDictionaryFromFilters();

			SetSavedFilterToEmptyString();
			StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilterValuesUpdated, new FilterResetMessage() { Dictionary = FilterValues, TabType = TabType });
		}

		/// <summary>
		/// Skipped while a saved filter is being loaded, so loading a saved filter does not blank
		/// its own selection.
		/// </summary>
		private void SetSavedFilterToEmptyString()
		{
			if (_switchingSavedFilter == false)
			{
				SavedFilters.SetToEmptyString();
			}
		}

		/// <summary>
		/// Resets string lists, multi-selects and text filters in that order. FilterValues is left
		/// untouched until UpdateDictionaryFromFilters runs.
		/// </summary>
		public void ResetControls()
		{
			ResetStringLists();
			ResetMultiSelectLists();
			ResetTextLists();
		}

		/// <summary>
		/// Toggles the control for the given type between Visible and Collapsed and uses the new
		/// state as the result. For a type not listed in the switch, such as DataSources or
		/// SavedFilters, nothing toggles and the result stays Visible.
		/// </summary>
		public void OnFilterVisibiltyChanged(StudyFilterType filterType)
		{
			Visibility visibility = Visibility.Visible;

			switch (filterType)
			{
				case StudyFilterType.TimeFrames:
					visibility = TimeFrames.Visibility = TimeFrames.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Modalities:
					visibility = Modalities.Visibility = Modalities.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Radiologist:
					visibility = Radiologist.Visibility = Radiologist.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Statuses:
					visibility = Statuses.Visibility = Statuses.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.CurrentUser:
					visibility = CurrentUser.Visibility = CurrentUser.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.PatientGroup:
					visibility = PatientGroup.Visibility = PatientGroup.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Institution:
					visibility = Institution.Visibility = Institution.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.StudyID:
					visibility = StudyID.Visibility = StudyID.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.PatientId:
					visibility = PatientId.Visibility = PatientId.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.LastName:
					visibility = LastName.Visibility = LastName.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.FirstName:
					visibility = FirstName.Visibility = FirstName.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.AnatomicalArea:
					visibility = AnatomicalArea.Visibility = AnatomicalArea.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.AccessionNumber:
					visibility = AccessionNumber.Visibility = AccessionNumber.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.HasKeyImages:
					visibility = HasKeyImages.Visibility = HasKeyImages.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.IsTeachingFile:
					visibility = IsTeachingFile.Visibility = IsTeachingFile.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Custom1:
					visibility = Custom1.Visibility = Custom1.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Custom2:
					visibility = Custom2.Visibility = Custom2.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Custom3:
					visibility = Custom3.Visibility = Custom3.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.HasReport:
					visibility = HasReport.Visibility = HasReport.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.HasNotes:
					visibility = HasNotes.Visibility = HasNotes.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.ProcedureStatus:
					visibility = ProcedureStatus.Visibility = ProcedureStatus.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.PreliminaryReadResult:
					// Without preliminary-report support, the control is forced to Collapsed
					// rather than toggled, and the local visibility value stays Visible.
					if(!StudyBrowserViewWindow.SupportsPreliminaryReports)
					{
						PreliminaryReadResult.Visibility = Visibility.Collapsed;
						break;
					}

					visibility = PreliminaryReadResult.Visibility = PreliminaryReadResult.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Priority:
					visibility = Priority.Visibility = Priority.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Facilities:
					visibility = Facilities.Visibility = Facilities.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.BirthDate:
					visibility = BirthDate.Visibility = BirthDate.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.AssignedTo:
					visibility = AssignedTo.Visibility = AssignedTo.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Physician:
					visibility = Physician.Visibility = Physician.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.ReferringPhysician:
					visibility = ReferringPhysician.Visibility = ReferringPhysician.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.PathologicEntity:
					visibility = PathologicEntity.Visibility = PathologicEntity.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.OrganSystem:
					visibility = OrganSystem.Visibility = OrganSystem.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.AnatomicLocation:
					visibility = AnatomicLocation.Visibility = AnatomicLocation.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.PathologicCategory:
					visibility = PathologicCategory.Visibility = PathologicCategory.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Difficulty:
					visibility = Difficulty.Visibility = Difficulty.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.Quality:
					visibility = Quality.Visibility = Quality.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
				case StudyFilterType.IsStudyOfInterest:
					visibility = IsStudyOfInterest.Visibility = IsStudyOfInterest.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
					break;
			}

			// The dictionary entry is updated only if present, but the visibility message is sent
			// for every call.
			if (FilterValues.ContainsKey(filterType))
			{
				FilterValues[filterType].Visible = visibility == Visibility.Visible;
			}

			StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.VisibleFiltersChanged, new FilterVisibilityData() { TabType = TabType, FilterType = filterType, Visible = visibility == Visibility.Visible });
		}

		/// <summary>
		/// Applies one control's change to the dictionary. Nothing happens when FilterValues is
		/// null or empty, when the type is absent, or when the value is unchanged, so a repeated
		/// value sends no messages.
		/// </summary>
		public void OnFilterValueChanged(FilterChangedData changeData)
		{
			if (FilterValues == null || FilterValues.Count == 0)
			{
				return;
			}

			if (FilterValues.ContainsKey(changeData.FilterData.Type) &&
				FilterValues[changeData.FilterData.Type].FilterValue != changeData.FilterData.FilterValue)
			{
				// Switching away from the Custom value discards any custom data attached to the
				// entry. A null first argument selects the SetCustomData overload that takes the
				// data first and the type second.
				if (changeData.FilterData.FilterValue != Strings.Custom && FilterValues[changeData.FilterData.Type].GetCustomFilterData() != null)
					SetCustomData(null, changeData.FilterData.Type);

				System.Diagnostics.Trace.WriteLine(string.Format("Setting filter value for {0} to {1} on tab {2}", changeData.FilterData.Type, changeData.FilterData.FilterValue, TabType));
				FilterValues[changeData.FilterData.Type].FilterValue = changeData.FilterData.FilterValue;

				// The change is broadcast outward and also sent to the filter mediator's auto-load
				// timer message.
				StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilterValueChanged, changeData);
				FilterMediator.Instance.NotifyColleagues(FilterMessages.AutoLoadTimerEventOccurred, changeData);

				// A new data source selection is announced separately, with this list named as its
				// origin.
				if (changeData.FilterData.Type == StudyFilterType.DataSources)
				{
					FilterMediator.Instance.NotifyColleagues(FilterMessages.DataSourceListChanged, new FilterDataSourceChanged() { DataSourceList = changeData.FilterData.FilterValue, FilterListWhereDataSourceChanged = this });
				}

				// Changing organ systems rebuilds the anatomic location options from the stored
				// anatomic data.
				if (changeData.FilterData.Type == StudyFilterType.OrganSystem)
				{
					HandleOrganSystemChange();
				}

				// Editing any filter other than the saved filter control blanks the saved filter
				// selection, because the filters no longer match it. This is skipped while an
				// incoming message is being processed or before the study browser is shown.
				if (changeData.FilterData.Type != StudyFilterType.SavedFilters)
				{
					if (StudyBrowserIncomingMediator.ProcessingIncomingMessage == false &&
						 _studyBrowserShown == true)
					{
						SetSavedFilterToEmptyString();
					}
				}
			}
		}

		/// <summary>
		/// Nothing is rebuilt until anatomic data has been loaded. The new option set is routed
		/// through ReceiveGroupOptionFilterList, which replaces AnatomicLocation's options and
		/// keeps its current selection. For example, if only Chest is selected and the data holds
		/// (Lung, Chest) and (Knee, MSK), only Lung is offered.
		/// </summary>
		public void HandleOrganSystemChange()
		{
			if (_anatomicLocationData == null || _anatomicLocationData.Count == 0)
			{
				return;
			}

			// A temporary group is built only to carry the option list, tagged as AnatomicLocation
			// so _checkboxFilters routes it to the right control.
			FilterGroupMultiSelectViewModel anatomicLocationGroup = new FilterGroupMultiSelectViewModel() { FilterGroupType = FilterGroupMultiSelectViewModel.FilterGroupTypes.AnatomicLocation };

			// When the organ system selection text contains the All entry, every anatomic name is
			// offered. Otherwise, only names whose organ system matches a selected option are
			// offered.
			if (OrganSystem.SelectedValues.Contains(Strings.All))
			{
				foreach (AnatomicLocationInfo anatomicInfo in _anatomicLocationData)
				{
					anatomicLocationGroup.OptionList.Add(new FilterGroupOption() { OptionName = anatomicInfo.AnatomicName });
				}
			}
			else
			{
				foreach (FilterGroupOption option in OrganSystem.OptionList)
				{
					if (option.Selected)
					{
						foreach (AnatomicLocationInfo anatomicInfo in _anatomicLocationData)
						{
							if (anatomicInfo.OrganSystem == option.OptionName)
							{
								anatomicLocationGroup.OptionList.Add(new FilterGroupOption() { OptionName = anatomicInfo.AnatomicName });
							}
						}
					}
				}
			}

			ReceiveGroupOptionFilterList(anatomicLocationGroup);
		}

		/// <summary>
		/// A null argument is ignored. Otherwise the argument is cloned, so later edits here do not
		/// change the caller's dictionary, and each control whose type is present is initialised
		/// from it. Types absent from the dictionary keep their current control state.
		/// </summary>
		public void UpdateFiltersFromDictionary(FilterData filterValues, bool updateDataSources = true)
		{
			if (filterValues == null)
			{
				return;
			}

			FilterValues = filterValues.Clone();

			// With updateDataSources false, or with no DataSources key, the current DataSources
			// control is written into the dictionary instead. This is how a saved filter load
			// keeps the active data source selection.
			if (FilterValues.ContainsKey(StudyFilterType.DataSources) & updateDataSources)
			{
				DataSources.InitFromFilterInfo(FilterValues[StudyFilterType.DataSources]);
				DataSources.Visibility = Visibility.Visible;
				// Loading data sources is announced on the filter mediator, with this list named
				// as the origin.
				FilterMediator.Instance.NotifyColleagues(FilterMessages.DataSourceListChanged, new FilterDataSourceChanged() { DataSourceList = FilterValues[StudyFilterType.DataSources].FilterValue, FilterListWhereDataSourceChanged = this });
			}
			else
			{
				FilterValues[StudyFilterType.DataSources] = DataSources.GetFilterInfo();
			}

			if (FilterValues.ContainsKey(StudyFilterType.TimeFrames))
			{
				TimeFrames.InitFromFilterInfo(FilterValues[StudyFilterType.TimeFrames]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Modalities))
			{
				Modalities.InitFromFilterInfo(FilterValues[StudyFilterType.Modalities]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Radiologist))
			{
				Radiologist.InitFromFilterInfo(FilterValues[StudyFilterType.Radiologist]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.ReferringPhysician))
			{
				ReferringPhysician.InitFromFilterInfo(FilterValues[StudyFilterType.ReferringPhysician]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Statuses))
			{
				Statuses.InitFromFilterInfo(FilterValues[StudyFilterType.Statuses]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.CurrentUser))
			{
				CurrentUser.InitFromFilterInfo(FilterValues[StudyFilterType.CurrentUser]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.PatientGroup))
			{
				PatientGroup.InitFromFilterInfo(FilterValues[StudyFilterType.PatientGroup]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Institution))
			{
				Institution.InitFromFilterInfo(FilterValues[StudyFilterType.Institution]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.StudyID))
			{
				StudyID.InitFromFilterInfo(FilterValues[StudyFilterType.StudyID]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.PatientId))
			{
				PatientId.InitFromFilterInfo(FilterValues[StudyFilterType.PatientId]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.LastName))
			{
				LastName.InitFromFilterInfo(FilterValues[StudyFilterType.LastName]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.FirstName))
			{
				FirstName.InitFromFilterInfo(FilterValues[StudyFilterType.FirstName]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.AnatomicalArea))
			{
				AnatomicalArea.InitFromFilterInfo(FilterValues[StudyFilterType.AnatomicalArea]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.AccessionNumber))
			{
				AccessionNumber.InitFromFilterInfo(FilterValues[StudyFilterType.AccessionNumber]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.HasKeyImages))
			{
				HasKeyImages.InitFromFilterInfo(FilterValues[StudyFilterType.HasKeyImages]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.IsTeachingFile))
			{
				IsTeachingFile.InitFromFilterInfo(FilterValues[StudyFilterType.IsTeachingFile]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Custom1))
			{
				Custom1.InitFromFilterInfo(FilterValues[StudyFilterType.Custom1]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Custom2))
			{
				Custom2.InitFromFilterInfo(FilterValues[StudyFilterType.Custom2]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Custom3))
			{
				Custom3.InitFromFilterInfo(FilterValues[StudyFilterType.Custom3]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.HasReport))
			{
				HasReport.InitFromFilterInfo(FilterValues[StudyFilterType.HasReport]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.HasNotes))
			{
				HasNotes.InitFromFilterInfo(FilterValues[StudyFilterType.HasNotes]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.ProcedureStatus))
			{
				ProcedureStatus.InitFromFilterInfo(FilterValues[StudyFilterType.ProcedureStatus]);
			}

			// An unsupported feature keeps the control collapsed even when the dictionary carries
			// a value for it.
			if (FilterValues.ContainsKey(StudyFilterType.PreliminaryReadResult))
			{
				if(StudyBrowserViewWindow.SupportsPreliminaryReports)
				{
					PreliminaryReadResult.InitFromFilterInfo(FilterValues[StudyFilterType.PreliminaryReadResult]);
				}
				else
				{
					PreliminaryReadResult.Visibility = Visibility.Collapsed;
				}
			}

			if (FilterValues.ContainsKey(StudyFilterType.Priority))
			{
				Priority.InitFromFilterInfo(FilterValues[StudyFilterType.Priority]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Facilities))
			{
				Facilities.InitFromFilterInfo(FilterValues[StudyFilterType.Facilities]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.BirthDate))
			{
				BirthDate.InitFromFilterInfo(FilterValues[StudyFilterType.BirthDate]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.CurrentUser))
			{
				CurrentUser.InitFromFilterInfo(FilterValues[StudyFilterType.CurrentUser]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.AssignedTo))
			{
				AssignedTo.InitFromFilterInfo(FilterValues[StudyFilterType.AssignedTo]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Physician))
			{
				Physician.InitFromFilterInfo(FilterValues[StudyFilterType.Physician]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.PathologicEntity))
			{
				PathologicEntity.InitFromFilterInfo(FilterValues[StudyFilterType.PathologicEntity]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.OrganSystem))
			{
				OrganSystem.InitFromFilterInfo(FilterValues[StudyFilterType.OrganSystem]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.AnatomicLocation))
			{
				AnatomicLocation.InitFromFilterInfo(FilterValues[StudyFilterType.AnatomicLocation]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.PathologicCategory))
			{
				PathologicCategory.InitFromFilterInfo(FilterValues[StudyFilterType.PathologicCategory]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Difficulty))
			{
				Difficulty.InitFromFilterInfo(FilterValues[StudyFilterType.Difficulty]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.Quality))
			{
				Quality.InitFromFilterInfo(FilterValues[StudyFilterType.Quality]);
			}

			if (FilterValues.ContainsKey(StudyFilterType.IsStudyOfInterest))
			{
				IsStudyOfInterest.InitFromFilterInfo(FilterValues[StudyFilterType.IsStudyOfInterest]);
			}

			// The saved filters control is shown only on the search tab, whatever the dictionary
			// says.
			SavedFilters.Visibility = TabType == FilterTabType.SearchTab ? Visibility.Visible : Visibility.Collapsed;
		}

		/// <summary>
		/// Overwrites or adds an entry for every control and returns a clone, so a caller storing
		/// the result is unaffected by later edits. DataSources is always marked visible.
		/// Preliminary read result is written only when supported. FilterValues must already be
		/// assigned.
		/// </summary>
		public FilterData UpdateDictionaryFromFilters()
		{
			FilterValues[StudyFilterType.DataSources] = DataSources.GetFilterInfo();
			FilterValues[StudyFilterType.DataSources].Visible = true;
			FilterValues[StudyFilterType.TimeFrames] = TimeFrames.GetFilterInfo();
			FilterValues[StudyFilterType.Modalities] = Modalities.GetFilterInfo();
			FilterValues[StudyFilterType.Radiologist] = Radiologist.GetFilterInfo();
			FilterValues[StudyFilterType.ReferringPhysician] = ReferringPhysician.GetFilterInfo();
			FilterValues[StudyFilterType.Statuses] = Statuses.GetFilterInfo();
			FilterValues[StudyFilterType.CurrentUser] = CurrentUser.GetFilterInfo();
			FilterValues[StudyFilterType.PatientGroup] = PatientGroup.GetFilterInfo();
			FilterValues[StudyFilterType.Institution] = Institution.GetFilterInfo();
			FilterValues[StudyFilterType.StudyID] = StudyID.GetFilterInfo();
			FilterValues[StudyFilterType.PatientId] = PatientId.GetFilterInfo();
			FilterValues[StudyFilterType.LastName] = LastName.GetFilterInfo();
			FilterValues[StudyFilterType.FirstName] = FirstName.GetFilterInfo();
			FilterValues[StudyFilterType.AnatomicalArea] = AnatomicalArea.GetFilterInfo();
			FilterValues[StudyFilterType.AccessionNumber] = AccessionNumber.GetFilterInfo();
			FilterValues[StudyFilterType.HasKeyImages] = HasKeyImages.GetFilterInfo();
			FilterValues[StudyFilterType.IsTeachingFile] = IsTeachingFile.GetFilterInfo();
			FilterValues[StudyFilterType.Custom1] = Custom1.GetFilterInfo();
			FilterValues[StudyFilterType.Custom2] = Custom2.GetFilterInfo();
			FilterValues[StudyFilterType.Custom3] = Custom3.GetFilterInfo();
			FilterValues[StudyFilterType.HasReport] = HasReport.GetFilterInfo();
			FilterValues[StudyFilterType.HasNotes] = HasNotes.GetFilterInfo();
			FilterValues[StudyFilterType.ProcedureStatus] = ProcedureStatus.GetFilterInfo();
		

			if (StudyBrowserViewWindow.SupportsPreliminaryReports)
			{
				FilterValues[StudyFilterType.PreliminaryReadResult] = PreliminaryReadResult.GetFilterInfo();
			}

			FilterValues[StudyFilterType.Priority] = Priority.GetFilterInfo();
			FilterValues[StudyFilterType.Facilities] = Facilities.GetFilterInfo();
			FilterValues[StudyFilterType.BirthDate] = BirthDate.GetFilterInfo();
			FilterValues[StudyFilterType.CurrentUser] = CurrentUser.GetFilterInfo();
			FilterValues[StudyFilterType.AssignedTo] = AssignedTo.GetFilterInfo();
			FilterValues[StudyFilterType.Physician] = Physician.GetFilterInfo();
			FilterValues[StudyFilterType.PathologicEntity] = PathologicEntity.GetFilterInfo();
			FilterValues[StudyFilterType.OrganSystem] = OrganSystem.GetFilterInfo();
			FilterValues[StudyFilterType.AnatomicLocation] = AnatomicLocation.GetFilterInfo();
			FilterValues[StudyFilterType.PathologicCategory] = PathologicCategory.GetFilterInfo();
			FilterValues[StudyFilterType.Difficulty] = Difficulty.GetFilterInfo();
			FilterValues[StudyFilterType.Quality] = Quality.GetFilterInfo();
			FilterValues[StudyFilterType.IsStudyOfInterest] = IsStudyOfInterest.GetFilterInfo();
			FilterValues[StudyFilterType.SavedFilters] = SavedFilters.GetFilterInfo();

			return FilterValues.Clone();
		}

		/// <summary>
		/// Rebuilds a registered multi-select from an incoming option list. Empty option names are
		/// dropped. The clear and All header entries are re-added first when enabled. A previous
		/// selection is reapplied, and without one, the selection is taken from FilterValues.
		/// </summary>
		void ReceiveGroupOptionFilterList(object obj)
		{
			if (obj is FilterGroupMultiSelectViewModel)
			{
				FilterGroupMultiSelectViewModel optionList = obj as FilterGroupMultiSelectViewModel;

				if (_checkboxFilters.ContainsKey(optionList.FilterGroupType))
				{
					FilterGroupMultiSelectViewModel filterToModify = _checkboxFilters[optionList.FilterGroupType];
					// The display text and option count are captured before clearing so a data
					// source change can be detected afterwards.
					string initialValue = filterToModify.DisplayValues;
					int initialCount = filterToModify.OptionList.Count;

					string currentSelectedValues = filterToModify.SelectedValues;

					filterToModify.OptionList.Clear();

					if (filterToModify.AddClearChecked)
					{
						filterToModify.Add(new FilterGroupOption() { OptionName = Strings.ClearChecked, ClearAllOption = true });
					}

					if (filterToModify.AddDefaultSelectAllOption)
					{
						filterToModify.Add(new FilterGroupOption() { OptionName = Strings.All, IsSelectAllOption = true });
					}

					foreach (FilterGroupOption option in optionList.OptionList)
					{
						if (!string.IsNullOrEmpty(option.OptionName))
						{
							filterToModify.Add(option);
						}
					}

					if (filterToModify.SortContents)
					{
						filterToModify.Sort();
					}

					if (string.IsNullOrEmpty(currentSelectedValues))
					{
						UpdateMultigroupFilterValue(optionList, filterToModify);
					}
					else
					{
						filterToModify.SetSelectedItems(currentSelectedValues);
					}

					string finalValue = filterToModify.DisplayValues;
					int finalCount = filterToModify.OptionList.Count;

					// For data sources, a change is reported when the display text differs, or
					// when it stays All while the count changes. For example, All over 3 options
					// becoming All over 5 still notifies, with PreviousCount 3.
					if (filterToModify.FilterGroupType == FilterGroupMultiSelectViewModel.FilterGroupTypes.DataSources)
					{
						if (initialValue != finalValue || (initialValue == Strings.All && initialCount != finalCount))
						{
							FilterMediator.Instance.NotifyColleagues(FilterMessages.DataSourceListChanged, new FilterDataSourceChanged() { DataSourceList = filterToModify.SelectedValues, FilterListWhereDataSourceChanged = this, PreviousCount = initialCount });
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps the group type to a StudyFilterType by name with Enum.TryParse, so it relies on the
		/// two enums sharing member names, such as Modalities in both. A name with no match, or a
		/// missing dictionary entry, leaves the selection untouched.
		/// </summary>
		void UpdateMultigroupFilterValue(FilterGroupMultiSelectViewModel groupMultiSelect, FilterGroupMultiSelectViewModel modelToUpdate)
		{
			if (FilterValues == null || FilterValues.Count == 0)
			{
				return;
			}

			StudyFilterType parsedType;

			if (Enum.TryParse(groupMultiSelect.FilterGroupType.ToString(), out parsedType))
			{
				if (FilterValues != null && FilterValues.ContainsKey(parsedType))
				{
					modelToUpdate.SetSelectedItems(FilterValues[parsedType].FilterValue);
				}
			}
		}

		/// <summary>
		/// Marks every registered multi-select so the next incremental update from
		/// UpdateGroupOptionFilterList clears its options before adding new ones.
		/// </summary>
		public void RequeryForDataSourceFilterData()
		{
			foreach (FilterGroupMultiSelectViewModel filterList in _checkboxFilters.Values)
			{
				filterList.ClearOnNextAdd = true;
			}
		}

		/// <summary>
		/// Empties each registered group whose SupportsDICOM flag is false. Lists that offer an All
		/// entry keep just that entry.
		/// </summary>
		public void OnUpdateFiltersForDICOM()
		{
			foreach (FilterGroupMultiSelectViewModel filterList in _checkboxFilters.Values)
			{
				if (!filterList.SupportsDICOM)
				{
					filterList.OptionList.Clear();

					if (filterList.AddDefaultSelectAllOption)
					{
						filterList.Add(new FilterGroupOption() { OptionName = Strings.All, IsSelectAllOption = true });
					}
				}
			}
		}

		/// <summary>
		/// Merges options into a registered group instead of replacing them. A payload of another
		/// type, or an unregistered group, is ignored. Options already present by name, and blank
		/// names, are skipped, so repeated updates do not duplicate entries.
		/// </summary>
		public void UpdateGroupOptionFilterList(object obj)
		{
			FilterGroupOptionsUpdateMessage updateMessage = obj as FilterGroupOptionsUpdateMessage;

			if (updateMessage != null && _checkboxFilters.ContainsKey(updateMessage.FilterGroupToUpdate.FilterGroupType))
			{
				FilterGroupMultiSelectViewModel modelToUpdate = _checkboxFilters[updateMessage.FilterGroupToUpdate.FilterGroupType];
				// currentOption counts the header entries added in this call, so the clear and All
				// entries are added only when the list starts empty. For example, an empty list
				// with both flags set gets the clear entry (count 1, currentOption 1) and then the
				// All entry.
				int currentOption = 0;

				if (modelToUpdate.ClearOnNextAdd)
				{
					modelToUpdate.ClearOnNextAdd = false;
					modelToUpdate.OptionList.Clear();
				}

				if (modelToUpdate.OptionList.Count == currentOption && modelToUpdate.AddClearChecked)
				{
					FilterGroupOption clearOption = new FilterGroupOption() { OptionName = Strings.ClearChecked, ClearAllOption = true };
					modelToUpdate.Add(clearOption);
					currentOption++;
				}

				if (modelToUpdate.OptionList.Count == currentOption && modelToUpdate.AddDefaultSelectAllOption)
				{
					modelToUpdate.Add(new FilterGroupOption() { OptionName = Strings.All, IsSelectAllOption = true });
				}

				var virginOptions = from filterGroupOption in updateMessage.FilterGroupToUpdate.OptionList
										  let alreadyInList = modelToUpdate.OptionList.Any(x => filterGroupOption.OptionName == x.OptionName)
										  where alreadyInList == false && !string.IsNullOrWhiteSpace(filterGroupOption.OptionName)
										  select filterGroupOption;

				foreach (FilterGroupOption filterOption in virginOptions)
				{
					modelToUpdate.Add(filterOption);
				}

				if (modelToUpdate.SortContents)
				{
					modelToUpdate.Sort();
				}

				UpdateMultigroupFilterValue(updateMessage.FilterGroupToUpdate, modelToUpdate);
			}
		}

		/// <summary>
		/// Replaces the options of the matching local string list with the incoming ones and then
		/// lets the list choose its initial value. Only time frame, birth date and assigned-to
		/// lists are handled, and other list types are ignored.
		/// </summary>
		void ReceiveFilterList(object obj)
		{
			if (obj is FilterStringListViewModel)
			{
				FilterStringListViewModel optionList = obj as FilterStringListViewModel;

				switch (optionList.StringListType)
				{
					case FilterStringListViewModel.FilterListTypes.TimeFrameFilters:
						{
							TimeFrames.FilterOptions.Clear();

							foreach (string option in optionList.FilterOptions)
							{
								TimeFrames.FilterOptions.Add(option);
							}

							TimeFrames.StringListType = FilterStringListViewModel.FilterListTypes.TimeFrameFilters;
							TimeFrames.SetInitialValue();
							break;
						}

					case FilterStringListViewModel.FilterListTypes.BirthDate:
						{
							BirthDate.FilterOptions.Clear();

							foreach (string option in optionList.FilterOptions)
							{
								BirthDate.FilterOptions.Add(option);
							}

							BirthDate.StringListType = FilterStringListViewModel.FilterListTypes.BirthDate;
							BirthDate.SetInitialValue();
							break;
						}

					case FilterStringListViewModel.FilterListTypes.AssignedTo:
						{
							AssignedTo.FilterOptions.Clear();

							foreach (string option in optionList.FilterOptions)
							{
								AssignedTo.FilterOptions.Add(option);
							}

							AssignedTo.StringListType = FilterStringListViewModel.FilterListTypes.AssignedTo;
							AssignedTo.SetInitialValue();
							break;
						}

					default:
						{
							break;
						}
				}
			}
		}

		/// <summary>
		/// Stores the new width and broadcasts it only when the type already has a dictionary
		/// entry. Otherwise the call does nothing.
		/// </summary>
		public void UpdateWidthData(StudyFilterType filterType, int width)
		{
			if (FilterValues != null && FilterValues.Count > 0 && FilterValues.ContainsKey(filterType))
			{
				FilterValues[filterType].Width = width;
				StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.FilterWidthChanged, new FilterWidthChangeData() { FilterType = filterType, TabType = TabType, Width = width});
			}
		}

		/// <summary>
		/// Unlike the public overload that takes the type first, this one does not exclude
		/// SavedFilters and does not check that the key exists before indexing.
		/// </summary>
		public void SetCustomData(ICustomFilterData customData, StudyFilterType type)
		{
			if (FilterValues != null && FilterValues[type] != null)
			{
				FilterValues[type].SetCustomFilterData(customData);
			}
		}

		/// <summary>
		/// Keeps the caller's dictionary by reference and rebuilds the saved filter options. A
		/// non-empty selection is also applied immediately.
		/// </summary>
		public void LoadSavedFilters(Dictionary<string, FilterData> savedFiltersData, string selectedSavedFilter)
		{
			_savedFilters = savedFiltersData;
			UpdateSavedFiltersControl(selectedSavedFilter);
		}

		/// <summary>
		/// The options are rebuilt as an empty entry, then the edit entry, then each saved name in
		/// dictionary order. A null or empty selection leaves the applied filters alone.
		/// </summary>
		void UpdateSavedFiltersControl(string selectedSavedFilter)
		{
			SavedFilters.FilterOptions.Clear();
			SavedFilters.FilterOptions.Add(string.Empty);
			SavedFilters.FilterOptions.Add(Strings.EditSavedFilters);

			if (_savedFilters != null && _savedFilters.Count > 0)
			{
				foreach (string filterName in _savedFilters.Keys)
				{
					SavedFilters.FilterOptions.Add(filterName);
				}
			}

			if (string.IsNullOrEmpty(selectedSavedFilter) == false)
			{
				SavedFilters.SelectedItem = selectedSavedFilter;
				SwitchSavedFilter(string.Empty, selectedSavedFilter);
			}
		}

		/// <summary>
		/// The flag is raised around the load so control changes do not blank the saved filter
		/// selection. Data sources are not overwritten. A null, empty or unknown name loads nothing
		/// but still toggles the flag.
		/// </summary>
		public void SwitchSavedFilter(string previousSelection, string newSelection)
		{
			_switchingSavedFilter = true;

			if (newSelection != null && string.IsNullOrEmpty(newSelection) == false && _savedFilters.ContainsKey(newSelection))
			{
				UpdateFiltersFromDictionary(_savedFilters[newSelection], false);
			}

			_switchingSavedFilter = false;
		}

		/// <summary>
		/// Only the list named in the message applies the headers. A blank header falls back to the
		/// default name for its position, and names are pushed to the custom filters and header
		/// properties only when at least one differs.
		/// </summary>
		void OnUpdateCustomHeaders(object obj)
		{
			var headersObject = obj as SingleFilterCustomHeadersMessage;

			if (headersObject != null && ReferenceEquals(headersObject.FilterList, this))
			{
				List<string> newHeaders = headersObject.CustomHeaders;
				List<string> defaultHeaders = new List<string>() { Strings.Custom1, Strings.Custom2, Strings.Custom3 };
				int counter = 0;
				bool anyChange = false;

				// The counter indexes both the defaults and _customHeaders, so the incoming list
				// is expected to hold at most three headers. For example, a blank first entry,
				// then an entry named Ward, then a blank third entry gives Custom1, Ward, Custom3.
				foreach (string header in newHeaders)
				{
					string checkedHeader = string.IsNullOrWhiteSpace(header) ? defaultHeaders[counter] : header;

					if (_customHeaders != null && checkedHeader != _customHeaders[counter])
					{
						_customHeaders[counter] = checkedHeader;
						anyChange = true;
					}

					counter++;
				}

				if (anyChange == true && _customHeaders != null)
				{
					_custom1.FilterName = _customHeaders[0];
					_custom2.FilterName = _customHeaders[1];
					_custom3.FilterName = _customHeaders[2];

					CustomHeader1 = _customHeaders[0];
					CustomHeader2 = _customHeaders[1];
					CustomHeader3 = _customHeaders[2];
				}
			}
		}
	}
}
