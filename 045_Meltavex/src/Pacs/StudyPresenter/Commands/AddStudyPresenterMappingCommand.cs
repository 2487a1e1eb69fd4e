using System;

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
    /// Represents a command for adding a study presenter mapping.
    /// </summary>
    internal sealed class AddStudyPresenterMappingCommand : Command
    {
        /// <summary>
        /// Stores the callback action which gets called when the command has executed successfully.
        /// </summary>
        private Action<string, Guid> _callback;

        /// <summary>
        /// Stores a reference to the current dictionary of all the study presenter mappings.
        /// </summary>
        private SerializableDictionary<string, Guid> _currentMappings;

        /// <summary>
        /// Stores the list of study presenters which are available for selection.
        /// </summary>
        private IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> _availableStudyPresenters;

        /// <summary>
        /// Constructs a new instance of an <see cref="AddStudyPresenterMappingCommand"/> object
        /// using the specified parameters.
        /// </summary>
        /// <param name="availableStudyPresenters">A list of study presenters that can be selected.</param>
        /// <param name="currentMappings">The <see cref="SerializableDictionary{TKey, TValue}"/> containing the current study presenter mappings.</param>
        /// <param name="callback">A reference to the callback action to execute after adding a study presenter mapping.</param>
        /// <exception cref="ArgumentNullException">
        /// 	<para><paramref name="availableStudyPresenters"/> is null.</para>
        /// 	<para>-or-</para>
        ///     <para><paramref name="currentMappings"/> is null.</para>
        /// </exception>
        public AddStudyPresenterMappingCommand(
            IObservableEnumerable<PlugInFactoryViewModel<IStudyPresenterFactory>> availableStudyPresenters,
            SerializableDictionary<string, Guid> currentMappings,
            Action<string, Guid> callback)
        {
            if (null == currentMappings)
                throw new ArgumentNullException("currentMappings");

            if (null == availableStudyPresenters)
                throw new ArgumentNullException("availableStudyPresenters");

            // The callback may be null; in that case executing the command never changes the
            // mappings.
            _callback = callback;
            _currentMappings = currentMappings;
            _availableStudyPresenters = availableStudyPresenters;
        }

        /// <summary>
        /// Determines whether the command can currently execute.
        /// </summary>
        /// <param name="state">The state information to pass to the command.</param>
        /// <returns>true, if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute(object state)
        {
            return true;
        }

        /// <summary>
        /// Executes the operation of the command.
        /// </summary>
        /// <param name="state">The state information to pass to the command.</param>
        protected override void OnExecute(object state)
        {
            // The new mapping starts empty, so the dialog opens with no modality or study
            // presenter chosen.
            var mapping = new StudyPresenterMappingViewModel();

            var viewModel = new EditStudyPresenterMappingViewModel(mapping, _availableStudyPresenters);
            var dialog = new EditStudyPresenterMapForm();
            dialog.DataContext = viewModel;

            // A null callback means nothing is added at all, even when the dialog is confirmed, so
            // the dictionary and the caller's list stay in step.
            if (dialog.ShowDialog() == DialogResult.OK && _callback != null)
            {
                string  modality  = viewModel.Mapping.Modality;
                var guid = viewModel.Mapping.StudyPresenterFactory.UID;

                // Each modality may map to one study presenter only; the dictionary key is the
                // modality, and Add would throw on a duplicate key.
                if (CanUseModality(modality))
                {
                    // The dictionary is updated before the callback runs, so the callback already
                    // sees the new mapping.
                    _currentMappings.Add(modality, guid);
                    _callback(modality, guid);
                }
                else
                {
                    // A refused modality only shows a warning; the entered mapping is discarded
                    // and the dialog is not reopened.
                    MessageBox.Show($"{Strings.ModalityAlreadyMapped}: {viewModel.Mapping.Modality}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private bool CanUseModality(string modality)
        {
            return !_currentMappings.ContainsKey(modality);
        }
    }
}
