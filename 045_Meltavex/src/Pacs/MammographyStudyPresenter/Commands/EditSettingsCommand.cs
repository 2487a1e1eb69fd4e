/*
 * Command that can always execute and opens the workflow management form as a modal dialog, bound
 * to a view model built over the Settings instance given to the constructor.
 */
using Meltavex.Common.ComponentModel;
using Meltavex.Pacs.MammographyStudyPresenter.WinForms;
using Meltavex.Pacs.MammographyStudyPresenter.ViewModels;

namespace Meltavex.Pacs.MammographyStudyPresenter.Commands
{
    internal sealed class EditSettingsCommand : Command
    {
        private Settings _settings;

        public EditSettingsCommand(Settings settings)
        {
            _settings = settings;
        }

        protected override bool OnCanExecute(object state)
        {
            return true;
        }

        protected override void OnExecute(object state)
        {
            var form = new ManageWorkflowForm();
            form.DataContext = new ManageWorkflowFormViewModel(_settings);
            form.ShowDialog();
        }
    }
}
