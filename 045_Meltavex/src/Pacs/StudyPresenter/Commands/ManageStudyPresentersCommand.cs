using System;


using Meltavex.Pacs.PacsViewer;
using Meltavex.Pacs.StudyPresenter.ViewModels;
using Meltavex.Pacs.StudyPresenter.WinForms;
using Meltavex.Pacs.ViewerCore;
using Meltavex.Common.ComponentModel;

namespace Meltavex.Pacs.StudyPresenter.Commands
{
    /// <summary>
    /// Represents a command for managing study presenters.
    /// </summary>
    internal sealed class ManageStudyPresentersCommand : Command
    {
        /// <summary>
        /// Not checked again after construction; the constructor refuses null.
        /// </summary>
        private IStudyPresenterFactoryService _studyPresenterFactoryService;

        /// <summary>
        /// Constructs a new instance of an <see cref="ManageStudyPresentersCommand"/> object
        /// using the specified study presenter manager.
        /// </summary>
        /// <param name="studyPresenterFactoryService">A study presenter factory service.</param>
        /// <exception cref="ArgumentNullException"><paramref name="studyPresenterFactoryService"/> is null.</exception>
        public ManageStudyPresentersCommand(IStudyPresenterFactoryService studyPresenterFactoryService)
        {
            if (null == studyPresenterFactoryService)
                throw new ArgumentNullException("studyPresenterFactoryService");

            _studyPresenterFactoryService = studyPresenterFactoryService;
        }

        /// <summary>
        /// Not read by this command; OnExecute builds its view model from the factory service only.
        /// </summary>
        public StudyPresenterSettings Settings
        {
            get;
            set;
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
            var viewModel = new ManageStudyPresentersViewModel(_studyPresenterFactoryService);
            var form = new ManageStudyPresentersForm();
            form.DataContext = viewModel;
            // Modal on the browser window, so OnExecute returns only after the form is closed.
            form.ShowDialog(App.Instance.BrowserParentWindow);
        }
    }
}
