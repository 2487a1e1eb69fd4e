using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;

using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.StudyPresenter.ViewModels;

namespace Meltavex.Pacs.StudyPresenter.Commands
{
    /// <summary>
    /// Represents a command for removing a study presenter mapping.
    /// </summary>
    internal sealed class RemoveStudyPresenterMappingCommand : Command
    {
        /// <summary>
        /// Stores the callback action which gets called when the command has executed.
        /// </summary>
        private Action<StudyPresenterMappingViewModel> _callback;

        /// <summary>
        /// Stores a reference to the current dictionary of all the study presenter mappings.
        /// </summary>
        private SerializableDictionary<string, Guid> _currentMappings;

        /// <summary>
        /// Stores a reference to the collection of study presenter mappings which are currently
        /// being listed in a <see cref="System.Windows.Controls.ListBox"/> (ie: the user can
        /// view and make changes).
        /// </summary>
        private IObservableEnumerable<StudyPresenterMappingViewModel> _studyPresenterMappings;

        /// <summary>
        /// Constructs a new instance of an <see cref="RemoveStudyPresenterMappingCommand"/> object
        /// using the specified parameters.
        /// </summary>
        /// <param name="currentMappings">The <see cref="SerializableDictionary{TKey, TValue}"/> containing the current study presenter mappings.</param>
        /// <param name="studyPresenterMappings">The list of all presenter mappings.</param>
        /// <param name="callback">A reference to the callback action to execute after removing each mapping.</param>
        /// <exception cref="ArgumentNullException">
        ///     <para><paramref name="studyPresenterMappings"/> is null.</para>
        /// 	<para>-or-</para>
        ///     <para><paramref name="currentMappings"/> is null.</para>
        /// </exception>
        public RemoveStudyPresenterMappingCommand(
            SerializableDictionary<string, Guid> currentMappings,
            IObservableEnumerable<StudyPresenterMappingViewModel> studyPresenterMappings,
            Action<StudyPresenterMappingViewModel> callback)
        {
            if (null == currentMappings)
                throw new ArgumentNullException("currentMappings");

            if (null == studyPresenterMappings)
                throw new ArgumentNullException("studyPresenterMappings");

            _callback = callback;
            _currentMappings = currentMappings;
            _studyPresenterMappings = studyPresenterMappings;

            // Handlers are attached so that selection changes re-query OnCanExecute; Dispose
            // detaches them, and the command stays referenced by every mapping until it is
            // disposed.
            InitializeStudyPresenterMappings(_studyPresenterMappings);
        }

        /// <summary>
        /// Releases the unmanaged resources and disposes of the managed resources used by the <see cref="Command"/>.
        /// </summary>
        /// <param name="disposing">
        /// This parameter is true if called from the Dispose method; false if called from the Finalize method.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeinitializeStudyPresenterMappings(_studyPresenterMappings);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="PropertyChangedEventArgs"/> object that contains the event data.</param>
        private void OnStudyPresenterMappingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes affect whether removal is possible.
            if (e.PropertyName == "IsSelected")
            {
                RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Occurs when the contents of the collection changes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">A <see cref="NotifyCollectionChangedEventArgs"/> object that contains the event data.</param>
        private void OnStudyPresenterMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Items leaving the collection are unhooked and items entering it are hooked, so
            // removed mappings stop holding a reference to this command.
            if (null != e.OldItems)
            {
                foreach (var oldItem in e.OldItems)
                {
                    ((StudyPresenterMappingViewModel)oldItem).PropertyChanged -= OnStudyPresenterMappingPropertyChanged;
                }
            }

            if (null != e.NewItems)
            {
                foreach (var newItem in e.NewItems)
                {
                    ((StudyPresenterMappingViewModel)newItem).PropertyChanged += OnStudyPresenterMappingPropertyChanged;
                }
            }

            // Raised for every collection change, since removing a selected item can leave nothing
            // selected.
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Determines whether the command can currently execute.
        /// </summary>
        /// <param name="state">The state information to pass to the command.</param>
        /// <returns>true, if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute(object state)
        {
            var selectedMappings = _studyPresenterMappings.Where<StudyPresenterMappingViewModel>(o => o.IsSelected);

            // Removal is enabled only while at least one mapping is selected.
            return selectedMappings.Count() > 0 ? true : false;
        }

        /// <summary>
        /// Executes the operation of the command.
        /// </summary>
        /// <param name="state">The state information to pass to the command.</param>
        protected override void OnExecute(object state)
        {
            // ToList takes a snapshot, because the callback may remove the mapping from the very
            // collection being enumerated.
            foreach (var mapping in _studyPresenterMappings.Where<StudyPresenterMappingViewModel>(o => o.IsSelected).ToList())
            {
                // The dictionary entry is removed even when the callback is null, unlike Add and
                // Edit, which change nothing without a callback; a missing key leaves the
                // dictionary unchanged.
                _currentMappings.Remove(mapping.Modality);

                if (null != _callback)
                    _callback(mapping);
            }
        }

        /// <summary>
        /// Initializes the specified study presenter mappings.
        /// </summary>
        /// <param name="mappings">The mappings.</param>
        private void InitializeStudyPresenterMappings(IObservableEnumerable<StudyPresenterMappingViewModel> mappings)
        {
            foreach (var mapping in mappings)
            {
                mapping.PropertyChanged += OnStudyPresenterMappingPropertyChanged;
            }

            mappings.CollectionChanged += OnStudyPresenterMappingsCollectionChanged;
        }

        /// <summary>
        /// Deinitializes the specified study presenter mappings.
        /// </summary>
        /// <param name="mappings">The mappings.</param>
        private void DeinitializeStudyPresenterMappings(IObservableEnumerable<StudyPresenterMappingViewModel> mappings)
        {
            // The collection handler is detached first, so no item gets hooked again while the
            // items are being unhooked.
            mappings.CollectionChanged -= OnStudyPresenterMappingsCollectionChanged;

            foreach (var mapping in mappings)
            {
                mapping.PropertyChanged -= OnStudyPresenterMappingPropertyChanged;
            }
        }
    }
}
