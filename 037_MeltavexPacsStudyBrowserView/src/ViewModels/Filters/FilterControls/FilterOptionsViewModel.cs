/*
 * Holds the state behind the filter options bar: whether results load automatically, a brush that
 * shows a query is pending, and whether the Search button and the auto-load checkbox are shown.
 * The constructor registers mediator handlers and then seeds its values from the main window's
 * static settings. Later preference and permission messages arrive through those handlers and go
 * through the same property setters. A change to AutoLoadResults is always broadcast to filter
 * colleagues, and it is sent outward only when it did not come from an incoming message. The two
 * visibility properties are computed from the hide and allow flags, so each flag's setter raises
 * change events for them.
 */
using System.Windows;
using System.Windows.Media;
using Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands;
using Meltavex.Pacs.StudyBrowserView.Messages.Mediators;
using Meltavex.Pacs.StudyBrowserView.Views.MainWindow;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls
{
    public class FilterOptionsViewModel : NotifyPropertyObject
    {
        /// <summary>
        /// Automatically load results after something changes the filters
        /// </summary>
        private bool _autoLoadResults;
        /// <summary>
        /// Only a real change does anything: it informs filter colleagues, sometimes informs the
        /// outgoing side, and refreshes both this property and SearchEnabled.
        /// </summary>
        public bool AutoLoadResults
        {
            get { return _autoLoadResults; }
            set
            {
                if (_autoLoadResults != value)
                {
                    _autoLoadResults = value;
                    FilterMediator.Instance.NotifyColleagues(FilterMessages.AutoLoadResultsChanged, _autoLoadResults);
                    // While an incoming message is being handled, for example preferences just
                    // loaded, the new value is not sent back outward.
                    if (!StudyBrowserIncomingMediator.ProcessingIncomingMessage)
                    {
                        StudyBrowserOutgoingMediator.Instance.NotifyColleagues(StudyBrowserOutgoingMessages.AutoSearchUpdated, _autoLoadResults);
                    }
                    RaisePropertyChanged(() => AutoLoadResults);
                    // SearchEnabled has no field of its own and is computed from AutoLoadResults,
                    // so bindings only re-read it when this event is raised.
                    RaisePropertyChanged(() => SearchEnabled);
                }
            }
        }

        private Brush _queryPending;
        /// <summary>
        /// Set by the QueryPendingStatusChanged handler in the constructor: Brushes.Red while a
        /// query is pending, Brushes.Transparent otherwise.
        /// </summary>
        public Brush QueryPending
        {
            get { return _queryPending; }
            set
            {
                if (!Equals(_queryPending, value))
                {
                    _queryPending = value;
                    RaisePropertyChanged(() => QueryPending);
                }
            }
        }
        /// <summary>
        /// Disable search button if autoloading
        /// </summary>
        public bool SearchEnabled
        {
            get { return !AutoLoadResults;  }
        }

        /// <summary>
        /// Visibility property used when in Beta - hides Search button
        /// </summary>
        public Visibility SearchButtonVisible
        {
            get
            {
                if (_hideFilterOptionsControls)
                {
                    return Visibility.Collapsed;
                }
                
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visibility property used when in Beta - hides Auto-load Results checkbox
        /// </summary>
        public Visibility AutoLoadResultsVisible
        {
            // Both conditions must allow it. With hide=false and allow=true the checkbox is
            // Visible. With hide=false and allow=false, or with hide=true, it is Collapsed.
            get 
            {
                if (_hideFilterOptionsControls)
                {
                    return Visibility.Collapsed;
                }
                if (!_allowAutoLoadResultsSetting)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible; 
            }
        }

        private bool _hideFilterOptionsControls;

        public bool HideFilterOptionsControls
        {
            get { return _hideFilterOptionsControls; }
            set
            {
                // Both visibility properties read this flag, so both are refreshed along with it.
                if (_hideFilterOptionsControls != value)
                {
                    _hideFilterOptionsControls = value;
                    RaisePropertyChanged(() => HideFilterOptionsControls);
                    RaisePropertyChanged(() => SearchButtonVisible);
                    RaisePropertyChanged(() => AutoLoadResultsVisible);
                }
            }
        }

        private bool _allowAutoLoadResultsSetting;

        public bool AllowAutoLoadResultsSetting
        {
            get { return _allowAutoLoadResultsSetting; }
            set
            {
                if (_allowAutoLoadResultsSetting != value)
                {
                    // Refreshes the derived AutoLoadResultsVisible, which checks this flag after
                    // the hide flag.
                    _allowAutoLoadResultsSetting = value;
                    RaisePropertyChanged(() => AllowAutoLoadResultsSetting);
                    RaisePropertyChanged(() => AutoLoadResultsVisible);
                    RaisePropertyChanged(() => SearchButtonVisible);
                }
            }

        }

        /// <summary>
        /// Command method to start query of data source
        /// </summary>
        public QueryStudiesCommand QueryStudiesCommand { get; set; }

        /// <summary>
        /// Current sizes (enables caching of values to avoid length lookup operations when adjusting padding sizes on smaller displays)
        /// </summary>
        public CurrentSizes CurrentSizes { get; set; }

        /// <summary>
        /// The handlers are registered before the preferences are read. Setting AutoLoadResults
        /// broadcasts only when the value differs from the default false, so the explicit broadcast
        /// at the end makes filter colleagues receive the starting value even when it stays false.
        /// </summary>
        public FilterOptionsViewModel()
        {
            CurrentSizes = new CurrentSizes();
            QueryStudiesCommand = new QueryStudiesCommand();
            // The payload is unboxed as bool. A payload of any other type would throw
            // InvalidCastException.
            FilterMediator.Instance.Register(FilterMessages.QueryPendingStatusChanged, o => QueryPending = ((bool)o) ? Brushes.Red : Brushes.Transparent);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.StudyBrowserPreferencesLoaded, OnStudyBrowserPreferencesLoaded);
            StudyBrowserIncomingMediator.Instance.Register(StudyBrowserIncomingMessages.AllowAutoSearchChanged, OnAllowAutoSearchChanged);
            if (StudyBrowserViewWindow.Preferences != null)
            {
                AutoLoadResults = StudyBrowserViewWindow.Preferences.AutoSearch;
            }
            // Controls are hidden only on a beta site that is not set to show auto-search there.
            HideFilterOptionsControls = StudyBrowserViewWindow.IsBetaSite && !StudyBrowserViewWindow.ShowAutoSearchInBeta;
            AllowAutoLoadResultsSetting = StudyBrowserViewWindow.AllowAutoLoadResultsSetting;
            FilterMediator.Instance.NotifyColleagues(FilterMessages.AutoLoadResultsChanged, _autoLoadResults);

        }

        private void OnAllowAutoSearchChanged(object obj)
        {
            // Unboxing cast: the message payload must be a bool.
            AllowAutoLoadResultsSetting = (bool) obj;
        }

        private void OnStudyBrowserPreferencesLoaded(object obj)
        {
            // A payload of any other type, or null, is ignored through the as cast, and the
            // current AutoLoadResults value stays unchanged.
            Messages.MessageDataTypes.Views.StudyBrowserViewPreferences preferences = obj as Messages.MessageDataTypes.Views.StudyBrowserViewPreferences;
            if (preferences != null)
            {
                AutoLoadResults = preferences.AutoSearch;
            }
        }
    }
}
