/*
 * Wraps one existing mapping view-model for editing, alongside the live collection of presenter
 * factories the user may pick from, and supplies the sorted modality abbreviations to offer. Both
 * inputs are required at construction and are kept as given; the modality list is built on first
 * read and then cached.
 */
using System;
using System.Linq;
using Meltavex.Applications.PacsViewer;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.ViewerCore;
using Meltavex.PACS.Common;

namespace Meltavex.Pacs.StudyPresenter.ViewModels
{
    /// <summary>
    /// View-model for editing study presenter mappings.
    /// </summary>
    internal sealed class EditStudyPresenterMappingViewModel : Model
    {
        /// <summary>
        /// Null until AvailableModalities is first read, then the same array is returned for the
        /// rest of this instance's life.
        /// </summary>
        private String[] _availableModalities;

        /// <summary>
        /// Throws ArgumentNullException if either argument is null.
        /// </summary>
        public EditStudyPresenterMappingViewModel(StudyPresenterMappingViewModel mapping,
            IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> availableStudyPresenters)
        {
            if (mapping == null)
                throw new ArgumentNullException("mapping");
            if (availableStudyPresenters == null)
                throw new ArgumentNullException("availableStudyPresenters");

            AvailableStudyPresenters = availableStudyPresenters;
            Mapping = mapping;
        }

        public StudyPresenterMappingViewModel Mapping { get; private set; }

        public IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> AvailableStudyPresenters { get; private set; }

        public String[] AvailableModalities
        {
            get
            {
                if (_availableModalities != null)
                    return _availableModalities;

                // Strip the first and last character of the "All" text before comparing.
                var adjustedAll = CommonStrings.All.Substring(1, CommonStrings.All.Length - 2);

                // Needs CommonStrings.All to be at least two characters long, or the Substring
                // above throws. Drops the abbreviation equal to the trimmed text and sorts the
                // rest with the default string comparer. Callers share the cached array, so
                // changing its elements changes later reads.
                _availableModalities = ModalityValues.Abbreviations.Where(md => md != adjustedAll)
                                                     .OrderBy(md => md)
                                                     .ToArray();

                return _availableModalities;
            }
        }
    }
}
