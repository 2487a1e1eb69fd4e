using System;

using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;

using Meltavex.Applications.PacsViewer;
using Meltavex.Common;
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.StudyPresenter.ViewModels;
using Meltavex.Pacs.StudyPresenter.WinForms;
using Meltavex.Pacs.ViewerCore;

namespace Meltavex.Pacs.StudyPresenter.Commands
{
    /// <summary>
    /// Represents a command for editing the selected study presenter mappings.
    /// </summary>
    internal sealed class EditStudyPresenterMappingCommand : Command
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
        /// Stores the list of study presenters which are available for selection.
        /// </summary>
        private IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> _availableStudyPresenters;

        /// <summary>
        /// Constructs a new instance of an <see cref="EditStudyPresenterMappingCommand"/> object
        /// using the specified parameters.
        /// </summary>
        /// <param name="availableStudyPresenters">A list of study presenters that can be selected.</param>
        /// <param name="currentMappings">The <see cref="SerializableDictionary{TKey, TValue}"/> containing the current study presenter mappings.</param>
        /// <param name="studyPresenterMappings">The list of all presenter mappings.</param>
        /// <param name="callback">A reference to the callback action to execute after editing each mapping.</param>
        /// <exception cref="ArgumentNullException">
        /// 	<para><paramref name="availableStudyPresenters"/> is null.</para>
        /// 	<para>-or-</para>
        ///     <para><paramref name="studyPresenterMappings"/> is null.</para>
        /// 	<para>-or-</para>
        ///     <para><paramref name="currentMappings"/> is null.</para>
        /// </exception>
        public EditStudyPresenterMappingCommand(
            IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> availableStudyPresenters,
            SerializableDictionary<string, Guid> currentMappings,
            IObservableEnumerable<StudyPresenterMappingViewModel> studyPresenterMappings,
            Action<StudyPresenterMappingViewModel> callback)
        {
            if (null == currentMappings)
                throw new ArgumentNullException("currentMappings");

            if (null == studyPresenterMappings)
                throw new ArgumentNullException("studyPresenterMappings");

            if (null == availableStudyPresenters)
                throw new ArgumentNullException("studyPresenters");

            _callback = callback;
            _currentMappings = currentMappings;
            _studyPresenterMappings = studyPresenterMappings;
            _availableStudyPresenters = availableStudyPresenters;

            // Handlers are attached here so that selection changes re-query OnCanExecute; Dispose
            // detaches them again, and skipping Dispose keeps this command referenced by every
            // mapping.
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
            // Only selection affects whether the command can run, so other property changes are
            // ignored.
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
            // Items leaving the collection are unhooked and items entering it are hooked, so every
            // listed mapping carries exactly one handler.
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

            // Raised for every collection change, since adding or removing a selected item changes
            // whether anything is selected.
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

            // The command is enabled only while at least one listed mapping is selected.
            return selectedMappings.Count() > 0 ? true : false;
        }

        /// <summary>
        /// Executes the operation of the command.
        /// </summary>
        /// <param name="state">The state information to pass to the command.</param>
        protected override void OnExecute(object state)
        {
            // ToList takes a snapshot of the selection, so the callback may change the collection
            // or the selection without breaking the loop.
            foreach (var mapping in _studyPresenterMappings.Where<StudyPresenterMappingViewModel>(o => o.IsSelected).ToList())
            {
                // The dialog edits a copy, so cancelling or a refused modality leaves the listed
                // mapping untouched.
                var presenterMapping = new StudyPresenterMappingViewModel(mapping.Modality, mapping.StudyPresenterFactory);

                var viewModel = new EditStudyPresenterMappingViewModel(presenterMapping, _availableStudyPresenters);
                var view = new EditStudyPresenterMapForm();
                view.DataContext = viewModel;

                // Each selected mapping opens its own dialog in turn; cancelling one skips only
                // that mapping.
                if (view.ShowDialog() == DialogResult.OK && null != _callback)
                {
                    // Keeping the same modality is always allowed; a changed modality must not
                    // already be mapped elsewhere.
                    if (mapping.Modality == viewModel.Mapping.Modality || CanUseModality(viewModel.Mapping.Modality))
                    {
                        // The old key is removed before the new one is added, so an unchanged
                        // modality does not make Add throw on a duplicate key.
                        _currentMappings.Remove(mapping.Modality);

                        mapping.Modality = viewModel.Mapping.Modality;
                        mapping.StudyPresenterFactory = viewModel.Mapping.StudyPresenterFactory;

                        // The dictionary stores only the factory UID, while the listed mapping
                        // keeps the whole factory object.
                        _currentMappings.Add(mapping.Modality, mapping.StudyPresenterFactory.UID);
                        _callback(mapping);
                    }
                    else
                    {
                        MessageBox.Show($"{Strings.ModalityAlreadyMapped}: {viewModel.Mapping.Modality}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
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

        private bool CanUseModality(string modality)
        {
            return !_currentMappings.ContainsKey(modality);
        }
    }
}
