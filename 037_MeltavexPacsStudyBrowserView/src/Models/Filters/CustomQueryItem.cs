/*
 * Models one row of a custom query filter set. It wraps a filter view model and exposes bindable
 * visibilities for its add and delete images. Those visibilities are computed on each read from
 * CanBeDeleted and the filter's Enabled flag. Because the getters read the filter directly, a
 * change to Enabled reaches the view only after RaiseEnabledNotifications is called. Each item
 * builds its own add and delete commands and its own sizing object in the constructor.
 */
using System.Linq.Expressions;
using System.Windows;
using Meltavex.Pacs.StudyBrowserView.Commands.FilterCommands.CustomFilterSet;
using Meltavex.Pacs.StudyBrowserView.ViewModels.Filters.FilterControls.FilterLists;
using Meltavex.Pacs.StudyBrowserView.Views.Styles.Sizes;
using Meltavex.Shared.Messaging;

namespace Meltavex.Pacs.StudyBrowserView.Models.Filters
{
    public class CustomQueryItem : NotifyPropertyObject
    {
        private bool _canBeDeleted;
        public bool CanBeDeleted
        {
            get { return _canBeDeleted; }
            set
            {
                if (_canBeDeleted != value)
                {
                    _canBeDeleted = value;
                    RaisePropertyChanged(() => this.CanBeDeleted);
                }
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the element keeps its layout space while not shown.
        /// </summary>
        public Visibility CanBeDeletedVisibility
        {
            get
            {
                if (!this.CanBeDeleted)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The add image shows while the filter is off, and the delete image only while the filter
        /// is on and deletable, so the two are never visible together. Filter must be set before
        /// these getters are read, or they throw.
        /// </summary>
        public Visibility AddImageVisibility
        {
            get
            {
                if (!_filter.Enabled)
                    return Visibility.Visible;
                
                return Visibility.Hidden;
            }
        }
        public Visibility DeleteImageVisibility
        {
            get
            {
                if (!this.CanBeDeleted || !_filter.Enabled)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }

        private CustomQueryFilterViewModel _filter;
        public CustomQueryFilterViewModel Filter
        {
            get { return _filter; }
            set 
            {
                if (_filter != value)
                {
                    _filter = value;
                    RaisePropertyChanged(() => this.Filter);
                }
            }
        }

        /// <summary>
        /// Not stored. It is computed from GetHashCode on each read, so it distinguishes items only
        /// as far as their hash codes differ.
        /// </summary>
        public int UniqueID
        {
            get { return GetHashCode(); }
        }

        public AddFilterCommand AddFilterCommand { get; set; }
        public DeleteFilterCommand DeleteFilterCommand { get; set; }

        public string AutomationPrefix { get; set; }

        public CurrentSizes CurrentSizes { get; set; }

        #region Constructors

        public CustomQueryItem() : base()
        {
            this.CurrentSizes = new CurrentSizes();
            this.AddFilterCommand = new AddFilterCommand();
            this.DeleteFilterCommand = new DeleteFilterCommand();
        }

        #endregion

        /// <summary>
        /// Call after the filter's Enabled flag changes. Both image visibilities depend on that
        /// flag, but nothing here observes it.
        /// </summary>
        public void RaiseEnabledNotifications()
        {
            this.RaisePropertyChanged(() => this.DeleteImageVisibility);
            this.RaisePropertyChanged(() => this.AddImageVisibility);
        }


        public CustomQueryItem Clone()
        {
            // Built through the parameterless constructor, so the copy gets fresh commands and
            // sizes. AutomationPrefix is not carried over, and Filter must be non-null.
            return new CustomQueryItem { CanBeDeleted = CanBeDeleted, Filter = Filter.Clone() };
        }
    }
}
