/*
 * Wraps a filter-set container so one object both supplies the current filters and receives study
 * lists, raising events when a list is set or updated. A study query task, assigned through a
 * write-only property, is pointed at this object as both its filter source and its result target.
 * UpdateLists asks the task to update only when this object is already its filter source;
 * otherwise it just assigns itself.
 */
using System.Collections.Generic;
using System;
using Meltavex.Applications.PacsViewer.Interfaces;
using Meltavex.Pacs.Documents.Interfaces;
using Meltavex.Pacs.Documents.Models;
using Meltavex.PACS.Common;

namespace Meltavex.Applications.PacsViewer
{
    class StudyListFilterAndContainer : IFilterSetContainer, IStudyListContainer
    {
        private IFilterSetContainer _filterSetContainer;

        public StudyListFilterAndContainer(IFilterSetContainer filterSetContainer)
        {
            // Rejecting null here lets GetCurrentFilters forward without checking.
            if (filterSetContainer == null) throw new NullReferenceException("filterSetContainer cannot be null");
            _filterSetContainer = filterSetContainer;
        }

        public event Action<IStudyListContainer, IEnumerable<StudyPatientModel>> StudyListSet;
        public event Action<IStudyListContainer, IEnumerable<StudyPatientModel>> StudyListUpdated;
        public List<Filter> GetCurrentFilters()
        {
            return _filterSetContainer.GetCurrentFilters();
        }

        public void SetStudyList(IEnumerable<StudyPatientModel> studies)
        {
            // With no handler attached, the list passed in is dropped.
            if (StudyListSet != null)
            {
                StudyListSet(this, studies);
            }
        }

        public void UpdateStudyList(IEnumerable<StudyPatientModel> studies)
        {
            if (StudyListUpdated != null)
            {
                StudyListUpdated(this, studies); 
            }
        }

        /// <summary>
        /// Callers can only assign the task; only this class reads it.
        /// </summary>
        public IStudyQuery StudyQueryBackgroundTask { private get; set; }

        public void RefreshLists()
        {
            if (StudyQueryBackgroundTask != null)
            {
                StudyQueryBackgroundTask.StudyListContainer = this;
                StudyQueryBackgroundTask.FilterSetContainer = this;
            }
        }

        public void UpdateLists()
        {
            if (StudyQueryBackgroundTask != null)
            {
                StudyQueryBackgroundTask.StudyListContainer = this;
                // On the first pass the filter source is not yet this object, so it is assigned
                // instead of calling Update.
                if (StudyQueryBackgroundTask.FilterSetContainer == this)
                {
                    StudyQueryBackgroundTask.Update();
                }
                else
                {
                    StudyQueryBackgroundTask.FilterSetContainer = this;
                }
            }
        }
    }
}
